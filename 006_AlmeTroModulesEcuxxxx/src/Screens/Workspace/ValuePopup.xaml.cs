/*
 * A modal window for entering one parameter value within the limits of an XmlSerializer.Parm. The
 * constructor picks a parsing mode from DataType, builds the Description and Bounds texts and
 * pre-fills the box with the default value. OK validates the text and, when it passes, writes it
 * to output.DefaultValue. Callers read AnswerEntered and CancelRequest to tell the outcomes apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for ValuePopup.xaml
    /// </summary>
    public partial class ValuePopup : Window
    {

        public decimal LowLimit;
        public decimal HighLimit;

        private double D_LowLimit;
        private double D_HighLimit;

        /// <summary>
        /// A value of 9 means free text with no limit check, and 8 means a double checked against
        /// D_LowLimit and D_HighLimit. Any other value means a decimal checked against LowLimit and
        /// HighLimit.
        /// </summary>
        public int dataType;

        public XmlSerializer.Parm output;
        public bool AnswerEntered = false;
        public bool CancelRequest = false;


        public ValuePopup(AlmeTro.Modules.Ecuxxxx.XmlSerializer.Parm input)
        {
            this.DataContext = this;

            dataType = input.DataType;

            if (dataType == 9)
            {
                LowLimit = 0;
                HighLimit = 0;
            }
            else if (dataType == 8)
            {
                // Parsing uses the current culture. A limit string that is not a number throws
                // here, before the window is shown.
                D_LowLimit = Double.Parse(input.LowLimit, System.Globalization.NumberStyles.Float);
                D_HighLimit = Double.Parse(input.HighLimit, System.Globalization.NumberStyles.Float);
            }
            else
            {
                LowLimit = Convert.ToDecimal(input.LowLimit);
                HighLimit = Convert.ToDecimal(input.HighLimit);
            }

            // Bounds and Description raise no change notification, so they are filled before
            // InitializeComponent creates the bound controls.
            Description = input.Name;
            Bounds = "( " + input.LowLimit + " ... " + input.HighLimit + " )";
            InitializeComponent();
            output = input;
            Value.Text = input.DefaultValue;
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            if (dataType == 9)
            {
                AnswerEntered = true;
                DialogResult = true;
                output.DefaultValue = Value.Text;
            }
            else
            {
                decimal TempValue;

                if (dataType == 8)
                {
                    double D_TempValue;
                    if (Double.TryParse(Value.Text, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.CurrentInfo, out D_TempValue)
                        && (D_TempValue >= D_LowLimit) && (D_TempValue <= D_HighLimit))
                    {
                        AnswerEntered = true;
                        DialogResult = true;
                        // Accepted doubles are stored in exponent form with five decimals; in
                        // en-US culture, 12.5 becomes "1.25000e+001".
                        output.DefaultValue = D_TempValue.ToString("e5");
                        return;
                    }
                }
                else
                {
                    if (Decimal.TryParse(Value.Text, out TempValue))
                    {
                        if ((TempValue >= LowLimit) && (TempValue <= HighLimit))
                        {
                            AnswerEntered = true;
                            DialogResult = true;
                            output.DefaultValue = Value.Text;
                            return;
                        }
                    }
                }
                // Reached when parsing fails or the value is out of range. The window closes with
                // AnswerEntered still false, and the text is not stored.
                Close();
            }
        }

        private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelRequest = true;
            // Setting DialogResult to true closes the dialog with the same result as OK, so only
            // CancelRequest marks a cancel.
            DialogResult = true;
        }

        public string Bounds
        {
            get { return _Bounds; }
            set { _Bounds = value; }
        }
        private string _Bounds;

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        private string _Description;

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Selecting the pre-filled default lets the first keystroke replace it.
            Value.SelectAll();
            Value.Focus();
        }

    }
}
