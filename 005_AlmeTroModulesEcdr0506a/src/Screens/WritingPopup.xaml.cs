/*
 * WPF window code-behind whose constructor only loads the content defined in its XAML markup.
 */
using System.ComponentModel.Composition;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using AlmeTro.Infrastructure;
using System.Windows.Threading;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
	/// <summary>
	/// Interaction logic for WritingPopup.xaml
	/// </summary>
	public partial class WritingPopup : Window
    {
        public WritingPopup()
        {
            // Must run before any element named in the XAML is touched.
            this.InitializeComponent();
        }
	}
}
