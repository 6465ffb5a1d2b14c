/*
 * Gathers device connection settings: a fixed port, address builders for port 8080, and fixed
 * gas-interface values.
 */
using System;

namespace mitevex.j1grpc.Core
{
    public class Constants
    {
        public const int J1_PORT = 50051;

        /// <summary>
        /// The ip string is inserted unchanged, so it must carry no scheme or port.
        /// </summary>
        public static string URL_UPLOAD(string ip) => $"http://{ip}:8080/upload";
        public static string URL_STATUS(string ip) => $"ws://{ip}:8080/ws";

        public static byte GasInterf1SenseIndexReversed => 6;
        public static float GasInterf1Cnc => 20000;
        public static UInt16 GasInterf1Status => 65533;

    }
}
