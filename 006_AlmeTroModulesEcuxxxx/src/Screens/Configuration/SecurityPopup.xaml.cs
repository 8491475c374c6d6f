/*
 * Modal dialog that collects a user name and password. Both buttons close it by setting
 * DialogResult to true, so callers tell OK from Cancel through the AnswerEntered and CancelRequest
 * flags and read the typed values from Answer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    /// <summary>
    /// Interaction logic for SecurityPopup.xaml
    /// </summary>
    public partial class SecurityPopup : Window
    {
        public bool AnswerEntered = false;
        public bool CancelRequest = false;

        public SecurityPopup()
        {
            InitializeComponent();
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            AnswerEntered = true;
            this.DialogResult = true;
        }

        private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelRequest = true;
            this.DialogResult = true;
        }

        /// <summary>
        /// Once the window has rendered, any text already in the user box is selected and focused,
        /// so typing replaces it.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            user.SelectAll();
            user.Focus();
        }

        /// <summary>
        /// Builds a new Entry on every read from the current text of both boxes.
        /// </summary>
        public Entry Answer
        {
            get
            {
                return new Entry
                {
                    User = user.Text,
                    Password = password.Password
                };
            }
        }

    }
}
