using System.IO;
using System.Linq;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The Ecdr0506a diagram editor's rules that run without WPF. RadDiagramViewModel (Visibility and
    /// brush fields), the ribbon view model that exports and imports a macro (Visibility fields, file
    /// dialogs) and the diagram screens cannot load under Mono, so selectInput, the memory figures and
    /// the import's id remapping run only in the WPF build; the macro file both ends pass through and
    /// the rule that picks the parameters the import remaps are driven here.
    /// </summary>
    public class Ecdr0506aDiagramTests
    {
        [Fact]
        public void ExportedMacroFileReadsBackAsTheImportExpectsIt()
        {
            // As the ribbon's Export writes it: six output links, then each block's parameters (a
            // Scale block fed by the macro's second input, kept macro-relative) and the block texts.
            var export = new Ecdr0506aMacro();
            export.CreateNewMacro();
            for (uint k = 0; k < 6; k++)
                export.Control.Add(new Parm { Spn = 18007 + k, DefaultValue = k == 0 ? 0x0302 : 0 });
            export.Control.Add(new Parm { Spn = 3029, DefaultValue = 0x1301 });
            export.Control.Add(new Parm { Spn = 3030, DefaultValue = 250 });
            export.CustomTxt.Add(new CusTxt { BlockID = 0x0302, DefaultValue = "Pressure", X = 160, Y = 40 });
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mef");
            try
            {
                export.SerializeToFile(file);
                var import = new Ecdr0506aMacro();
                import.DeserializeFromFile(file);

                Assert.Equal(export.Control.Select(p => new { p.Spn, p.DefaultValue }), import.Control.Select(p => new { p.Spn, p.DefaultValue }));
                var text = import.CustomTxt.Single();
                Assert.Equal(new object[] { 0x0302u, "Pressure", 160m, 40m }, new object[] { text.BlockID, text.DefaultValue, text.X, text.Y });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void BlockTextsPinNamesAndCommentsComeBackWithTheProject()
        {
            // As SaveCustomText_and_Position leaves them in the project before it is written.
            var saved = new Ecdr0506aProject();
            saved.CreateNewProject();
            var text = saved.CustomTxt.First(t => t.BlockID == 0x0302);
            text.DefaultValue = "Pressure";
            text.X = 160;
            text.Y = 40;
            saved.MacroPinTxt.First(p => p.BlockID == 0x1300 + 12 + 6).DefaultValue = "Valve";
            saved.CommentBoxes.Add(new CommentBox { DefaultValue = "Note", X = 20, Y = 30, Width = 120, Height = 64, Color = "Yellow", MacroID = 2 });
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".icf");
            try
            {
                Ecdr0506aTests.WriteProjectFile(saved, file);
                var opened = new Ecdr0506aProject();
                opened.DeserializeFromFile(file);
                text = opened.CustomTxt.First(t => t.BlockID == 0x0302);
                Assert.Equal(new object[] { "Pressure", 160m, 40m }, new object[] { text.DefaultValue, text.X, text.Y });
                Assert.Equal("Valve", opened.MacroPinTxt.First(p => p.BlockID == 0x1300 + 12 + 6).DefaultValue);
                Assert.Equal("In 1", opened.MacroPinTxt.First(p => p.BlockID == 0x1300 + 12).DefaultValue);
                var comment = opened.CommentBoxes.Single();
                Assert.Equal(new object[] { "Note", 20.0, 30.0, 120.0, "Yellow", 2L }, new object[] { comment.DefaultValue, comment.X, comment.Y, comment.Width, comment.Color, comment.MacroID });

                // Without comments the list comes back empty, as loadCommentBoxes walks it.
                saved.CommentBoxes.Clear();
                Ecdr0506aTests.WriteProjectFile(saved, file);
                opened.DeserializeFromFile(file);
                Assert.Empty(opened.CommentBoxes);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportRemapsTheLinkParametersAndNoSetting()
        {
            // Input selects hold a source block ID, which the import moves to the blocks it claims;
            // settings hold plain values. Scale: 14 parameters, input select first.
            Assert.True(((SPN)3001).ModifiedByMacroImport());
            Assert.True(((SPN)3029).ModifiedByMacroImport());
            Assert.False(((SPN)3030).ModifiedByMacroImport());
            // PID: enable, set point and feedback are links, the gains are not.
            Assert.True(new[] { 9001, 9002, 9003, 9012 }.All(s => ((SPN)s).ModifiedByMacroImport()));
            Assert.False(((SPN)9004).ModifiedByMacroImport());
            // Macro pins: every connector select; the connector count is no link.
            Assert.True(((SPN)18007).ModifiedByMacroImport());
            Assert.True(((SPN)18120).ModifiedByMacroImport());
            Assert.False(((SPN)18000).ModifiedByMacroImport());
            // Fault: the input select is the third of four.
            Assert.True(((SPN)20003).ModifiedByMacroImport());
            Assert.False(((SPN)20001).ModifiedByMacroImport());
        }
    }
}
