using System.Linq;
using AlmeTro.Infrastructure.Enums;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The Ecdr0506a module's logic. RadDiagramViewModel (Visibility fields, Telerik shapes) and the
    /// block galleries (WPF shapes built in their constructors) cannot load under Mono, so the
    /// free-block table they hand on to is driven with the gallery's instance limits, and
    /// selectInput, the memory figures and the galleries are left to the WPF build.
    /// </summary>
    public class Ecdr0506aTests
    {
        // CustomGalleryCollection.MaxBlocks: instances per block type (high byte of a block ID).
        private static readonly uint[] MaxBlocks = { 7, 6, 10, 18, 20, 18, 51, 63, 127, 23, 36, 9, 85, 127, 63, 63, 63, 51, 51, 120, 127, 63 };

        [Fact]
        public void FreeBlockTableHandsOutTheLowestFreeInstanceUntilTheTypeIsFull()
        {
            var table = new FreeBlockTable(MaxBlocks);
            Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 3).Select(_ => table.FindFreeBlock(0x0900)));
            Assert.False(table.IsBlockFree(0x0901));
            Assert.Equal(3, table.GetBlockCount(0x0900));

            table.SetFreeBlock(0x0901);
            Assert.Equal(3, table.GetBlockCount(0x0900));
            Assert.Equal(1, table.FindFreeBlock(0x0905));
            table.SetFreeBlock(0x0902);
            Assert.Equal(2, table.GetBlockCount(0x0900));

            // A used instance beyond the 32 bits of the first word: the Ramp type has 51.
            table.SetUsedBlock(0x0632);
            Assert.Equal(51, table.GetBlockCount(0x0600));
            Assert.Equal(0, table.GetBlockCount(0x1500));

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
            Assert.Equal(150, ((InputConfigurationMode)5).GetMaxScale());
            Assert.Equal(InputType.DigitalInput, ((InputConfigurationMode)7).ToUiType());
            Assert.Equal(InputType.PwmInput, ((InputConfigurationMode)10).ToUiType());
            Assert.Equal(10, ((InputConfigurationMode)9).GetDivider());
            Assert.Equal(InputType.FrequencyInput, ((InputConfigurationMode)12).ToUiType());
        }

        [Fact]
        public void NewProjectParametersTravelAsSixteenBitWords()
        {
            var project = new Ecdr0506aProject();
            project.CreateNewProject();

            Assert.All(project.Control.Concat(project.Monitor), p => Assert.Equal(DataTypes.UInt16, p.DataType));
            Assert.Equal(new byte[] { 0x34, 0x12 }, DataConverter.ConvertToNetworkData((DataType)DataTypes.UInt16, 0x1234).Take(2));
            Assert.Equal("Scale Block 2 Input Select", ((SPN)3015).ToDescriptionString());
        }

        [Fact]
        public void DiagnosticMessagesDecodeIntoFaultRows()
        {
            var faults = new ActiveFaultsViewModel();
            // Lamps, then SPN 520200 (0x7F008) FMI 3 seen twice, SPN 100 FMI 1 once, then an empty DTC.
            byte[] dm1 = { 0x04, 0xFF, 0x08, 0xF0, 0xE3, 0x02, 0x64, 0x00, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00 };

            var rows = faults.DecodeDtcs(dm1, dm1.Length);

            Assert.Equal(new uint[] { 520200, 100 }, rows.Select(r => r.SPN));
            Assert.Equal(new byte[] { 3, 1 }, rows.Select(r => r.FMI));
            Assert.Equal(new byte[] { 2, 1 }, rows.Select(r => r.Occ));
            Assert.Equal("Voltage above normal, or shorted to high source", rows[0].FmiDescription);
            Assert.Equal("No Faults", faults.DecodeDtcs(new byte[14], 14).Single().SpnDescription);
            Assert.Equal("Communication Fault", faults.DecodeDtcs(dm1, -1).Single().SpnDescription);
        }
    }
}
