/*
 * Drives the EVDR-0201 project, its scale, output and monitor view models, the device session and
 * the firmware loader over the CanTestBase bus. On that bus a Device callback sees the frames the
 * code sends and answers them through Reply. PlayEvdr is the default answering routine, and single
 * tests swap in their own handlers for the firmware transfer or to capture commands. The project
 * is the shared state: view models and Evdr0201DeviceInfo read and write its Control parameters
 * and J1939 settings, while saving, opening and CreateNewProject reset ProjectChanged. Frames
 * handled on other threads are awaited with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AlmeTro.Modules.Evdr0201;
using AlmeTro.Modules.Evdr0201.Device;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.Firmware;
using AlmeTro.Modules.Evdr0201.Screens;
using AlmeTro.Modules.Evdr0201.Screens.Workspace;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The EVDR-0201 module's jobs, with the Kvaser stand-in's responder playing the device (Ecu):
    /// zeros behind the proprietary read PGN, its address claim (identity 582),
    /// its software id "V9589A12" and the reprogramming PGNs. The open view model, the ribbon's
    /// read/write (MessageBox), the new-project command (regions, views) and the screens holding
    /// Visibility values cannot load or run under Mono; the tests drive the logic beneath them.
    /// </summary>
    public class Evdr0201Tests : CanTestBase
    {
        /// <summary>
        /// Proprietary A (PGN 0xEF00) frames at priority 6: ToEcu goes from the tool address 0xF9
        /// to Ecu and FromEcu goes back, with the destination in the byte above the source.
        /// </summary>
        private const int ToEcu = 0x18EF00F9 | Ecu << 8, FromEcu = 0x18EFF900 | Ecu;
        /// <summary>
        /// J1939 transport-protocol connection-management PGN 0xEC00 in both directions, carrying
        /// the multi-packet firmware block.
        /// </summary>
        private const int ToEcuCm = 0x18EC00F9 | Ecu << 8, FromEcuCm = 0x18ECF900 | Ecu;
        /// <summary>
        /// Transport data frames (PGN 0xEB00) from the tool to Ecu, each holding a sequence number
        /// and seven data bytes.
        /// </summary>
        private const int ToEcuDt = 0x18EB00F9 | Ecu << 8;

        /// <summary>Answers requests and proprietary reads as an EVDR-0201 does.</summary>
        private void PlayEvdr(int id, byte[] d)
        {
            // A request (PGN 59904, 0xEA00) carries the wanted PGN little-endian in its first
            // bytes: 00 EE asks for the address claim 0xEE00, and DA FE asks for software
            // identification 0xFEDA.
            if (id == (0x18EA00F9 | Ecu << 8) && d[0] == 0x00 && d[1] == 0xEE)
                Reply(0x18EEFF00 | Ecu, 0x46, 0x02, 0xC0, 0x20, 0, 0, 0, 0);        // NAME: identity 582, maker 262
            else if (id == (0x18EA00F9 | Ecu << 8) && d[0] == 0xDA && d[1] == 0xFE)
                Reply(0x18FEDA00 | Ecu, Encoding.ASCII.GetBytes("V9589A12"));
            else if (id == ToEcu)
                Reply(FromEcu, 0x03, d[1], d[2], d[3], 0, 0, 0, 0);                // proprietary read: 0
        }

        private static Evdr0201Project NewProject()
        {
            var project = new Evdr0201Project();
            project.CreateNewProject();
            return project;
        }

        /// <summary>
        /// Single throws when there is no match or a duplicate, so each lookup also checks that the
        /// SPN occurs once.
        /// </summary>
        private static Parm Get(Evdr0201Project project, SPN spn) => project.Control.Single(p => p.Spn == (uint)spn);

        [Fact]
        public void NewProjectHoldsEveryModuleParameterAndSurvivesSaveAndOpen()
        {
            using var file = new TempFile(".icf");
            var project = NewProject();
            Assert.False(project.ProjectChanged);
            // Every SPN enum member must have exactly one parameter in a new project.
            foreach (SPN spn in Enum.GetValues(typeof(SPN)))
                Assert.Single(project.Control, p => p.Spn == (uint)spn);
            // Writing a parameter directly, with no view model, still marks the project changed.
            Get(project, SPN.ASignalEnd).DefaultValue = 7000;
            Assert.True(project.ProjectChanged);
            project.J1939Data.J1939Info.SA = 40;
            project.SerializeToFile(file);
            Assert.Equal(file, project.ProjectFile);
            Assert.False(project.ProjectChanged);

            var opened = new Evdr0201Project();
            int refreshed = 0;
            // Counts ProjectRefreshed so the test can check that opening a file raises it exactly
            // once.
            opened.ProjectRefreshed += () => refreshed++;
            opened.DeserializeFromFile(file);

            Assert.Equal(1, refreshed);
            Assert.Equal("EVDR-0201", opened.General.Info.ModuleType);
            Assert.Equal(7000, Get(opened, SPN.ASignalEnd).DefaultValue);
            // Limits come back from the file as well as values: the input error maximum keeps its
            // 10000 high limit.
            Assert.Equal(10000, Get(opened, SPN.InputErrorMax).HighLimit);
            Assert.Equal(40, opened.J1939Data.J1939Info.SA);
            Assert.Equal(file, opened.ProjectFile);
            Assert.False(opened.ProjectChanged);
            Get(opened, SPN.BOutputDither).DefaultValue = 5;
            Assert.True(opened.ProjectChanged);
            // Starting a new project over an edited one clears ProjectChanged.
            opened.CreateNewProject();
            Assert.False(opened.ProjectChanged);
        }

        [Fact]
        public void DualOutputDualSlopeTypeGivesBothCoilsTheirCurves()
        {
            // OpenNewProject goes on to the regions and views (WPF): its two configure steps for this type run here.
            var project = NewProject();
            var newProject = new NewEvdr0201ViewModel { ProjectData = project };
            // Runs the two private configure steps for the dual-output dual-slope type by name, in
            // this order, with no arguments.
            foreach (string step in new[] { "ConfigureACoilDoDs", "ConfigureBCoilDs" })
                typeof(NewEvdr0201ViewModel).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(newProject, null);
            var scale = new ScaleSettingsViewModel { ProjectData = project };

            ScaleSettingsCoilConfiguration b = scale.BCoilConfiguration;
            Assert.Equal(1, b.InputType);
            Assert.Equal(1, b.BreakpointCount);
            // The B coil curve as (signal, current): 1200 from 0.25 to 1, a first slope down to
            // 700 at the 1.35 breakpoint and a second slope to 200 at 2.25. It ends with the
            // repeated end point and a drop to 0.
            Assert.Equal(new[] { (0.25m, 0m), (0.25m, 1200m), (1m, 1200m), (1.35m, 700m), (2.25m, 200m), (2.25m, 200m), (2.25m, 0m) },
                b.AnalogSeries.Select(p => (p.InputSignal, p.OutputCurrent)));
            Assert.Equal(3.65m, scale.ACoilConfiguration.SignalBreakpoint1);
        }

        [Fact]
        public void ScaleAndOutputSettingsRefuseValuesOutsideTheirLimits()
        {
            var project = NewProject();
            var b = new ScaleSettingsViewModel { ProjectData = project }.BCoilConfiguration;
            b.InputType = 1;                                    // 0-5 V: points are kept in 1/10000 of 5 V
            b.SignalMax = 5;
            b.SignalEnd = 4;

            // A start above the 4 V end is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => b.SignalStart = 4.5m);
            var refreshed = new List<string>();
            b.PropertyChanged += (s, e) => refreshed.Add(e.PropertyName);
            project.ProjectRefresh();                           // a project read or opened: the coil's view reads every value again
            // PropertyChanged with an empty name tells WPF bindings that every property changed.
            Assert.Contains(string.Empty, refreshed);
            b.SignalStart = 1;
            // Volts are stored as a share of 10000 over the 5 V maximum: 1 V gives 2000, and the 4
            // V end gives 8000.
            Assert.Equal(2000, Get(project, SPN.BSignalStart).DefaultValue);
            Assert.Equal(2000, Get(project, SPN.BSignalBreakpoint1).DefaultValue);   // no breakpoint: it follows the start
            Assert.Equal(8000, Get(project, SPN.BSignalEnd).DefaultValue);

            var output = new OutputSettingsViewModel { ProjectData = project };
            output.AOutputFrequency = 300;                      // Hz, kept in tens
            Assert.Equal(30, Get(project, SPN.AOutputFrequency).DefaultValue);
            // 5000 Hz is over the limit and refused, so the getter still gives 300 from the stored
            // 30.
            Assert.Throws<ArgumentException>(() => output.AOutputFrequency = 5000);
            Assert.Equal(300u, output.AOutputFrequency);
        }

        [Fact]
        public void AdapterFollowsTheProjectAndTheProjectTheAdapter()
        {
            Can.Disable();                                      // the adapter takes a new address only while closed
            var project = NewProject();
            project.J1939Data.J1939Info.SA = 40;
            project.J1939Data.J1939Info.Baud = 500;

            // Constructing the device info pushes the project's address and baud rate onto the
            // adapter and links the two; the object itself is not kept.
            new Evdr0201DeviceInfo(project, Can);
            Assert.Equal(40, Can.J1939Address);
            Assert.Equal(500, Can.BaudRate);

            // The link also works the other way: a new adapter address is written into the
            // project's source address.
            Can.J1939Address = Ecu;
            Assert.Equal(Ecu, project.J1939Data.J1939Info.SA);
        }

        [Fact]
        public void ReadAndWriteHandshakeFindsTheModuleByItsFirmwareAndName()
        {
            // The ribbon's ReadFromDevice/WriteToDevice end in a MessageBox: their handshake runs here.
            Device = PlayEvdr;
            var device = new Evdr0201DeviceInfo(NewProject(), Can);
            string status = "";

            // The firmware check asks for software identification and keeps the answer in
            // FirmwareVersion, which PlayEvdr supplies.
            Assert.True(device.LogOnFirmwareCheck(false, ref status));
            Assert.Equal("V9589A12", device.FirmwareVersion);
            byte[] name = new byte[9];
            // Requests the monitor-mode PGN through PGN 59904 into a nine-byte buffer; the test
            // counts a result of 1 as success.
            Assert.Equal(1, Can.J1939Request59904(Constants.j1939MonitorModeSieve, ref name, Can.J1939Address,
                Constants.j1939MonitorModeSieveSize, Constants.j1939Monitormode));
            // Rebuilds a 21-bit number from bytes 0 and 1 and the low five bits of byte 2,
            // little-endian, and compares it with Spn.MonitorMode.
            Assert.Equal((uint)Spn.MonitorMode, (uint)(name[0] | name[1] << 8 | (name[2] & 0x1F) << 16));
            device.LogOff();
        }

        [Fact]
        public void ActiveFaultShowsInTheStatusBarUntilLogOff()
        {
            var device = new Evdr0201DeviceInfo(NewProject(), Can);
            var statusBar = new StatusBarViewModel(null, device) { ModuleCommunication = Can };
            string status = "";

            // Logging on in monitor mode lets incoming DM1 frames (PGN 0xFECA) reach the status
            // bar.
            Assert.True(device.LogOnMonitor(true, ref status));
            // Byte 0 is the lamp status. The SPN is 0x1B | 0xF0 << 8 = 61467, plus the top three
            // bits of 0xE5 (7) shifted by 16 = 458752, which gives 520219; the FMI is 0xE5 & 0x1F
            // = 5.
            Reply(0x18FECA00 | Ecu, 0x04, 0xFF, 0x1B, 0xF0, 0xE5, 0x01, 0xFF, 0xFF);   // SPN 520219, FMI 5
            // The fault is handled on another thread, so the test polls until the description is
            // filled.
            Assert.True(WaitFor(() => !string.IsNullOrEmpty(statusBar.FaultDescription)));
            Assert.Equal("ERROR  - A Coil Feedback Current,   'Current below normal or open circuit'", statusBar.FaultDescription);

            device.LogOff();
            // Logging off clears the fault text and leaves the device offline.
            Assert.Equal(string.Empty, statusBar.FaultDescription);
            Assert.True(device.Offline);
        }

        /// <summary>
        /// Builds one S-record line: a count byte equal to the data length plus 3 (two address
        /// bytes and the checksum), a big-endian 16-bit address, the data, and the ones' complement
        /// of the low byte of the sum. SRecord(9, 0) gives count 3, sum 3 and checksum 0xFC, so
        /// "S9030000FC".
        /// </summary>
        private static string SRecord(int type, int address, params byte[] data)
        {
            var bytes = new List<byte> { (byte)(data.Length + 3), (byte)(address >> 8), (byte)address };
            bytes.AddRange(data);
            bytes.Add((byte)~bytes.Sum(b => b));
            return "S" + type + string.Concat(bytes.Select(b => b.ToString("X2"))) + "\r\n";
        }

        [Fact]
        public void FirmwareFromAnSRecordFileIsDownloadedInOneBlock()
        {
            byte[] image = Enumerable.Range(1, 48).Select(i => (byte)i).ToArray();
            using var file = new TempFile(".hex");
            // A header record, three data records covering 0x1000 to 0x102F with no gap, and an
            // end record, so the 48 bytes load as one contiguous image.
            File.WriteAllText(file, SRecord(0, 0, 0x48, 0x44, 0x52) + SRecord(1, 0x1000, image.Take(16).ToArray())
                + SRecord(1, 0x1010, image.Skip(16).Take(16).ToArray()) + SRecord(1, 0x1020, image.Skip(32).ToArray()) + SRecord(9, 0));
            // Collects the payload of each transport data frame, leaving out the sequence byte.
            var block = new List<byte>();
            byte[] checksumFrame = null;
            Device = (id, d) =>
            {
                // Memory access requests to Ecu (PGN 0xD900): the frame with byte 1 0x0E is the
                // one holding the checksum. Byte 1 0x08 is answered with an address claim, and
                // anything else with an all-zero response on PGN 0xD800.
                if (id == (0x18D900F9 | Ecu << 8))
                {
                    if (d[1] == 0x0E) checksumFrame = d;
                    if (d[1] == 0x08) Reply(0x18EEFF00 | Ecu, 0x46, 0x02, 0xC0, 0x20, 0, 0, 0, 0);
                    else Reply(0x18D8F900 | Ecu, 0, 0, 0, 0, 0, 0, 0, 0);
                }
                else if (id == ToEcuCm && d[0] == 0x10)
                    Reply(FromEcuCm, 0x11, d[3], 1, 0xFF, 0xFF, d[5], d[6], d[7]);
                else if (id == ToEcuDt)
                {
                    block.AddRange(d.Skip(1));
                    // Packet 7 is the last: 7 packets of 7 bytes make the 49 bytes acknowledged by
                    // an end-of-message (0x13) for PGN 0xD700, followed by a memory access
                    // response.
                    if (d[0] == 7)
                    {
                        Reply(FromEcuCm, 0x13, 49, 0, 7, 0xFF, 0x00, 0xD7, 0x00);
                        Reply(0x18D8F900 | Ecu, 0, 0, 0, 0, 0, 0, 0, 0);
                    }
                }
            };
            // The download runs as read, prepare, one step and finish, each result checked before
            // the next.
            var firmware = new FirmwareData(Can);

            Assert.True(firmware.ReadFromFile(file));
            Assert.Equal(FirmwareResult.OK, firmware.PrepareDownload());
            Assert.Equal(FirmwareResult.OK, firmware.DoDownloadStep(out int percent));
            // One step reports 100 percent, so the whole image went in a single block.
            Assert.Equal(100, percent);
            Assert.Equal(FirmwareResult.OK, firmware.FinishDownload());
            // The block starts with one 0xFF byte followed by all 48 image bytes, 49 bytes in all.
            Assert.Equal(new byte[] { 0xFF }.Concat(image), block.Take(49));
            // The checksum is the negated byte sum cut to one byte: 1 + ... + 48 = 1176, and -1176
            // as a byte is 0x68.
            Assert.Equal((byte)-image.Sum(b => b), checksumFrame[2]);
        }

        [Fact]
        public void TwoSignalsShareOneCommandFrame()
        {
            // Packs two values into one frame on PGN 0xFF20 with 1-based start bits. 0x5678 at bit
            // 1 fills bytes 0-1 and 0x1234 at bit 17 fills bytes 2-3, giving 0x12345678
            // little-endian.
            OnlineData.transmit(0xFF20, 17, 0x1234, 1, 0x5678, Can);

            var frame = Sent.Single();
            // Priority 6, PGN 0xFF20, source address 0xF9.
            Assert.Equal(0x18FF20F9, frame.Id);
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12, 0, 0, 0, 0 }, frame.Data);
        }

        [Fact]
        public void ManualCommandForCoilBAloneIsSentWhenBothCoilsShareAPgn()
        {
            var project = NewProject();
            // Both coils use input mode 2 and PGN 0xFF20, so their commands could share one frame;
            // B is placed at start bit 17.
            Get(project, SPN.AInputMode).DefaultValue = 2;
            Get(project, SPN.BInputMode).DefaultValue = 2;
            Get(project, SPN.APGN).DefaultValue = 0xFF20;
            Get(project, SPN.BPGN).DefaultValue = 0xFF20;
            Get(project, SPN.BStartBit).DefaultValue = 17;
            Get(project, SPN.BTimeout).DefaultValue = 50;
            var monitor = new MonitorViewModel { ProjectData = project, ModuleCommunication = Can };
            byte[] command = null;
            // Keeps the last command frame on 0xFF20 and leaves every other frame to PlayEvdr.
            Device = (id, d) => { if (id == 0x18FF20F9) command = d; else PlayEvdr(id, d); };
            Assert.True(monitor.B_ManualControlEnabled);
            monitor.B_ManualControlChecked = true;
            monitor.BCommandValue = 0x1234;

            // The command is only expected after LoggedOn, from the background worker read on the
            // next lines.
            monitor.LoggedOn();
            // The worker's completion handler shows a MessageBox on a CAN fault: it is detached here.
            var worker = (BackgroundWorker)typeof(MonitorViewModel).GetField("_ChartWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
            // Delegate.CreateDelegate builds a delegate equal to the attached ChartCompleted
            // handler (same target and method), which is what lets -= remove it.
            worker.RunWorkerCompleted -= (RunWorkerCompletedEventHandler)Delegate.CreateDelegate(typeof(RunWorkerCompletedEventHandler), monitor, "ChartCompleted");
            // The result is kept and asserted only after LoggedOff and the worker's stop, so a
            // failure still shuts the worker down first.
            bool sent = WaitFor(() => command != null);
            monitor.LoggedOff();
            WaitFor(() => !worker.IsBusy);

            Assert.True(sent);
            // Only B's value is sent: 0x1234 at start bit 17 sits 16 bits up in bytes 2-3, while
            // A's slot stays zero.
            Assert.Equal(BitConverter.GetBytes(0x1234UL << 16), command);
        }
    }
}
