namespace AASW08_Lib.Core.Data.Serialization
{
    public static class SerializeStreamer
    {
        /// <summary>
        /// StreamingContext.Context of a short analyzer serialization: the fuels of configuration 7 and the sensors go with it.
        /// </summary>
        public const string parameterShortCut = "parameterShortCut";
    }
}
