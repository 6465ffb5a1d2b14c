using ApiService.Models;
using static ApiService.Models.DataStructs;

namespace ApiService.Models
{
    /// <summary>
    /// Tipo di messaggio.
    /// </summary>
    /// <remarks>
    /// Client e server ignorano i tipi di messaggi sconoisciuti
    /// qundi i vari aggiornamenti vanno gestiti filtrando
    /// il token da/per il quale il messaggio è stato inviato
    /// </remarks>
    public enum e_IotMessageType : byte
    {
        Undefined,
        ApiGuestInviteSent = 10,
        ApiGuestInviteAccepted = 11,

        ApiDeviceAssociate = 12,
        ApiDeviceDelete = 13,
        ApiDeviceEdit = 14,

        DeviceMeasures = 20,
        DeviceParameters = 21
    }
}
