using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

using AlmeTro.Infrastructure;


namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    /// <summary>
    /// Special keabord command provider (enter key support).
    /// </summary>
    class ParametersScreenKeyboardCommandProvider : DefaultKeyboardCommandProvider
    {
        GridViewDataControl parentGrid;

        /// <summary>
        /// Initializes a new instance of the ParametersScreenKeyboardCommandProvider class.
        /// </summary>
        /// <param name="grid">The grid.</param>
        public ParametersScreenKeyboardCommandProvider(GridViewDataControl grid)
            : base(grid)
        {
            this.parentGrid = grid;
        }

        /// <summary>
        /// Enter key support.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            List<ICommand> commandList = base.ProvideCommandsForKey(key).ToList();

            if (key == Key.Return)
            { 
                commandList.Clear();
                commandList.Add(RadGridViewCommands.CommitEdit);
            }

            return commandList;
        }       

    }


    /// <summary>
    /// Resource choosing class
    /// </summary>
    public class ParametersScreenCellStyleSelector : StyleSelector
    {
        private Style flashedValueStyle;
        
        /// <summary>
        /// Gets or sets the flashed value style.
        /// </summary>
        /// <value>The flashed value style.</value>
        public Style FlashedValueStyle
        {
            get { return this.flashedValueStyle; }
            set { this.flashedValueStyle = value; }
        }

        private Style differentValueStyle;
        /// <summary>
        /// Gets or sets the different value style.
        /// </summary>
        /// <value>The different value style.</value>
        public Style DifferentValueStyle
        {
            get { return this.differentValueStyle; }
            set { this.differentValueStyle = value; }
        }

        private Style notFlashedValueStyle;
        /// <summary>
        /// Gets or sets the not flashed value style.
        /// </summary>
        /// <value>The not flashed value style.</value>
        public Style NotFlashedValueStyle
        {
            get { return this.notFlashedValueStyle; }
            set { this.notFlashedValueStyle = value; }
        }

        private Style noValueStyle;
        /// <summary>
        /// Gets or sets the no value style.
        /// </summary>
        /// <value>The no value style.</value>
        public Style NoValueStyle
        {
            get { return this.noValueStyle; }
            set { this.noValueStyle = value; }
        }
              
        /// <summary>
        /// SelectStyle override to support dependent row colourings
        /// </summary>
        /// <param name="item">Cell value</param>
        /// <param name="container">Cell object</param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is Parm)
            {
                Parm parmMonitorItem = item as Parm;
                Style normalStyle = ((GridViewCell)container).Style;
                bool isSelected = ((GridViewCell)container).IsSelected;

                if (parmMonitorItem.ECUValue == null)
                {
                    return NoValueStyle;
                }

                string valueECU;
                string valueDefault;

                if (parmMonitorItem.DataType == 8)
                {
                    valueECU = Convert.ToString(double.Parse(parmMonitorItem.ECUValue, System.Globalization.NumberStyles.Float));
                    valueDefault = Convert.ToString(double.Parse(parmMonitorItem.DefaultValue, System.Globalization.NumberStyles.Float));
                }
                else
                {
                    valueECU = parmMonitorItem.ECUValue;
                    valueDefault = parmMonitorItem.DefaultValue;
                }

                if (valueECU != valueDefault)
                {
                    parmMonitorItem.IsFlashed = false;
                    return DifferentValueStyle;
                }
                else
                {
                    if (parmMonitorItem.IsFlashed == true)
                    {
                        return FlashedValueStyle;
                    }
                    else if (parmMonitorItem.IsFlashed == false)
                    {
                        return NotFlashedValueStyle;
                    }
                    else
                    {
                        return normalStyle;
                    }
                }
            }
            else
                return null;
        }
    }




    /// <summary>
    /// Interaction logic for ParametersScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ParametersScreen : UserControl
    {
        bool differenceControlParameters = false;

        /// <summary>
        /// Initializes a new instance of the ParametersScreen class.
        /// </summary>
        public ParametersScreen()
        {
            InitializeComponent();
            this.DataContext = null;

            //  Special keyboard command provider (commit edit when enter key pressed)
            Control.KeyboardCommandProvider = new ParametersScreenKeyboardCommandProvider(Control);
        }


        /// <summary>
        /// Gets this views data context.
        /// </summary>
        [Import]
        private ParametersViewModel ViewModel
        {
            get { return (this.DataContext as ParametersViewModel); }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the Parameters control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Parameters_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewModel.ParametersScreenIsVisible = (bool)e.NewValue;
            ViewModel.ParametersScreenHandler(ViewModel.DeviceInfo.Online);
        }

        /// <summary>
        /// Grouped monitoring: read all groups
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Monitor_GroupRowIsExpandedChanged(object sender, GroupRowEventArgs e)
        {
            ViewModel.ParametersScreenIsVisible = false;
            ViewModel.ParametersScreenHandler(ViewModel.DeviceInfo.Online);

            if (e.Row.IsExpanded == true)
            {
                ViewModel.MonitorGroupedParms.Add((string)e.Row.Group.Key);
            }
            else
            {
                ViewModel.MonitorGroupedParms.Remove((string)e.Row.Group.Key);
            }

            ViewModel.ParametersScreenIsVisible = true;
            ViewModel.ParametersScreenHandler(ViewModel.DeviceInfo.Online);
        }

        private void Monitor_Grouped(object sender, GridViewGroupedEventArgs e)
        {
            if (e.Action.ToString() == "Place")
            {
                ViewModel.MonitorGrouped = true;
            }
            else
            {
                ViewModel.MonitorGrouped = false;
            }
        }

        /// <summary>
        /// Screen changed handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            double scrollViewItemHeight = e.ViewportHeight;
            double itemPos = e.VerticalOffset;
            int endItemIndex = 0;

            if (scrollViewItemHeight < 10000  &&  scrollViewItemHeight > 40)
            {
                if (itemPos > 209)
                {
                    ViewModel.StartIndex = ((int)itemPos - 159) / 25 - 2;
                }
                else
                {
                    ViewModel.StartIndex = 0;
                }


                endItemIndex = ViewModel.StartIndex + (int)scrollViewItemHeight / 24 + 4;

                if (endItemIndex > ViewModel.ProjectData.Monitor_OC.Count)
                {
                    ViewModel.EndIndex = ViewModel.ProjectData.Monitor_OC.Count;
                }
                else
                {
                    ViewModel.EndIndex = endItemIndex;
                }
            }
        }


        /// <summary>
        /// Shows the popup.
        /// </summary>
        private void ShowPopupOffsetClicked1()
        {                      
            if (StandardPopup1.IsOpen == false)
            {
                StandardPopup1.IsOpen = true;
            }
        }


        /// <summary>
        /// Default Button Click event of the popup form
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ClosePopupClicked(object sender, RoutedEventArgs e)
        {
            if (StandardPopup1.IsOpen == true)
            {
                StandardPopup1.IsOpen = false;
            }
        }

        public void VisibleColumn(bool visible)
        {
            Control.Columns["ECUValue"].IsVisible = visible;
        }


        /// <summary>
        /// Mouse doubleclick event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Retain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Abbrechen laufender Hintergrundprozesse (verhindert visuellen Stoppeffekt)
            ViewModel.StopUpdateParameters();
            
            if ((string)((RadGridView)e.Source).CurrentColumn.Header == "Value")
            {
                Parm data = (Parm)Control.SelectedItem;

                if ((object)((RadGridView)e.Source).SelectedItem == (object)data)
                {
                    bool x = true;

                    while (x == true)
                    {
                        ValuePopup pop = new ValuePopup(data);

                        if (pop.ShowDialog() == true)
                        {

                            if (pop.CancelRequest == true)
                            {
                                x = false;
                            }

                            if (pop.AnswerEntered == true)
                            {
                                OnlineData.UpdateControlParameter(pop.output, ViewModel.ModuleCommunication);
                                x = false;
                            }

                        }
                        else
                        {
                            x = false;
                        }
                    }

                    differenceControlParameters = false;

                    foreach (Parm item in ViewModel.ProjectData.Control_OC)
                    {
                        if (item.DefaultValue != item.ECUValue)
                        {
                            differenceControlParameters = true;
                            break;
                        }
                    }

                    if (differenceControlParameters)
                    {
                        VisibleColumn(true);
                    }
                    else
                    {
                        VisibleColumn(false);
                    }
                }
            }
            e.Handled = true;
            // Hintergrundprozess neu starten
            ViewModel.StartUpdateParameters();
        }

    }
}
