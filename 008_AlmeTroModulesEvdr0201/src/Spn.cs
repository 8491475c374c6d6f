namespace AlmeTro.Modules.Evdr0201
{
    /// <summary>
    /// Values the read/write handshake checks: the identity number an EVDR-0201 gives in its
    /// address claim, and the parameter that older hardware does not answer (the baud rate,
    /// read as 3 = 250 kbit/s when missing).
    /// </summary>
    public enum Spn : uint
    {
        MonitorMode = 582,
        ScalingFactor = Enums.SPN.BaudRate
    }
}
