/*
 * Exercises the EFDR-0201A project model and the view models layered on it. All of them share one
 * Efdr0201aProject, built by NewProject and read back by SPN through Value. Each view model writes
 * its settings straight into the project's Control parameters, so a setter on one view model shows
 * up in another's output and sets ProjectChanged, which saving and opening clear. The profiles are
 * private methods reached by reflection, and CreateNewProject runs between them so each profile
 * starts from the defaults. The last test checks the static input-mode conversions with no project
 * at all.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AlmeTro.Infrastructure.ProjectManagement;
using AlmeTro.Modules.Efdr0201a.Enums;
using AlmeTro.Modules.Efdr0201a.Screens.Workspace;
using AlmeTro.Modules.Efdr0201a.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The EFDR-0201A module's logic. Its OpenViewModel (a RibbonTab in its vtable) and
    /// ExternalInputSettingsViewModel (a Visibility field) cannot load under Mono, and the profile
    /// command registers WPF views: the project, the profiles, the reverse-sequence, scale and output
    /// view models and the input conversions beneath the external-input screen are driven directly.
    /// </summary>
    public class Efdr0201aTests
    {
        /// <summary>
        /// CreateNewProject fills the default parameters and leaves ProjectChanged false, so any
        /// later true comes from the edit under test.
        /// </summary>
        private static Efdr0201aProject NewProject()
        {
            var project = new Efdr0201aProject();
            project.CreateNewProject();
            return project;
        }

        /// <summary>
        /// Returns the stored value of the first parameter whose Spn matches. First throws
        /// InvalidOperationException when the project has no such SPN, so a missing parameter fails
        /// the test instead of yielding a default.
        /// </summary>
        private static decimal Value(Efdr0201aProject project, SPN spn)
        {
            return project.Control.First(p => p.Spn == (uint)spn).DefaultValue;
        }

        [Fact]
        public void NewProjectHasTheDefaultsAndEachProfileSetsItsOwn()
        {
            var project = NewProject();
            Assert.Equal("EFDR-0201A", project.ModuleType);
            Assert.Equal(60, project.Control.Length);
            Assert.Equal(34, project.J1939Data.J1939Info.SA);
            Assert.False(project.ProjectChanged);
            Assert.Equal("Reverse Function", SPN.ReverseFunction.ToDescriptionString());

            // OpenNewProject registers WPF views after applying the profile, so the profiles are run here.
            var viewModel = new NewEfdr0201aViewModel { ProjectData = project };
            // Looks the profile up by its private method name and runs it with no arguments; if
            // the method is renamed, GetMethod returns null and the call throws
            // NullReferenceException.
            Action<string> apply = name => typeof(NewEfdr0201aViewModel)
                .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);

            apply("Profile_1");
            Assert.Equal(1500m, Value(project, SPN.ACurrentStart));
            Assert.Equal(0m, Value(project, SPN.ReverseFunction));
            Assert.True(project.ProjectChanged);

            // Resets every parameter before the next profile, so each profile's assertions see
            // only what that profile writes, not values left by the one before.
            project.CreateNewProject();
            apply("Profile_2");
            Assert.Equal((decimal)ReverseTrigger.Periodic_Reverse, Value(project, SPN.ReverseFunction));
            Assert.Equal(1800m, Value(project, SPN.ReversePeriodic));

            project.CreateNewProject();
            apply("Profile_3");
            Assert.Equal((decimal)InputConfigurationMode.ERT120Input, Value(project, SPN.InputConfigurationMode));
            Assert.Equal((decimal)ReverseTrigger.Over_Temperature_Once, Value(project, SPN.ReverseFunction));
        }

        [Fact]
        public void EditedProjectSurvivesSaveAndOpenAndTracksLaterChanges()
        {
            // TempFile is disposed when the test ends and is passed wherever a file path is
            // expected, which is why it can be compared with ProjectFile.
            using var file = new TempFile(".icf");
            var project = NewProject();
            var output = new OutputSettingsViewModel { ProjectData = project };
            output.AOutputRampUp = 50;
            Assert.True(project.ProjectChanged);

            // Saving clears ProjectChanged and records the path in ProjectFile; the opened copy
            // must then report the same path and no change.
            project.SerializeToFile(file);
            Assert.False(project.ProjectChanged);
            Assert.Equal(file, project.ProjectFile);

            // Left without CreateNewProject, so the asserted values can only have come from the
            // file.
            var opened = new Efdr0201aProject();
            opened.DeserializeFromFile(file);
            Assert.Equal("EFDR-0201A", opened.ModuleType);
            Assert.Equal(50m, Value(opened, SPN.AOutputRampUp));
            Assert.Equal(file, opened.ProjectFile);
            Assert.False(opened.ProjectChanged);
            // The shell opens a file with the module whose HfModuleName is the file's moduleType.
            Assert.Equal(opened.ModuleType, typeof(Modules.Efdr0201a.OpenViewModel).GetCustomAttribute<HfModuleNameAttribute>().HfModuleName);

            // Frequency is kept in tens of hertz: setting 300 stores 30, and the edit marks the
            // freshly opened project as changed.
            new OutputSettingsViewModel { ProjectData = opened }.BOutputFrequency = 300;
            Assert.Equal(30m, Value(opened, SPN.BOutputFrequency));
            Assert.True(opened.ProjectChanged);
        }

        [Fact]
        public void ReverseTriggerSetsTheBCoilInputModeAndTheSequenceDrawsBothCoils()
        {
            var project = NewProject();
            var reverse = new ReverseSequenceViewModel { ProjectData = project };

            // The trigger setter also rewrites the B coil's input mode: J1939 trigger gives J1939,
            // periodic reverse gives SignalIn and disabled gives Disabled.
            reverse.ReverseTriggerType = (int)ReverseTrigger.J1939_Trigger;
            Assert.Equal((decimal)CoilInputType.J1939, Value(project, SPN.BInputMode));
            reverse.ReverseTriggerType = (int)ReverseTrigger.Periodic_Reverse;
            Assert.Equal((decimal)CoilInputType.SignalIn, Value(project, SPN.BInputMode));
            reverse.ReverseTriggerType = (int)ReverseTrigger.Disabled;
            Assert.Equal((decimal)CoilInputType.Disabled, Value(project, SPN.BInputMode));

            reverse.ForwardStopTime = 100;
            reverse.ReverseTime = 500;
            reverse.ColdShotTime = 50;
            reverse.AStopCurrent = 200;
            reverse.AFanFullSpeedCurrent = 1500;
            reverse.AColdShotCurrent = 800;
            reverse.BHotShotCurrent = 1800;
            reverse.BHoldCurrent = 900;
            // The out-of-range hold current is refused and the earlier 900 stays, as the B series
            // below shows.
            Assert.Throws<ArgumentException>(() => reverse.BHoldCurrent = 2500);

            // Pairs of (time, current): stop current 200 until the forward stop time 100, then
            // full speed 1500 until 600 (100 plus the reverse time 500), then stop 200 again until
            // 700. After that comes the cold shot 800 until 750 (the cold shot time 50), then 0
            // until 800; XMax sits 2 past that last point.
            Assert.Equal(new[] { 0m, 0, 0, 200, 100, 200, 100, 1500, 600, 1500, 600, 200, 700, 200, 700, 800, 750, 800, 750, 0, 800, 0 },
                reverse.ACoilSeries.SelectMany(p => new[] { p.InputSignal, p.OutputCurrent }));
            Assert.Equal(802m, reverse.XMax);
            // The B coil is off until 100 and holds the hot shot 1800 for one unit. It then holds
            // 900 until 700, where the A coil starts its cold shot, and drops to 0.
            Assert.Equal(new[] { 0m, 0, 100, 0, 100, 1800, 101, 1800, 101, 900, 700, 900, 700, 0, 750, 0 },
                reverse.BCoilSeries.SelectMany(p => new[] { p.InputSignal, p.OutputCurrent }));

            // With a ramp-up rate the current climbs to the stop current instead of stepping.
            new OutputSettingsViewModel { ProjectData = project }.AOutputRampUp = 10;
            // The reverse view model reads the shared project, so an output setting changes its
            // series directly: climbing to the 200 stop current at 10 per unit takes 20, which
            // moves the second point from 0 to 20.
            Assert.Equal(20m, reverse.ACoilSeries[1].InputSignal);
        }

        [Fact]
        public void ScaleSignalsFollowTheInputTypeAndRefuseValuesOutOfOrder()
        {
            var project = NewProject();
            var scale = new ScaleSettingsViewModel { ProjectData = project };
            // The displayed start is the stored value shown on the input's scale; 30 is the
            // default.
            Assert.Equal(30m, scale.SignalStart);

            // Displayed values are converted into the stored 0-10000 range, and 60 is kept as
            // 4000.
            scale.SignalBreakpoint1 = 60;
            Assert.Equal(4000m, Value(project, SPN.ASignalBreakpoint1));
            // A breakpoint below the start is refused with ArgumentException, and the stored 4000
            // is left as it was.
            Assert.Throws<ArgumentException>(() => scale.SignalBreakpoint1 = 10);
            Assert.Equal(4000m, Value(project, SPN.ASignalBreakpoint1));

            // Changing the input type sets MaxScale to 1023 and re-reads the stored values on that
            // scale, so the start now shows as 205 instead of 30.
            scale.InputType = 2;
            Assert.Equal(1023, scale.MaxScale);
            Assert.Equal(205m, scale.SignalStart);
            // Input type 0 is refused, and the stored A input mode stays at 2.
            Assert.Throws<ArgumentException>(() => scale.InputType = 0);
            Assert.Equal(2m, Value(project, SPN.AInputMode));
        }

        [Fact]
        public void InputModesGiveTheExternalInputScreenItsTypeScaleAndUnits()
        {
            // ExternalInputSettingsViewModel converts the stored 0-10000 values with these.
            Assert.Equal(InputType.PwmInput, InputConfigurationMode.PwmInputSourcing.ToUiType());
            Assert.Equal(InputType.FrequencyInput, InputConfigurationMode.FrequencyInputSinking.ToUiType());
            Assert.Equal(InputType.DigitalInput, InputConfigurationMode.DigitalInputPullCenter.ToUiType());
            Assert.Equal(InputType.ZeroToSixKOhms, InputConfigurationMode.ZeroToSixKOhms.ToUiType());
            // GetMaxScale gives the top of the displayed range that a stored 0-10000 value is
            // shown on, and GetDecimalPlaces gives how many digits the screen shows.
            Assert.Equal(6000, InputConfigurationMode.ZeroToSixKOhms.GetMaxScale());
            Assert.Equal(150, InputConfigurationMode.ERT120Input.GetMaxScale());
            Assert.Equal(10000, InputConfigurationMode.FrequencyInputSourcing.GetMaxScale());
            Assert.Equal(2, InputConfigurationMode.ZeroToTwentyMilliamps.GetDecimalPlaces());
            Assert.Equal(1, InputConfigurationMode.PwmInputSinking.GetDecimalPlaces());
            Assert.Equal("% duty cycle", InputConfigurationMode.PwmInputSinking.GetUnits());
            Assert.Equal("milliamps", InputConfigurationMode.ZeroToTwentyMilliamps.GetUnits());
        }
    }
}
