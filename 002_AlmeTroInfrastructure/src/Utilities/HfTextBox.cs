/*
 * Text box that pushes its Text binding to the source whenever it loses keyboard focus, whatever
 * update trigger the binding declares; without a binding it does nothing.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace AlmeTro.Infrastructure.Utilities
{
    public class HfTextBox : TextBox
    {
        public HfTextBox()
        {
            LostKeyboardFocus += OnLostKeyboardFocus;
        }
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            var binding = GetBindingExpression(TextProperty);
            if (binding != null)
            {
                binding.UpdateSource();
            }
        }
    }
}
