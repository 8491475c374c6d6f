/*
 * Exercises the EVDR-0201A module against a simulated unit. The constructor resets the project,
 * builds the device info on the shared adapter and installs Play as the responder, so each frame
 * the code sends to address 34 from 0xF9 is answered from the test's fields. Tests then drive
 * project save and open, screen view models that write parameter defaults, MEF composition of the
 * information screen, log-on and bus search, and firmware download. Play records the download
 * frames in _Requests and _Blocks for the assertions. _PartNumber and _Memory can be changed
 * mid-test to alter what the unit reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201a;
using AlmeTro.Modules.Evdr0201a.Device;
using AlmeTro.Modules.Evdr0201a.Enums;
using AlmeTro.Modules.Evdr0201a.Firmware;
using AlmeTro.Modules.Evdr0201a.Screens;
using AlmeTro.Modules.Evdr0201a.Screens.Workspace;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The EVDR-0201A module (009). The responder plays an EVDR-0201A at the project's address 34:
    /// it answers the part-number request (PGN 0xFEDA), proprietary reads from its
    /// parameter memory, and the reprogramming exchange (PGN 0xD900/0xD800, blocks on 0xD700).
    /// </summary>
    public class Evdr0201aTests : CanTestBase
    {
        /// <summary>
        /// Play compares this with the destination byte of each identifier: a frame must be
        /// addressed to 34 and come from 0xF9 to be answered.
        /// </summary>
        private const byte Evdr = 34;
        private readonly Evdr0201aProject _Project = new Evdr0201aProject();
        /// <summary>
        /// Parameter memory served to proprietary reads, keyed by the 24-bit SPN taken from the
        /// request; an SPN that is not a key gets no reply at all.
        /// </summary>
        private readonly Dictionary<uint, byte[]> _Memory = new Dictionary<uint, byte[]>();
        /// <summary>
        /// Every reprogramming command (PDU format 0xD9) in arrival order, with all 8 data bytes;
        /// tests select them by the command byte at index 1.
        /// </summary>
        private readonly List<byte[]> _Requests = new List<byte[]>();
        /// <summary>
        /// Each transport-protocol block received, trimmed to the size its RTS announced.
        /// </summary>
        private readonly List<byte[]> _Blocks = new List<byte[]>();
        /// <summary>
        /// _Block collects the payload bytes of the transfer in progress and _BlockSize holds the
        /// length its RTS announced; each RTS resets both.
        /// </summary>
        private List<byte> _Block;
        private int _BlockSize;
        private readonly Evdr0201aDeviceInfo _Device;
        /// <summary>
        /// Part number sent in the part-number reply; 4100110 passes the firmware check, and one
        /// test changes it to make the check fail.
        /// </summary>
        private uint _PartNumber = 4100110;

        public Evdr0201aTests()
        {
            // The adapter takes a new address only while disconnected: the device info hands it the project's.
            Can.Disable();
            // The project is filled with its defaults before the device info is built from it.
            _Project.CreateNewProject();
            _Device = new Evdr0201aDeviceInfo(_Project, Can);
            // From here on, Play is the responder for frames the code under test sends.
            Device = Play;
        }

        /// <summary>
        /// Accepts only frames whose low 16 identifier bits are 0x22F9 (to 34 from 0xF9), branches
        /// on the PDU format byte in bits 16-23 and answers through Reply. For example, a request
        /// frame 0x18EA22F9 passes the filter, and its format byte 0xEA selects the request case.
        /// </summary>
        private void Play(int id, byte[] d)
        {
            if ((id & 0xFFFF) != (Evdr << 8 | 0xF9)) return;
            switch ((id >> 16) & 0xFF)
            {
                // Request: only a request for PGN 0xFEDA is answered. The reply is the part number
                // as 4 little-endian bytes followed by "1.2" and a zero byte, which the log-on
                // check joins into "41001101.2".
                case 0xEA:
                    if (d[0] == 0xDA && d[1] == 0xFE)
                        Reply(0x18FEDA00 | Evdr, BitConverter.GetBytes(_PartNumber).Concat(Encoding.ASCII.GetBytes("1.2\0")).ToArray());
                    break;
                // Proprietary read: bytes 1-3 hold the SPN, least significant byte first, so 8A F0
                // 07 gives 0x7F08A. The reply echoes those bytes after 0x03 and appends the stored
                // value.
                case 0xEF:
                    uint spn = (uint)(d[1] | d[2] << 8 | d[3] << 16);
                    if (_Memory.ContainsKey(spn))
                        Reply(0x18EFF900 | Evdr, new byte[] { 3, d[1], d[2], d[3] }.Concat(_Memory[spn]).ToArray());
                    break;
                // Reprogramming command: each one is recorded and answered on PGN 0xD800, except
                // command 0x08 in byte 1. The firmware test sends 0x08 last, and it gets a
                // broadcast on the address-claim PGN instead.
                case 0xD9:
                    _Requests.Add(d);
                    Reply(d[1] == 0x08 ? 0x18EEFF00 | Evdr : 0x18D8F900 | Evdr, new byte[8]);
                    break;
                // RTS: starts a new block and takes its byte count from bytes 1-2, little-endian.
                // The reply is a CTS (0x11) clearing all d[3] packets from sequence 1, echoing the
                // PGN from bytes 5-7.
                case 0xEC:
                    _Block = new List<byte>();
                    _BlockSize = d[1] | d[2] << 8;
                    Reply(0x18ECF900 | Evdr, 0x11, d[3], 1, 0xFF, 0xFF, d[5], d[6], d[7]);
                    break;
                // Data packet: byte 0 is the sequence number and the other 7 bytes are payload. A
                // 32-byte block therefore arrives as 5 packets carrying 35 bytes, and Take drops
                // the 3 padding bytes.
                case 0xEB:
                    _Block.AddRange(d.Skip(1));
                    if (_Block.Count < _BlockSize) break;
                    _Blocks.Add(_Block.Take(_BlockSize).ToArray());
                    // End-of-message acknowledgement (0x13) with the size split into low and high
                    // byte. The packet count is the last packet's sequence number, which matches
                    // the count when the packets arrive in order. A 0xD800 reply follows, as for
                    // the commands.
                    Reply(0x18ECF900 | Evdr, 0x13, (byte)_BlockSize, (byte)(_BlockSize >> 8), d[0], 0xFF, 0x00, 0xD7, 0x00);
                    Reply(0x18D8F900 | Evdr, new byte[8]);
                    break;
            }
        }

        /// <summary>
        /// Finds a control parameter by SPN; Single throws if the project lacks it or holds it
        /// twice.
        /// </summary>
        private Parm Control(SPN spn) => _Project.Control.Single(p => p.Spn == (uint)spn);

        [Fact]
        public void ProjectSurvivesSaveAsThenSaveAndTracksChanges()
        {
            // The Open view model derives from a base whose members return WPF types (RibbonTab), so it
            // cannot load under Mono; its save as (name and ProjectFile from the path) then save
            // (to ProjectFile) are done here on the project it holds.
            using var file = new TempFile(".icf");
            Control(SPN.AOutputRampUp).DefaultValue = 150;
            _Project.General.Info.ProjectName = Path.GetFileNameWithoutExtension(file);
            _Project.ProjectFile = file;
            // Saving clears ProjectChanged, which the edit above had set; the second save, after
            // another edit, overwrites the same file.
            _Project.SerializeToFile(_Project.ProjectFile);
            Control(SPN.BTimeout).DefaultValue = 500;
            _Project.SerializeToFile(_Project.ProjectFile);
            Assert.False(_Project.ProjectChanged);

            var opened = new Evdr0201aProject();
            opened.DeserializeFromFile(file);

            Assert.Equal("EVDR-0201A", opened.General.Info.ModuleType);
            Assert.Equal(Path.GetFileNameWithoutExtension(file), opened.General.Info.ProjectName);
            // Sizes of the control and monitor lists in a new project, checked to survive the
            // round trip.
            Assert.Equal(61, opened.Control.Length);
            Assert.Equal(3, opened.Monitor.Length);
            Assert.Equal(150, opened.Control.Single(p => p.Spn == (uint)SPN.AOutputRampUp).DefaultValue);
            Assert.Equal(500, opened.Control.Single(p => p.Spn == (uint)SPN.BTimeout).DefaultValue);
            Assert.Equal(34, opened.J1939Data.J1939Info.SA);
            Assert.Equal(file, opened.ProjectFile);
            Assert.False(opened.ProjectChanged);
            // Any parameter edit on an opened project marks it changed, and CreateNewProject below
            // clears the flag again.
            opened.Control[0].DefaultValue = 40;
            Assert.True(opened.ProjectChanged);

            opened.CreateNewProject();
            Assert.False(opened.ProjectChanged);
        }

        [Fact]
        public void ProjectTypeSetsInputModeAndBothCoilCurves()
        {
            var newScreen = new NewEvdr0201aViewModel { ProjectData = _Project, DeviceInfo = _Device };
            // Choosing the three-state dual-output type writes several control defaults at once.
            // The scale view model, built after the change, reports one breakpoint for each coil.
            newScreen.ApplyProjectType(Evdr0201aProjectTypes.ThreeStateDualOutput);
            var scale = new ScaleSettingsViewModel { ProjectData = _Project };

            Assert.Equal(8, Control(SPN.InputConfigurationMode).DefaultValue);
            Assert.Equal(1, Control(SPN.BInputMode).DefaultValue);
            Assert.Equal(5000, Control(SPN.BSignalBreakpoint3).DefaultValue);
            Assert.Equal(600, Control(SPN.BCurrentBreakpoint3).DefaultValue);
            Assert.Equal(1, scale.ACoilConfiguration.BreakpointCount);
            Assert.Equal(1, scale.BCoilConfiguration.BreakpointCount);
            Assert.Equal("B Coil Signal End", Control(SPN.BSignalEnd).Name);
            // Before any log-on, the firmware version is a row of dashes.
            Assert.Equal("-----------", newScreen.DeviceInfo.FirmwareVersion);
        }

        [Fact]
        public void InformationScreenComposesWithTheSharedDeviceInfo()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(InformationViewModel), typeof(Evdr0201aDeviceInfo), typeof(Evdr0201aProject)));
            // The adapter is added as a ready-made value, so the parts that import the
            // communication object receive this same instance.
            container.ComposeExportedValue(Can);

            var information = container.GetExportedValue<InformationViewModel>();

            // Two requests return one view model, and its DeviceInfo is the same instance the
            // container hands out for that type.
            Assert.Same(information, container.GetExportedValue<InformationViewModel>());
            Assert.Same(container.GetExportedValue<Evdr0201aDeviceInfo>(), information.DeviceInfo);
            Assert.Same(Can, information.ModuleCommunication);
        }

        [Fact]
        public void LogOnChecksTheFirmwareAndReadsTheProductionId()
        {
            var device = _Device;
            // Served to the production-ID read; ReadID returns it as decimal text.
            _Memory[0x7EFB8] = BitConverter.GetBytes(123456u);
            string status = "";

            Assert.True(device.LogOnFirmwareCheck(false, ref status));
            // The firmware version is the part number followed by the version text from the reply.
            Assert.Equal("41001101.2", device.FirmwareVersion);
            Assert.Equal("Online", device.ConnectionStatus);
            Assert.Equal("123456", Production_ID.ReadID(Can));

            _PartNumber = 4100139;
            // Another part number makes the same check fail and leaves the reason in status.
            Assert.False(device.LogOnFirmwareCheck(false, ref status));
            Assert.Equal("Firmware does not match.  ", status);
            device.LogOff();
            Assert.Equal("Offline", device.ConnectionStatus);
        }

        [Fact]
        public void BusSearchIdentifiesTheUnitByItsPartNumber()
        {
            // The search worker lives in CommunicationViewModel, which holds a Visibility field and
            // cannot load under Mono; the part-number lookup it names each unit by is driven here.
            Assert.True(Can.Enable());
            // The part number read from address 34 maps to the ExDR0201AType value whose
            // description is the module name.
            Assert.Equal("EVDR-0201A", ((ExDR0201AType)FirmwareVersion.GetPartNumber(Can, Evdr)).ToDescriptionString());

            Can.Disable();
            Can.J1939Address = Evdr + 1;
            Assert.True(Can.Enable());
            // A request to 35 never passes Play's filter, so no reply comes and GetPartNumber
            // yields 1.
            Assert.Equal(1u, FirmwareVersion.GetPartNumber(Can, Evdr + 1));
        }

        /// <summary>
        /// Consecutive byte values starting at from, wrapping past 255 because of the cast;
        /// Bytes(1, 32) is 1 to 32.
        /// </summary>
        private static byte[] Bytes(int from, int count) => Enumerable.Range(from, count).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Runs a whole download of the given HEX text: read, prepare, then step until the result
        /// leaves InProcess. It requires OK at 100 percent and returns what FinishDownload reports.
        /// The loop has no limit of its own, so each step depends on Play answering.
        /// </summary>
        private FirmwareResult Download(string hex)
        {
            Assert.True(Can.Enable());
            var firmware = new FirmwareData(Can);
            using var file = new TempFile(".hex", hex);
            Assert.True(firmware.ReadFromFile(file));
            Assert.Equal(FirmwareResult.OK, firmware.PrepareDownload());
            FirmwareResult result;
            int percent;
            while ((result = firmware.DoDownloadStep(out percent)) == FirmwareResult.InProcess) { }
            Assert.Equal(FirmwareResult.OK, result);
            Assert.Equal(100, percent);
            return firmware.FinishDownload();
        }

        [Fact]
        public void FirmwareDownloadSendsTheImageChecksumAndRestart()
        {
            // Two adjacent 16-byte data records (type 0) at 0x0100 and 0x0110, then an end-of-file
            // record (type 1).
            string hex = HexRecord(0, 0x0100, Bytes(1, 16)) + HexRecord(0, 0x0110, Bytes(17, 16)) + HexRecord(1, 0);

            Assert.Equal(FirmwareResult.OK, Download(hex));

            // The adjacent records arrive as one 32-byte block.
            Assert.Equal(Bytes(1, 32), _Blocks.Single());
            var address = _Requests.Single(r => r[1] == 0x85);
            // The address command (0x85) carries the start address 0x00000100, little-endian, in
            // bytes 2-5.
            Assert.Equal(new byte[] { 0x00, 0x01, 0x00, 0x00 }, address.Skip(2).Take(4));
            // The checksum command (0x0E) carries the negated low byte of the image sum in byte 2.
            // Here 1+...+32 = 528 = 0x210, and -528 as a byte is 0xF0.
            Assert.Equal((byte)(-Bytes(1, 32).Sum(b => b)), _Requests.Single(r => r[1] == 0x0E)[2]);
            // The restart command 0x08 is the last request.
            Assert.Equal(0x08, _Requests.Last()[1]);
        }

        [Fact]
        public void FirmwareAbove64KiBGoesToTheExtendedAddresses()
        {
            // Type 4 records set the upper 16 bits of the address (Intel HEX extended linear
            // address). The value 0x0000 applies to the pair at 0xFF00-0xFF1F, and 0x0001 places
            // the record after it at 0x10000.
            string hex = HexRecord(4, 0, 0x00, 0x00) + HexRecord(0, 0xFF00, Bytes(1, 16)) + HexRecord(0, 0xFF10, Bytes(17, 16))
                + HexRecord(4, 0, 0x00, 0x01) + HexRecord(0, 0x0000, Bytes(33, 16)) + HexRecord(1, 0);

            Assert.Equal(FirmwareResult.OK, Download(hex));

            // 0xFF20 and 0x10000 are not adjacent, so the image goes as two blocks, each with its
            // own address command.
            Assert.Equal(new[] { Bytes(1, 32), Bytes(33, 16) }, _Blocks);
            // Each address is read from bytes 2-5 as a little-endian 32-bit integer.
            var addresses = _Requests.Where(r => r[1] == 0x85).Select(r => BitConverter.ToInt32(r, 2)).ToArray();
            Assert.Equal(new[] { 0xFF00, 0x10000 }, addresses);
        }

        [Fact]
        public void ScaleCurveKeepsItsOrderAndIgnoresADisabledCoil()
        {
            var scale = new ScaleSettingsViewModel { ProjectData = _Project };
            var a = scale.ACoilConfiguration;

            // The start is entered in signal units and stored scaled by 2000, so 3 gives 6000; the
            // first breakpoint then reads 3 as well.
            a.SignalStart = 3m;
            Assert.Equal(6000, Control(SPN.ASignalStart).DefaultValue);
            Assert.Equal(3m, a.SignalBreakpoint1);
            // An end below the start is refused.
            Assert.Throws<ArgumentException>(() => a.SignalEnd = 2m);

            // Zero for coil B's end is stored without an exception.
            scale.BCoilConfiguration.SignalEnd = 0;
            Assert.Equal(0, Control(SPN.BSignalEnd).DefaultValue);
        }

        [Fact]
        public void OutputFrequencyIsCheckedInHertz()
        {
            // The limits (40-400) are in Hz: the device keeps tens of Hz in one byte (default 20 = 200 Hz).
            var output = new OutputSettingsViewModel { ProjectData = _Project };

            // 300 Hz is stored as 30, and 1000 Hz lies outside the limits and throws.
            output.AOutputFrequency = 300;
            Assert.Equal(30, Control(SPN.AOutputFrequency).DefaultValue);
            Assert.Throws<ArgumentException>(() => output.BOutputFrequency = 1000);
        }

        [Fact]
        public void ExternalInputKeepsThePullUpAcrossPwmAndFrequency()
        {
            var input = new ExternalInputSettingsViewModel { ProjectData = _Project };
            // The mode is set on the parameter directly, and the view model reads the pull-up
            // state from it.
            Control(SPN.InputConfigurationMode).DefaultValue = (decimal)InputConfigurationMode.FrequencyInputSinking;
            Assert.True(input.PullUpChecked);

            // Changing the input type keeps the sinking variant, so frequency-sinking becomes
            // PWM-sinking.
            input.InputMode = (int)InputType.PwmInput;

            Assert.Equal((decimal)InputConfigurationMode.PwmInputSinking, Control(SPN.InputConfigurationMode).DefaultValue);
            Assert.True(input.PullUpChecked);
            // A minimum above the maximum is refused.
            Assert.Throws<ArgumentException>(() => input.InputErrorMinimum = input.InputErrorMaximum + 1);
        }

        [Fact]
        public void TwoSignalCommandPlacesEachSignalAtItsStartBit()
        {
            Assert.True(Can.Enable());
            // Start bits count from 1: bit 9 puts 0x12 whole into byte 1 and bit 25 puts 0x34 into
            // byte 3, leaving the rest zero.
            OnlineData.transmit(0xFF10, 9, 0x12, 25, 0x34, Can);

            Assert.Equal(new byte[] { 0x00, 0x12, 0x00, 0x34, 0, 0, 0, 0 }, Sent.Last().Data.Take(8));
        }
    }
}
