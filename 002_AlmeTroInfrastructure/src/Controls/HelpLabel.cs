/*
 * Shows Caption as its content and puts a description of Target in its tool tip. Both are set by
 * property-changed callbacks, so they follow bindings. Describe turns an enum value into the text
 * of its DescriptionAttribute and leaves any other value as it is.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Infrastructure.Controls
{
    /// <summary>
    /// A caption for a setting; Target is the parameter it describes, whose description shows as its tool tip.
    /// </summary>
    public class HelpLabel : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(HelpLabel), new PropertyMetadata(null, (d, e) => ((HelpLabel)d).Content = e.NewValue));

        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(
            "Target", typeof(object), typeof(HelpLabel), new PropertyMetadata(null, (d, e) => ((HelpLabel)d).ToolTip = Describe(e.NewValue)));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public object Target
        {
            get { return GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        private static object Describe(object target)
        {
            // Only enum values are looked up, by the field named after the value; an undefined
            // value such as 99 names no field and falls back to the value itself, and a null
            // Target leaves no tool tip.
            var field = target is Enum ? target.GetType().GetField(target.ToString()) : null;
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : target;
        }
    }
}
