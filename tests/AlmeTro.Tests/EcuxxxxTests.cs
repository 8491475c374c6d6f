/*
 * Exercises the ECU-xxxx module against a simulated CANopen/J1939 ECU. Each test gets a new
 * Project holding one proprietary fault. ServeObjects installs an SDO server backed by a
 * dictionary, which the parameter, information and storage tests seed and then inspect. The fault
 * tests answer DM1, DM2 and DM3 traffic directly. Tests that start background listeners log on
 * first, wait with WaitFor for the decoding, and then log off or hide the screen so the listener
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.Screens;
using AlmeTro.Modules.Ecuxxxx.Screens.Configuration;
using AlmeTro.Modules.Ecuxxxx.Screens.Workspace;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The ECU-xxxx module's jobs, with the responder playing a CANopen/J1939 ECU. Its navigation,
    /// parameters, monitor and communication view models hold WPF types (Visibility, UserControl, the
    /// parameters screen), so they cannot load under Mono, and the ribbon's import shows the password
    /// window; the project, the device connection, the parameter exchange, the information read, the
    /// fault decoders, the ribbon's heartbeat watch and the settings beneath them are driven here.
    /// </summary>
    public class EcuxxxxTests : CanTestBase
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so no project state carries over
        /// between tests. Fault 520192 is the entry the fault tests expect to be described as "Pump
        /// overheated".
        /// </summary>
        private readonly Project project = new Project();

        public EcuxxxxTests()
        {
            project.CreateNewProject();
            project.ProprietaryFaults = new[] { new ProprietaryFault { Spn = "520192", Description = "Pump overheated" } };
        }

        /// <summary>Object dictionary of the ECU: answers SDO uploads and stores SDO downloads.</summary>
        private Dictionary<(int, int), byte[]> ServeObjects()
        {
            // Keys are (index, subindex) and values are the object's raw little-endian bytes.
            // upload and pos hold the object and read position of the segmented upload in
            // progress, and they persist between calls of the callback.
            var od = new Dictionary<(int, int), byte[]>();
            byte[] upload = null;
            int pos = 0;
            Device = (id, d) =>
            {
                // Only SDO requests to 0x600 + Node are answered. Replies go to 0x580 + Node with
                // the index and subindex echoed in bytes 1 to 3.
                if (id != 0x600 + Node) return;
                var r = new byte[8];
                var key = (d[1] | d[2] << 8, (int)d[3]);
                Array.Copy(d, 1, r, 1, 3);
                if (d[0] >> 5 == 1)                                   // expedited download
                {
                    // Bits 2 and 3 of the command byte count the unused data bytes. So 0x2B, with
                    // n = 2, stores the two bytes d[4] and d[5]. The reply 0x60 confirms the
                    // write.
                    od[key] = d.Skip(4).Take(4 - (d[0] >> 2 & 3)).ToArray();
                    r[0] = 0x60;
                }
                else if (d[0] == 0x40 && od.TryGetValue(key, out upload))
                {
                    pos = 0;
                    // Objects of up to four bytes are answered expedited: 0x43 with the unused
                    // count in bits 2 and 3, so a two-byte object gives 0x4B. Longer objects get
                    // 0x41 with their size in bytes 4 to 7 and are then sent in segments.
                    r[0] = (byte)(upload.Length <= 4 ? 0x43 | (4 - upload.Length) << 2 : 0x41);
                    if (upload.Length <= 4) Array.Copy(upload, 0, r, 4, upload.Length);
                    else BitConverter.GetBytes(upload.Length).CopyTo(r, 4);
                }
                else if (d[0] == 0x40)
                {
                    r[0] = 0x80;                                      // abort: no such object
                }
                else                                                  // upload segment
                {
                    // Each segment carries up to seven bytes and echoes the request's toggle bit.
                    // The last segment sets bit 0 and puts the unused count in bits 1 to 3. For
                    // the 13-byte "V2.04 runtime", the first segment sends 7 bytes with no end
                    // flag, and the second sends 6 with (7 - 6) << 1 | 1 = 0x03.
                    int n = Math.Min(7, upload.Length - pos);
                    // A new array, because segment data starts at byte 1 and must not keep the
                    // echoed index.
                    r = new byte[8];
                    r[0] = (byte)((d[0] & 0x10) | (pos + n == upload.Length ? (7 - n) << 1 | 1 : 0));
                    Array.Copy(upload, pos, r, 1, n);
                    pos += n;
                }
                Reply(0x580 + Node, r);
            };
            // Returned so that tests can seed objects before the code reads them and inspect what
            // the code wrote.
            return od;
        }

        [Fact]
        public void ProjectSurvivesSaveAndOpenWithItsListsAndFlags()
        {
            using var file = new TempFile(".icf");
            project.Description.Info = "Pump controller";
            project.Security = new[] { new Entry { User = "service", Password = "1234", Level = "C" } };
            project.Control = new[] { new Parm { Index = "2000", SubIndex = "1", Include = "True", Name = "Speed limit", Hidden = "false", BusId = "0" },
                                      new Parm { Index = "2000", SubIndex = "2", Include = "False", Name = "Ramp", Hidden = "false", BusId = "0" } };
            project.SerializeToFile(file);

            // After the save, the observable lists hold the fault and the user entry. ProjectFile
            // names the file, and the project counts as unchanged.
            Assert.Equal(new[] { "520192" }, project.ProprietaryFaults_OC.Select(f => f.Spn));
            Assert.Equal("service", project.Security_OC.Single().User);
            Assert.Equal((file, false), (project.ProjectFile, project.ProjectChanged));

            var opened = new Project();
            opened.DeserializeFromFile(file);

            // Opening restores the module type, description, security, faults, bus defaults and
            // parameters. Control_OC lists only parameters whose Include is "True", so "Ramp" is
            // left out.
            Assert.Equal("ECU-xxxx", opened.General.Info.ModuleType);
            Assert.Equal("Pump controller", opened.Description.Info);
            Assert.Equal("1234", opened.Security.Single().Password);
            Assert.Equal(("service", "520192"), (opened.Security_OC.Single().User, opened.ProprietaryFaults_OC.Single().Spn));
            Assert.Equal("Pump overheated", opened.ProprietaryFaults.Single().Description);
            Assert.Equal(250, opened.CANOpenData[0].Baud);
            Assert.Equal(0x22, opened.J1939Data.J1939Info.SA);
            Assert.Equal(new[] { "Speed limit" }, opened.Control_OC.Select(p => p.Name));
            Assert.False(opened.ProjectChanged);
            // Editing a parameter marks the project changed, and CreateNewProject clears the flag
            // again.
            opened.Control[1].Include = "True";
            Assert.True(opened.ProjectChanged);
            opened.CreateNewProject();
            Assert.False(opened.ProjectChanged);
        }

        [Fact]
        public void ModFileFillsBusesAndControlAndMonitorParameters()
        {
            using var file = new TempFile(".mod");
            File.WriteAllText(file,
                "<Module><general moduleType=\"2023\"><projectName>Lift</projectName></general>" +
                "<CANopen id=\"0\" longMessage=\"true\" shortMessage=\"false\" CANopenActive=\"true\" heartbeat=\"100\" nodeId=\"5\" baudRate=\"250\" nodeIdFromFlash=\"false\" />" +
                "<CANopen id=\"1\" longMessage=\"false\" shortMessage=\"false\" CANopenActive=\"true\" heartbeat=\"0\" nodeId=\"9\" baudRate=\"500\" nodeIdFromFlash=\"true\" />" +
                "<CANopenObjectList id=\"0\"><Object index=\"2000\" hidden=\"false\">" +
                "<Sub subIndex=\"1\" use=\"2\" objectType=\"7\" dataType=\"6\" description=\"Speed limit\" lowLimit=\"0\" highLimit=\"5000\" defaultValue=\"1500\" epecBitGeneration=\"false\" />" +
                "<Sub subIndex=\"2\" use=\"1\" objectType=\"7\" dataType=\"6\" description=\"Speed\" epecBitGeneration=\"false\" />" +
                "<Sub subIndex=\"3\" use=\"1\" objectType=\"7\" dataType=\"5\" description=\"Inputs\" epecBitGeneration=\"true\">" +
                "<Bit index=\"0\" comment=\"Seat switch\" /><Bit index=\"3\" comment=\"Key switch\" /></Sub></Object></CANopenObjectList>" +
                "<CANopenObjectList id=\"1\"><Object index=\"2100\" hidden=\"false\">" +
                "<Sub subIndex=\"1\" use=\"3\" objectType=\"7\" dataType=\"3\" description=\"Offset\" lowLimit=\"-10\" highLimit=\"10\" defaultValue=\"0\" epecBitGeneration=\"false\" />" +
                "</Object></CANopenObjectList></Module>");

            // Each CANopen element becomes a bus in order. Subindexes with use 2 or 3 go to
            // Control, included for use 2 and not for use 3, and use 1 goes to Monitor. A
            // bit-generated subindex is replaced by one monitor entry per Bit element, named by
            // its comment and carrying its bit index.
            project.ReadModToProject(file);

            Assert.Equal("ECU-2032", project.General.Info.ModuleType);
            Assert.Equal("Lift", project.General.Info.ProjectName);
            Assert.Equal(new[] { 5, 9 }, project.CANOpenData.Select(c => c.NodeId));
            Assert.True(project.CANOpenData[1].NodeIdFromFlash);
            Assert.Equal(new[] { "Speed limit", "Offset" }, project.Control.Select(p => p.Name));
            Assert.Equal(new[] { "True", "False" }, project.Control.Select(p => p.Include));
            Assert.Equal(("0", "5000", "1500", (byte)6), (project.Control[0].LowLimit, project.Control[0].HighLimit, project.Control[0].DefaultValue, project.Control[0].DataType));
            Assert.Equal(new[] { "Speed", "Seat switch", "Key switch" }, project.Monitor.Select(p => p.Name));
            Assert.Equal(new[] { 0, 0, 3 }, project.Monitor.Select(p => p.BitIndex));
            Assert.Equal("true", project.Monitor[2].BitMonitor);
        }

        [Fact]
        public void ControlParametersOfEachTypeReadBackAsWritten()
        {
            ServeObjects();
            var values = new Dictionary<byte, string> { { 1, "-2" }, { 2, "-100" }, { 3, "-30000" }, { 4, "-2000000" }, { 5, "200" },
                                                        { 6, "60000" }, { 7, "4000000000" }, { 10, "200" }, { 11, "40000" }, { 12, "3000000000" } };
            var parms = new ObservableCollection<Parm>(values.Select(v => new Parm { Index = "2000", SubIndex = v.Key.ToString(), DataType = v.Key, DefaultValue = v.Value }));

            foreach (var parm in parms)
            {
                // UpdateControlParameter writes the parameter's DefaultValue to the ECU and reads
                // the result back into ECUValue.
                OnlineData.UpdateControlParameter(parm, Can);
                Assert.Equal(parm.DefaultValue, parm.ECUValue);
            }
            // The ECU values are cleared first, so the asserted values can only come from the
            // batch Read. Every parameter read that way is marked IsFlashed.
            OnlineData.ClearECUValues(parms);
            OnlineData.Read(parms, Can);

            Assert.Equal(values.Values, parms.Select(p => p.ECUValue));
            Assert.All(parms, p => Assert.True(p.IsFlashed));
        }

        [Fact]
        public void ChartSampleReadsValuesBitsAndEmptySlotsAndFailsOnAMissingObject()
        {
            // The monitor's chart worker reads its four chosen parameters this way each tick; a failed
            // read makes it log off. Slot 0 of its choice list is the empty "-------" entry.
            var od = ServeObjects();
            // A signed 16-bit -1234, and an input byte with only bit 3 set.
            od[(0x2000, 2)] = BitConverter.GetBytes((short)-1234);
            od[(0x2000, 3)] = new byte[] { 0x08 };
            Parm speed = new Parm { Index = "2000", SubIndex = "2", DataType = 3, BitMonitor = "false" }, key = new Parm { Index = "2000", SubIndex = "3", DataType = 5, BitMonitor = "true", BitIndex = 3 },
                 seat = new Parm { Index = "2000", SubIndex = "3", DataType = 5, BitMonitor = "true", BitIndex = 0 }, none = new Parm { Name = "-------", Hidden = "True" };
            decimal d1 = 0, d2 = 0, d3 = 0, d4 = 9;

            // Read returns a positive number on success and puts the value in the ref decimal. The
            // plain parameter gives -1234, and a bit parameter gives the state of its BitIndex:
            // bit 3 of 0x08 is 1 and bit 0 is 0. The empty "-------" entry also succeeds, with 0
            // replacing the 9.
            Assert.True(OnlineData.Read(speed, ref d1, Can) > 0 && OnlineData.Read(key, ref d2, Can) > 0 && OnlineData.Read(seat, ref d3, Can) > 0 && OnlineData.Read(none, ref d4, Can) > 0);
            Assert.Equal((-1234m, 1m, 0m, 0m), (d1, d2, d3, d4));
            // Subindex 9 is not in the dictionary, so the server aborts and Read returns zero or
            // less.
            Assert.True(OnlineData.Read(new Parm { Index = "2000", SubIndex = "9", DataType = 3, BitMonitor = "false" }, ref d1, Can) <= 0);
        }

        [Fact]
        public void StoringParametersWritesSaveToTheDevice()
        {
            var od = ServeObjects();

            // FlashParameters writes the ASCII text "save" to object 0x1010 subindex 3 and returns
            // a positive number on success.
            Assert.True(OnlineData.FlashParameters(Can) > 0);
            Assert.Equal("save", Encoding.ASCII.GetString(od[(0x1010, 3)]));
        }

        [Fact]
        public void DeviceInformationIsReadBySdoAtLogOnAndClearedAtLogOff()
        {
            var od = ServeObjects();
            // The identity objects hold product 0x0329 = 809, revision 0x00010002 = 65538 and
            // serial 123456. The 13-byte runtime text needs a segmented upload.
            od[(0x1018, 1)] = new byte[] { 0xDD, 0x02, 0, 0 };
            od[(0x1018, 2)] = new byte[] { 0x29, 0x03, 0, 0 };
            od[(0x1018, 3)] = BitConverter.GetBytes(0x00010002);
            od[(0x1018, 4)] = BitConverter.GetBytes(123456);
            od[(0x100A, 0)] = Encoding.ASCII.GetBytes("V2.04 runtime");
            var device = new EcuxxxxDeviceInfo(project, Can);
            var info = new InformationViewModel { ModuleCommunication = Can, DeviceInfo = device };
            string status = "";

            // Logging on for monitoring reads these objects into the information view model. The
            // unit text ends with the product number as four digits, and the revision and serial
            // are shown in decimal.
            Assert.True(device.LogOnMonitor(true, ref status));
            Assert.Equal(("GarsaLix ECU-0809", "123456", "65538", "V2.04 runtime"), (info.Unit, info.Serial, info.Revision, info.Runtime));
            Assert.Equal("Online", device.ConnectionStatus);

            // Logging off empties all four texts, marks the device offline and disconnects the
            // adapter.
            device.LogOff();
            Assert.Equal("", info.Unit + info.Serial + info.Revision + info.Runtime);
            Assert.True(device.Offline);
            Assert.False(Can.IsConnected());
        }

        [Fact]
        public void AdapterIdChangesReachTheProject()
        {
            // The communication screen's id entries set the adapter's ids while it is offline.
            new EcuxxxxDeviceInfo(project, Can);
            // The device object is not kept; the test relies on its construction to tie the
            // adapter's ids to the project. With the adapter disabled, setting the node ID,
            // CoDeSysId and J1939 address writes them into bus 0 and the J1939 settings.
            Can.Disable();

            Can.CanNodeId = 9;
            Can.CoDeSysId = 7;
            Can.J1939Address = 0x30;

            Assert.Equal((9, 7, 0x30), (project.CANOpenData[0].NodeId, project.CANOpenData[0].id, project.J1939Data.J1939Info.SA));
        }

        [Fact]
        public void SettingsEditOnlyTheSelectedBus()
        {
            project.CANOpenData = new[] { new CANopen { NodeId = 1, Baud = 250 }, new CANopen { NodeId = 2, Baud = 250 } };
            // BusId 1 selects the second bus, so the node ID and baud rate edits reach only
            // CANOpenData[1].
            project.General.Info.BusId = 1;
            var settings = new SettingsViewModel { ProjectData = project };

            settings.CANNodeID = 9;
            settings.BaudRate = 500;

            Assert.Equal(new[] { 1, 9 }, project.CANOpenData.Select(c => c.NodeId));
            Assert.Equal(new[] { 250, 500 }, project.CANOpenData.Select(c => c.Baud));
        }

        [Fact]
        public void ActiveFaultFromDm1ReachesTheFaultListAndTheStatusBar()
        {
            var device = new EcuxxxxDeviceInfo(project, Can);
            // The visible active-faults screen keeps its listener decoding incoming DM1 frames,
            // and the status bar reports the same fault.
            var active = new ActiveFaultsViewModel { ModuleCommunication = Can, ProjectData = project, DeviceInfo = device, ActiveFaultsScreenIsVisible = true };
            var status = new StatusBarViewModel(null, device) { ModuleCommunication = Can, ActiveFaultsView = active };
            string message = "";
            Assert.True(device.LogOnMonitor(true, ref message));

            Reply(0x18FECA00 | Ecu, 0x04, 0xFF, 158, 0, 3, 1, 0xFF, 0xFF);    // SPN 158, FMI 3, once

            // Decoding runs on another thread, so the test waits until both the fault row and the
            // status text have appeared.
            Assert.True(WaitFor(() => active.ActiveFaults?.FirstOrDefault()?.SPN == 158 && status.FaultDescription != null));
            var fault = active.ActiveFaults[0];
            Assert.Equal((158u, "Keyswitch battery potential", (byte)3, "Voltage above normal, or shorted to high source", (byte)1),
                         (fault.SPN, fault.SpnDescription, fault.FMI, fault.FmiDescription, fault.Occ));
            Assert.Equal("ERROR  - Keyswitch battery potential,   'Voltage above normal, or shorted to high source'", status.FaultDescription);
            Assert.True(status.FaultInfo.Fault);

            // Logging off empties the status text at once. The fault list becomes null once the
            // listener notices and ends.
            device.LogOff();
            Assert.Equal(string.Empty, status.FaultDescription);
            Assert.True(WaitFor(() => active.ActiveFaults == null));    // the listener has ended
        }

        [Fact]
        public void FullDm1BufferDecodesProjectFaultsToTheLastSlot()
        {
            var active = new ActiveFaultsViewModel { ModuleCommunication = Can, ProjectData = project, ActiveFaultsScreenIsVisible = true };
            // Every four-byte slot after the two lamp bytes gets the same DTC, the project's
            // proprietary fault. No device is attached, so the handler decodes only this buffer.
            for (int i = 2; i + 3 < active.DM1_inData.Length; i += 4)
                new byte[] { 0x00, 0xF0, 0xE5, 2 }.CopyTo(active.DM1_inData, i);      // SPN 520192, FMI 5, twice
            active.DM1_Response = 1;

            active.ActiveFaultsScreenHandler(true);
            // The test expects 445 DTC slots. Row 444, the last, must still decode with the
            // project's own description for SPN 520192.
            Assert.True(WaitFor(() => active.ActiveFaults != null && active.ActiveFaults.Count >= 445));
            var fault = active.ActiveFaults[444];
            // Hiding the screen ends the listener.
            active.ActiveFaultsScreenIsVisible = false;

            Assert.Equal((520192u, "Pump overheated", (byte)5, "Current below normal or open circuit", (byte)2),
                         (fault.SPN, fault.SpnDescription, fault.FMI, fault.FmiDescription, fault.Occ));
            Assert.True(WaitFor(() => active.ActiveFaults == null));    // the listener has ended
        }

        [Fact]
        public void FaultHistoryIsRequestedDecodedClearedAndRefreshed()
        {
            // ToEcuCm is connection management sent to the ECU. FromEcuCm and FromEcuDt are the
            // ECU's connection management and data frames addressed to 0xF9.
            const int ToEcuCm = 0x18EC00F9 | Ecu << 8, FromEcuCm = 0x18ECF900 | Ecu, FromEcuDt = 0x18EBF900 | Ecu;
            // Lamps and two DTCs make ten bytes, too many for one frame. The ECU answers the DM2
            // request with an RTS for 10 bytes in 2 packets, sends both packets after the tool's
            // CTS, and pads the second packet with 0xFF.
            byte[] dm2 = { 0x00, 0xFF, 158, 0, 4, 2, 0x00, 0xF0, 0xE5, 7 };   // SPN 158 FMI 4, SPN 520192 FMI 5
            bool cleared = false;
            Device = (id, d) =>
            {
                if (id == (0x18EA00F9 | Ecu << 8) && d[0] == 0xCC)                     // DM3 clears the history
                    cleared = true;
                else if (id == (0x18EA00F9 | Ecu << 8) && d[0] == 0xCB && cleared)     // request DM2: none left
                    Reply(0x18FECB00 | Ecu, 0x00, 0xFF, 0, 0, 0, 0, 0xFF, 0xFF);
                else if (id == (0x18EA00F9 | Ecu << 8) && d[0] == 0xCB && d[1] == 0xFE)
                    Reply(FromEcuCm, 0x10, 10, 0, 2, 0xFF, 0xCB, 0xFE, 0x00);
                else if (id == ToEcuCm && d[0] == 0x11)                                // CTS
                {
                    Reply(FromEcuDt, new byte[] { 1 }.Concat(dm2.Take(7)).ToArray());
                    Reply(FromEcuDt, 2, dm2[7], dm2[8], dm2[9], 0xFF, 0xFF, 0xFF, 0xFF);
                }
            };
            var device = new EcuxxxxDeviceInfo(project, Can);
            var history = new FaultHistoryViewModel { ModuleCommunication = Can, ProjectData = project, DeviceInfo = device };
            string message = "";
            // No history read is called. The test expects logging on to bring the history in, so
            // it waits for both rows.
            Assert.True(device.LogOnMonitor(true, ref message));

            Assert.True(WaitFor(() => history.FaultHistory.Count == 2));
            Assert.Equal(new[] { "Keyswitch battery potential", "Pump overheated" }, history.FaultHistory.Select(f => f.SpnDescription));
            Assert.Equal(new[] { "Voltage below normal, or shorted to low source", "Current below normal or open circuit" }, history.FaultHistory.Select(f => f.FmiDescription));
            Assert.Equal(new byte[] { 2, 7 }, history.FaultHistory.Select(f => f.Occ));

            // Clearing sends the DM3 request to the ECU and empties the list. After that, the
            // ECU's DM2 reply has an all-zero DTC, so a refresh shows one "No Faults" row.
            history.ClearFaultHistoryCommand.Execute(null);
            Assert.Equal(new byte[] { 0xCC, 0xFE, 0x00 }, Sent.Last().Data.Take(3));
            Assert.Equal(0x18EA00F9 | Ecu << 8, Sent.Last().Id);
            Assert.Empty(history.FaultHistory);

            history.RefreshFaultHistoryCommand.Execute(null);
            Assert.True(WaitFor(() => history.FaultHistory.Count == 1));
            Assert.Equal("No Faults", history.FaultHistory[0].SpnDescription);
            device.LogOff();
        }

        [Fact]
        public void LostHeartbeatIsReportedOnceAndTheWatchStops()
        {
            // The ribbon's own heartbeat worker loop runs here; its report handler (log off, then a
            // MessageBox) cannot run under Mono, so the reports are counted.
            Reply(0x700 + Node, 0x05);
            // The test's own worker is put into the private _HeartbeatCheck field, and the private
            // HeartbeatWork method is bound as its DoWork. The ribbon's loop runs unchanged, while
            // its reports go only to a counter.
            var ribbon = new RibbonTabViewModel { ModuleCommunication = Can };
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            typeof(RibbonTabViewModel).GetField("_HeartbeatCheck", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ribbon, worker);
            worker.DoWork += (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), ribbon, "HeartbeatWork");
            int reports = 0;
            worker.ProgressChanged += (s, e) => reports++;

            // One heartbeat with state 0x05 is queued before the loop starts and none follows. The
            // loop must report the loss exactly once and then return, leaving the worker idle.
            worker.RunWorkerAsync();
            Assert.True(WaitFor(() => reports > 0 && !worker.IsBusy));
            Assert.Equal(1, reports);
        }
    }
}
