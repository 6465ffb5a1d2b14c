/*
 * Stores a SensorLib as a Sensor, which is exposed read-only.
 */
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.ViewModels.WPF.H2
{
    public class H2SensorEditInfo
    {
        private Sensor sensor;

        public H2SensorEditInfo(SensorLib sensor)
        {
            // A non-Sensor argument throws InvalidCastException; null passes through.
            this.sensor = (Sensor)sensor;   
        }

        public Sensor Sensor { get => sensor; }
    }
}
