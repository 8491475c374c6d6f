/*
 * Picks a DataTemplate for each block item from the text that the item's ToString returns. Before
 * returning, it also sets that block's zero-based element index on the matching settings control.
 * A static constructor creates a shared instance. The template properties have public setters and
 * are not assigned in this class. Each ...Content property asks the ServiceLocator for its control
 * on every read, so an ele value lands on whichever instance the container returns. Keyword checks
 * run in a fixed order and the first match wins, which matters because one name can contain
 * several keywords.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using AlmeTro.Modules.Ecdr0506a.Screens.Blocks;

    using Microsoft.Practices.ServiceLocation;

    public class TemplateSelector : DataTemplateSelector
    {

        /// <summary>
        /// Backing field for Instance. The static constructor sets it, and the public setter can
        /// replace it.
        /// </summary>
        private static TemplateSelector instance;

		private DataTemplate inputsA;

		private DataTemplate inputsD;

		private DataTemplate canMsg;

		private DataTemplate scalingA;

		private DataTemplate noSettings;

		private DataTemplate timing;

		private DataTemplate timer;

		private DataTemplate ramp;

		private DataTemplate write;

		private DataTemplate constant;

		private DataTemplate pidCtrl;

		private DataTemplate outputs;

		private DataTemplate canTxMsg;

		private DataTemplate math;

		private DataTemplate macros;

		private DataTemplate retain;

		private DataTemplate fault;

		/// <summary>
		/// Runs before the type is first used, so Instance is ready before any binding reads it.
		/// </summary>
		static TemplateSelector()
        {
            Instance = new TemplateSelector();
        }

        public static TemplateSelector Instance { get => instance; set => instance = value; }

        public DataTemplate InputsA { get => inputsA; set => inputsA = value; }
        /// <summary>
        /// Resolved through the service locator on every read. SelectTemplate casts the result to
        /// InputAnalogB to set its element index.
        /// </summary>
        public ContentControl InputsAContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InputAnalogB>();
            }
        }

        public DataTemplate InputsD { get => inputsD; set => inputsD = value; }
        public ContentControl InputsDContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InputDigitalB>();
            }
        }
        
        public DataTemplate CANMsg { get => canMsg; set => canMsg = value; }
        public ContentControl CANMsgContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CAN_RxB>();
            }
        }
        
        public DataTemplate ScalingA { get => scalingA; set => scalingA = value; }
        public ContentControl ScalingAContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ScaleB>();
            }
        }

        public DataTemplate NoSettings { get => noSettings; set => noSettings = value; }
        public ContentControl NoSettingsContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NoSettingsBlock>();
            }
        }
        
        public DataTemplate Timing { get => timing; set => timing = value; }
        public ContentControl TimingContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SequenceB>();
            }
        }
        
        public DataTemplate Timer { get => timer; set => timer = value; }
        public ContentControl TimerContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TimerB>();
            }
        }
        
        public DataTemplate Ramp { get => ramp; set => ramp = value; }
        public ContentControl RampContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RampB>();
            }
        }
        
        public DataTemplate Write { get => write; set => write = value; }
        public ContentControl WriteBContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WriteB>();
            }
        }
        
        public DataTemplate Constant { get => constant; set => constant = value; }
        /// <summary>
        /// ConstantBContent resolves a VariableB control, which SelectTemplate uses for items whose
        /// name contains Variable.
        /// </summary>
        public ContentControl ConstantBContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<VariableB>();
            }
        }
        
        public DataTemplate PidCtrl { get => pidCtrl; set => pidCtrl = value; }
        public ContentControl PidBContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PID_B>();
            }
        }

        public DataTemplate Outputs { get => outputs; set => outputs = value; }
        public ContentControl OutputsContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<OutputB>();
            }
        }
        
        public DataTemplate CANTxMsg { get => canTxMsg; set => canTxMsg = value; }
        public ContentControl CANTxMsgContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CAN_TxB>();
            }
        }
        
        public DataTemplate Math { get => math; set => math = value; }
        public ContentControl MathBContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MathB>();
            }
        }

        public DataTemplate Macros { get => macros; set => macros = value; }
        public ContentControl MacrosContent
        {
            get
            {
                // Resolves MacroSettings, which is the control that SelectTemplate updates for
                // macro items.
                return ServiceLocator.Current.GetInstance<MacroSettings>();
            }
        }

        public DataTemplate Retain { get => retain; set => retain = value; }
        public ContentControl RetainBContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RetainB>();
            }
        }


        public DataTemplate Fault { get => fault; set => fault = value; }
        public ContentControl FaultBContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FaultB>();
            }
        }
        /// <summary>
        /// Returns null for a null item or for a name that matches no keyword. For numbered blocks,
        /// the digits after the keyword go through Convert.ToInt32 and minus one to become a
        /// zero-based index. If nothing numeric follows the keyword, that call throws, so a
        /// numbered name must end with its keyword and digits.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject Content)
        {
            string name;
            int index;
            int start;

            if (item == null)
                return null;

            // All matching works on this text, so an item must render as its keyword followed by a
            // one-based number, such as Timer2.
            name = item.ToString();

            // IndexOf with a string argument is case-sensitive and culture-sensitive. Input is
            // tested first, so a name containing Input never reaches the later branches.
            if (name.IndexOf("Input") != -1)
            {
                start = name.IndexOf("Input") + ("Input").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                // For example, Input3 gives index 2 and the analog template, while Input5 gives
                // index 4 and the digital template. So inputs 1 to 4 are treated as analog.
                if (index < 4)
                {
                    ((InputAnalogB)InputsAContent).ele = index;
                    return this.InputsA; //Inputs
                }
                else
                {
                    ((InputDigitalB)InputsDContent).ele = index;
                    return this.InputsD; //Inputs
                }
            }
            if (name.IndexOf("CANRx") != -1)
            {
                start = name.IndexOf("CANRx") + ("CANRx").Length;
                // For example, CANRx1 sets element 0 on the CAN receive control.
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((CAN_RxB)CANMsgContent).ele = index;
                return this.CANMsg;  //  inputs
            }
            // These keywords return a template without parsing a number, so their names need no
            // trailing digits. Because they are checked early, a name holding one of them never
            // reaches the numbered branches below.
            if ((name.IndexOf("Monitor") != -1) || (name.IndexOf("Feedback") != -1) || (name.IndexOf("Latch") != -1) || (name.IndexOf("Loop") != -1) ||
                (name.IndexOf("Select") != -1) || (name.IndexOf("Boolean") != -1) || (name.IndexOf("Compare") != -1) || (name.IndexOf("Comment") != -1))
            {
                return this.NoSettings;
            }
            if (name.IndexOf("Scale") != -1)
            {
                start = name.IndexOf("Scale") + ("Scale").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((ScaleB)ScalingAContent).ele = index;
                return this.ScalingA;
            }

            // Sequence is checked before Timer, so a name containing both gets the Timing template
            // with a SequenceB control.
            if (name.IndexOf("Sequence") != -1)
            {
                start = name.IndexOf("Sequence") + ("Sequence").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((SequenceB)TimingContent).ele = index;
                return this.Timing;
            }
            if (name.IndexOf("Timer") != -1)
            {
                start = name.IndexOf("Timer") + ("Timer").Length;
                // For example, Timer2 sets element 1 on the TimerB control and returns the Timer
                // template.
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((TimerB)TimerContent).ele = index;
                return this.Timer;
            }
            if (name.IndexOf("Ramp") != -1)
            {
                start = name.IndexOf("Ramp") + ("Ramp").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((RampB)RampContent).ele = index;
                return this.Ramp;
            }
            if (name.IndexOf("Write") != -1)
            {
                start = name.IndexOf("Write") + ("Write").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((WriteB)WriteBContent).ele = index;
                return this.Write;
            }
            if (name.IndexOf("Math") != -1)
            {
                start = name.IndexOf("Math") + ("Math").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((MathB)MathBContent).ele = index;
                return this.Math;
            }
            if (name.IndexOf("Variable") != -1)
            {
                start = name.IndexOf("Variable") + ("Variable").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((VariableB)ConstantBContent).ele = index;
                return this.Constant;
            }
            if (name.IndexOf("Retain") != -1)
            {
                start = name.IndexOf("Retain") + ("Retain").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((RetainB)RetainBContent).ele = index;
                return this.Retain;
            }
            // The check is case-sensitive, and any name containing In or Out anywhere is skipped.
            // Such names fall through to the later checks and return null unless a later keyword
            // matches.
            if ((name.IndexOf("Macro") != -1) && (name.IndexOf("In") == -1) && (name.IndexOf("Out") == -1))
            {
                start = name.IndexOf("Macro") + ("Macro").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((MacroSettings)MacrosContent).ele = index;
                return this.Macros;
            }
            if (name.IndexOf("PID") != -1)
            {
                start = name.IndexOf("PID") + ("PID").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((PID_B)PidBContent).ele = index;
                return this.PidCtrl;
            }
            // CANTx is only reached when none of the earlier keywords appear in the name. For
            // example, CANTx3 sets element 2 on the CAN transmit control.
            if (name.IndexOf("CANTx") != -1)
            {
                start = name.IndexOf("CANTx") + ("CANTx").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((CAN_TxB)CANTxMsgContent).ele = index;
                return this.CANTxMsg; //Outputs
            }
            // Fault is tested before Output, so a name containing both gets the fault template.
            if (name.IndexOf("Fault") != -1)
            {
                start = name.IndexOf("Fault") + ("Fault").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                ((FaultB)FaultBContent).ele = index;
                return this.Fault;
            }
            // Output comes last. Output1 to Output5 (indexes 0 to 4) set the output control's
            // element and get the output template. Output6 and higher get the no-settings template
            // and change no control.
            if (name.IndexOf("Output") != -1)
            {
                start = name.IndexOf("Output") + ("Output").Length;
                index = Convert.ToInt32(name.Substring(start)) - 1;
                if (index < 5)
                {
                    ((OutputB)OutputsContent).ele = index;
                    return this.Outputs;
                }
                else
                    return this.NoSettings;
            }

            // No keyword matched, so this selector supplies no template for the item.
            return null;
        }
    }
}
