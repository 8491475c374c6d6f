namespace AlmeTro.Infrastructure.Behaviors
{
    /// <summary>
    /// What a TextBoxInputBehavior lets the user type.
    /// </summary>
    public enum TextBoxInputMode
    {
        DigitsOnly,
        DigitsPlusNegative,
        Decimal
    }
}
