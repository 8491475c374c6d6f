/*
 * Code-behind for a modal key prompt: OK or Cancel sets one public flag and closes the window
 * through DialogResult, and the caller then reads the flags and Answer.
 */
using System.Windows;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
	/// <summary>
	/// Interaction logic for SecurityPopup.xaml
	/// </summary>
	public partial class SecurityPopup : Window
	{
		public SecurityPopup()
		{
			InitializeComponent();
		}

		//---Publicly exposed variables
		public bool AnswerEntered = false;
		public bool CancelRequest = false;

		//---Publicly exposed properties
		public string Answer
		{
			get { return SKey.Password; }
		}

		//---Internal Events
		private void btnDialogOk_Click(object sender, RoutedEventArgs e)
		{
			AnswerEntered = true;
			DialogResult = true;
		}

		private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
		{
			CancelRequest = true;
			// Cancel also sets DialogResult to true, so callers must check CancelRequest, not the
			// ShowDialog result, to tell the two buttons apart.
			DialogResult = true;
		}

		/// <summary>
		/// Runs after the first render, so focus lands in the key box ready for typing.
		/// </summary>
		private void Window_ContentRendered(object sender, System.EventArgs e)
		{
			SKey.SelectAll();
			SKey.Focus();
			Activate();			
		}
	}
}
