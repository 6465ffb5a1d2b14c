using System;
using System.Threading.Tasks;

using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Constants = MITEVEX.BLE.Core.Utility.Constants;

namespace MITEVEX.BLE.W10
{
    public sealed partial class BleTIOManager
    {
        /// <summary>
        /// Packets the device still accepts: raised by the credits it grants (CTX), lowered by one per
        /// packet sent (VComTIOOverBLE).
        /// </summary>
        public byte CreditForSend { get; set; }

        /// <summary>
        /// Terminal I/O: the device tells its MTU on the MTU characteristic (MTUTX); enable its
        /// notifications, which raise OnMtuValueChanged.
        /// </summary>
        private async Task<bool> WriteCccd(string stepToLog)
        {
            var chMtx = _CachedTIODevice?.ChMtx;
            if (!IsCharacteristicAvailable(chMtx))
            {
                LogError(stepToLog + " MTU characteristic not available");
                return false;
            }
            return await Subscribe(stepToLog, chMtx.Characteristics[0], OnMtuValueChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// The credit characteristics: the device grants credits on CTX (notifications raise
        /// OnCreditsValueChanged); the host gives its own on CRX (RequestCredits, WriteCredits).
        /// </summary>
        private async Task<bool> InitializeCharacteristics(string stepToLog)
        {
            var cache = _CachedTIODevice;
            cache.ChCtx = await cache.IOService.GetCharacteristicsForUuidAsync(new Guid(Constants.BLE_CHAR_CREDITS_TX_UUID));
            if (!IsCharacteristicAvailable(cache.ChCtx))
            {
                LogError(stepToLog + " credits characteristic (CTX) not available");
                return false;
            }
            return await Subscribe(stepToLog, cache.ChCtx.Characteristics[0], OnCreditsValueChanged).ConfigureAwait(false);
        }

        private async Task<bool> Subscribe(string stepToLog, GattCharacteristic characteristic,
            Windows.Foundation.TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> handler)
        {
            characteristic.ValueChanged -= handler;
            characteristic.ValueChanged += handler;
            var result = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
            if (result != GattCommunicationStatus.Success)
            {
                LogError($"{stepToLog} notifications of {characteristic.Uuid}: {result}");
                return false;
            }
            LogDebug($"{stepToLog} notifications of {characteristic.Uuid} enabled");
            return true;
        }
    }
}
