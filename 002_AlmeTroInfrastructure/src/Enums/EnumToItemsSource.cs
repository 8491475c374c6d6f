/*
 * Markup extension that turns an enum type into a list of Value/DisplayName items for a XAML items
 * source. Each item pairs the member's integer value with the text of its Description attribute,
 * or with the member name when there is none. When the target is a ComboBox, it is set to show
 * DisplayName and select by Value.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AlmeTro.Infrastructure.Enums
{
    /// <summary>
    /// Library class created to populate the Port Address drop down box for each module option in the adapter configuration area
    /// </summary>
    public class EnumToItemsSource : MarkupExtension
    {
        private readonly Type _Type;

        public EnumToItemsSource(Type type)
        {
            _Type = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget targetProvider = serviceProvider.GetService(typeof (IProvideValueTarget)) as IProvideValueTarget;
            if (targetProvider != null && (targetProvider.TargetObject is ComboBox))
            {
                ((ComboBox) targetProvider.TargetObject).SelectedValuePath = "Value";
                ((ComboBox) targetProvider.TargetObject).DisplayMemberPath = "DisplayName";
            }
            // The (int) unboxing needs an enum whose underlying type is int; a member marked
            // [Description("Port A")] shows as Port A, and one without the attribute shows its own
            // name.
            return Enum.GetValues(_Type)
                .Cast<object>()
                .Select(e => new { Value = (int)e, DisplayName = GetDescription(e) });
        }

        private string GetDescription(object enumValue)
        {
            DescriptionAttribute descriptionAttribute = _Type.GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;
            return (descriptionAttribute != null) ? descriptionAttribute.Description : enumValue.ToString();
        }
    }
}
