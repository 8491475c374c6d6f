/*
 * Exposes Visibility values for buttons five through eight, each derived from the imported
 * project's Buttons.Number. Nothing watches that count. UpdateButtonVisibility must run after it
 * or the project changes, so bound views re-read the four getters.
 */
using DmcLib.Events;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using System.ComponentModel.Composition;
using System.Windows;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    [Export]
    public class ButtonVisibility : NotifyPropertyChanged
    {
        private MITEZAProject _ProjectData;

        /// <summary>
        /// Supplied by MEF composition. While it is still null, every getter below returns Visible,
        /// so all four buttons show.
        /// </summary>
        [Import]
        public MITEZAProject ProjectData
        {
            get { return _ProjectData; }
            set { SetProperty(ref _ProjectData, value); }
        }

        /// <summary>
        /// The strings must match the property names below exactly. Renaming a property without
        /// changing its string leaves bound views showing stale values.
        /// </summary>
        public void UpdateButtonVisibility()
        {
            FirePropertyChanged("Button5Visibility");
            FirePropertyChanged("Button6Visibility");
            FirePropertyChanged("Button7Visibility");
            FirePropertyChanged("Button8Visibility");
        }


        public Visibility Button5Visibility
        {
            get
            {
                if (ProjectData != null)
                {
                    // Example: Number 6 gives Visible for buttons 5 and 6, and Collapsed for 7 and
                    // 8.
                    return ProjectData.Buttons.Number >= 5 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
        }

        public Visibility Button6Visibility
        {
            get
            {
                if (ProjectData != null)
                {
                    return ProjectData.Buttons.Number >= 6 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
        }

        public Visibility Button7Visibility
        {
            get
            {
                if (ProjectData != null)
                {
                    return ProjectData.Buttons.Number >= 7 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
        }

        public Visibility Button8Visibility
        {
            get
            {
                if (ProjectData != null)
                {
                    // Unlike the other three getters, this one tests equality, so button 8 shows
                    // only when Number is exactly 8.
                    return ProjectData.Buttons.Number == 8 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
        }
    }
}
