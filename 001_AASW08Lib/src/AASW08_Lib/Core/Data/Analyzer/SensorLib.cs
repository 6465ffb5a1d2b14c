
/*
 * Abstract base for sensors: it declares the state, text and raw-byte members that Sensor
 * implements, and builds ToString and a bracketed position suffix from them.
 */
namespace AASW08_Lib.Core.Data.Analyzer
{
	public abstract class SensorLib : VComBindable
	{
        public string PositionVolatile
        {
            get
            {
                // Position 0 means unset and gives an empty string; position 3 gives " [3]".
                if (PositionVolatile1Based <= 0)
                {
                    return "";
                }
                return string.Format(" [{0}]", PositionVolatile1Based);
            }
        }

        public override string ToString()
        {
            // Shows the name, or DEFAULT_VALUE in Sensor when no name is available.
            return NameOrDefault;
        }

        public abstract bool Enabled
		{
			get;
			set;
		}

		public abstract byte PositionVolatile1Based { get; }
		public abstract string GasDescription { get; }
		public abstract string NameOrDefault { get; }
		public abstract string Range { get; }
		public abstract string SerialNumManufact { get; }

		public abstract SensorLib Copy();
		public abstract byte[] ToRawByte();

		public abstract bool Linearizable { get; }
		public abstract bool IR { get; }
	}
}
