/*
 * Typing and pasting into the attached TextBox both go through IsAllowed. IsAllowed builds the
 * text as it would read after the edit and matches it against a pattern chosen by InputMode. A
 * refused keystroke is marked handled, and a refused paste is cancelled.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace AlmeTro.Infrastructure.Behaviors
{
    /// <summary>
    /// Keeps a TextBox's text to what its InputMode allows: typed or pasted text that would break it is refused.
    /// </summary>
    public class TextBoxInputBehavior : Behavior<TextBox>
    {
        public TextBoxInputMode InputMode { get; set; }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            DataObject.AddPastingHandler(AssociatedObject, OnPasting);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsAllowed(e.Text);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Paste data that is not text becomes an empty string and is checked as if nothing
            // were inserted.
            if (!IsAllowed(e.DataObject.GetData(typeof(string)) as string ?? string.Empty))
                e.CancelCommand();
        }

        private bool IsAllowed(string input)
        {
            var box = AssociatedObject;
            // The selection is replaced by the input at its start: typing "-" before "12" gives
            // "-12", which only DigitsPlusNegative accepts.
            var text = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, input);
            // Escaped because "." is a regex wildcard; with a "." separator, "3.5" passes Decimal
            // but "3,5" does not.
            var separator = Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            switch (InputMode)
            {
                case TextBoxInputMode.DigitsPlusNegative:
                    return Regex.IsMatch(text, @"^-?\d*$");
                case TextBoxInputMode.Decimal:
                    return Regex.IsMatch(text, @"^\d*(" + separator + @"\d*)?$");
                default:
                    // DigitsOnly and any unlisted value use plain digits; the empty string matches
                    // in every mode, so the box can always be cleared.
                    return Regex.IsMatch(text, @"^\d*$");
            }
        }
    }
}
