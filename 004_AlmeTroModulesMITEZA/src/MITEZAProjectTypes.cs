/*
 * Lists the keypad sizes from four to eight buttons, plus Unknown.
 */
namespace AlmeTro.Modules.MITEZA
{
    public enum MITEZAProjectTypes { FourButtonPanel, FiveButtonPanel, SixButtonPanel, SevenButtonPanel, EightButtonPanel, Unknown };
}
