namespace AlmeTro.Modules.Efdr0201a
{
    /// <summary>
    /// What type of project we are configuring.
    /// </summary>
    public enum Efdr0201aProjectTypes
    {
        Profile_1,
        Profile_2,
        Profile_3,
        Unknown
    }
}
