/*
 * Overrides the Telerik string lookup so the key "Toolbox_ViewGalleries" yields an empty caption,
 * while every other key falls through to the base manager's text.
 */
using System;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// LocalizationManager that returns an empty text for the toolbox galleries caption.
    /// Used to provide correct drawing of the toolbox in Flat style in this project.
    /// </summary>
    public class CustomLocalizationManager : Telerik.Windows.Controls.LocalizationManager
    {
        public override string GetStringOverride(string key)
        {
            // This is an exact, case-sensitive match, and a null key is not matched here.
            if (key == "Toolbox_ViewGalleries")
                return String.Empty;
            else
                return base.GetStringOverride(key);
        }
    }
}
