/*
 * Tests the Ecdr0506a block panes by driving their view models directly and reading the results
 * back from the project's parameter list. The constructor gives each test a fresh project and
 * service tool. A pane is built for one block instance with ele set by reflection, its properties
 * are set, and parameters are looked up by SPN plus an offset that selects the instance. Refused
 * then checks that a bad value throws ArgumentException, and the asserts after it check that the
 * earlier value survived.
 */
using System;
using System.Linq;
using System.Reflection;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Blocks;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The block settings panes of the Ecdr0506a diagram: each pane's view model, given the block's
    /// instance (<c>ele</c>) as the template selector hands it on, writes the block's parameters into
    /// a new project. The views themselves (and the macro pins and block text, which live on the
    /// diagram's WPF shapes) run only in the WPF build.
    /// </summary>
    public class Ecdr0506aBlockTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so these objects and their
        /// parameter values never carry over from one test to the next.
        /// </summary>
        private readonly Ecdr0506aProject project = new Ecdr0506aProject();
        private readonly Ecdr0506aServiceTool serviceTool = new Ecdr0506aServiceTool();

        public Ecdr0506aBlockTests()
        {
            // As the module's new-project command makes them.
            serviceTool.CreateNewServiceTool();
            project.CreateNewProject();
        }

        /// <summary>
        /// Finds the first Control parameter whose Spn equals the enum value plus offset and
        /// returns its DefaultValue. First throws if nothing matches, so a wrong offset fails the
        /// test instead of reading another value.
        /// </summary>
        private decimal Parm(SPN spn, int offset = 0)
        {
            return project.Control.First(p => p.Spn == (uint)spn + offset).DefaultValue;
        }

        /// <summary>
        /// The data objects are set through the initializer, then ele through reflection by its
        /// exact name, as the template selector hands it on.
        /// </summary>
        private T Pane<T>(int ele) where T : Ecdr0506aWorkspaceBaseViewModel, new()
        {
            var pane = new T { ProjectData = project, ServiceToolData = serviceTool };
            typeof(T).GetProperty("ele").SetValue(pane, ele);
            return pane;
        }

        /// <summary>
        /// A setter called through PropertyInfo.SetValue throws TargetInvocationException wrapping
        /// the real exception, so that case is unwrapped. A setter called directly throws
        /// ArgumentException itself, and the ?? e fallback covers it.
        /// </summary>
        private static void Refused(Action write)
        {
            Exception e = Assert.ThrowsAny<Exception>(write);
            Assert.IsType<ArgumentException>((e as TargetInvocationException)?.InnerException ?? e);
        }

        /// <summary>
        /// Each row gives the pane, ele, property, value, instance 1's SPN, the SPN distance to
        /// this instance's parameter, the number expected there, and a value that must be refused
        /// (null skips that check). For example, Ramp ele 2 writes 500 ten SPNs past
        /// RampBlock1RampUp, and 70000 is refused.
        /// </summary>
        [Theory]
        [InlineData(typeof(RampBViewModel), 2, "RampRampUp", 500, SPN.RampBlock1RampUp, 10, 500, 70000)]
        [InlineData(typeof(VariableBViewModel), 3, "Constant_Value", 1234, SPN.VariableBlock1Value, 6, 1234, -1)]
        [InlineData(typeof(PID_BViewModel), 1, "ProportionalGain", 250, SPN.PIDBlock1_P, 11, 250, -1)]
        [InlineData(typeof(WriteBViewModel), 4, "Var_ID", 12, SPN.WriteBlock1_VarIndex, 16, 12, 128)]
        [InlineData(typeof(MathBViewModel), 4, "LimitOutput", true, SPN.MathBlock1LimitOutput, 20, 1, null)]
        public void SingleValuePanesWriteTheirBlocksParameter(Type pane, int ele, string property, object value, SPN first, int offset, int stored, object refused)
        {
            // Built through Activator because the pane type is a row argument. Only ProjectData is
            // set here.
            var vm = (Ecdr0506aWorkspaceBaseViewModel)Activator.CreateInstance(pane);
            vm.ProjectData = project;
            pane.GetProperty("ele").SetValue(vm, ele);
            PropertyInfo prop = pane.GetProperty(property);
            // Read before the write so that the later check compares instance 1 with its own
            // default.
            decimal firstBefore = Parm(first);

            // ChangeType turns the row's int or bool into the property's type. The Math row's true
            // is expected to be stored as 1.
            prop.SetValue(vm, Convert.ChangeType(value, prop.PropertyType));

            Assert.Equal(stored, Parm(first, offset));
            Assert.Equal(firstBefore, Parm(first));         // instance 1 untouched
            if (refused != null)
            {
                Refused(() => prop.SetValue(vm, Convert.ChangeType(refused, prop.PropertyType)));
                Assert.Equal(stored, Parm(first, offset));
            }
        }

        [Fact]
        public void RetainPaneWritesTheValueAndTheServiceToolEntryOfItsBlock()
        {
            var retain = Pane<RetainBViewModel>(2);
            var serviceToolView = new ServiceToolViewModel { ProjectData = project, ServiceToolData = serviceTool };
            serviceToolView.AddSTBlock((uint)InputBlockSelect.RetainBlock1 + 2, "");   // the block dropped on the diagram

            // For ele 2, the value lands 4 SPNs past RetainBlock1Value and in the service tool's
            // Retain entry with Index 3.
            retain.Restore_Value = 300;

            Assert.Equal(300, Parm(SPN.RetainBlock1Value, 4));
            Assert.Equal(300, serviceTool.Retain.Single(b => b.Index == 3).DefaultValue);
            // A direct assignment, so Refused takes the unwrapped path.
            Refused(() => retain.Restore_Value = -1);
            Assert.Equal(300, Parm(SPN.RetainBlock1Value, 4));
        }

        [Fact]
        public void TimerPaneKeepsOperationAndOutputInOneWordAndSplitsTheTimeout()
        {
            var timer = Pane<TimerBViewModel>(1);

            timer.TimerOp = (int)TimerOperations.TP;
            timer.TimerOut = (int)TimerOutput.ET;
            // 100000 is 0x186A0, which the asserts split into a low word of 0x86A0 and a high word
            // of 1.
            timer.Timeout = 100000;

            Assert.Equal(0x0102, Parm(SPN.TimerBlock1Function, 5));
            Assert.Equal(0x86A0, Parm(SPN.TimerBlock1Timeout_Low, 5));
            Assert.Equal(1, Parm(SPN.TimerBlock1Timeout_High, 5));
            timer.TimerOp = (int)TimerOperations.TOF;      // a new operation starts on the Q output
            Assert.Equal(0x0001, Parm(SPN.TimerBlock1Function, 5));
            // TimerOp 4 is refused, and the function word keeps 0x0001.
            Refused(() => timer.TimerOp = 4);
            Assert.Equal(0x0001, Parm(SPN.TimerBlock1Function, 5));
        }

        [Fact]
        public void FaultPaneSpreadsTheSpnOverTwoWordsBesideTheFmi()
        {
            var fault = Pane<FaultBViewModel>(1);

            fault.isProprietary = true;
            fault._SPN_ = 520200;                           // 0x7F008
            fault._FMI_ = 3;

            // 520200 is 0x7F008. Its low byte 0x08 sits above FMI 3 in the FMI word (0x0803), and
            // the remaining bits 0x7F0 (0x7F008 >> 8) fill the SPN word. The getter reassembles
            // 520200 from the two words.
            Assert.Equal(0x0803, Parm(SPN.FaultBlock1FMI, 4));
            Assert.Equal(0x07F0, Parm(SPN.FaultBlock1SPN, 4));
            Assert.Equal(520200, fault._SPN_);
            // An FMI of 32 is refused, one past the 5-bit range of 0 to 31.
            Refused(() => fault._FMI_ = 32);
            fault.isProprietary = false;                    // back to a standard SPN, 0-4100
            Refused(() => fault._SPN_ = 5000);
            Assert.Equal(29, fault._SPN_);
        }

        [Fact]
        public void AnalogInputPaneWritesTheModeWithItsErrorRangeAndTheSwitchBias()
        {
            var input = Pane<InputAnalogBViewModel>(2);

            input.Input__Mode = (int)AnalogInputType.ZeroToTenVolts;
            // For ele 2 the mode sits 2 SPNs past Input1's and the error maximum 4 past
            // Input1ErrorMax. Choosing 0-10 V sets the maximum to 10000.
            Assert.Equal(2, Parm(SPN.Input1ConfigurationMode, 2));
            Assert.Equal(10000, Parm(SPN.Input1ErrorMax, 4));
            input.Input__ErrorMaximum = 9500;
            Assert.Equal(9500, Parm(SPN.Input1ErrorMax, 4));
            // 10001 exceeds the 10000 set by the mode, so it is refused and 9500 stays.
            Refused(() => input.Input__ErrorMaximum = 10001);
            Assert.Equal(9500, Parm(SPN.Input1ErrorMax, 4));

            input.Input__Mode = (int)AnalogInputType.DigitalInput;
            input.PullUp__Checked = true;
            Assert.Equal((int)InputConfigurationMode.DigitalInputPullUp, Parm(SPN.Input1ConfigurationMode, 2));
            // Switching to a digital input with pull-up replaces the mode and sets the error
            // maximum to 2.
            Assert.Equal(2, Parm(SPN.Input1ErrorMax, 4));
        }

        [Fact]
        public void DigitalInputPaneKeepsItsBiasAcrossModesAndScalesPwmLimits()
        {
            var input = Pane<InputDigitalBViewModel>(4);       // Input 5
            input.Input__Mode = (int)DigitalInputType.DigitalInput;
            input.PullUp__Checked = true;
            // Input 5 has its own mode SPN, so no offset is needed here.
            Assert.Equal((int)InputConfigurationMode.DigitalInputPullUp, Parm(SPN.Input5ConfigurationMode));

            input.Input__Mode = (int)DigitalInputType.PwmInput;
            // The pull-up choice carries over between modes: with pull-up, PWM and frequency
            // become their Sinking variants, and with pull-down, PWM becomes Sourcing.
            Assert.Equal((int)InputConfigurationMode.PwmInputSinking, Parm(SPN.Input5ConfigurationMode));
            Assert.True(input.PullUp__Checked);
            input.Input__Mode = (int)DigitalInputType.FrequencyInput;
            Assert.Equal((int)InputConfigurationMode.FrequencyInputSinking, Parm(SPN.Input5ConfigurationMode));
            input.PullDown__Checked = true;
            input.Input__Mode = (int)DigitalInputType.PwmInput;
            Assert.Equal((int)InputConfigurationMode.PwmInputSourcing, Parm(SPN.Input5ConfigurationMode));
            Assert.False(input.PullUp__Checked);

            input.Input__ErrorMaximum = 50;                 // PWM limits are kept in tenths
            // 50 is stored as 500, 8 SPNs past Input1ErrorMax. 101 is refused and the pane still
            // reads 50.
            Assert.Equal(500, Parm(SPN.Input1ErrorMax, 8));
            Refused(() => input.Input__ErrorMaximum = 101);
            Assert.Equal(50, input.Input__ErrorMaximum);
            input.Input__ErrorMinimum = 20;                 // below the maximum, both in tenths
            Assert.Equal(200, Parm(SPN.Input1ErrorMin, 8));
            // 10 is below the minimum of 20 just set, so it is refused.
            Refused(() => input.Input__ErrorMaximum = 10);  // not below the minimum
        }

        [Fact]
        public void OutputPaneWritesItsOwnFrequencyAndPidAndOutputFiveTouchesNoOtherOutput()
        {
            var output = Pane<OutputBViewModel>(0);
            output.OutputFrequency = 300;
            output.CustomPID = true;
            output.Proportional = 0.5;
            output.Integral = 0.02;

            Assert.Equal(300, Parm(SPN.Output1Frequency));
            // Turning on CustomPID is expected to store PWM mode 2. P 0.5 and I 0.02 are scaled by
            // 10000 to 5000 and 200.
            Assert.Equal(2, Parm(SPN.Output1PwmMode));
            Assert.Equal(5000, Parm(SPN.Output1PID_P));
            Assert.Equal(200, Parm(SPN.Output1PID_I));
            // P 1.5 and a frequency of 401 are both refused.
            Refused(() => output.Proportional = 1.5);
            Refused(() => output.OutputFrequency = 401);

            var output5 = Pane<OutputBViewModel>(4);
            output5.OutputLoadResistance = 20;
            output5.Proportional = 0.25;
            output5.Integral = 0.25;
            Assert.Equal(20, Parm(SPN.Output5Resistance));
            Assert.Equal(0, output5.Proportional);
            Assert.Equal(200, Parm(SPN.Output1PID_I));
        }

        [Fact]
        public void CanReceivePaneWritesTheJ1939MessageAndTheSourceAddressFilter()
        {
            var rx = Pane<CAN_RxBViewModel>(1);
            rx.Enable = 1;
            rx.ID = 0xFEF1;                                 // PDU2: the ID is the PGN
            rx.DataLength = 8;
            rx.StartBit = 56;
            rx.TimeOut = 500;

            Assert.Equal(0xFEF1, Parm(SPN.CANRx1ID, 6));
            Assert.Equal(56, Parm(SPN.CANRx1StartBit, 6));
            Assert.Equal(8, Parm(SPN.CANRx1DataLength, 6));
            Assert.Equal(500, Parm(SPN.CANRx1Timeout, 6));
            // 0xFEF1 was accepted, but 0x1234 is refused. StartBit 57 is refused, while 56 with
            // length 8 was accepted.
            Refused(() => rx.ID = 0x1234);
            Refused(() => rx.StartBit = 57);

            rx.FilterSA = true;
            rx.SA_Val = 0x21;
            // Turning on the source-address filter raises the enable value from 1 to 3 in the low
            // byte and puts SA 0x21 in the high byte.
            Assert.Equal(0x2103, Parm(SPN.CANRx1Enable, 6));
            Assert.Equal(3, rx.Enable);
            Refused(() => rx.SA_Val = 255);
        }

        [Fact]
        public void CanTransmitPaneBuildsTheCanOpenPdoFromTheNodeId()
        {
            // The CAN TX ID is built from this node id.
            project.Control.First(p => p.Spn == (uint)SPN.CanOpenNodeID).DefaultValue = 5;
            var tx = Pane<CAN_TxBViewModel>(2);
            tx.Enable = 2;

            tx.EcdrPDO = 0x280;

            Assert.Equal(2, Parm(SPN.CAN_TxBlock1Enable, 14));
            // 0x280 plus node 5 gives the stored 0x285, while EcdrPDO reads back the base 0x280. A
            // raw ID of 0x100 is refused and 0x285 stays.
            Assert.Equal(0x285, Parm(SPN.CAN_TxBlock1ID, 14));
            Assert.Equal(0x280, tx.EcdrPDO);
            Refused(() => tx.ID = 0x100);
            Assert.Equal(0x285, Parm(SPN.CAN_TxBlock1ID, 14));
        }

        [Fact]
        public void ScalePanePresetWritesTheCurve()
        {
            var scale = Pane<ScaleBViewModel>(2);

            scale.SingleOutputSingleSlope();

            // The preset fills 12 consecutive parameters starting 28 SPNs past instance 1's
            // SignalMin. The seventh value, 9000, is the SignalMax that the later assert reads.
            Assert.Equal(new decimal[] { 1000, 2000, 2000, 2000, 2000, 8000, 9000, 200, 200, 200, 200, 1200 },
                Enumerable.Range(0, 12).Select(i => Parm(SPN.ScaleBlock1SignalMin, 28 + i)));
            Assert.Equal(0, scale.BreakpointCount);
            // The preset leaves zero breakpoints, and 4 is refused, as is a SignalMax of 70000.
            Refused(() => scale.BreakpointCount = 4);
            Refused(() => scale.SignalMax = 70000);
            Assert.Equal(9000, Parm(SPN.ScaleBlock1SignalMax, 28));
        }

        [Fact]
        public void SequencePaneProfileWritesPeriodsAndCurrents()
        {
            var sequence = Pane<SequenceBViewModel>(1);

            sequence.TimerBlock.HotShotProfile();

            // The profile fills 12 consecutive parameters starting 14 SPNs past instance 1's
            // Period1. A TimePeriod1 of 70000 is refused afterwards, and 1000 stays.
            Assert.Equal(new decimal[] { 1000, 0, 0, 0, 0, 0, 2300, 600, 600, 600, 600, 600 },
                Enumerable.Range(0, 12).Select(i => Parm(SPN.SequenceBlock1Period1, 14 + i)));
            Refused(() => sequence.TimerBlock.TimePeriod1 = 70000);
            Assert.Equal(1000, Parm(SPN.SequenceBlock1Period1, 14));
        }
    }
}
