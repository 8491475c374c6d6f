/*
 * Drives the Ecdr0506a module's non-WPF logic against a simulated unit. Each test builds its own
 * project, device or view model, installs a Device callback that answers the frames the code
 * sends, and asserts on what the code sends or stores. Project and service-tool files are written
 * through the module's encryptor stream with an XmlSerializer rooted at "Impulse". They are read
 * back through the module's own deserializer or decryptor, so both ends of a file are covered.
 * MaxBlocks is filled from the assembly bytes before any test builds a FreeBlockTable.
 * WriteProjectFile is shared with the diagram tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using AlmeTro.Infrastructure.Enums;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Device;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Firmware;
using AlmeTro.Modules.Ecdr0506a.Screens;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The Ecdr0506a module's logic. RadDiagramViewModel (Visibility fields, Telerik shapes) and the
    /// block galleries (WPF shapes built in their constructors) cannot load under Mono, so the
    /// free-block table they hand on to is driven with the gallery's instance limits, and
    /// selectInput, the memory figures and the galleries are left to the WPF build. The ribbon's
    /// read/write/verify and the bus search show dialogs and hold Visibility fields, and saving pulls the
    /// diagram's texts from RadDiagramViewModel: the device identity, the firmware download, opening a
    /// file written as SerializeToFile writes it (the password prompt is a WPF window) and the settings
    /// rules beneath them are driven here, with the Kvaser stand-in playing the unit.
    /// </summary>
    public class Ecdr0506aTests : CanTestBase
    {
        // CustomGalleryCollection.MaxBlocks: instances per block type (high byte of a block ID). Mono can neither run
        // the gallery's constructor (it builds WPF shapes) nor return its body, so the array is read from the data its
        // field initializer copies: the ldtoken ten bytes before the constructor's one store to the field.
        private static readonly uint[] MaxBlocks = GalleryMaxBlocks();

        /// <summary>
        /// Scans the assembly file for a stfld opcode (0x7D) followed by the MaxBlocks field's
        /// metadata token, with an ldtoken opcode (0xD0) ten bytes earlier. The four bytes after
        /// that ldtoken are the token of the static data field that holds the initial values. The
        /// range starts at 10 so that i - 10 is never negative, and it stops so that i + 4 stays
        /// inside the file. Single throws unless exactly one match exists.
        /// </summary>
        private static uint[] GalleryMaxBlocks()
        {
            var type = typeof(CustomGalleryCollection);
            byte[] file = File.ReadAllBytes(type.Assembly.Location);
            int token = type.GetField("MaxBlocks").MetadataToken;
            int store = Enumerable.Range(10, file.Length - 15).Single(i => file[i] == 0x7D && BitConverter.ToInt32(file, i + 1) == token && file[i - 10] == 0xD0);
            FieldInfo data = type.Module.ResolveField(BitConverter.ToInt32(file, store - 9));
            // The data field's type is a fixed-size blob, so its byte size divided by four gives
            // the number of uint entries. InitializeArray copies the blob into the array.
            var values = new uint[Marshal.SizeOf(data.FieldType) / 4];
            RuntimeHelpers.InitializeArray(values, data.FieldHandle);
            return values;
        }

        [Fact]
        public void FreeBlockTableHandsOutTheLowestFreeInstanceUntilTheTypeIsFull()
        {
            // FindFreeBlock takes the block type from the ID's high byte. It marks the lowest free
            // instance of that type as used and returns it, ignoring the ID's low byte.
            var table = new FreeBlockTable(MaxBlocks);
            // Type 0x09 hands out instances 0, 1 and 2 in that order, and each one becomes used.
            Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 3).Select(_ => table.FindFreeBlock(0x0900)));
            Assert.False(table.IsBlockFree(0x0901));
            Assert.Equal(3, table.GetBlockCount(0x0900));

            // GetBlockCount follows the highest used instance plus one, not the number of used
            // instances. Freeing instance 1 leaves instance 2 in use, so the count stays 3. The
            // next FindFreeBlock then refills the gap at 1, although the ID passed names instance
            // 5.
            table.SetFreeBlock(0x0901);
            Assert.Equal(3, table.GetBlockCount(0x0900));
            Assert.Equal(1, table.FindFreeBlock(0x0905));
            // With only instances 0 and 1 used, the count drops to 2.
            table.SetFreeBlock(0x0902);
            Assert.Equal(2, table.GetBlockCount(0x0900));
            table.SetFreeBlock(0xFF00);     // a comment box, as a macro's import clears it with the blocks
            Assert.False(table.IsBlockFree(0x0900));

            // A used instance beyond the 32 bits of the first word: the Ramp type has 51.
            table.SetUsedBlock(0x0632);
            // Instance 0x32 (50) is the only used Ramp instance, yet the count is 51. This
            // confirms the highest-plus-one rule beyond the first 32-bit word. A type with nothing
            // used counts 0.
            Assert.Equal(51, table.GetBlockCount(0x0600));
            Assert.Equal(0, table.GetBlockCount(0x1500));

            // Instances 2 to 22 are handed out in turn, and the next request gets -1, the signal
            // for a full type. The test therefore expects 23 instances for type 0x09.
            for (int i = 2; i < 23; i++)
                Assert.Equal(i, table.FindFreeBlock(0x0900));
            Assert.Equal(-1, table.FindFreeBlock(0x0900));
        }

        [Fact]
        public void InputModeCodesThePanesWriteKeepTheirMeaning()
        {
            // The input panes write 1..5 for the analog ranges and 6..12 for the switch, PWM and
            // frequency modes; the helpers must read the same numbering.
            Assert.Equal(5000, ((InputConfigurationMode)1).GetMaxScale());
            // Mode 1 scales to 5000 and mode 5 to 150, the two ends of the analog range codes.
            Assert.Equal(150, ((InputConfigurationMode)5).GetMaxScale());
            Assert.Equal(InputType.DigitalInput, ((InputConfigurationMode)7).ToUiType());
            Assert.Equal(InputType.PwmInput, ((InputConfigurationMode)10).ToUiType());
            Assert.Equal(10, ((InputConfigurationMode)9).GetDivider());
            Assert.Equal(InputType.FrequencyInput, ((InputConfigurationMode)12).ToUiType());
        }

        [Fact]
        public void NewProjectHasItsDefaultsAndItsParametersTravelAsSixteenBitWords()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();

            Assert.Equal("ECDR-0506A-001", project.General.Info.ModuleType);
            Assert.Equal(128, project.J1939Data.J1939Info.SA);
            Assert.Equal(0xFFFF, project.Control.First(p => p.Spn == (uint)SPN.SecurityKey).DefaultValue);   // no lock
            // A new project carries 26 monitor parameters; an older file without a Monitor section
            // is rebuilt to the same count.
            Assert.Equal(26, project.Monitor.Length);
            // Every control and monitor parameter is a UInt16, and the converter writes such a
            // value low byte first: 0x1234 goes out as 0x34, 0x12.
            Assert.All(project.Control.Concat(project.Monitor), p => Assert.Equal(DataTypes.UInt16, p.DataType));
            Assert.Equal(new byte[] { 0x34, 0x12 }, DataConverter.ConvertToNetworkData((DataType)DataTypes.UInt16, 0x1234).Take(2));
            Assert.Equal("Scale Block 2 Input Select", ((SPN)3015).ToDescriptionString());

            // CreateNewProject rebuilds General on a project whose General was cleared, and it
            // starts with ProjectChanged false.
            project.General = null;             // as closing the project leaves it
            project.CreateNewProject();
            Assert.False(project.ProjectChanged);
        }

        [Fact]
        public void DiagnosticMessagesDecodeIntoFaultRows()
        {
            var faults = new ActiveFaultsViewModel();
            // Lamps, then SPN 520200 (0x7F008) FMI 3 seen twice, SPN 100 FMI 1 once, then an empty DTC.
            byte[] dm1 = { 0x04, 0xFF, 0x08, 0xF0, 0xE3, 0x02, 0x64, 0x00, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00 };

            // DecodeDtcs returns one row per four-byte DTC after the two lamp bytes, with the SPN,
            // FMI and occurrence count taken from that DTC. The trailing all-zero DTC adds no row,
            // so this message gives two rows.
            var rows = faults.DecodeDtcs(dm1, dm1.Length);

            Assert.Equal(new uint[] { 520200, 100 }, rows.Select(r => r.SPN));
            Assert.Equal(new byte[] { 3, 1 }, rows.Select(r => r.FMI));
            Assert.Equal(new byte[] { 2, 1 }, rows.Select(r => r.Occ));
            Assert.Equal("Voltage above normal, or shorted to high source", rows[0].FmiDescription);
            // An all-zero message gives a single "No Faults" row. A negative length gives a single
            // "Communication Fault" row instead of any decoded DTC.
            Assert.Equal("No Faults", faults.DecodeDtcs(new byte[14], 14).Single().SpnDescription);
            Assert.Equal("Communication Fault", faults.DecodeDtcs(dm1, -1).Single().SpnDescription);
        }

        /// <summary>
        /// Writes XML with the root element "Impulse" through the module's encryptor stream, the
        /// same form that DeserializeFromFile reads back.
        /// </summary>
        internal static void WriteProjectFile(Ecdr0506aProject project, string file)
        {
            // As SerializeToFile writes it, after it has pulled the service-tool lists and the diagram's texts.
            using (var writer = new StreamWriter(Ecdr0506aProject.GetEncryptorStream(file)))
                new XmlSerializer(typeof(Ecdr0506aProject), new XmlRootAttribute("Impulse")).Serialize(writer, project);
        }

        [Fact]
        public void SavedProjectOpensWithItsValuesAndAnOlderFileOpensAsTheCurrentType()
        {
            var saved = new Ecdr0506aProject();
            saved.CreateNewProject();
            saved.Control.First(p => p.Spn == (uint)SPN.CanOpenNodeID).DefaultValue = 9;
            saved.Monitor.First().DefaultValue = 7;
            saved.ProprietaryFaults = new[] { new ProprietaryFault { Code = 520300, Description = "Pump" } };
            using var file = new TempFile(".icf");
            WriteProjectFile(saved, file);

            var opened = new Ecdr0506aProject();
            opened.DeserializeFromFile(file);
            // After opening, ProjectFile names the file that was read. The project counts as
            // unchanged until a parameter value is edited.
            Assert.Equal(file, opened.ProjectFile);
            Assert.False(opened.ProjectChanged);
            Assert.Equal(9, opened.Control.First(p => p.Spn == (uint)SPN.CanOpenNodeID).DefaultValue);
            Assert.Equal(7, opened.Monitor.First().DefaultValue);
            // The saved ProprietaryFaults array comes back as the observable list.
            Assert.Equal("Pump", opened.ProprietaryFaults_OC.Single().Description);
            opened.Control.First(p => p.Spn == (uint)SPN.CanOpenNodeID).DefaultValue = 10;
            Assert.True(opened.ProjectChanged);

            // An older file: the earlier type name, no Security and no Monitor section.
            saved.General.Info.ModuleType = "ECDR-0506A";
            // With Security and Monitor null, the file is written without those sections. Opening
            // it must rename the old module type and rebuild all 26 monitor parameters. It must
            // also keep the saved control value and leave the project unchanged.
            saved.Security = null;
            saved.Monitor = null;
            WriteProjectFile(saved, file);
            opened.DeserializeFromFile(file);
            Assert.Equal("ECDR-0506A-001", opened.General.Info.ModuleType);
            Assert.Equal(9, opened.Control.First(p => p.Spn == (uint)SPN.CanOpenNodeID).DefaultValue);
            Assert.Equal(26, opened.Monitor.Length);
            Assert.False(opened.ProjectChanged);
        }

        [Fact]
        public void ProprietaryFaultEditsReachTheSavedList()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();
            // Adding, editing a row in place and deleting a row on the observable list must all
            // reach the ProprietaryFaults array that gets saved, and they must mark the project
            // changed.
            var faults = new ProprietaryFaultsViewModel { ProjectData = project };

            faults.AddFault();
            faults.AddFault();
            project.ProprietaryFaults_OC[0].Code = 520300;      // the grid edits the rows in place
            faults.DeleteFault(project.ProprietaryFaults_OC[1]);

            // Two rows were added and the second was deleted, so only the edited row remains, with
            // its code.
            Assert.Equal(520300u, project.ProprietaryFaults.Single().Code);
            Assert.True(project.ProjectChanged);
        }

        [Fact]
        public void ServiceToolListsKeepTheirOrderAndTheExportedFileCarriesThem()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();
            // SPN 19007 is the control parameter behind retain block 4. AddSTBlock copies its
            // value into the new retain entry.
            project.Control.First(p => p.Spn == 19007).DefaultValue = 42;     // retain block 4's value
            var tool = new Ecdr0506aServiceTool();
            tool.CreateNewServiceTool();
            var lists = new ServiceToolViewModel { ProjectData = project, ServiceToolData = tool };

            // Each ID is a block-type base ORed with a zero-based instance. So MonitorBlock1 | 2
            // is monitor block 3, and RetainBlock1 | 3 is retain block 4.
            lists.AddSTBlock((uint)InputBlockSelect.MonitorBlock1 | 2, "Level");
            lists.AddSTBlock((uint)InputBlockSelect.OutputBlock1 | 1, "Valve");
            lists.AddSTBlock((uint)InputBlockSelect.InputBlock1, "Lever");
            lists.AddSTBlock((uint)InputBlockSelect.MonitorBlock1, "Speed");
            lists.AddSTBlock((uint)InputBlockSelect.RetainBlock1 | 3, "Hours");
            // The list is kept in SPN order, not in the order of adding: Lever 520326, Valve
            // 520333, Speed 520337, Level 520339.
            Assert.Equal(new uint[] { 520326, 520333, 520337, 520339 }, tool.Monitor.Select(b => b.Spn));
            Assert.Equal(42, tool.Retain.Single(b => b.Spn == 520362).DefaultValue);

            lists.RemoveSTBlock((uint)InputBlockSelect.MonitorBlock1);       // Monitor 1, not Input 1
            Assert.Equal(new uint[] { 520326, 520333, 520339 }, tool.Monitor.Select(b => b.Spn));

            // SerializeToFile looks the project up through the service locator. The project is
            // therefore exported from a MEF container, and the locator points at it only while the
            // file is written.
            var container = new CompositionContainer();
            container.ComposeExportedValue(project);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocatorAdapter(container));
            using var file = new TempFile(".icf");
            try { tool.SerializeToFile(file); }
            finally { ServiceLocator.SetLocatorProvider(null); }      // no later test finds this project
            // The exported file is read back with the matching decryptor and the same "Impulse"
            // root. It carries the service-tool module type, the monitor comments in SPN order,
            // the single retain entry and the project's J1939 address.
            using (var reader = new StreamReader(Ecdr0506aServiceTool.GetDecryptorStream(file)))
            {
                var exported = (Ecdr0506aServiceTool)new XmlSerializer(typeof(Ecdr0506aServiceTool), new XmlRootAttribute("Impulse")).Deserialize(reader);
                Assert.Equal("ECDR-0506A-ST", exported.General.Info.ModuleType);
                Assert.Equal(new[] { "Lever", "Valve", "Level" }, exported.Monitor.Select(b => b.Comment));
                Assert.Equal("Hours", exported.Retain.Single().Comment);
                Assert.Equal(128, exported.J1939Data.J1939Info.SA);
            }
        }

        [Fact]
        public void LogOnReadsTheUnitIdentityAndRefusesOtherFirmware()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();
            // LogOnFirmwareCheck requests the unit's firmware and bootloader identities. It reads
            // the production ID and date from memory words, and every answer comes from the Device
            // callback below.
            var device = new Ecdr0506aDeviceInfo(project, Can);
            uint firmware = 4100132;
            // The production ID takes 0x7EFB8 as its low word and 0x7EFB9 as its high word:
            // 0x075BCD15 = 123456789. The date word holds the day in its low five bits with the
            // month from bit 5, and the year in the second byte shifted left once. The test
            // expects year 99 to read as 1999.
            var words = new Dictionary<int, byte[]>
            {
                [0x7EFB8] = new byte[] { 0x15, 0xCD }, [0x7EFB9] = new byte[] { 0x5B, 0x07 },   // 123456789
                [0x7F013] = new byte[] { 5 | 3 << 5, 99 << 1 },                                 // 5 March, year 99
            };
            // Requests carry the unit's address in bits 8 to 15 and 0xF9 as their source. Every
            // reply carries the unit's address as its source byte. A memory read gives a 24-bit
            // address in bytes 1 to 3, low byte first. Its reply echoes 0x03 and the address, then
            // adds the word's two bytes.
            Device = (id, d) =>
            {
                int sa = Can.J1939Address;
                // A request whose PGN begins with 0xDA gets the firmware number as four
                // little-endian bytes followed by "A01" and a terminator. The version string joins
                // the two parts as "4100132A01". The bootloader answer is built the same way.
                if (id == (0x18EA00F9 | sa << 8) && d[0] == 0xDA)
                    Reply(0x18FEDA00 | sa, BitConverter.GetBytes(firmware).Concat(Encoding.ASCII.GetBytes("A01\0")).ToArray());
                else if (id == (0x18EA00F9 | sa << 8) && d[1] == 0xFF)
                    Reply(0x18FF0000 | sa, BitConverter.GetBytes(4100131u).Concat(Encoding.ASCII.GetBytes("B02\0")).ToArray());
                else if (id == (0x18EF00F9 | sa << 8) && words.TryGetValue(d[1] | d[2] << 8 | d[3] << 16, out byte[] w))
                    Reply(0x18EFF900 | sa, 0x03, d[1], d[2], d[3], w[0], w[1], 0, 0);
            };
            // Passed by ref; it holds the text of a refused log on.
            string status = "";

            Assert.True(device.LogOnFirmwareCheck(true, ref status));
            Assert.True(device.Online);
            Assert.Equal("4100132A01", device.FirmwareVersion);
            Assert.Equal("4100131B02", device.BootloaderVersion);
            Assert.Equal("123456789", device.ProductionID);
            Assert.EndsWith("1999", device.ActiveDate);

            device.LogOff();
            // A new device object on the same project now meets firmware 4100133. Log on refuses
            // it, puts the mismatch text in status and leaves the device offline.
            firmware = 4100133;     // a second unit, opened with the project's address 128
            var other = new Ecdr0506aDeviceInfo(project, Can);
            Assert.False(other.LogOnFirmwareCheck(true, ref status));
            Assert.Equal("Firmware does not match.  ", status);
            Assert.False(other.Online);
        }

        [Fact]
        public void FirmwareDownloadSendsTheBlockAtItsAddressThenChecksumAndReset()
        {
            byte[] image = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
            using var file = new TempFile(".hex");
            // The type 4 record sets the upper address to 0x0001. Two 16-byte data records at
            // 0x0000 and 0x0010 follow, and a type 1 record ends the file. Together they make one
            // 32-byte block at 0x00010000.
            File.WriteAllText(file, HexRecord(4, 0, 0x00, 0x01) + HexRecord(0, 0x0000, image.Take(16).ToArray())
                + HexRecord(0, 0x0010, image.Skip(16).ToArray()) + HexRecord(1, 0));
            int sa = Can.J1939Address;
            var commands = new List<byte[]>();
            var received = new List<byte>();
            Device = (id, d) =>
            {
                // Memory-access commands carry their code in byte 1. The reset code 0x08 is
                // answered with an address claim, and every other code with a status reply.
                if (id == (0x18D900F9 | sa << 8))
                {
                    commands.Add(d);
                    if (d[1] == 0x08) Reply(0x18EEFF00 | sa, 1, 2, 3, 4, 5, 6, 7, 8);   // reset: address claim
                    else Reply(0x18D8F900 | sa, 0, 0, 0, 0, 0, 0, 0xFF, 0xFF);
                }
                else if (id == (0x18EC00F9 | sa << 8) && d[0] == 0x10)
                    Reply(0x18ECF900 | sa, 0x11, d[3], 1, 0xFF, 0xFF, d[5], d[6], d[7]);
                else if (id == (0x18EB00F9 | sa << 8))
                {
                    // In a transport data packet, byte 0 is the sequence number and bytes 1 to 7
                    // are payload. 32 bytes need five packets, so the last three bytes of each
                    // transfer are padding.
                    received.AddRange(d.Skip(1));
                    // After packet 5 the transfer is acknowledged as complete (32 bytes, 5
                    // packets), and then a status reply follows.
                    if (d[0] == 5)
                    {
                        Reply(0x18ECF900 | sa, 0x13, 32, 0, 5, 0xFF, 0x00, 0xD7, 0x00);
                        Reply(0x18D8F900 | sa, 0, 0, 0, 0, 0, 0, 0xFF, 0xFF);
                    }
                }
            };
            // Each FirmwareData is loaded, prepared, stepped once per block and finished. Every
            // stage returns a FirmwareResult.
            var firmware = new FirmwareData(Can);

            Assert.True(firmware.ReadFromFile(file));
            Assert.Equal(FirmwareResult.OK, firmware.PrepareDownload());
            Assert.Equal(FirmwareResult.OK, firmware.DoDownloadStep(out int percent));
            Assert.Equal(100, percent);
            Assert.Equal(FirmwareResult.OK, firmware.FinishDownload());

            // The five commands are checked in their order. The third carries the block address in
            // bytes 2 to 5, low byte first, and the fourth carries the checksum in byte 2.
            Assert.Equal(new byte[] { 0x1D, 0x1D, 0x85, 0x0E, 0x08 }, commands.Select(c => c[1]));
            Assert.Equal(new byte[] { 0x00, 0x00, 0x01, 0x00 }, commands[2].Skip(2).Take(4));    // block at 0x00010000
            Assert.Equal(image, received.Take(32));
            // The checksum is the two's complement of the byte sum: 0 + 1 + ... + 31 = 496 =
            // 0x1F0, so the byte is 0x10.
            Assert.Equal((byte)-image.Sum(b => b), commands[3][2]);

            // Records apart in memory go as two blocks, each sent at its own address.
            File.WriteAllText(file, HexRecord(4, 0, 0x00, 0x01) + HexRecord(0, 0x0000, image.Take(16).ToArray()) + HexRecord(0, 0x0010, image.Skip(16).ToArray())
                + HexRecord(0, 0x0100, image.Skip(16).ToArray()) + HexRecord(0, 0x0110, image.Take(16).ToArray()) + HexRecord(1, 0));
            // In the second file, records 0x0000 and 0x0010 are contiguous, but a gap comes before
            // 0x0100. The data therefore splits into two 32-byte blocks.
            commands.Clear();
            received.Clear();
            firmware = new FirmwareData(Can);
            Assert.True(firmware.ReadFromFile(file));
            Assert.Equal(FirmwareResult.OK, firmware.PrepareDownload());
            // Each DoDownloadStep sends one block: the first step returns InProcess and the last
            // returns OK.
            Assert.Equal(FirmwareResult.InProcess, firmware.DoDownloadStep(out percent));
            Assert.Equal(FirmwareResult.OK, firmware.DoDownloadStep(out percent));
            Assert.Equal(new[] { 0x10000, 0x10100 }, commands.Where(c => c[1] == 0x85).Select(c => BitConverter.ToInt32(c, 2)));
            // Each block travels as five seven-byte packets, 35 bytes in all, of which the first
            // 32 are data. The filter i % 35 < 32 drops each transfer's padding.
            Assert.Equal(image.Concat(image.Skip(16)).Concat(image.Take(16)), received.Where((b, i) => i % 35 < 32));
        }

        [Fact]
        public void SettingsKeepTheirLimitsAndThePasswordGivesItsChecksum()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();
            var j1939 = new J1939SettingsViewModel { ProjectData = project };
            var info = new InformationViewModel { ProjectData = project };
            Func<SPN, decimal> parm = spn => project.Control.First(p => p.Spn == (uint)spn).DefaultValue;

            // BaudRate is given in kbit/s and stored as a code: 500 gives 2 and 250 gives 3.
            j1939.BaudRate = 500;
            Assert.Equal(2, parm(SPN.BaudRate));
            j1939.BaudRate = 250;
            Assert.Equal(3, parm(SPN.BaudRate));
            // An address of 248 is refused with ArgumentException, and the stored address stays
            // 128.
            Assert.Throws<ArgumentException>(() => j1939.J1939Address = 248);
            Assert.Equal(128, j1939.J1939Address);

            Assert.Equal("None", info.SecurityKey);
            info.SecurityKey = "ABC";                       // words 0x4241 + 0x43, complemented
            // 0x4241 + 0x0043 = 0x4284, and its 16-bit complement is 0xBD7B. The plain key is kept
            // in Security.
            Assert.Equal(0xBD7B, parm(SPN.SecurityKey));
            Assert.Equal("ABC", project.Security);
            info.SecurityKey = "******";                    // the masked text keeps the key
            Assert.Equal(0xBD7B, parm(SPN.SecurityKey));
            // The word "none" is accepted in lower case as well. It sets the no-lock value 0xFFFF
            // and empties Security.
            info.SecurityKey = "none";
            Assert.Equal(0xFFFF, parm(SPN.SecurityKey));
            Assert.Equal("", project.Security);
        }

        [Fact]
        public void StatusBarShowsTheActiveFaultAndHandsTheMessageToTheFaultScreen()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();
            // Once the device logs on for monitoring, the status bar listens for DM1. A frame from
            // the unit fills FaultInfo and FaultDescription on another thread, so the test waits
            // before asserting.
            var device = new Ecdr0506aDeviceInfo(project, Can);
            var bar = new StatusBarViewModel(null, device) { ModuleCommunication = Can, ActiveFaultsView = new ActiveFaultsViewModel() };
            string status = "";

            Assert.True(device.LogOnMonitor(true, ref status));
            Reply(0x18FECA00 | Can.J1939Address, 0x04, 0xFF, 0x08, 0xF0, 0xE3, 0x02, 0xFF, 0xFF);   // SPN 520200, FMI 3
            WaitFor(() => !string.IsNullOrEmpty(bar.FaultDescription));

            Assert.True(bar.FaultInfo.Fault);
            Assert.Equal(520200, bar.FaultInfo.spn);
            Assert.EndsWith("'Voltage above normal, or shorted to high source'", bar.FaultDescription);
            // RefreshActiveFaults decodes the DM1 that the status bar handed to the fault screen.
            bar.ActiveFaultsView.RefreshActiveFaults();
            Assert.Equal(520200u, bar.ActiveFaultsView.ActiveFaults.Single().SPN);
            // Logging off clears the fault text.
            device.LogOff();
            Assert.Equal("", bar.FaultDescription);
        }

        [Fact]
        public void FaultHistoryRequestsDm2AndClearSendsDm3()
        {
            // ReadFaultHistory requests DM2 (PGN 0xFECB) and decodes the single-frame reply like a
            // DM1: the lamp bytes, then four-byte DTCs.
            var history = new FaultHistoryViewModel { ModuleCommunication = Can, ActiveFaultsView = new ActiveFaultsViewModel() };
            int sa = Can.J1939Address;
            Device = (id, d) =>
            {
                if (id == (0x18EA00F9 | sa << 8) && d[0] == 0xCB && d[1] == 0xFE)
                    Reply(0x18FECB00 | sa, 0x00, 0xFF, 0x64, 0x00, 0x01, 0x03, 0xFF, 0xFF);   // SPN 100, FMI 1, 3 times
            };

            history.ReadFaultHistory();
            var row = history.FaultHistory.Single();
            Assert.Equal(100u, row.SPN);
            Assert.Equal(1, row.FMI);
            Assert.Equal(3, row.Occ);

            // Clearing sends a request for DM3 (PGN 0xFECC, low byte first) and empties the list.
            history.ClearFaultHistoryCommand.Execute(null);
            Assert.Equal(new byte[] { 0xCC, 0xFE, 0x00 }, Sent.Last().Data.Take(3));
            Assert.Empty(history.FaultHistory);
        }
    }
}
