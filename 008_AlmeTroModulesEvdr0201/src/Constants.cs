namespace AlmeTro.Modules.Evdr0201
{
    /// <summary>
    /// J1939 values of the read/write handshake: the request for the device's address claim
    /// (PGN 60928, 50 ms, mask 0xFF00FF, as the device search sends it) and the proprietary
    /// read/write wait and element that OnlineData passes.
    /// </summary>
    public static class Constants
    {
        public const int j1939MonitorModeSieve = 60928;
        public const int j1939MonitorModeSieveSize = 50;
        public const int j1939Monitormode = 0xFF00FF;
        public const int j1939ProprietaryDefaultMaxWaitMs = 200;
        public const int j1939DefaultRetries = 4;
    }
}
