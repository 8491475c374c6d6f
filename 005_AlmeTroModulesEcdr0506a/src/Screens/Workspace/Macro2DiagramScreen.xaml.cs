/*
 * Keeps the device model in step with a function-block diagram. Shape and connection events from
 * the diagram become block allocations, input selections and memory-bar updates on the shared
 * RadDiagramViewModel. Copy, paste and print are bound at class level to Macro2DisplayDiagram.
 * Paste first checks the clipboard XML for enough free blocks and strips its connections, then
 * lets the diagram recreate the shapes, then rebuilds each link through connectorMappings, which
 * the deserialization handler fills while ViewModel.Pasting is true. New links are accepted only
 * between a lower-case and an upper-case connector with the same letter, and only if they close no
 * loop; visibility changes hand this diagram and its mapping table to the ribbon.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.ServiceLocation;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using NLog;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class Macro2DiagramScreen : UserControl
    {
        /// <summary>
        /// Passed to the ribbon as CurrentMacroIndex whenever this screen's visibility changes.
        /// </summary>
        const int M_ID = 2;

        /// <summary>
        /// MEF fills this import after the constructor has run, replacing the null DataContext set
        /// there; the setter ignores the injected value and uses whatever the service locator
        /// returns. Both accessors call MemoryBarUpdate(0), so every read of ViewModel in this
        /// class also triggers a memory-bar update.
        /// </summary>
        [Import]
        RadDiagramViewModel ViewModel
        {
            get {
                    (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                    return this.DataContext as RadDiagramViewModel; ;
                }
            set {
                    this.DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                    (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                }
        }

        /// <summary>
        /// Filled only during a paste by RadDiagram_ShapeDeserialized. The key is a connector name
        /// as it came off the clipboard; the value is the connector name at the same position after
        /// the shape was configured, plus the shape itself. Dictionary.Add throws on a repeated
        /// key, so the paste handler clears the table when it finishes. The same instance is handed
        /// to the ribbon view model in Macro2Diagram_IsVisibleChanged.
        /// </summary>
        public Dictionary<String, Tuple<string, BlockShape>> connectorMappings = new Dictionary<String, Tuple<string, BlockShape>>();

        public Macro2DiagramScreen()
        {

            // Set before InitializeComponent so the Telerik controls built from the XAML pick up
            // the custom localized strings.
            LocalizationManager.Manager = new CustomLocalizationManager();

            InitializeComponent();

            // DiagramConstants are static, so the 40-unit routing grid and the zero container
            // margin apply to every diagram in the process, not only this one.
            DiagramConstants.RoutingGridSize = 40;
            DiagramConstants.ContainerMargin = 0; 

            // Subscribes to the process-wide default serialization service, so block shapes from
            // any diagram get the extra attributes written by SerializeBlockShape. The part is
            // exported as shared, so one instance makes this subscription.
            SerializationService.Default.ItemSerializing += Custom_ItemSerializing;

            // Class command bindings route Paste, Copy and Print for every Macro2DisplayDiagram
            // instance to this screen's handlers.
            CommandBinding cb_paste = new CommandBinding(DiagramCommands.Paste, Diagram_Paste);
            CommandManager.RegisterClassCommandBinding(typeof(Macro2DisplayDiagram), cb_paste);
            CommandBinding cb_copy = new CommandBinding(DiagramCommands.Copy, Diagram_Copy);
            CommandManager.RegisterClassCommandBinding(typeof(Macro2DisplayDiagram), cb_copy);
            CommandBinding cb_print = new CommandBinding(DiagramExtensionCommands.Print, Diagram_Print);
            CommandManager.RegisterClassCommandBinding(typeof(Macro2DisplayDiagram), cb_print);

            // One A* router serves both normal and free routing; AvoidShapes makes connection
            // paths go around blocks.
            AStarRouter router = new AStarRouter(diagram) { WallOptimization = false, AvoidShapes = true };
            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;

            // The MEF import of ViewModel assigns the real DataContext once composition finishes.
            this.DataContext = null;

        }

        private void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
        {
            // Prints the whole diagram with an empty title and a 30-unit margin on every side.
            diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300.0));
        }

        private void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            // A snapshot list is needed because changing IsSelected alters SelectedItems while the
            // loop runs.
            var selection = diagram.SelectedItems.ToList();

            foreach (var selectedItem in selection)
            {
                // Blocks and connector shapes whose AllowCopy is false are deselected; other item
                // types, such as connections, keep their selection.
                if (selectedItem is BlockShape)
                {
                    (selectedItem as BlockShape).IsSelected = (selectedItem as BlockShape).AllowCopy;
                }

                if (selectedItem is MacroConnShape)
                {
                    (selectedItem as MacroConnShape).IsSelected = (selectedItem as MacroConnShape).AllowCopy;
                }
            }

            // If nothing copyable remains, the clipboard is emptied so a later paste cannot bring
            // back an earlier copy.
            if (diagram.SelectedItems.Count() == 0)
                Clipboard.Clear();
            else
                diagram.Copy();
        }

        private void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            // The clipboard text is expected to be the diagram's XML. Text that fails to parse
            // lands in the catch, and the paste is abandoned without a message.
            String strData = Clipboard.GetText();

            // Pairs of (source, target) connector positions as written in the clipboard XML, used
            // to rebuild links after the shapes are pasted.
            var _connectionMappings = new List<Tuple<String, String>>();
            // Pairs of (copied block ID, ID of the free instance found for it). IDs keep the block
            // kind in the high byte and the instance in the low byte, so a copied 0x0305 whose
            // kind has instance 7 free is recorded as (0x0305, 0x0307).
            var usedFreeBlocks = new List<Tuple<UInt16, UInt16>>();

            // Becomes true only when at least one BlockShape element is present and every one of
            // them has a MyID and a free instance; a clipboard holding no blocks therefore pastes
            // nothing.
            bool all_blocks_copied = false;
            try
            {
                // scan for blocks and assignments and test for conflincits.  If there are any the don't allow
                // the paste

                var pasteDoc = XDocument.Parse(strData);

                // check for all blocks copied

                var shapes = pasteDoc.XPathSelectElements("/RadDiagram/Shapes/BlockShape");

                foreach (var shape in shapes)
                {
                    all_blocks_copied = true;
                    // A block without MyID was not written by SerializeBlockShape, so the whole
                    // paste is refused.
                    var blockIDAttribute = shape.Attribute("MyID");
                    if (blockIDAttribute == null)
                    {
                        all_blocks_copied = false;
                        break;
                    }

                    UInt16 blockID = Convert.ToUInt16(blockIDAttribute.Value);

                    // A result of -1 means no instance of this block's kind is free; the message
                    // names the kind through the high byte of the ID.
                    int newBlockIndex = ViewModel.FindFreeBlock(blockID);

                    if (newBlockIndex == -1)
                    {
                        all_blocks_copied = false;
                        MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[blockID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;

                    }

                    // Masking with 0xFF00 keeps only the kind byte, and adding the free index
                    // gives the ID the pasted copy would take.
                    InputBlockSelect blockSelect = (InputBlockSelect)(blockID & 0xFF00);

                    usedFreeBlocks.Add(
                        new Tuple<UInt16, UInt16>(blockID, (UInt16)((UInt16)blockSelect + newBlockIndex))
                    );


                }

                // check for assignments in a connector


                if (all_blocks_copied)
                {
                    // Runs only after every block has passed. A connection element missing its
                    // SourceConnectorPosition or TargetConnectorPosition attribute throws here and
                    // cancels the paste through the catch.
                    var connections = pasteDoc.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();

                    if (connections.Any())
                    {
                        foreach (var connectionElement in connections)
                        {
                            var srcPos = connectionElement.Attribute("SourceConnectorPosition").Value;
                            var targetPos = connectionElement.Attribute("TargetConnectorPosition").Value;

                            _connectionMappings.Add(new Tuple<String, String>(srcPos, targetPos));

                        }

                        // get rid of the existing connections as we'll redraw them with the proper shapes.

                        var connectionNodes = pasteDoc.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection");

                        connectionNodes.Remove();

                        // The stripped document replaces the clipboard text so diagram.Paste
                        // recreates shapes only; the original text is put back in the finally
                        // block after the paste.
                        Clipboard.SetText(pasteDoc.ToString());

                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a failed parse or a failed ID conversion, is treated
                // the same as a refused paste.
                all_blocks_copied = false;
            }
            finally
            {
                // Runs on success and failure alike: every instance found during the check is
                // handed back with SetFreeBlock, and the pasted shapes claim instances again as
                // they deserialize.
                foreach (var mapping in usedFreeBlocks)
                {
                    ViewModel.SetFreeBlock(mapping.Item2);
                }
            }


            if (all_blocks_copied)
            {
                try
                {
                    // While Pasting is true, RadDiagram_ShapeDeserialized records each pasted
                    // shape's connector names in connectorMappings.
                    ViewModel.Pasting = true;

                    diagram.Paste();

                    // A link is rebuilt only when both of its ends were recreated; the others are
                    // skipped.
                    foreach (var mapping in _connectionMappings)
                    {
                        // now iterate thru what we received after the paste

                        if (connectorMappings.ContainsKey(mapping.Item1) && connectorMappings.ContainsKey(mapping.Item2))

                        {
                            var srcMapping = connectorMappings[mapping.Item1];
                            var dstMapping = connectorMappings[mapping.Item2];
                            var src = srcMapping.Item1;
                            var dst = dstMapping.Item1;
                            var c1 = diagram.AddConnection(srcMapping.Item2, dstMapping.Item2, src, dst, false);

                            // Connector names are one letter followed by a number. The same case
                            // rule as in diagram_ConnectionManipulationCompleted decides which end
                            // gives the SPN and which gives the input select, and the view model
                            // is told about the link just as for a hand-drawn one.
                            string srcLetter = src.Substring(0, 1);
                            string dstLetter = dst.Substring(0, 1);
                            int srcNumber = int.Parse(src.Substring(1));
                            int dstNumber = int.Parse(dst.Substring(1));
                            SPN spn;
                            InputBlockSelect select;

                            // For a source of "a12" and a target of "A40", the lower-case source
                            // makes 40 the SPN and 12 the input select; an upper-case source swaps
                            // the roles.
                            if (char.IsLower(srcLetter[0]))
                            {
                                spn = (SPN)(uint)dstNumber;
                                select = (InputBlockSelect)srcNumber;
                            }
                            else
                            {
                                spn = (SPN)(uint)srcNumber;
                                select = (InputBlockSelect)dstNumber;
                            }

                            (c1 as RadDiagramConnection).StrokeThickness = 2;
                            ViewModel.selectInput(spn, select);


                        }
                    }

                    // Copies each original block's settings onto the instance recorded for it
                    // during the check.
                    foreach (var mapping in usedFreeBlocks)
                    {
                        ViewModel.Copy_Block_Settings(mapping.Item1, mapping.Item2, 2);
                    }
                }
                finally
                {
                    // Puts back the clipboard text as it was before the connections were stripped,
                    // so the same content can be pasted again. The mapping table is cleared and
                    // Pasting is reset even if the paste throws.
                    Clipboard.SetText(strData);
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }

        }

        private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            // MyName and MyID are written for every block; RadDiagram_ShapeDeserialized reads them
            // back, and the paste check requires MyID.
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
            // Only kinds 0x000, 0x100 and 0xB00 carry the type key, custom text and input SPN. The
            // deserialization handler restores these three fields for exactly the same kinds, so
            // the two lists must stay in step.
            if (((shape.BlockID & 0xFF00) == 0x100) || ((shape.BlockID & 0xFF00) == 0) || ((shape.BlockID & 0xFF00) == 0xB00))
            {
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                serializationInfo["MyText"] = shape.CustomText.ToString();
                serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
            }
        }

        private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {

            // Items that are not blocks keep the default serialization.
            var shape = e.Entity as BlockShape;

            if (shape != null)
            {
                SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            var shape = e.Shape as BlockShape;
            if (shape != null)
            {
                // A missing MyName means the ItemSerializing handler did not run for this shape,
                // so the attributes are added here; otherwise they are left as written.
                if (e.SerializationInfo["MyName"] == null)
                {
                    SerializeBlockShape(shape, e.SerializationInfo);
                }
            }
        }

        private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            if (e.Shape as BlockShape != null)
            {
                // Connector names are captured before the block is configured below, so they still
                // match the positions stored in the clipboard.
                var connectors = new List<string>();
                connectors.AddRange(e.Shape.Connectors.Select(c => c.Name));
                // The runtime type of InBlockSelect_SPN is used to parse the stored InputSPN text
                // back into an enum value.
                Type spnType = (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).InBlockSelect_SPN.GetType();

                (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
                (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

                // The comment kind gets default text and its TypeKey instead of a block instance.
                if (((e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID & 0xFF00) == 0xFF00)
                {
                    (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).TypeKey = "Comment";
                }

                // if the function block is an input or a boolean then don't reset the block values to default

                else if (
                    ((e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID & 0xFF00) != 0x100 &&
                    ((e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID & 0xFF00) != 0x0000 &&
                    ((e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID & 0xFF00) != 0xB00
                  )
                {
                    // Other kinds take a fresh free instance and are reconfigured from defaults,
                    // so their pasted settings come from Copy_Block_Settings rather than from the
                    // XML.
                    var block = ViewModel.FindFreeBlock((e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID);
                    if (!ViewModel.NoFreeBlock(block, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(block, e.Shape as BlockShape, 2m);
                }
                else
                {
                    (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                    (e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(spnType, e.SerializationInfo["InputSPN"].ToString());
                    // These kinds keep their serialized ID and mark that ID as used instead of
                    // looking for a free one.
                    ViewModel.SetUsedBlock((e.Shape as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape).BlockID);
                }

                if (ViewModel.Pasting)
                {
                    // Names are matched by index: the i-th name from before configuration maps to
                    // the i-th connector name now. Adding a name that is already a key throws.
                    for (var i = 0; i < connectors.Count; i++)
                    {
                        connectorMappings.Add(connectors[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }

        private void diagram_ConnectionManipulationCompleted(object sender, Telerik.Windows.Controls.Diagrams.ManipulationRoutedEventArgs e)
        {
            // Set when the A connector in the new link already has a connection, so each A
            // connector takes at most one link.
            bool bConnectionExists = false;

            // Only the Attaching step is inspected. Every outcome that rejects the link sets
            // Handled, and every other manipulation status is marked handled too.
            if (e.ManipulationStatus == ManipulationStatus.Attaching)
            {
                // Both ends must exist and the connection must have exactly two manipulation
                // points; otherwise the link is rejected.
                if (e.Connection.SourceConnectorResult != null && e.Connector != null)
                {

                    if (e.Connection.ManipulationPoints.Count == 2)
                    {
                        String sourceIndex = e.Connection.SourceConnectorResult.Name;
                        String targetIndex = e.Connector.Name;


                        Macro2DisplayDiagram mDiagram = (Macro2DisplayDiagram)sender;

                        // For example, "A40" gives the letter "A" and the number 40; a name with
                        // no digits after its letter makes int.Parse throw.
                        string srcLetter = sourceIndex.Substring(0, 1);
                        string dstLetter = targetIndex.Substring(0, 1);
                        int srcNumber = int.Parse(sourceIndex.Substring(1));
                        int dstNumber = int.Parse(targetIndex.Substring(1));


                        // Only one end is checked: the source when it is an A connector, otherwise
                        // the target.
                        if (srcLetter == "A")
                        {
                            foreach (var connection in mDiagram.Connections)
                            {
                                if (sourceIndex == connection.SourceConnectorPosition || sourceIndex == connection.TargetConnectorPosition)
                                {
                                    bConnectionExists = true;
                                }
                            }
                        }
                        else
                        {
                            if (dstLetter == "A")
                            {
                                foreach (var connection in mDiagram.Connections)
                                {
                                    {
                                        if (targetIndex == connection.SourceConnectorPosition || targetIndex == connection.TargetConnectorPosition)
                                        {
                                            bConnectionExists = true;
                                        }
                                    }
                                }
                            }
                        }

                        // A link is accepted only between the lower-case and upper-case forms of
                        // the same letter, such as "a12" to "A40"; pairs with the same case and
                        // pairs of different letters are refused.
                        if (bConnectionExists) e.Handled = true;

                        else if (srcLetter == dstLetter) e.Handled = true;
                        else if (srcLetter.ToUpper() == dstLetter.ToUpper())
                        {
                            SPN spn;
                            InputBlockSelect select;

                            // normalize the connection

                            if (char.IsLower(srcLetter[0]))
                            {
                                // The lower-case end always supplies the input select and the
                                // upper-case end the SPN, so the link means the same in either
                                // drawing direction: "a12"→"A40" and "A40"→"a12" both give SPN 40
                                // and select 12.
                                spn    = (SPN)(uint)dstNumber;
                                select = (InputBlockSelect)(uint)srcNumber;
                            }
                            else
                            {
                                spn    = (SPN)(uint)srcNumber;
                                select = (InputBlockSelect)(uint)dstNumber;
                            }

                            // A link that would close a cycle is refused before the view model is
                            // changed.
                            if (is_it_a_loop(select, spn)) e.Handled = true;

                            else
                            {

                                (e.Connection as RadDiagramConnection).StrokeThickness = 2;

                                // Records the selection in the view model; diagram_ItemsChanged
                                // sets it back to NotUsed when the connection is deleted.
                                ViewModel.selectInput(spn, select);

                            }
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }

            }
            else if ((e.ManipulationStatus == ManipulationStatus.Detaching ||
                     e.ManipulationStatus == ManipulationStatus.Moved))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        private bool is_it_a_loop(InputBlockSelect select, SPN spn)
        {
            // Returns true when following input selections upstream from select reaches spn,
            // meaning the new link would close a cycle.
            bool loop = false;

            var mySelect = select;
            // A select value packs the block kind in its high byte and the instance in its low
            // byte, so 0x0302 is instance 2 of kind 3.
            int myindex = ((ushort)mySelect & 0xFF);
            int blockID = (((ushort)mySelect >> 8) & 0xFF);
            SPN currentSPN = 0;
            uint mumConnectors;

            // NotUsed has no block behind it, so it gets zero connectors and neither walk below
            // starts.
            if (mySelect != InputBlockSelect.NotUsed)
                mumConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[blockID];
            else
                mumConnectors = 0;

            // A block with two connectors has one input, so its chain is followed step by step;
            // reaching a LoopbackBlock1 kind ends the walk without a loop.
            if (mumConnectors == 2 && (mySelect & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1)
            {
                // The walk stops on an empty select, on a LoopbackBlock1 kind, on reaching spn, or
                // on a block that does not have exactly two connectors.
                do
                {
                    // An instance's parameters start at BlockInSelSPN for its kind plus the index
                    // times BlockNumParams. With a base of 1000, 10 parameters per instance and
                    // index 2, this gives SPN 1020, whose value is the next select upstream.
                    currentSPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[blockID] + (uint)(myindex * (long)ViewModel.ToolboxGallery.BlockNumParams[blockID]));
                    mySelect = (InputBlockSelect)ViewModel.GetValueFromSPN(currentSPN);
                    blockID = (((ushort)mySelect >> 8) & 0xFF);
                    myindex = ((ushort)mySelect & 0xFF);

                    if (mySelect != InputBlockSelect.NotUsed)
                        mumConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[blockID];
                    else
                        mumConnectors = 0;
                }
                while ((int)mySelect != 0 && (mySelect & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1 && currentSPN != spn && mumConnectors == 2);
            }

            // A loop is reported when the last SPN read equals the SPN being connected.
            loop = (select != InputBlockSelect.NotUsed && currentSPN == spn);

            // A block with more than two connectors has several inputs. Their selects sit in
            // mumConnectors - 1 consecutive SPNs from the instance base; each is compared with spn
            // and then followed recursively, and the search stops at the first loop found.
            if (!loop && mumConnectors > 2)
            {
                currentSPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[blockID] + (uint)(myindex * (long)ViewModel.ToolboxGallery.BlockNumParams[blockID]));

                for (uint i = 0; (uint)i < (mumConnectors - 1) && !loop; i++)
                {
                    mySelect = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)currentSPN + (uint)i));

                    loop = ((uint)currentSPN + (uint)i == (uint)spn);

                    if (!loop) loop = is_it_a_loop(mySelect, spn);
                }
            }


            return loop;

        }

        private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            // Decides whether the settings pane may open for the item and, for a block, which tabs
            // show and how large the pane is.
            var diagramItem = e.ContextItems.First();
            
            // Connections, connector shapes and selections of more than one item get no settings
            // pane.
            if (diagramItem is RadDiagramConnection || e.ContextItems.Count() > 1 || diagramItem is MacroConnShape)
            {
                e.Handled = true;
            }
            else if (diagramItem is BlockShape)
            {
                string typeKey = (diagramItem as BlockShape).TypeKey;
                // Defaults for a block: the settings tab is shown and selected, text entry is
                // shown, and colour is hidden. The branches below adjust these per TypeKey.
                ViewModel.ColorVisibility      = System.Windows.Visibility.Collapsed;
                ViewModel.ColorSelected        = false;
                ViewModel.TextEntryVisibility  = System.Windows.Visibility.Visible;
                ViewModel.TextEntrySelected    = false;
                ViewModel.SettingsTabVisibility= System.Windows.Visibility.Visible;
                ViewModel.SettingsSelected     = true;

                // TypeKey is matched by substring and the first matching branch wins, so a key
                // containing both "Input" and "Select" is sized as an input. A null or unmatched
                // key leaves the pane at the size the last block set.
                if ( typeKey != null)
                {
                    if (typeKey.IndexOf("Input") != -1 || typeKey.IndexOf("Timer") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if (typeKey.IndexOf("CANRx") != -1 || typeKey.IndexOf("CANTx") != -1)
                    {
                        if ((diagramItem as BlockShape).BlockName.IndexOf("J1939 Rx") != -1)
                            // J1939 Rx
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            // CAN Tx and Rx
                            settingsPane.SettingsPaneViewHeight = 250;

                        settingsPane.SettingsPaneViewWidth = 375;
                    }
                    else if (typeKey.IndexOf("Monitor") != -1 ||
                              typeKey.IndexOf("Feedback") != -1 ||
                               typeKey.IndexOf("Latch") != -1 ||
                                typeKey.IndexOf("Loop") != -1 ||
                                 typeKey.IndexOf("Select") != -1 ||
                                  typeKey.IndexOf("Boolean") != -1 ||
                                   typeKey.IndexOf("Compare") != -1 ||
                                    (diagramItem as BlockShape).BlockName.IndexOf("LED") != -1)
                    {
                        // These kinds have no settings tab, so only text entry is offered and
                        // selected.
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility     = System.Windows.Visibility.Collapsed;
                        ViewModel.SettingsSelected          = false;
                        ViewModel.TextEntrySelected         = true;
                    }
                    else if (typeKey.IndexOf("PID") != -1)
                    {
                        if ((diagramItem as BlockShape).BlockName.IndexOf("Custom") != -1)
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;

                        settingsPane.SettingsPaneViewWidth = 260;

                    }
                    else if (typeKey.IndexOf("Scale") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (typeKey.IndexOf("Sequence") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (typeKey.IndexOf("Ramp") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;

                    }
                    else if (typeKey.IndexOf("Fault") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;

                    }
                    else if ( typeKey.IndexOf("Write")    != -1
                        ||    typeKey.IndexOf("Variable") != -1
                        ||    typeKey.IndexOf("Constant") != -1
                        ||    typeKey.IndexOf("Retain")   != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (typeKey.IndexOf("Math") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;

                        // Only Add, Multiply, Subtract and Power math blocks keep the settings
                        // tab; other math blocks get text entry only.
                        if ((diagramItem as BlockShape).BlockName.IndexOf("Add") == -1 &&
                            (diagramItem as BlockShape).BlockName.IndexOf("Multiply") == -1 &&
                            (diagramItem as BlockShape).BlockName.IndexOf("Subtract") == -1 &&
                            (diagramItem as BlockShape).BlockName.IndexOf("Power") == -1)
                        {
                            ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }

                    }
                    else if (typeKey.IndexOf("Output") != -1)
                    {
                        // Output keys without a "5" get the taller pane.
                        if ( typeKey.IndexOf("5") == -1)
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;

                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (typeKey.IndexOf("Comment") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Comment blocks offer only the colour tab.
                        ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntryVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.ColorVisibility = System.Windows.Visibility.Visible;
                        ViewModel.ColorSelected = true;
                    }

                }
            }
        }

        private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            object item;

            // Skipped while the view model is drawing the diagram itself, so only user changes are
            // snapped and released here.
            if (!ViewModel.DrawingDiagram)
            {
                foreach (var i in e.NewItems)
                {
                    item = i;

                    if (item is BlockShape)
                    {

                        // don't allow placement of a shape between that is not on the exact multiple of the grid

                        int snapX = ((Macro2DisplayDiagram)sender as Macro2DisplayDiagram).SnapX;
                        int snapY = ((Macro2DisplayDiagram)sender as Macro2DisplayDiagram).SnapY;

                        int index;
                        // Rounds to the nearest grid multiple by adding 0.5 before truncating.
                        // With SnapX 40, an X of 130 gives 3.75 → 3 → 120, and an X of 150 gives
                        // 4.25 → 4 → 160.
                        index = (int)((item as BlockShape).X / snapX + .5);
                        index *= snapX;
                        (item as BlockShape).X = index;

                        index = (int)((item as BlockShape).Y / snapY + .5);
                        index *= snapY;
                        (item as BlockShape).Y = index;

                        // Comment blocks are sent behind all other items; the name compared here
                        // has a trailing space.
                        if ((item as BlockShape).BlockName == "Comment ")
                        {
                            var shapeList = new List<BlockShape>();
                            shapeList.Add(item as BlockShape);
                            diagram.SendToBack(shapeList, true);
                        }
                    }
                }

                foreach (var j in e.OldItems)
                {
                    if (j is RadDiagramConnection)
                    {
                        var connection = j as RadDiagramConnection;
                        // Removing a connection clears the selection held at whichever end is an A
                        // connector, undoing the selectInput done when the link was attached.
                        if (connection.SourceConnectorPosition != "")
                        {
                            if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                            {
                                SPN mySPN = (SPN)(uint)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                ViewModel.selectInput(mySPN, InputBlockSelect.NotUsed);
                            }
                        }

                        if (connection.TargetConnectorPosition != "")
                        {
                            if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                            {
                                SPN mySPN = (SPN)(uint)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                ViewModel.selectInput(mySPN, InputBlockSelect.NotUsed);
                            }

                        }
                    }

                    if (j is BlockShape)
                    {
                        // Comment blocks (0xFF00) hold no block instance, so only other blocks are
                        // released.
                        if ((j as BlockShape).BlockID != 0xFF00)
                            ViewModel.SetFreeBlock((j as BlockShape).BlockID);
                    }
                }
            }

            // The action is compared by its enum name. Add and Remove adjust memory and ST
            // registrations block by block; any other action resets memory usage.
            if (e.Action.ToString() == "Add")
            {
                foreach (var i in e.NewItems)
                {
                    item = i;

                    if (item is BlockShape)
                    {
                        // The memory bar is updated for each new block. The warning below comes
                        // after the block is placed, and the block is not refused.
                        ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);

                        if ((item as BlockShape).TypeKey.IndexOf("Retain")  != -1 || 
                            (item as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                            (item as BlockShape).TypeKey.IndexOf("Input")   != -1 ||
                            (item as BlockShape).TypeKey.IndexOf("Output")  != -1)
                        {
                            // Retain, Monitor, Input and Output blocks are also registered with
                            // AddSTBlock under their custom text, and are removed with
                            // RemoveSTBlock when deleted.
                            ViewModel.AddSTBlock((item as BlockShape).BlockID, (item as BlockShape).CustomText);
                        }

                        if (ViewModel.MemUsage > 100.0f)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else if (e.Action.ToString() == "Remove")
            {
                foreach (var i in e.OldItems)
                {
                    item = i;

                    if (item is BlockShape)
                    {
                        if ((item as BlockShape).BlockID != 0xFF00)
                        {
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);

                            if ((item as BlockShape).TypeKey.IndexOf("Retain")  != -1 || 
                                (item as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                                (item as BlockShape).TypeKey.IndexOf("Input")   != -1 ||
                                (item as BlockShape).TypeKey.IndexOf("Output")  != -1)
                            {
                                ViewModel.RemoveSTBlock((item as BlockShape).BlockID);
                            }

                        }
                    }
                }
            }
            else
            {
                // Any other action, such as Reset, zeroes the memory usage before the bar is
                // redrawn.
                ViewModel.MemoryUsage = 0.000f;
                ViewModel.MemoryBarUpdate(0);
            }
        }

        private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            RadDiagram _diagram = sender as RadDiagram;

            // Without Ctrl, the wheel scrolls by a fifth of its delta, so a standard 120-unit
            // notch moves 24 units.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) &&
                Keyboard.IsKeyUp(Key.RightCtrl)
                )
                _diagram.Scroll(0, e.Delta / 5);

        }

        private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
        {
            // Cancels zoom unless a Ctrl key is held, so the wheel zooms only with Ctrl and
            // scrolls otherwise.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) &&
                Keyboard.IsKeyUp(Key.RightCtrl)
                )
                e.Handled = true;
        }
        private void Macro2Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The ribbon view model receives this diagram and the live connectorMappings instance,
            // so ribbon commands act on this diagram.
            var ribbonTabViewModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            // Editor buttons collapse when the screen is hidden, while the print button is only
            // hidden and keeps its layout space. CurrentMacroIndex is set on both show and hide.
            ribbonTabViewModel.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            ribbonTabViewModel.CurrentMacroIndex = M_ID;
            ribbonTabViewModel.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
            ribbonTabViewModel.Display_diagram = diagram;
            ribbonTabViewModel.connectorMappings = connectorMappings;
            // Clears the selection and any settings content, so no settings pane stays open across
            // a visibility change.
            diagram.SelectedItem = null;
            if (diagram.SettingsContentPresenter != null) diagram.SettingsContentPresenter.Content = null;
        }
    }
}
