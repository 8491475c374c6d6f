namespace AlmeTro.Infrastructure.Enums
{
    /// <summary>
    /// The element argument of the proprietary J1939 read and write calls.
    /// </summary>
    public static class TaskType
    {
        public const int TRANSPORT_LAYER = 4;
    }
}
