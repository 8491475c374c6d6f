/*
 * Copies and pastes blocks, checks each new link as it is dropped, sizes the settings pane per
 * block type, and keeps the view model's free-block list, input selections and memory bar in step
 * with the diagram. Paste is the longest path. Diagram_Paste checks free slots and strips the
 * links from the clipboard XML. diagram.Paste then raises RadDiagram_ShapeDeserialized once per
 * block, which fills connectorMappings while ViewModel.Pasting is set. Diagram_Paste then rebuilds
 * the links from that map. SerializeBlockShape writes extra keys that deserialization must read
 * back under the same names and the same ID tests, and every view-model call goes through the
 * ViewModel property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.Linq;
using System.Windows.Input;
using System.Xml.XPath;
using System.Xml.Linq;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for Macro5DiagramScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class Macro5DiagramScreen : UserControl
    {
        /// <summary>
        /// Handed to the ribbon as CurrentMacroIndex whenever this screen's visibility changes.
        /// </summary>
        private const int M_ID = 5;  //Macro ID

        /// <summary>
        /// Filled only during a paste, by RadDiagram_ShapeDeserialized. The key is a connector name
        /// as it was serialized, and the value is the new connector name plus the pasted shape that
        /// owns it. Diagram_Paste reads it to rebuild links and clears it afterwards. The same
        /// instance is handed to the ribbon view model on every visibility change.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

        public Macro5DiagramScreen()
        {
            // Set before InitializeComponent so that the controls built from the XAML see the
            // custom manager, which is a process-wide static.
            LocalizationManager.Manager = new CustomLocalizationManager();

            InitializeComponent();

            // DiagramConstants are static, so this grid size and margin apply to every diagram in
            // the process, not only this one.
            DiagramConstants.RoutingGridSize = 40;
            DiagramConstants.ContainerMargin = 0;
            // Subscribes to the shared default service, so every BlockShape serialized for copy,
            // paste, undo or redo carries the extra keys written by SerializeBlockShape.
            SerializationService.Default.ItemSerializing += this.Custom_ItemSerializing;
            CommandBinding cbPaste = new CommandBinding(Telerik.Windows.Controls.Diagrams.DiagramCommands.Paste, Diagram_Paste);
            // Class bindings are registered on the Macro5DisplayDiagram type, so the paste, copy
            // and print commands of every instance of that type are routed to this screen's
            // handlers.
            CommandManager.RegisterClassCommandBinding(typeof(Macro5DisplayDiagram), cbPaste);
            CommandBinding cbCopy = new CommandBinding(Telerik.Windows.Controls.Diagrams.DiagramCommands.Copy, Diagram_Copy);
            CommandManager.RegisterClassCommandBinding(typeof(Macro5DisplayDiagram), cbCopy);
            CommandBinding cbPrint = new CommandBinding(Telerik.Windows.Controls.Diagrams.Extensions.DiagramExtensionCommands.Print, Diagram_Print);
            CommandManager.RegisterClassCommandBinding(typeof(Macro5DisplayDiagram), cbPrint);

            // routing logic
            AStarRouter router = new AStarRouter(diagram)
            {
                WallOptimization = false,
                AvoidShapes = true
            };
            // One A* router, set to avoid shapes, serves both routed and free connections.
            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;


            // The data context stays null until MEF sets the ViewModel import below.
            this.DataContext = null;
        }

        /// <summary>
        /// The import only triggers the setter, which ignores the injected value and fetches the
        /// view model from the service locator instead. The property must not be read before the
        /// import has run, because the data context is null until then and the getter dereferences
        /// it.
        /// </summary>
        [Import]
        private RadDiagramViewModel ViewModel
        {

            // Calls MemoryBarUpdate(0) on every read, so each ViewModel use in this screen also
            // makes that call.
            get
            {
                (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                return this.DataContext as RadDiagramViewModel;
            }
            set
            {
                this.DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
            }
        }
        private void Diagram_Print(Object sender, ExecutedRoutedEventArgs e)
        {
            diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), ((double)(300))));
            return;
        }

        private void Diagram_Copy(Object sender, ExecutedRoutedEventArgs e)
        {
            // only copy selected items that have AllowCopy set to true
            var x = diagram.SelectedItems.ToList();
            // Items whose AllowCopy is false are deselected so they drop out of the copy. Items of
            // other kinds, such as connections, keep their selection and are copied with the
            // blocks.
            foreach (var item in x)
            {
                if (item is BlockShape)
                {
                    (item as RadDiagramItem).IsSelected = (item as RadDiagramItem).AllowCopy;
                }
                if (item is MacroConnShape)
                {
                    (item as RadDiagramItem).IsSelected = (item as RadDiagramItem).AllowCopy;
                }
            }
            // With nothing left selected, the clipboard is cleared rather than left holding
            // earlier content.
            if (diagram.SelectedItems.Count() == 0) Clipboard.Clear();
            else diagram.Copy();

        } //End Diagram_Copy

        /// <summary>
        /// Works in two phases. The check phase parses the clipboard XML and asks FindFreeBlock for
        /// a slot for every BlockShape, recording old and new IDs. It then saves each link's two
        /// connector names and writes the XML back without links, so that diagram.Paste creates
        /// only blocks. The paste phase runs diagram.Paste with Pasting set, rebuilds each saved
        /// link through connectorMappings and copies the block settings from old ID to new.
        /// </summary>
        private void Diagram_Paste(Object sender, ExecutedRoutedEventArgs e)
        {
            string clip = Clipboard.GetText();
            List<Tuple<string, string>> pairedConnections = new List<Tuple<string, string>>();
            List<Tuple<ushort, ushort>> mappedBlocks = new List<Tuple<ushort, ushort>>();
            // Also stays false when the XML holds no BlockShape, so a clipboard holding only links
            // pastes nothing.
            bool blocksOK = false;              // we don't paste unless we can support all the needed blocks

            try
            {
                // Clipboard text that is not XML makes Parse throw, and the catch below turns any
                // exception into a refused paste.
                XDocument xmlString = XDocument.Parse(clip);
                var shapes = xmlString.XPathSelectElements("/RadDiagram/Shapes/BlockShape");

                // see if we have enough space (enough blocks in free list)
                foreach (var i in shapes)
                {
                    // Reset for each shape, so the flag ends true only when the loop ran to the
                    // end without breaking, meaning every shape passed.
                    blocksOK = true;            // default true
                    XAttribute att = i.Attribute("MyID");
                    if (att == null)            // sanity check
                    {
                        blocksOK = false;
                        break;
                    }
                    // The ID's high byte picks the block type, which indexes BlockNames below, and
                    // the low byte is the slot within that type.
                    ushort MyID = Convert.ToUInt16(att.Value);
                    int blockIndex = ViewModel.FindFreeBlock(MyID);
                    // A result of -1 from FindFreeBlock means no slot of this type is left, and
                    // one shortfall aborts the whole paste.
                    if (blockIndex == -1)
                    {
                        blocksOK = false;
                        MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[MyID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;  // quit processing
                    }
                    // Worked example: MyID 0x0203 with FindFreeBlock returning 5 keeps type 0x0200
                    // and maps to the new ID 0x0205. Item1 is the clipboard ID and Item2 the
                    // predicted new ID.
                    InputBlockSelect origType = (InputBlockSelect)(MyID & 0xFF00);
                    mappedBlocks.Add(new Tuple<ushort, ushort>(MyID, (ushort)(origType + blockIndex)));
                }
                // now see if we got everything we need and make our list
                if (blocksOK)
                {
                    // Links are read only after every block has found a slot. With no links in the
                    // XML, the clipboard text is left as it was.
                    var connections = xmlString.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (connections.Any())
                    {
                        foreach (var con in connections)
                        {
                            // Value is read straight off the attribute, so a link missing either
                            // position throws a null reference, lands in the catch and refuses the
                            // paste.
                            string fromConnector = con.Attribute("SourceConnectorPosition").Value;
                            string toConnector = con.Attribute("TargetConnectorPosition").Value;
                            // Only connector names are kept; the link itself is rebuilt later by
                            // looking both names up in connectorMappings.
                            pairedConnections.Add(new Tuple<string, string>(fromConnector, toConnector));
                        }
                        // remove all the connections from the clipboard
                        xmlString.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        // Write the filtered shapes to the clipboard
                        Clipboard.SetText(xmlString.ToString());
                    } 
                }
            }
            catch (Exception)
            {
                // Any exception during the check refuses the paste without showing a message.
                blocksOK = false;
            }
            finally
            {
                // un-reserve the blocks we were holding
                foreach (var x in mappedBlocks)
                {
                    // Runs on every path, including a refusal or an exception, handing each
                    // predicted new ID back through SetFreeBlock. mappedBlocks itself stays intact
                    // for the settings copy below.
                    ViewModel.SetFreeBlock(x.Item2);
                }
            }

            if (blocksOK)
            {
                try
                {
                    // Must be set before diagram.Paste, because RadDiagram_ShapeDeserialized
                    // records old-to-new connector names only while it is true.
                    ViewModel.Pasting = true;
                    // Pastes the link-free XML written above and raises
                    // RadDiagram_ShapeDeserialized once per block, which fills connectorMappings.
                    diagram.Paste();

                    // OK, everything has been filtered and loaded to new blocks. Activate the connections
                    foreach (var pair in pairedConnections)
                    {
                        // A link is rebuilt only when both of its old connector names belong to
                        // pasted blocks, so a link to a block outside the copy is dropped.
                        if (connectorMappings.ContainsKey(pair.Item1) && connectorMappings.ContainsKey(pair.Item2))
                        {
                            var source = connectorMappings[pair.Item1].Item2;
                            var target = connectorMappings[pair.Item2].Item2;
                            var s = connectorMappings[pair.Item1].Item1;
                            var t = connectorMappings[pair.Item2].Item1;
                            // The new connector names (Item1) and owning shapes (Item2) take the
                            // place of the serialized ones.
                            var connection = (RadDiagramConnection)diagram.AddConnection(source, target, s, t, false);
                           
                            // Connector names are one letter followed by a number. The end with a
                            // lowercase letter carries the input-select value and the other end
                            // the SPN, the same split that diagram_ConnectionManipulationCompleted
                            // uses. For example, s "a513" and t "A260" give InputBlockSelect 513
                            // and SPN 260.
                            var sourceLetter = s.Substring(0, 1);
                            var targetLetter = t.Substring(0, 1);
                            var sourceNumber = Int32.Parse(s.Substring(1));
                            var targetNumber = Int32.Parse(t.Substring(1));
                            SPN xSPN;
                            InputBlockSelect xInbSel;
                            if (Char.IsLower(sourceLetter[0]))
                            {
                                xSPN = (SPN)targetNumber;
                                xInbSel = (InputBlockSelect)sourceNumber;
                            }
                            else
                            {
                                xSPN = (SPN)sourceNumber;
                                xInbSel = (InputBlockSelect)targetNumber;
                            }

                            // we need to make sure the view model is aware of the connection
                            // first, make the connection thick
                            connection.StrokeThickness = 2;
                            // then, register it with the viewModel
                            ViewModel.selectInput(xSPN, xInbSel);
                        }
                    }
                    // Copy disabled/critical from clipboard to new blocks
                    foreach (var xx in mappedBlocks)
                    {
                        // Copies settings from each clipboard ID to its predicted new ID. This
                        // relies on RadDiagram_ShapeDeserialized getting the same slot from
                        // FindFreeBlock as the check phase did.
                        ViewModel.Copy_Block_Settings(xx.Item1, xx.Item2, 5);
                    }
                }
                finally
                {
                    // Puts back the clipboard text as it was before the links were stripped, so
                    // the same copy can be pasted again. It also drops this paste's connector map
                    // and clears the flag, even if a step above threw.
                    Clipboard.SetText(clip);
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }
        } //End Diagram_Paste

        // this is used during copy/paste, undo/redo
        void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            // MyName and MyID are written for every block. RadDiagram_ShapeDeserialized reads them
            // back by these exact names, so renaming a key breaks copy, paste, undo and redo
            // alike.
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
            // Only blocks whose high byte is 0x00, 0x01 or 0x0B get the three extra keys.
            // Deserialization reads them back under the same test, written there as 0, 256 and
            // 2816.
            if ((shape.BlockID & 0xFF00) == 0x100 || (shape.BlockID & 0xFF00) == 0x00 || (shape.BlockID & 0xFF00) == 0xB00)
            {
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                serializationInfo["MyText"] = shape.CustomText.ToString();
                serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
            }
        }
        //This used to serialize our own part of Custom DiagShapes
        private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {
            // Handles the service-wide ItemSerializing event; entities that are not BlockShape are
            // passed over.
            BlockShape shape = e.Entity as BlockShape;
            if (shape != null)
            {
                this.SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        //This used to serialize non-custom DiagShapes
        private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape shape = e.Shape as BlockShape;
            if (shape != null)
            {
                // If MyName is already present, Custom_ItemSerializing has filled this info, so
                // the keys are not written a second time.
                if (e.SerializationInfo["MyName"] == null)
                {
                    this.SerializeBlockShape(shape, e.SerializationInfo);
                }
            }

        }

        /// <summary>
        /// Restores a BlockShape from its serialized keys during paste, undo and redo. Comment
        /// blocks get default text. Blocks outside the three extra-key types are set up afresh in a
        /// free slot. The rest get their type key, text and input SPN back and are marked used.
        /// While pasting, it also records how each serialized connector name maps to the new one.
        /// </summary>
        private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {

            // We must process undo/redo here. This is so crowded because we make a lot of assumptions about the event and its signature

            BlockShape shape = e.Shape as BlockShape;
            if (shape != null)
            {
                // when we paste blocks, we need to track the Dgram connector names of the original connections
                // because they will change, and will be used to track input links

                // get all the the old blockshape connector names
                List<string> xList = new List<string>();
                // Captured first, because the map at the end pairs each of these names by position
                // with the connector's name after the steps below.
                xList.AddRange(e.Shape.Connectors.Select(c => c.Name));
                // first, get the original ID information
                // de-serialize the internal components. note that these MUST match the serialize function calls!!
                var xType = ((BlockShape)e.Shape).InBlockSelect_SPN.GetType();
                ((BlockShape)e.Shape).BlockName = e.SerializationInfo["MyName"].ToString();
                // get the ID
                ((BlockShape)e.Shape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

                // A high byte of 0xFF (65280 is 0xFF00) marks a comment block, which gets default
                // comment text and the Comment type key instead of serialized values.
                if ((((BlockShape)e.Shape).BlockID & 65280) == 65280)
                {
                    ((BlockShape)e.Shape).CommentText = "Comments Can Be\nPlaced Here";
                    ((BlockShape)e.Shape).TypeKey = "Comment";
                }
                else if ((((BlockShape)e.Shape).BlockID & 65280) != 256 && (((BlockShape)e.Shape).BlockID & 65280) != 0 && (((BlockShape)e.Shape).BlockID & 65280) != 2816)
                {
                    // These types carry no extra keys, so the block is configured anew in whatever
                    // slot FindFreeBlock returns for its ID.
                    int index = ViewModel.FindFreeBlock(((BlockShape)e.Shape).BlockID);
                    if (!ViewModel.NoFreeBlock(index, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(index, (BlockShape)e.Shape, 5);
                }
                else
                {
                    ((BlockShape)e.Shape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    ((BlockShape)e.Shape).CustomText = e.SerializationInfo["MyText"].ToString();
                    ((BlockShape)e.Shape).InBlockSelect_SPN = (SPN)Enum.Parse(xType, e.SerializationInfo["InputSPN"].ToString());
                    // Types with extra keys keep their serialized ID and are marked used in the
                    // free list.
                    ViewModel.SetUsedBlock(((BlockShape)e.Shape).BlockID);
                }
                // Only a paste fills the map, since Pasting is false during undo and redo.
                // Dictionary.Add throws on a repeated key, so old connector names must be distinct
                // within one paste.
                if (ViewModel.Pasting)
                {
                    for (int i = 0; i < xList.Count; i++)
                    {
                        // original, new, shape
                        connectorMappings.Add(xList[i], new Tuple<string, BlockShape>((e.Shape.Connectors[i].Name), e.Shape as BlockShape));
                    }
                }
            }
        }
        /// <summary>
        /// Checks a link as the user drops its end on a connector. It accepts only a two-point link
        /// whose ends use the same letter in opposite case, whose uppercase A end is not already
        /// linked, and which closes no loop. An accepted link is thickened and registered with the
        /// view model. Every other outcome, and every status other than Attaching, sets Handled to
        /// refuse it.
        /// </summary>
        private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
        {
            bool bExisting = false;
            if (e.ManipulationStatus == Telerik.Windows.Diagrams.Core.ManipulationStatus.Attaching && e.Connection.SourceConnectorResult != null && e.Connector != null)
            {
                // Only a link with exactly two manipulation points is considered; anything else is
                // refused.
                if (e.Connection.ManipulationPoints.Count == 2)
                {
                    string B = e.Connection.SourceConnectorResult.Name;
                    string E = e.Connector.Name;
                    // This local shadows the diagram field with the sender, cast to the concrete
                    // diagram type.
                    Macro5DisplayDiagram diagram = (Macro5DisplayDiagram)sender;

                    // For example, B "a513" gives Bletter "a" and BNum 513. A name shorter than
                    // two characters, or one with a non-numeric tail, makes Substring or Parse
                    // throw.
                    string Bletter = B.Substring(0, 1);
                    string Eletter = E.Substring(0, 1);
                    int BNum = Int32.Parse(B.Substring(1));
                    int ENum = Int32.Parse(E.Substring(1));

                    // first check to see if this input already has a connection
                    if (Bletter == "A")
                    {
                        // An uppercase A connector may hold only one link, so any existing link
                        // naming it at either end refuses the new one.
                        foreach (var connection in diagram.Connections)
                        {
                            if ((B == connection.SourceConnectorPosition) || (B == connection.TargetConnectorPosition))
                            {
                                bExisting = true;
                                break;
                            }
                        }
                    }
                    else if (Eletter == "A")
                    {
                        foreach (var connection in diagram.Connections)
                        {
                            if ((E == connection.SourceConnectorPosition) || (E == connection.TargetConnectorPosition))
                            {
                                bExisting = true;
                                break;
                            }
                        }
                    }

                    if (bExisting)
                    {
                        e.Handled = true;
                    }
                    else if (Bletter == Eletter)
                    {
                        // The same letter in the same case, such as two "a" ends, is refused.
                        e.Handled = true;
                    }
                    else if (Bletter.ToUpper() == Eletter.ToUpper())
                    {
                        // The letters match ignoring case but differ in case. The lowercase end's
                        // number is the input-select value and the uppercase end's number is the
                        // SPN, so B "a513" with E "A260" gives xInbSel 513 and xSPN 260.
                        SPN xSPN;
                        InputBlockSelect xInbSel;
                        if (Char.IsLower(Bletter[0]))
                        {
                            xSPN = (SPN)ENum;
                            xInbSel = (InputBlockSelect)BNum;
                        }
                        else
                        {
                            xSPN = (SPN)BNum;
                            xInbSel = (InputBlockSelect)ENum;
                        }
                        // Refused when following the stored chain of inputs from xInbSel leads
                        // back to xSPN. Otherwise the view model is changed only after the check
                        // passes.
                        if (is_it_a_loop(xInbSel, xSPN)) e.Handled = true;
                        else
                        {
                            ((RadDiagramConnection)e.Connection).StrokeThickness = 2;
                            ViewModel.selectInput(xSPN, xInbSel);
                        }
                    }
                    else
                    {
                        // Letters that differ beyond case, such as "a" against "B", are refused.
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
            else if (e.ManipulationStatus == Telerik.Windows.Diagrams.Core.ManipulationStatus.Detaching || e.ManipulationStatus == Telerik.Windows.Diagrams.Core.ManipulationStatus.Moved)
            {
                // Detaching, Moved and every remaining status are handled without further
                // checks.
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Reports whether giving spn the input value select would close a loop, by following the
        /// chain of input selections already stored in the view model. The high byte of a select
        /// value indexes the toolbox tables and the low byte picks the parameter set within that
        /// block. A block's input SPN is its table base plus the low byte times its parameter
        /// count, so base 100, 10 parameters and low byte 3 give SPN 130.
        /// </summary>
        private bool is_it_a_loop(InputBlockSelect select, SPN spn)
        {
            bool ret = false;
            int Ibpar = ((int)select & 0x00FF);
            int Ibfid = ((int)select & 0xFF00) >> 8;
            var input_SPN = (SPN)0;  // temp spn var or 0 (invalid)
            uint numcon;

            if (select != InputBlockSelect.NotUsed)
            {
                // is the block the selected input is attached to a pass-thru block (1-in,1-out connections)
                numcon = ViewModel.ToolboxGallery.BlockNumConnectors[Ibfid];
                // Two-connector blocks are walked straight through. A LoopbackBlock1 source stops
                // the walk and is never followed.
                if (numcon == 2 && (select & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1)
                {
                    // Each step reads the value stored at the current input SPN and moves to the
                    // block it selects. The walk ends at an unused input, a LoopbackBlock1 source,
                    // a block without exactly two connectors, or when the input SPN equals spn.
                    do
                    {
                        // get the input SPN of the block that is connected to the particular input
                        input_SPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[Ibfid] + (Ibpar * ViewModel.ToolboxGallery.BlockNumParams[Ibfid]));
                        // retrieve the value contained at that spn
                        select = (InputBlockSelect)ViewModel.GetValueFromSPN(input_SPN);
                        // extract the block type and parameters
                        Ibfid = ((int)select & 0xFF00) >> 8;
                        Ibpar = ((int)select & 0x00FF);
                        // similarly, see now many connectors for this new block
                        if (select != InputBlockSelect.NotUsed) numcon = ViewModel.ToolboxGallery.BlockNumConnectors[Ibfid];
                        else numcon = 0;
                        // last check to make sure we didn't just loop forever - note that we must leave loop
                        // BEFORE using the stored spn value since accessing it will cause infinite recursion
                    } while (select != InputBlockSelect.NotUsed && (select & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1 && input_SPN != spn && numcon == 2);
                }
                // with the pass-thru blocks beneath us, stored value is value of input we are checking!
                ret = input_SPN == spn;
                // if we aren't connected back to the source yet, check deeper paths (if any) until we are, or none left
                if (!ret && numcon > 2)
                {
                    // get the SPN of the specific output that is connected to the particular input
                    input_SPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[Ibfid] + (Ibpar * ViewModel.ToolboxGallery.BlockNumParams[Ibfid]));
                    // now iterate over all the outputs of this block - starting at the output connected to input_SPN
                    for (uint i = 0; i < numcon - 1 && !ret; i++)
                    {
                        // retrieve the value contained at that spn
                        select = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)input_SPN + i));
                        // The numcon - 1 outputs are taken as consecutive SPNs starting at
                        // input_SPN. Each is either spn itself or is searched recursively from the
                        // value stored there, stopping at the first loop found.
                        ret = ((uint)input_SPN + i) == (uint)spn;
                        if (!ret)
                            ret = is_it_a_loop(select, spn);
                    }
                }
            }
            // False whenever select is NotUsed, since no chain starts there.
            return ret;
        } // end is_it_a_loop()

        // run this when displaying the settings pane
        void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            // Only a single BlockShape gets the settings pane; a link, a MacroConnShape or a
            // multi-selection sets Handled to suppress it. First() throws if ContextItems is
            // empty.
            IDiagramItem di = e.ContextItems.First();
            if (di is RadDiagramConnection || e.ContextItems.Count() > 1 || di is MacroConnShape)
            {
                e.Handled = true;
            }
            else if (di is BlockShape)
            {
                // The defaults below apply to every block: colour hidden, text entry shown, and
                // the settings tab shown and selected. The branches then set the pane size and may
                // swap the selected tab.
                var blockTypeName = (di as BlockShape).TypeKey;
                // disable the settings tab if we are working with a block that doesn't support settings
                ViewModel.ColorVisibility = Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                ViewModel.TextEntryVisibility = Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = Visibility.Visible;
                ViewModel.SettingsSelected = true;
                // A null TypeKey keeps those defaults and whatever pane size was set last.
                if (blockTypeName != null)
                {
                    // Matching is by substring in this order, and the first match wins, so a type
                    // key containing both Input and Select gets the 175 by 400 Input size. A type
                    // key that matches nothing keeps the previous pane size.
                    if (blockTypeName.IndexOf("Input") != (-1) || blockTypeName.IndexOf("Timer") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if (blockTypeName.IndexOf("CANRx") != (-1) || blockTypeName.IndexOf("CANTx") != (-1))
                    {
                        if ((di as BlockShape).BlockName.IndexOf("J1939 Rx") != (-1))
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                        settingsPane.SettingsPaneViewWidth = 375;
                    }
                    else if (blockTypeName.IndexOf("Monitor") != (-1) || blockTypeName.IndexOf("Feedback") != (-1) ||
                             blockTypeName.IndexOf("Latch") != (-1) || blockTypeName.IndexOf("Loop") != (-1) ||
                             blockTypeName.IndexOf("Select") != (-1) || blockTypeName.IndexOf("Boolean") != (-1) ||
                             blockTypeName.IndexOf("Compare") != (-1) || (di as BlockShape).BlockName.IndexOf("LED") != (-1))
                    {
                        // These blocks get only a small pane, with the text-entry tab selected in
                        // place of settings.
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (blockTypeName.IndexOf("PID") != (-1))
                    {
                        if ((di as BlockShape).BlockName.IndexOf("Custom") != (-1))
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;
                        settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if (blockTypeName.IndexOf("Scale") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (blockTypeName.IndexOf("Sequence") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (blockTypeName.IndexOf("Ramp") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (blockTypeName.IndexOf("Fault") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;
                    }
                    else if (blockTypeName.IndexOf("Write") != (-1) || blockTypeName.IndexOf("Variable") != (-1) ||
                             blockTypeName.IndexOf("Constant") != (-1) || blockTypeName.IndexOf("Retain") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (blockTypeName.IndexOf("Math") != (-1))
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Only Add, Multiply, Subtract and Power keep the settings tab; other Math
                        // blocks fall back to text entry.
                        if ((di as BlockShape).BlockName.IndexOf("Add") == (-1) && (di as BlockShape).BlockName.IndexOf("Multiply") == (-1) &&
                           (di as BlockShape).BlockName.IndexOf("Subtract") == (-1) && (di as BlockShape).BlockName.IndexOf("Power") == (-1))
                        {
                            ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if (blockTypeName.IndexOf("Output") != (-1))
                    {
                        if (blockTypeName.IndexOf("5") == (-1)) //GM-5 block has no level shift setting, so make display shorter for it
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (blockTypeName.IndexOf("Comment") != (-1))
                    {
                        // Comment blocks show only the colour tab, with both settings and text
                        // entry hidden.
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // disable the settings tab
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntryVisibility = Visibility.Collapsed;
                        ViewModel.ColorVisibility = Visibility.Visible;
                        ViewModel.ColorSelected = true;
                    }
                }
            }
        }


        /// <summary>
        /// Keeps the view model in step with items added to or removed from the diagram. Outside a
        /// macro load, it snaps new blocks to the grid, sends comments to the back, resets the
        /// input selection at each A end of a removed link and frees removed blocks' slots. The
        /// memory and AddSTBlock bookkeeping that follows runs even while a macro is being drawn.
        /// </summary>
        void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            object ob;
            if (!ViewModel.DrawingDiagram) // if we are loading a macro, don't do this
            {
                int xsnap, ysnap;
                foreach (var item in e.NewItems)
                {
                    ob = item;
                    if (ob is BlockShape)
                    {
                        xsnap = (sender as Macro5DisplayDiagram).SnapX;
                        ysnap = (sender as Macro5DisplayDiagram).SnapY;
                        // Rounds to the nearest snap step. X 123 with SnapX 20 gives 123 / 20 +
                        // 0.5 = 6.65, which is cut to 6, so X becomes 120.
                        int x = (int)((ob as BlockShape).X / xsnap + 0.5);
                        x = x * xsnap;
                        (ob as BlockShape).X = x;
                        x = (int)((ob as BlockShape).Y / ysnap + 0.5);
                        x = x * ysnap;
                        (ob as BlockShape).Y = x;
                        // Matches only this exact name with its trailing space, and sends the
                        // comment behind the other items.
                        if ((ob as BlockShape).BlockName == "Comment ")
                        {
                            var shape = new List<BlockShape>();
                            shape.Add(ob as BlockShape);
                            diagram.SendToBack(shape, true);
                        }
                    }
                }

                // clear connections (if any)
                foreach (var item in e.OldItems)
                {
                    if (item is RadDiagramConnection)
                    {
                        var conn = item as RadDiagramConnection;
                        // An empty position is skipped. An A end's number is the SPN whose input
                        // selection goes back to NotUsed, so target "A260" resets SPN 260.
                        if (conn.SourceConnectorPosition != "")
                        {
                            if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
                            {
                                SPN s = (SPN)(uint)Int32.Parse(conn.SourceConnectorPosition.Substring(1));
                                ViewModel.selectInput(s, InputBlockSelect.NotUsed);
                            }
                        }
                        if (conn.TargetConnectorPosition != "")
                        {
                            if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
                            {
                                SPN s = (SPN)(uint)Int32.Parse(conn.TargetConnectorPosition.Substring(1));
                                ViewModel.selectInput(s, InputBlockSelect.NotUsed);
                            }
                        }
                    }
                    if (item is BlockShape)
                    {
                        // Comment blocks (0xFF00) are never handed back to the free list.
                        if ((item as BlockShape).BlockID != 0xFF00) ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                    }
                }
            }

            // update memory usage


            if (e.Action.ToString() == "Add")
            {
                // Action is compared by name. Add updates the memory bar for each new block and
                // registers Retain, Monitor, Input and Output blocks through AddSTBlock. It warns
                // after every added block while MemUsage is above 100.
                foreach (var item in e.NewItems)
                {
                    ob = item;
                    if (ob is BlockShape)
                    {
                        ViewModel.MemoryBarUpdate((ob as BlockShape).BlockID);
                        if ((ob as BlockShape).TypeKey.IndexOf("Retain") != (-1) ||
                            (ob as BlockShape).TypeKey.IndexOf("Monitor") != (-1) ||
                            (ob as BlockShape).TypeKey.IndexOf("Input") != (-1) ||
                            (ob as BlockShape).TypeKey.IndexOf("Output") != (-1))
                        {
                            ViewModel.AddSTBlock((ob as BlockShape).BlockID, (ob as BlockShape).CustomText);
                        }
                        if (ViewModel.MemUsage > 100)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else if (e.Action.ToString() == "Remove")
            {
                foreach (var item in e.OldItems)
                {
                    ob = item;
                    if (ob is BlockShape)
                    {
                        // Remove skips comment blocks, then frees the slot, updates the memory bar
                        // and calls RemoveSTBlock for the same four type keys.
                        if ((ob as BlockShape).BlockID != 0xFF00)
                        {
                            ViewModel.SetFreeBlock((ob as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((ob as BlockShape).BlockID);
                            if ((ob as BlockShape).TypeKey.IndexOf("Retain") != (-1) ||
                                (ob as BlockShape).TypeKey.IndexOf("Monitor") != (-1) ||
                                (ob as BlockShape).TypeKey.IndexOf("Input") != (-1) ||
                                (ob as BlockShape).TypeKey.IndexOf("Output") != (-1))
                            {
                                ViewModel.RemoveSTBlock((ob as BlockShape).BlockID);
                            }
                        }
                    }
                }
            }
            else //must be Reset (which we don't use)
            {
                // Any other action zeroes MemoryUsage, behind the MemUsage percentage the MemoryBar
                // shows.
                ViewModel.MemoryUsage = 0;
                ViewModel.MemoryBarUpdate(0);    // just clears all the boxes
            }
        } //end diagram_ItemsChanged

        /// <summary>
        /// Without either Ctrl key, the wheel scrolls by a fifth of its delta, so a delta of 120
        /// scrolls 24. With Ctrl held, the wheel is left to zoom.
        /// </summary>
        private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            RadDiagram diag = sender as RadDiagram;
            // if neither control key is down, scroll (fast)
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                diag.Scroll(0, (e.Delta / 5));

        }
        void xDiagram_PreviewZoom(object sender, Telerik.Windows.Controls.Diagrams.DiagramZoomEventArgs e)
        {

            // Cancels zooming unless a Ctrl key is down, so a plain wheel turn scrolls instead.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }

        private void Macro5Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Points the shared ribbon at this screen. The editor and print buttons follow
            // visibility, while the macro index, diagram and connector map are set on both show
            // and hide. Hidden keeps the print button's layout space, where Collapsed would not.
            RibbonTabViewModel ribbonViewModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            ribbonViewModel.MacroEditorButtonsVisibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            ribbonViewModel.CurrentMacroIndex = M_ID;
            ribbonViewModel.PrintButtonVisibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Hidden;
            ribbonViewModel.Display_diagram = this.diagram;
            ribbonViewModel.connectorMappings = this.connectorMappings;
            // Clearing the selection and the settings content leaves no pane open from before the
            // switch; the presenter may be null until a pane has been shown.
            diagram.SelectedItem = null;

            if (diagram.SettingsContentPresenter != null)
                diagram.SettingsContentPresenter.Content = null;
        }
    }
}
