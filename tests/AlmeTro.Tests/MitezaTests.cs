/*
 * Tests the MITEZA module's project model, device log-on and log-off, the demo-mode EEPROM write
 * and the traffic table. Private members are reached by reflection where their public callers need
 * dialogs. The demo test installs a responder on the static Canlib class, so Dispose clears it to
 * keep it from answering in later tests.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using AlmeTro.CanCommunication;
using AlmeTro.Modules.MITEZA.Device;
using AlmeTro.Modules.MITEZA.Screens.Workspace;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using canlibCLSNET;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The MITEZA module's logic. Its OpenViewModel, the transmit/receive configurations and the
    /// screens touch WPF types (RibbonTab, Visibility, MessageBox), so they cannot load under Mono;
    /// the project, the device connection, the demo-mode EEPROM exchange and the traffic table are
    /// driven directly.
    /// </summary>
    public class MitezaTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this reset runs
        /// after every test.
        /// </summary>
        public void Dispose()
        {
            Canlib.Responder = null;
        }

        [Fact]
        public void NewProjectHasThePanelDefaultsAndStartsUnchanged()
        {
            var project = new MITEZAProject();
            project.CreateNewProject();
            // An edit marks the project changed, and recreating it restores the defaults and
            // clears the flag.
            project.Transmit[0].Invert = true;
            Assert.True(project.ProjectChanged);

            project.CreateNewProject();

            Assert.False(project.ProjectChanged);
            Assert.Equal("MITEZA-x", project.ModuleType);
            Assert.Equal(8, project.Buttons.Number);
            Assert.Equal(0x18A5007F, project.TransmitMessage.ID);
            Assert.Equal(0x18A60022, project.ReceiveMessage.ID);
            Assert.Equal(0x1FFFFFFF, project.ReceiveMessage.Mask);
            // Transmit holds one entry per bit of an 8-byte frame, numbered 0 to 63 in order.
            Assert.Equal(Enumerable.Range(0, 64), project.Transmit.Select(p => (int)p.Bit));
            Assert.All(project.Receive, p => Assert.Equal(0u, p.Function));
            Assert.Equal(16, project.CustomLED.Length);
        }

        [Fact]
        public void EditedProjectSurvivesSaveAndOpenAndTracksLaterChanges()
        {
            using var file = new TempFile(".icf");
            var project = new MITEZAProject();
            project.CreateNewProject();
            project.Buttons.Number = 6;
            project.Transmit[3].Function = 2;
            project.Transmit[3].SwitchNumber = 2;
            project.TransmitMessage.Period = 500;
            project.SerializeToFile(file);
            // Saved: the next Save writes the same file, and closing asks nothing.
            Assert.Equal(file, project.ProjectFile);
            Assert.False(project.ProjectChanged);
            // An edit after the save sets the flag again.
            project.ReceiveMessage.Mask = 0x1FFFFF00;
            Assert.True(project.ProjectChanged);

            var opened = new MITEZAProject();
            opened.DeserializeFromFile(file);

            // Values come back from the file, and the opened project starts unchanged, with
            // ProjectFile set to the path it was read from.
            Assert.Equal(6, opened.Buttons.Number);
            Assert.Equal(2u, opened.Transmit[3].Function);
            Assert.Equal(2u, opened.Transmit[3].SwitchNumber);
            Assert.Equal(500u, opened.TransmitMessage.Period);
            Assert.Equal(file, opened.ProjectFile);
            Assert.False(opened.ProjectChanged);
            opened.Buttons.Number = 7;
            Assert.True(opened.ProjectChanged);
        }

        [Fact]
        public void LogOnAndLogOffSwitchTheAdapterAndTheStatus()
        {
            var can = new CANInterfaceFunctions { Device = "Kvaser Leaf Lite HS", BaudRate = 250 };
            var device = new MITEZADeviceInfo(new MITEZAProject(), can);
            int loggedOn = 0;
            device.LoggedOn += () => loggedOn++;
            string status = "";

            // A successful LogOn enables the adapter, switches the device online and raises
            // LoggedOn exactly once.
            Assert.True(device.LogOn(true, ref status));
            Assert.True(device.Online && can.IsConnected() && device.CanLogOff);
            Assert.Equal("Online", device.ConnectionStatus);
            Assert.Equal(1, loggedOn);

            device.LogOff();
            Assert.True(device.Offline);
            Assert.False(can.IsConnected());
            Assert.Equal("Offline", device.ConnectionStatus);

            // An adapter name that cannot be enabled makes LogOn return false with the reason in
            // status, and the device stays offline.
            var unset = new MITEZADeviceInfo(new MITEZAProject(), new CANInterfaceFunctions { Device = "no such adapter" });
            Assert.False(unset.LogOn(true, ref status));
            Assert.StartsWith("Failed to enable", status);
            Assert.True(unset.Offline);
        }

        [Fact]
        public void DemoModeEepromRowIsAcceptedOnlyWhenThePanelEchoesIt()
        {
            // DemoMode.Flash asks through a MessageBox first, so its EEPROM row exchange is driven here.
            var can = new CANInterfaceFunctions { Device = "Kvaser Leaf Lite HS", BaudRate = 250 };
            Assert.True(can.Enable());
            bool echo = true;
            // Sends each frame back as the panel's answer, with 0x5A in byte 0. With echo false
            // the last byte is inverted, so the answer no longer matches the row.
            Canlib.Responder = (id, data, dlc, flag) =>
            {
                // Works on a copy, so the changes don't touch the array handed to the responder.
                var answer = (byte[])data.Clone();
                answer[0] = 0x5A;
                if (!echo) answer[7] ^= 0xFF;
                Canlib.Receive(0x1FFFFFFF, answer, 8, 4);
            };
            // The private static field is set to the enabled adapter before WriteEEPROM is invoked
            // with the row and its length 8.
            typeof(DemoMode).GetField("ModuleCommunication", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, can);
            MethodInfo writeEeprom = typeof(DemoMode).GetMethod("WriteEEPROM", BindingFlags.NonPublic | BindingFlags.Static);
            byte[] row = { 0x80, 0x06, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

            // The row is accepted when the answer repeats its bytes after byte 0, and refused once
            // byte 7 differs.
            Assert.True((bool)writeEeprom.Invoke(null, new object[] { row, 8 }));
            echo = false;
            Assert.False((bool)writeEeprom.Invoke(null, new object[] { row, 8 }));
            can.Disable();
        }

        [Fact]
        public void TrafficTableKeepsOneRowPerMessageWithItsCount()
        {
            // The logging worker reads through the transmit configuration (WPF); its reports are fed in here.
            var viewModel = new CommunicationViewModel();
            // Each report passes a CommunicationInfo as the event's user state, with a null
            // sender.
            MethodInfo progress = typeof(CommunicationViewModel).GetMethod("LoggingProgress", BindingFlags.NonPublic | BindingFlags.Instance);
            Action<string, string> report = (type, data) => progress.Invoke(viewModel, new object[] { null,
                new ProgressChangedEventArgs(0, new CommunicationInfo { Type = type, NumberOfBytes = "[8]", Data = data }) });

            report("Trans", "01");
            report("MITEZA", "02");
            report("MITEZA", "03");

            // Repeated reports of one type update a single row: its count goes to 2 and its data
            // to the latest, 03. That row is listed before Trans.
            Assert.Equal(new[] { "MITEZA", "Trans" }, viewModel.CommInfo.Select(r => r.Type));
            Assert.Equal(2, viewModel.CommInfo[0].Count);
            Assert.Equal("03", viewModel.CommInfo[0].Data);
            Assert.Equal(1, viewModel.CommInfo[1].Count);
        }
    }
}
