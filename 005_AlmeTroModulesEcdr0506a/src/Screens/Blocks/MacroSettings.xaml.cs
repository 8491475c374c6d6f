/*
 * Shows and edits the twelve pin names of one macro block picked by ele, and opens that macro's
 * own diagram screen. The shared MacroSettings control forwards ele to its imported
 * MacroSettingsViewModel, whose setter raises change notices for Pin0 to Pin11 so bindings re-read
 * them. Each pin getter scans the diagram for the macro shape whose block ID low byte equals ele,
 * and each setter writes the name both to that macro's PinText entry and to the shape.
 * StartDiagramEdit resolves the macro screen by type name, refreshes pin text and selects it in
 * the navigation pane.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using DmcLib;
using Microsoft.Practices.Prism.MefExtensions;
using DmcLib.Wpf.Commands;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Diagrams.Core;
using AlmeTro.Modules.Ecdr0506a.Enums;


namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class MacroSettings : UserControl
    {
        /// <summary>
        /// Pass-through to the view model, usable only after MEF has imported it, since the
        /// constructor leaves DataContext null.
        /// </summary>
        public int ele
        {
            get
            {
                return ViewModel.ele;
            }
            set
            {
                ViewModel.ele = value;
            }
        }

        public MacroSettings()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        /// <summary>
        /// MEF fills this private import after the constructor runs; the setter makes the view
        /// model the DataContext, and the getter returns null until then or if DataContext holds
        /// another type.
        /// </summary>
        [Import]
        private MacroSettingsViewModel ViewModel
        {
            get { return this.DataContext as MacroSettingsViewModel; }
            set { this.DataContext = value; }
        }
    }

    /// <summary>
    /// View model for one macro's settings: ele picks the macro, 0 to 50, and 255 marks that none
    /// is chosen.
    /// </summary>
    [Export]
    public class MacroSettingsViewModel : InformationViewModel
    {
        /// <summary>
        /// Starts at 255, the same value the setter stores for any out-of-range index, so no macro
        /// is chosen until ele is set.
        /// </summary>
        private int _ele = 255;
        /// <summary>
        /// Valid element indices are 0 through _MaxElements - 1, that is 0 to 50.
        /// </summary>
        private readonly int _MaxElements = 51;
        /// <summary>
        /// EditDiagram replaces the single # with the one-based macro number to form an
        /// assembly-qualified type name.
        /// </summary>
        private string MacroNameTemplate = "AlmeTro.Modules.Ecdr0506a.Screens.Workspace.Macro#DiagramScreen, AlmeTro.Modules.Ecdr0506a001";

        public int ele
        {
            get { return _ele; }
            set
            {
                // For example 7 is kept as is, while -1 or 51 becomes 255.
                if (value < 0 || value > _MaxElements - 1)
                    value = 255;  // If not a valid gee then this will keep the paln of unassigned blocks in its current state
                // The index is stored before the notices because each PinN getter reads _ele
                // through MacroShape, so the bindings refreshed below see the newly chosen macro.
                _ele = value;

                // Update all the pins
                //
                FirePropertyChanged("Pin0");
                FirePropertyChanged("Pin1");
                FirePropertyChanged("Pin2");
                FirePropertyChanged("Pin3");
                FirePropertyChanged("Pin4");
                FirePropertyChanged("Pin5");
                FirePropertyChanged("Pin6");
                FirePropertyChanged("Pin7");
                FirePropertyChanged("Pin8");
                FirePropertyChanged("Pin9");
                FirePropertyChanged("Pin10");
                FirePropertyChanged("Pin11");
            }
        }

        public MacroSettingsViewModel()
        {
            // The command ignores its parameter and runs EditDiagram for whatever ele holds when
            // it fires.
            StartDiagramEdit = new RelayCommand(o => EditDiagram());
        }

        private void EditDiagram()
        {
            // Macros are numbered from one here, so ele 4 yields the Macro5DiagramScreen type
            // name.
            string fullMacroName = MacroNameTemplate.Replace("#", (ele + 1).ToString());
            Type treeItem = Type.GetType(fullMacroName);

            // Get the instance of the selected macro and set the navigation pane
            //
            object o = ServiceLocator.Current.GetInstance(treeItem);

            RadDiagramViewModel radDiagramVM;

            // The diagram view model and navigation pane are touched only when the macro screen
            // was resolved; otherwise the command does nothing more.
            if (o != null)
            {
                radDiagramVM = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                if (radDiagramVM != null)
                {
                    // Passes the same one-based macro number used to build the type name.
                    radDiagramVM.UpdatePinText(ele + 1);
                }

                NavigationPane navPane = ServiceLocator.Current.GetInstance<NavigationPane>();
                if (navPane != null)
                {
                    // Makes the resolved macro screen the navigation pane's selected pane.
                    if (o != null) (navPane.DataContext as NavigationPaneViewModel).SelectedPane = (UserControl)o;
                }
            }
        }

        /// <summary>
        /// Resolved from the service locator on every access rather than held in a field.
        /// </summary>
        private RadDiagramScreen DiagramContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RadDiagramScreen>();
            }
        }

        /// <summary>
        /// Scans every shape in the diagram; a shape matches when it is a BlockShape whose
        /// BlockName contains Macro and whose BlockID low byte equals _ele, so ID 0x0203 gives 3
        /// and matches ele 3. The loop does not stop at a match, so with several matches the last
        /// one wins, and null comes back when none match.
        /// </summary>
        private BlockShape MacroShape
        {
            get
            {

                BlockShape mBlock = null;

                // Find the macro block - which will be a macro and it's block ID will have the element number
                //
                foreach (IShape s in this.DiagramContent.diagram.Shapes)
                {
                    if (s is BlockShape)
                    {
                        if (((BlockShape)s).BlockName.IndexOf("Macro") != -1)
                        {
                            if ((((BlockShape)s).BlockID & 0xff) == this._ele)
                                mBlock = s as BlockShape;
                        }
                    }
                }

                return mBlock;
            }
        }

        /// <summary>
        /// Holds only the result of the latest MacroShape lookup; every pin accessor refreshes it
        /// before use.
        /// </summary>
        private BlockShape _MacroShape = null;

        /// <summary>
        /// Reads as an empty string when no macro shape matches the current element.
        /// </summary>
        public string Pin0
        {
            get
            {
                // Each read runs the full diagram scan, so the twelve notices from the ele setter
                // cause twelve scans.
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName0;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12));
                // Each macro owns twelve consecutive InputBlockSelect entries starting at
                // ConnectorBlock1, so pin n of element e is ConnectorBlock1 + e * 12 + n.
                PinText pText = GetAndMonitorPinText(selector, "Pin0");
                // The PinText entry is written first and the shape second; each step is skipped on
                // its own when its target is not found.
                if (pText != null)
                    pText.DefaultValue = value;

                // Looks the shape up again rather than reusing _MacroShape from an earlier read,
                // since ele may have changed in between.
                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName0 = value; 
            }
        }

        public string Pin1
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName1;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 1));
                PinText pText = GetAndMonitorPinText(selector, "Pin1");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName1 = value; 
            }
        }

        public string Pin2
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName2;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 2));
                PinText pText = GetAndMonitorPinText(selector, "Pin2");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName2 = value; 
            }
        }

        public string Pin3
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName3;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 3));
                PinText pText = GetAndMonitorPinText(selector, "Pin3");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName3 = value; 
            }
        }

        public string Pin4
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName4;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 4));
                PinText pText = GetAndMonitorPinText(selector, "Pin4");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName4 = value; 
            }
        }

        public string Pin5
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName5;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 5));
                // For element 2 this is ConnectorBlock1 + 2 * 12 + 5, that is ConnectorBlock1 +
                // 29.
                PinText pText = GetAndMonitorPinText(selector, "Pin5");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName5 = value; 
            }
        }

        public string Pin6
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName6;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 6));
                PinText pText = GetAndMonitorPinText(selector, "Pin6");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName6 = value; 
            }
        }

        public string Pin7
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName7;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 7));
                PinText pText = GetAndMonitorPinText(selector, "Pin7");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName7 = value; 
            }
        }

        public string Pin8
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName8;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 8));
                PinText pText = GetAndMonitorPinText(selector, "Pin8");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName8 = value; 
            }
        }

        public string Pin9
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName9;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 9));
                PinText pText = GetAndMonitorPinText(selector, "Pin9");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName9 = value; 
            }
        }

        public string Pin10
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName10;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 10));
                PinText pText = GetAndMonitorPinText(selector, "Pin10");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName10 = value; 
            }
        }

        public string Pin11
        {
            get
            {
                _MacroShape = this.MacroShape;
                if (_MacroShape == null)
                    return "";
                else
                    return (_MacroShape).PinName11;
            }
            set 
            {
                // Look for overwrite warning first
                //
                InputBlockSelect selector = (InputBlockSelect)(((int)InputBlockSelect.ConnectorBlock1) + (_ele * 12 + 11));
                // Pin11 is the last of the twelve slots, ConnectorBlock1 + e * 12 + 11, directly
                // before the next element's Pin0 entry.
                PinText pText = GetAndMonitorPinText(selector, "Pin11");
                if (pText != null)
                    pText.DefaultValue = value;

                _MacroShape = this.MacroShape;
                if (_MacroShape != null)
                    (_MacroShape).PinName11 = value; 
            }
        }

        /// <summary>
        /// Set once in the constructor to a command that runs EditDiagram.
        /// </summary>
        public ICommand StartDiagramEdit { get; private set; }
    }
}
