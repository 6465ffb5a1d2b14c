/*
 * Describes an analyzer device found by a Bluetooth scan, or a placeholder entry for an empty
 * list. Instances come from CreateFromScanInfo or CreateNewEmpty, which set the connection id and
 * derive provisional icons and a display name from the scan name. FillDataFromPairing later fills
 * in model, family, serial, firmware and product code and replaces the icons with ones chosen by
 * family and features. Until pairing data arrives, Model falls back to the name derived from the
 * scan name.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using System;

namespace EVVARIO.Models
{
    public class Device
    {
        private string _Model;
        private e_AnalyzerType _Family;
        private bool _BeGreen, _HasGPS;
        /// <summary>
        /// Icon strings come from Constants; _IconCut stays null until FillDataFromPairing runs.
        /// </summary>
        private string _Serial, _Firmware, _ProductCode, _IconHexId, _IconName, _IconCut, _IconValid;
        private string _ConnectionId;
        private bool _EmptyPlaceHolder;
        private string _BatteryIcon;


        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="scanName">Bluetooth Device Name</param>
        public static Device CreateFromScanInfo(string scanName)
        {
            return new Device(scanName);
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="emptyMessage">Placeholder message</param>
        public static Device CreateNewEmpty(string emptyMessage)
        {
            return new Device(emptyMessage, true);
        }

        /// <summary>
        /// Both factories share this constructor, so a placeholder also runs the scan-name icon
        /// lookup on its message text.
        /// </summary>
        private Device(string scanName, bool empty = false)
        {
            EmptyPlaceHolder = empty;
            _ConnectionId = scanName;
            // The lookup runs twice, with the last flag false and then true, to fill Icon and
            // IconValid; only the first call's name output is kept, as the fallback model name.
            _IconHexId = Constants.GetIconFromScanName(_ConnectionId, out var name, false);
            _IconValid = Constants.GetIconFromScanName(_ConnectionId, out _, true);
            _IconName = name;
        }

        public bool EmptyPlaceHolder
        {
            get
            {
                return _EmptyPlaceHolder;
            }
            set
            {
                _EmptyPlaceHolder = value;
            }
        }

        /// <summary>
        /// Falls back to the scan-derived name when no model has been set or the paired model is
        /// blank.
        /// </summary>
        public string Model
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_Model))
                {
                    return _IconName;
                }
                return _Model;
            }
        }

        public string ConnectionId
        {
            get
            {
                return _ConnectionId;
            }
        }

        public string Serial
        {
            get
            {
                return _Serial;
            }
        }

        public string Firmware
        {
            get
            {
                return _Firmware;
            }
        }

        public string ProductCode
        {
            get
            {
                return _ProductCode;
            }
        }

        public string Icon
        {
            get
            {
                return _IconHexId;
            }
        }

        public string IconCut
        {
            get
            {
                return _IconCut;
            }
        }

        public string IconValid
        {
            get
            {
                return _IconValid;
            }
        }

        public string BatteryIcon
        {
            get
            {
                return _BatteryIcon;
            }
            set
            {
                _BatteryIcon = value;
            }
        }

        public e_AnalyzerType Family
        {
            get
            {
                return _Family;
            }
        }

        /// <summary>
        /// Overwrites every pairing field and recomputes the icons from family, BeGreen and HasGPS,
        /// so Icon and IconValid no longer reflect the scan name; IconCut is derived from the new
        /// Icon, so it must be set after it.
        /// </summary>
        public void FillDataFromPairing(string model, e_AnalyzerType at, bool beGreen, bool hasGPS, string serial, string firmware, string productCode)
        {
            _Model = model;
            _Family = at;
            _BeGreen = beGreen;
            _HasGPS = hasGPS;
            _Serial = serial;
            _Firmware = firmware;
            _ProductCode = productCode;
            _IconHexId = Constants.GetIconFromFamily(_Family, _BeGreen, _HasGPS, false);
            _IconCut = Constants.GetCutIcon(_IconHexId);
            _IconValid = Constants.GetIconFromFamily(_Family, _BeGreen, _HasGPS, true);
        }

        /// <summary>
        /// Two devices are equal when their Model strings match, so the connection id and serial
        /// are not compared; other objects fall back to the base Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Device)
            {
                return Model.Equals(((Device)obj).Model);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Null fields appear as empty text between the spaces.
            return Model + " " + ConnectionId + " " + Serial + " " + Firmware;
        }


    }
}
