/*
 * Attached behavior that pushes a chosen binding to its source when Return is pressed. Setting
 * RefreshOnEnter to a dependency property, such as a text box's Text property, hooks
 * PreviewKeyDown on the element. On Return, the handler looks up that property's binding on the
 * event source and calls UpdateSource.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;

namespace AlmeTro.Infrastructure.Utilities
{
    public class SourceUpdater
    {
        public static readonly DependencyProperty RefreshOnEnterProperty =
            DependencyProperty.RegisterAttached("RefreshOnEnter", typeof(DependencyProperty), typeof(SourceUpdater), new PropertyMetadata(null, OnRefreshOnEnterPropertyChanged));

        public static void SetRefreshOnEnter(DependencyObject dp, DependencyProperty value)
        {
            dp.SetValue(RefreshOnEnterProperty, value);
        }

        public static DependencyProperty GetRefreshOnEnter(DependencyObject dp)
        {
            return (DependencyProperty)dp.GetValue(RefreshOnEnterProperty);
        }

        private static void OnRefreshOnEnterPropertyChanged(DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            var element = dp as UIElement;

            if (element == null)
            {
                return;
            }

            // Unhooking the old handler first leaves exactly one subscription when the value
            // changes from one property to another, and none when it is cleared to null.
            if (e.OldValue != null)
            {
                element.PreviewKeyDown -= HandlePreviewKeyDown;
            }

            if (e.NewValue != null)
            {
                element.PreviewKeyDown += HandlePreviewKeyDown;
            }
        }

        private static void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The property is read from e.Source, so a key event coming from an element
                // without RefreshOnEnter set finds null and does nothing.
                var dp = GetRefreshOnEnter(e.Source as DependencyObject);

                if (dp == null)
                {
                    return;
                }

                var uie = e.Source as UIElement;

                if (uie == null)
                {
                    return;
                }

                var binding = BindingOperations.GetBindingExpression(uie, dp);
                if (binding != null)
                {
                    binding.UpdateSource();
                }
            }
        }
    }
}
