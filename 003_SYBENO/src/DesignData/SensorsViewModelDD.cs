/*
 * Builds a design-time list of sensors. Ten sensors are made from the raw bytes of sensor data
 * structs whose enum fields step with the loop index, and one calculated ppm sensor is added after
 * them. All of them go into an observable collection, which is exposed with a settable
 * selected-sensor slot. Any exception in the constructor is swallowed. In that case the collection
 * keeps only the sensors added before the throw, or stays null if the throw came before the
 * collection was created.
 */
using AASW08_Lib;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.ObjectModel;

namespace SYBENO.DesignData
{
    public class SensorsViewModelDD : BaseViewModelDD
    {
        ObservableCollection<SensorLib> _sensors;
        SensorLib _selected;

        public SensorsViewModelDD()
        {
            try
            {
                HeaderText = LanguageManager.Instance[150, false];
                _sensors = new ObservableCollection<SensorLib>();

                for (int i = 0; i < 10; i++)
                {
                    // Worked values: for i = 0 the type is enum value 11 and the name and gas are
                    // value 0; for i = 9 they are 20, 9 and 9. Each number is cast to byte before
                    // the enum cast.
                    var scaleFactor = new DataStructs.SENSOR_DATA()
                    {
                        type = (MEAS_TYPE_ENUM)(byte)(11 + i),
                        id =
                        {
                            sensor_name = (SENS_NAME_ENUM)(byte)i,
                            gas = (SENS_GAS_TYPE_ENUM)(byte)i,
                        }
                    };
                    // Each struct is turned into raw bytes, and the Sensor constructor builds the
                    // entry from those bytes instead of from the struct.
                    var data = scaleFactor.ToRawByte();
                    _sensors.Add(new Sensor(data));
                }

                // This extra entry is built the same way but with fixed enum values, so it is
                // always the eleventh and last sensor.
                DataStructs.SENSOR_DATA sPpmVirtual = new DataStructs.SENSOR_DATA()
                {
                    type = MEAS_TYPE_ENUM.CALCULATED_PARAM,
                    id =
                    {
                        sensor_name = SENS_NAME_ENUM.SENS_BOX_PPMV,
                        gas = SENS_GAS_TYPE_ENUM.ALCOL,
                    }
                };
                var ppm = sPpmVirtual.ToRawByte();
                _sensors.Add(new Sensor(ppm));
            }
            catch (Exception)
            {

            }
        }

        public ObservableCollection<SensorLib> Sensors => _sensors;
        /// <summary>
        /// The setter only stores the value and raises no change notification in this class.
        /// </summary>
        public SensorLib SensorSelected { get => _selected; set => _selected = value; }
    }
}
