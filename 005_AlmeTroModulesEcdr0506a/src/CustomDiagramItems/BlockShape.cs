/*
 * Defines a diagram shape for a block-programming canvas whose pins, content control and edit
 * permissions are all chosen from the text of BlockName. Setting BlockName runs a substring-match
 * chain that writes fixed pin labels through SetValue and swaps a matching user control into
 * Content. Setting CustomText stores the text and, for Input, Output, Monitor and Retain blocks,
 * copies it into shared view models taken from the service locator, keyed by TypeKey. The
 * CustomText and PinName setters read _BlockName, so BlockName has to be set first for them to act
 * on the block's type. The constructor seeds _BlockName with an empty string so those reads work
 * on a fresh shape.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using System.Windows;
using System.Windows.Media;

using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using System.Xml.Linq;
using AlmeTro.Modules.Ecdr0506a;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    /// <summary>
    /// The class carries the Serializable attribute; its state lives partly in plain fields and
    /// partly in dependency properties registered below.
    /// </summary>
    [Serializable]
    public class BlockShape : RadDiagramShape
    {
        /// <summary>
        /// The key is compared with the Name of Monitor and Retain entries. For Input, Output and
        /// Monitor blocks, the digits after that word in the key are parsed as a slot number.
        /// Nothing is checked when it is set.
        /// </summary>
        private string _TypeKey;
        public string TypeKey
        {
            set
            {
                _TypeKey = value;
            }
            get
            {
                return _TypeKey;
            }
        }

        /// <summary>
        /// Registered with an empty-string default. Bindings and direct SetValue calls change the
        /// value without running the CLR setter below, so only code that assigns CustomText
        /// triggers the view-model sync.
        /// </summary>
        public static readonly DependencyProperty CustomTextProperty = DependencyProperty.Register(
        "CustomText", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string CustomText
        {
            set
            {
                // The text is stored first. Each of the independent if blocks below may then also
                // forward it, and several run if BlockName contains more than one of the tested
                // words.
                SetValue(CustomTextProperty, value);

                #region Monitor or Inputs/Outputs

                // For Output blocks, the number after "Output" in TypeKey picks one of four slots
                // on the shared MonitorViewModel. For TypeKey "Output3", IndexOf gives 0, plus 6
                // gives 6, and Substring(6) is "3", so Output_3 gets the text. Numbers outside 1
                // to 4 skip the switch but still reach the Monitor list update.
                if (_BlockName.IndexOf("Output") != -1)
                {
                    MonitorViewModel mvm = ServiceLocator.Current.GetInstance<MonitorViewModel>();

                    int end_index = TypeKey.IndexOf("Output") + "Output".Length;
                    int iOutput_ID = Convert.ToInt32(TypeKey.Substring(end_index));
                    switch (iOutput_ID)
                    {
                        case 1: mvm.Output_1 = value; break;
                        case 2: mvm.Output_2 = value; break;
                        case 3: mvm.Output_3 = value; break;
                        case 4: mvm.Output_4 = value; break;
                    }
                    // The Monitor entry whose Name equals TypeKey gets the same text as its
                    // Comment. A null or empty list, or no matching entry, leaves everything
                    // unchanged.
                    if (mvm.ServiceToolData.Monitor != null && mvm.ServiceToolData.Monitor.Count > 0)
                    {
                        var monitor = mvm.ServiceToolData.Monitor.FirstOrDefault(p => p.Name == TypeKey);
                        if (monitor != null)
                        {
                            if (monitor.Name == TypeKey) monitor.Comment = value;
                        }
                    }
                }
                // Input blocks follow the Output pattern with six slots. TypeKey "Input5" gives an
                // end index of 5 and parses "5", so Input_5 gets the text, and the matching
                // Monitor entry's Comment is updated too.
                if (_BlockName.IndexOf("Input") != -1)
                {
                    MonitorViewModel mvm = ServiceLocator.Current.GetInstance<MonitorViewModel>();

                    int end_index = TypeKey.IndexOf("Input") + "Input".Length;
                    int iOutput_ID = Convert.ToInt32(TypeKey.Substring(end_index));
                    switch (iOutput_ID)
                    {
                        case 1: mvm.Input_1 = value;  break;
                        case 2: mvm.Input_2 = value;  break;
                        case 3: mvm.Input_3 = value;  break;
                        case 4: mvm.Input_4 = value;  break;
                        case 5: mvm.Input_5 = value;  break;
                        case 6: mvm.Input_6 = value;  break;
                    }
                    if (mvm.ServiceToolData.Monitor != null && mvm.ServiceToolData.Monitor.Count > 0)
                    {
                        var monitor = mvm.ServiceToolData.Monitor.FirstOrDefault(p => p.Name == TypeKey);
                        if (monitor != null)
                        {
                            if (monitor.Name == TypeKey) monitor.Comment = value;
                        }
                    }
                }
                // Monitor blocks are skipped when TypeKey is null. Otherwise "Monitor12" gives an
                // end index of 7 and parses "12", so Monitor_12 out of twenty slots gets the text,
                // and the matching Monitor entry's Comment follows.
                if (_BlockName.IndexOf("Monitor") != -1)
                {
                    MonitorViewModel mvm = ServiceLocator.Current.GetInstance<MonitorViewModel>();
                    if (TypeKey != null)
                    {
                        int end_index = TypeKey.IndexOf("Monitor") + "Monitor".Length;
                        int iMonitor_ID = Convert.ToInt32(TypeKey.Substring(end_index));
                        switch (iMonitor_ID)
                        {
                            case 1: mvm.Monitor_1 = value;  break;
                            case 2: mvm.Monitor_2 = value;  break;
                            case 3: mvm.Monitor_3 = value;  break;
                            case 4: mvm.Monitor_4 = value;  break;
                            case 5: mvm.Monitor_5 = value;  break;
                            case 6: mvm.Monitor_6 = value;  break;
                            case 7: mvm.Monitor_7 = value;  break;
                            case 8: mvm.Monitor_8 = value;  break;
                            case 9: mvm.Monitor_9 = value;  break;
                            case 10: mvm.Monitor_10 = value; break;
                            case 11: mvm.Monitor_11 = value; break;
                            case 12: mvm.Monitor_12 = value; break;
                            case 13: mvm.Monitor_13 = value; break;
                            case 14: mvm.Monitor_14 = value; break;
                            case 15: mvm.Monitor_15 = value; break;
                            case 16: mvm.Monitor_16 = value; break;
                            case 17: mvm.Monitor_17 = value; break;
                            case 18: mvm.Monitor_18 = value; break;
                            case 19: mvm.Monitor_19 = value; break;
                            case 20: mvm.Monitor_20 = value; break;
                        }
                        if (mvm.ServiceToolData.Monitor != null && mvm.ServiceToolData.Monitor.Count > 0)
                        {
                            var monitor = mvm.ServiceToolData.Monitor.FirstOrDefault(p => p.Name == TypeKey);
                            if (monitor != null)
                            {
                                if (monitor.Name == TypeKey) monitor.Comment = value;
                            }
                        }
                    }
                }
                // Retain blocks have no numbered slot. The text goes only to the Comment of the
                // Retain entry on ServiceToolViewModel whose Name equals TypeKey.
                if (_BlockName.IndexOf("Retain") != -1)
                {
                    ServiceToolViewModel stvm = ServiceLocator.Current.GetInstance<ServiceToolViewModel>();
                    if(TypeKey != null)
                    {
                        if (stvm.ServiceToolData.Retain != null && stvm.ServiceToolData.Retain.Count > 0)
                        {
                            var retain = stvm.ServiceToolData.Retain.FirstOrDefault(p => p.Name == TypeKey);
                            if (retain != null)
                            {
                                if (retain.Name == TypeKey) retain.Comment = value;
                            }
                        }
                    }
                    
                }

                #endregion
            }
            get
            {
                return (string)GetValue(CustomTextProperty);
            }
        }

        /// <summary>
        /// Plain field-backed text. Unlike CustomText and CommentColor it is not a dependency
        /// property, and setting it has no side effects.
        /// </summary>
        private string _CommentText;
        public string CommentText
        {
            set
            {
                _CommentText = value;
            }
            get
            {
                return _CommentText;
            }
        }

        /// <summary>
        /// Holds the color as a string. The registered default is empty, but the constructor and
        /// the Comment branch of BlockName both set it to "Transparent".
        /// </summary>
        public static readonly DependencyProperty CommentColorProperty = DependencyProperty.Register(
        "CommentColor", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string CommentColor
        {
            set
            {
                SetValue(CommentColorProperty, value);
            }
            get
            {
                return (string)GetValue(CommentColorProperty);
            }
        }

        /// <summary>
        /// Starts as SPN.None from the constructor; nothing in this class reads it afterwards.
        /// </summary>
        private SPN InBlockSelect_SPN_Val;
        public SPN InBlockSelect_SPN
        {
            set
            {
                InBlockSelect_SPN_Val = value;
            }
            get
            {
                return InBlockSelect_SPN_Val;
            }
        }

        private UInt16 _BlockID;
        public UInt16 BlockID
        {
            set
            {
                _BlockID = value;
            }
            get
            {
                return _BlockID;
            }
        }

        /// <summary>
        /// This name decides the block's whole look: its edit permissions, pin labels, size and
        /// content control.
        /// </summary>
        private string _BlockName;
        public string BlockName
        {
            set
            {
                // The name is stored before any test so that the CustomText and PinName setters
                // see it. A null value makes the first IndexOf throw.
                _BlockName = value;

                #region Input/Output or Non Input/Outputs

                //Configures Items
                if (_BlockName.IndexOf("Input") != -1 || _BlockName.IndexOf("Output") != -1 || _BlockName.IndexOf("Supply") != -1 || _BlockName.IndexOf("Ambient") != -1 || _BlockName.IndexOf("Feedback") != -1 || _BlockName.IndexOf("Macro") != -1 || _BlockName.IndexOf("LED") != -1 || _BlockName.IndexOf("Timeout") != -1 || _BlockName.IndexOf("Comment") != -1)
                {
                    // These names block copy, cut and paste. AllowCut is already false from the
                    // constructor. Other names keep whatever permissions they had, since nothing
                    // here turns them back on.
                    AllowCopy = false;
                    AllowCut = false;
                    AllowPaste = false;
                }

                //everything else...


                if (_BlockName.IndexOf("Input") != -1 || _BlockName.IndexOf("J1939 Rx") != -1 || _BlockName.IndexOf("CANopen Rx") != -1 || _BlockName.IndexOf("Variable") != -1 || _BlockName.IndexOf("Retain") != -1 || _BlockName.IndexOf("Feedback") != -1 || _BlockName.IndexOf("Supply") != -1 || _BlockName.IndexOf("Ambient") != -1 || _BlockName.IndexOf("Timeout") != -1 || _BlockName.IndexOf("System Faults") != -1)
                {
                    // The else-if chain picks the first branch whose word appears anywhere in the
                    // name, so order matters: "System Faults" contains "Fault" but lands here,
                    // giving one "Out" pin and InputsG. Labels go through SetValue directly,
                    // bypassing the Macro-only guard in the PinName setters. Labels a branch does
                    // not set keep their earlier values; a PID block renamed to Ramp keeps "Out"
                    // in PinName3.
                    SetValue(PinName0Property, "Out");
                    Content = new InputsG();
                }
                else if (_BlockName.IndexOf("Fault") != -1)
                {
                    // This branch only sees "Fault" names that contain none of the first branch's
                    // words. It uses the same OutputsG control as outputs, with a single "EN"
                    // label.
                    SetValue(PinName0Property, "EN");
                    Content = new OutputsG();
                }
                else if (_BlockName.IndexOf("Output") != -1 || _BlockName.IndexOf("LED") != -1 || _BlockName.IndexOf("Monitor") != -1 || _BlockName.IndexOf("J1939 Tx") != -1 || _BlockName.IndexOf("CANopen Tx") != -1)
                {
                    // Sink-style blocks get a single "In" label and OutputsG; "J1939 Tx" and
                    // "CANopen Tx" land here because the Rx forms were caught by the first branch.
                    SetValue(PinName0Property, "In");
                    Content = new OutputsG();
                }

                else if (_BlockName.IndexOf("Ramp") != -1)
                {
                    // Ramp uses enable, input and output labels on the two-input control, the same
                    // layout Latch uses with "Clk" first.
                    SetValue(PinName0Property, "EN");
                    SetValue(PinName1Property, "In");
                    SetValue(PinName2Property, "Out");
                    Content = new TwoInputsG();
                }
                else if (_BlockName.IndexOf("Write") != -1)
                {
                    // Write has an enable and an input but no output label, matching TwoInNoOutG.
                    SetValue(PinName0Property, "EN");
                    SetValue(PinName1Property, "In");
                    Content = new TwoInNoOutG();
                }

                else if (_BlockName.IndexOf("Macro") != -1)
                {
                    // Macro is the only type that sets all twelve labels, In 1 to In 6 and Out 1
                    // to Out 6, and grows to a height of 160 to fit them. It is also the only type
                    // whose labels can later be renamed through the PinName properties.
                    Height = 160;
                    SetValue(PinName0Property, "In 1");
                    SetValue(PinName1Property, "In 2");
                    SetValue(PinName2Property, "In 3");
                    SetValue(PinName3Property, "In 4");
                    SetValue(PinName4Property, "In 5");
                    SetValue(PinName5Property, "In 6");
                    SetValue(PinName6Property, "Out 1");
                    SetValue(PinName7Property, "Out 2");
                    SetValue(PinName8Property, "Out 3");
                    SetValue(PinName9Property, "Out 4");
                    SetValue(PinName10Property, "Out 5");
                    SetValue(PinName11Property, "Out 6");
                    Content = new MacroG();
                }

                else if (_BlockName.IndexOf("PID") != -1)
                {
                    // PID and Select both use height 80 and ThreeInputsG, with three input labels
                    // in PinName0 to PinName2 and the output in PinName3.
                    Height = 80;
                    SetValue(PinName0Property, "EN");
                    SetValue(PinName1Property, "SetPoint");
                    SetValue(PinName2Property, "Feedback");
                    SetValue(PinName3Property, "Out");
                    Content = new ThreeInputsG();
                }
                else if (_BlockName.IndexOf("Select") != -1)
                {
                    Height = 80;
                    SetValue(PinName0Property, "T/F");
                    SetValue(PinName1Property, "True In");
                    SetValue(PinName2Property, "False In");
                    SetValue(PinName3Property, "Out");
                    Content = new ThreeInputsG();
                }
                else if (_BlockName.IndexOf("Latch") != -1)
                {
                    SetValue(PinName0Property, "Clk");
                    SetValue(PinName1Property, "In");
                    SetValue(PinName2Property, "Out");
                    Content = new TwoInputsG();
                }

                //new operators...
                else if (_BlockName.IndexOf("GT") != -1 || _BlockName.IndexOf("LT") != -1 || _BlockName.IndexOf("GE") != -1 || _BlockName.IndexOf("LE") != -1 || _BlockName.IndexOf("EQ") != -1 || _BlockName.IndexOf("NE") != -1 ||
                    _BlockName.IndexOf("AND") != -1 || _BlockName.IndexOf("OR") != -1 || _BlockName.IndexOf("Add") != -1 || _BlockName.IndexOf("Multiply") != -1 || _BlockName.IndexOf("Subtract") != -1 ||
                    _BlockName.IndexOf("Divide") != -1 || _BlockName.IndexOf("Modulo") != -1 || _BlockName.IndexOf("MIN") != -1 || _BlockName.IndexOf("MAX") != -1 || _BlockName.IndexOf("Shift") != -1 ||
                    _BlockName.IndexOf("Rotate") != -1 || _BlockName.IndexOf("Power") != -1)
                {
                    // The operator words match anywhere in any name that reached this point, so
                    // every earlier branch takes precedence over them. All of them share two
                    // inputs and one output.
                    SetValue(PinName0Property, "In 1");
                    SetValue(PinName1Property, "In 2");
                    SetValue(PinName2Property, "Out");
                    Content = new TwoInputsG();
                }
                else if (_BlockName.IndexOf("Loop") != -1)
                {
                    // Loop reverses the default order, with "Out" in PinName0 and "In" in
                    // PinName1.
                    SetValue(PinName0Property, "Out");
                    SetValue(PinName1Property, "In");
                    Content = new IOBlocks();
                }
                else if (_BlockName.IndexOf("Comment") != -1)
                {
                    // Comment blocks become a resizable 150 by 150 box with a transparent color.
                    // No pin labels are set, so any earlier labels remain.
                    Height = 150;
                    Width = 150;

                    IsResizingEnabled = true;

                    Content = new AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.Comment();
                    CommentColor = "Transparent";
                }
                else
                {
                    // Any name matching no branch, including the empty name, gets the default "In"
                    // and "Out" labels and IOBlocks.
                    SetValue(PinName0Property, "In");
                    SetValue(PinName1Property, "Out");
                    Content = new IOBlocks();
                }

                #endregion
            }
            get
            {
                return _BlockName;
            }
        }

        /// <summary>
        /// Sets _BlockName to an empty string before anything reads it. With that value, the later
        /// CustomText assignment and the PinName setters run IndexOf on an empty string and find no
        /// match. The shape starts at 100 by 64, transparent, not resizable, rotatable or editable,
        /// deletable but not cuttable.
        /// </summary>
        public BlockShape() : base()
        {
            _BlockName = "";

            // All four sides are set to zero and used as the shape's padding.
            Thickness margin = new Thickness();
            margin.Bottom = 0;
            margin.Left = 0;
            margin.Right = 0;
            margin.Top = 0;

            this.IsResizingEnabled = false;
            this.IsRotationEnabled = false;
            this.AllowCut = false;
            this.AllowDelete = true;
            this.IsEditable = false;
            this.Height = 64;
            this.Width = 100;
            this.BorderBrush = Brushes.Transparent;
            this.Background = Brushes.Transparent;
            this.Padding = margin;

            InBlockSelect_SPN = SPN.None;

            // Removes whatever connectors the base shape starts with, leaving the shape with none.
            Connectors.Clear();

            // Because _BlockName is still empty, this only stores the empty string and touches no
            // view model.
            CustomText = "";
            CommentText = "";
            CommentColor = "Transparent";
            // With the shape as its own DataContext, bindings inside the Content controls resolve
            // against properties such as PinName0, CustomText and CommentColor.
            DataContext = this;

            this.X = -1;
            this.Y = -1;
        }
        #region Pin Names

        /// <summary>
        /// All twelve pin labels, PinName0 to PinName11, follow one rule. The CLR setter writes
        /// only when BlockName contains "Macro" and silently ignores the value otherwise. The
        /// BlockName setter writes the fixed labels through SetValue instead.
        /// </summary>
        public static readonly DependencyProperty PinName0Property = DependencyProperty.Register(
        "PinName0", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        /// <summary>
        /// For Macro blocks, PinName0 to PinName5 are inputs In 1 to In 6. For other types,
        /// PinName0 holds the first pin, such as EN, In, Out, Clk or T/F.
        /// </summary>
        public string PinName0
        {
            set
            {
                if (_BlockName.IndexOf("Macro") != -1)
                {
                    SetValue(PinName0Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName0Property);
            }
        }

        public static readonly DependencyProperty PinName1Property = DependencyProperty.Register(
        "PinName1", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName1
        {
            set
            {
                // This test has the same meaning as the != -1 test in PinName0: write only for
                // Macro names.
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName1Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName1Property);
            }
        }

        public static readonly DependencyProperty PinName2Property = DependencyProperty.Register(
        "PinName2", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName2
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName2Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName2Property);
            }
        }

        public static readonly DependencyProperty PinName3Property = DependencyProperty.Register(
        "PinName3", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName3
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName3Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName3Property);
            }
        }

        public static readonly DependencyProperty PinName4Property = DependencyProperty.Register(
        "PinName4", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName4
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName4Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName4Property);
            }
        }

        public static readonly DependencyProperty PinName5Property = DependencyProperty.Register(
        "PinName5", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName5
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName5Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName5Property);
            }
        }

        public static readonly DependencyProperty PinName6Property = DependencyProperty.Register(
        "PinName6", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        /// <summary>
        /// PinName6 to PinName11 hold the Macro outputs Out 1 to Out 6. No other branch of
        /// BlockName sets them.
        /// </summary>
        public string PinName6
        {
            set
            {
                if ((_BlockName.IndexOf("Macro") != -1))
                {
                    SetValue(PinName6Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName6Property);
            }
        }

        public static readonly DependencyProperty PinName7Property = DependencyProperty.Register(
        "PinName7", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName7
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName7Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName7Property);
            }
        }

        public static readonly DependencyProperty PinName8Property = DependencyProperty.Register(
        "PinName8", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName8
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName8Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName8Property);
            }
        }

        public static readonly DependencyProperty PinName9Property = DependencyProperty.Register(
        "PinName9", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName9
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName9Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName9Property);
            }
        }

        public static readonly DependencyProperty PinName10Property = DependencyProperty.Register(
        "PinName10", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName10
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName10Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName10Property);
            }
        }

        /// <summary>
        /// This is the last label slot, and only Macro uses it, as "Out 6".
        /// </summary>
        public static readonly DependencyProperty PinName11Property = DependencyProperty.Register(
        "PinName11", typeof(string), typeof(BlockShape), new PropertyMetadata((string)string.Empty));
        public string PinName11
        {
            set
            {
                if (!(_BlockName.IndexOf("Macro") == -1))
                {
                    SetValue(PinName11Property, value);
                }
            }
            get
            {
                return (string)GetValue(PinName11Property);
            }
        }
        #endregion
    }
}
