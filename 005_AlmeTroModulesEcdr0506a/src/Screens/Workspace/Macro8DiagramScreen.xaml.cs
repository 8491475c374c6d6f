/*
 * Hosts the diagram editor for macro 8 and ties the Telerik diagram to the shared
 * RadDiagramViewModel, which tracks controller blocks, input selections and memory use. Copy and
 * paste go through the clipboard's diagram XML. Paste claims a free controller block for each
 * copied shape, pastes the shapes without their links, then rebuilds the links from the
 * connectorMappings that shape deserialization fills in. Links drawn by hand go through the
 * connection handler, which keeps only links whose end prefixes are the same letter in different
 * case and that close no loop, and records each one with selectInput. Item add and remove events
 * snap blocks to the grid, free blocks and update memory use, and becoming visible hands the
 * diagram and mappings to the ribbon view model.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
    using AlmeTro.Modules.Ecdr0506a.Enums;
    using Microsoft.Practices.ServiceLocation;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Controls.Diagrams.Extensions;
    using Telerik.Windows.Diagrams.Core;

    [PartCreationPolicy(CreationPolicy.Shared), Export]    
    public partial class Macro8DiagramScreen : UserControl
    {
        /// <summary>
        /// Macro index of this screen; passed to the ribbon as the current macro and to the view
        /// model when new shapes are configured or block settings are copied.
        /// </summary>
        private const int M_ID = 8;
        /// <summary>
        /// Mask that keeps bits 8 to 15 of a block ID, the block type part. The paste code builds
        /// new IDs from these bits plus a free-block number in the low byte, so 0x0305 &amp; 0xff00
        /// gives 0x0300.
        /// </summary>
        private const int inputBlockSelectMod = 0xff00;

        /// <summary>
        /// Maps a connector name from copied XML to the connector name and shape it got after
        /// deserialization. Filled by RadDiagram_ShapeDeserialized only while ViewModel.Pasting is
        /// set, and read by Diagram_Paste to rebuild links. Cleared after every paste and handed by
        /// reference to the ribbon view model when this screen becomes visible.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

        public Macro8DiagramScreen()
        {
            // Set before InitializeComponent so the custom localization manager is already in
            // place when the Telerik controls in the XAML are created.
            LocalizationManager.Manager = new CustomLocalizationManager();

            this.InitializeComponent();
            // DiagramConstants are static, so the 40-unit routing grid and the zero container
            // margin apply to every diagram in the process.
            DiagramConstants.RoutingGridSize = 40;
            DiagramConstants.ContainerMargin = 0;
            // Serialization subscription event
            SerializationService.Default.ItemSerializing += new EventHandler<SerializationEventArgs<IDiagramItem>>(this.Custom_ItemSerializing);
            // Class-level bindings route paste, copy and print commands raised on any
            // Macro8DisplayDiagram instance to the handlers below.
            CommandBinding commandPaste = new CommandBinding(DiagramCommands.Paste, this.Diagram_Paste);
            CommandManager.RegisterClassCommandBinding(typeof(Macro8DisplayDiagram), commandPaste);
            CommandBinding commandCopy = new CommandBinding(DiagramCommands.Copy, this.Diagram_Copy);
            CommandManager.RegisterClassCommandBinding(typeof(Macro8DisplayDiagram), commandCopy);
            CommandBinding commandPrint = new CommandBinding(DiagramExtensionCommands.Print, this.Diagram_Print);
            CommandManager.RegisterClassCommandBinding(typeof(Macro8DisplayDiagram), commandPrint);

            // One A* router serves both normal and free routing; AvoidShapes makes links route
            // around blocks.
            var router = new AStarRouter(diagram) { WallOptimization = false, AvoidShapes = true };
            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;
            // DataContext starts empty; the imported ViewModel setter later makes the shared view
            // model the DataContext.
            this.DataContext = null;
        }
        
        /// <summary>
        /// On MEF import, the setter takes the RadDiagramViewModel instance from the service
        /// locator and makes it the DataContext.
        /// </summary>
        [Import] 
        private RadDiagramViewModel ViewModel
        {
            // Every read also calls MemoryBarUpdate(0), so each handler that touches ViewModel
            // makes that call as a side effect.
            get
            {
                (DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                return this.DataContext as RadDiagramViewModel;
            }
            set
            {
                this.DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                (DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
            }
        }

        // ==============================
        // ========== Commands ==========
        // ==============================
        #region Commands
        private void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
        {
            this.diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
        }

        private void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied into a list first because changing IsSelected below changes
            // diagram.SelectedItems while it is being walked.
            List<object> selectedItems = diagram.SelectedItems.ToList();
            foreach (object o in selectedItems)
            {
                // Items whose AllowCopy is false are deselected, so diagram.Copy only puts
                // copyable blocks and connectors on the clipboard.
                if (o is BlockShape) (o as BlockShape).IsSelected = (o as BlockShape).AllowCopy;
                if (o is MacroConnShape) (o as MacroConnShape).IsSelected = (o as MacroConnShape).AllowCopy;
            }
            
            // When nothing copyable is left, the clipboard is emptied instead, so a later paste
            // does not bring back an earlier copy.
            if(diagram.SelectedItems.Count() == 0)
                Clipboard.Clear();
            else
                diagram.Copy();
        }

        /// <summary>
        /// Paste runs in two phases. First, each BlockShape in the clipboard XML must get a free
        /// controller block of its type, and the copied links are recorded and stripped from the
        /// clipboard. Only if that succeeds is the diagram's own Paste called. Links are then
        /// rebuilt from connectorMappings, and settings are copied from each source block to its
        /// new block.
        /// </summary>
        private void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            string xml = Clipboard.GetText();

            List<Tuple<string, string>> pairs = new List<Tuple<string, string>>();
            List<Tuple<UInt16, UInt16>> freeBlockAssignments = new List<Tuple<ushort, ushort>>();

            // Stays false unless at least one BlockShape element is found, so XML with no blocks
            // never reaches diagram.Paste.
            bool pasteOK = false;
            XDocument xmlContent;
            XAttribute tempXmlAttribute;
            UInt16 blockID;

            try
            {
                // A parse failure, a non-numeric MyID or a connection without a position attribute
                // throws into the catch below, which cancels the paste.
                xmlContent = XDocument.Parse(xml);
                var blockElements = xmlContent.XPathSelectElements("/RadDiagram/Shapes/BlockShape");

                foreach (var element in blockElements)
                {
                    pasteOK = true;
                    tempXmlAttribute = element.Attribute("MyID");
                    if (tempXmlAttribute == null)
                    {
                        pasteOK = false;
                        break;
                    }

                    blockID = Convert.ToUInt16(tempXmlAttribute.Value);
                    // A result of -1 means no block of this type is free. The loop stops at the
                    // first shape that cannot be placed, and pasteOK false cancels the whole
                    // paste.
                    var freeBlock = ViewModel.FindFreeBlock(blockID);
                    if (freeBlock == -1)
                    {
                        pasteOK = false;
                        // BlockNames is indexed by the type byte; for MyID 0x0305 that is index 3.
                        MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[blockID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                    }
                    // The new ID keeps the copied type bits and takes the free block number as its
                    // low byte. For MyID 0x0305 with FindFreeBlock returning 2, this gives 0x0300
                    // + 2 = 0x0302, stored as the pair (0x0305, 0x0302).
                    InputBlockSelect blockType = (InputBlockSelect)(blockID & inputBlockSelectMod);
                    freeBlockAssignments.Add(new Tuple<UInt16, UInt16>(blockID, (UInt16)(blockType + freeBlock)));
                }

                // note: this could allow uncopyable blocks to sneak in, but the copy process guards against that
                if (pasteOK)
                {
                    // Each copied link is kept only as the names of its two connectors; those
                    // names are looked up in connectorMappings after the shapes are pasted.
                    var copiedConnections = xmlContent.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (copiedConnections.Any())
                    {
                        foreach (var copiedConnection in copiedConnections)
                        {
                            string sourcePosition = copiedConnection.Attribute("SourceConnectorPosition").Value;
                            string targetPosition = copiedConnection.Attribute("TargetConnectorPosition").Value;

                            pairs.Add(new Tuple<string, string>(sourcePosition, targetPosition));
                        }
                        // clear out connections only, not the completely mapped connectors. 
                        xmlContent.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();

                        // The clipboard briefly holds the XML without links, so diagram.Paste
                        // creates only the shapes; the original text is put back in the second
                        // phase's finally block.
                        Clipboard.SetText(xmlContent.ToString());
                    }
                }
            }
            catch(Exception)
            {
                // Any failure in the first phase cancels the paste without a message.
                pasteOK = false;
            }
            finally
            {
                // Runs whether or not the first phase succeeded, and passes every new block ID
                // collected so far to SetFreeBlock before any shape is pasted. Pasted shapes then
                // look up their blocks again through FindFreeBlock during deserialization.
                foreach(var assignment in freeBlockAssignments)
                {
                    ViewModel.SetFreeBlock(assignment.Item2);
                }
            }

            if(pasteOK)
            {
                try
                {
                    // Pasting makes RadDiagram_ShapeDeserialized record connector mappings for
                    // each pasted shape; it is reset in the finally block even if Paste throws.
                    ViewModel.Pasting = true;
                    diagram.Paste();

                    foreach (Tuple<string, string> pair in pairs)
                    {
                        // let's make sure nothing weird happened and one of them doesn't exist and crashes the new links
                        if (connectorMappings.ContainsKey(pair.Item1) && connectorMappings.ContainsKey(pair.Item2))
                        {
                            // Both ends are looked up by their names in the copied XML; a pair is
                            // skipped when either end was not recorded during deserialization.
                            var sourceConnector = connectorMappings[pair.Item1];
                            var targetConnector = connectorMappings[pair.Item2];

                            string sourcePosition = sourceConnector.Item1;
                            string targetPosition = targetConnector.Item1;

                            // Actually adding the whole connection somehow prevents a crashing bug when pasted shape is added to another diagram
                            var newConnect = diagram.AddConnection(sourceConnector.Item2, targetConnector.Item2, sourcePosition, targetPosition, false);

                            // Connector names are a one-letter prefix and a decimal number. A
                            // lowercase source prefix marks the source as the block-select side,
                            // so the target number is the SPN and the source number the
                            // InputBlockSelect value; otherwise the roles swap. Source b513 with
                            // target B40 gives spn 40 and blockSelect 513.
                            string sourceChar = sourcePosition.Substring(0, 1);
                            string targetChar = targetPosition.Substring(0, 1);
                            int sourceNumber = Int32.Parse(sourcePosition.Substring(1));
                            int targetNumber = Int32.Parse(targetPosition.Substring(1));
                            SPN spn;
                            InputBlockSelect blockSelect;
                            if (char.IsLower(sourceChar[0]))
                            {
                                spn = (SPN)targetNumber;
                                blockSelect = (InputBlockSelect)sourceNumber;
                            }
                            else
                            {
                                spn = (SPN)sourceNumber;
                                blockSelect = (InputBlockSelect)targetNumber;
                            }
                            ((newConnect as RadDiagramConnection)).StrokeThickness = 2;
                            // Records the pasted link in the view model the same way a hand-drawn
                            // link is recorded.
                            ViewModel.selectInput(spn, blockSelect);
                        }
                    }

                    foreach (var assignment in freeBlockAssignments)
                    {
                        // Runs after all links exist and copies the settings of each source block
                        // to its newly claimed block for this macro.
                        ViewModel.Copy_Block_Settings(assignment.Item1, assignment.Item2, M_ID);
                    }
                }
                finally
                {
                    // restore contents of clipboard
                    Clipboard.SetText(xml);

                    // Mappings are valid for one paste only, so they are cleared before the next
                    // one.
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }
                    
        }
        #endregion
        //*******************************
        //** END COMMANDS SECTION

        #region RadDiagram Serialization

        private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            // MyName and MyID are written for every block; RadDiagram_ShapeSerialized checks for
            // MyName so these keys are not written twice.
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();

            // Only Input, Output and QAMonitor blocks also store type key, custom text and input
            // SPN, because deserialization restores those kinds from the stored values instead of
            // configuring a new controller block.
            if (((shape).BlockID & inputBlockSelectMod) == (UInt16)InputBlockSelect.InputBlock1 ||
                ((shape).BlockID & inputBlockSelectMod) == (UInt16)InputBlockSelect.OutputBlock1  ||
                ((shape).BlockID & inputBlockSelectMod) == (UInt16)InputBlockSelect.FeedbackBlock1)
            {
                serializationInfo["MyType"] = (shape).TypeKey.ToString();
                serializationInfo["MyText"] = (shape).CustomText.ToString();
                serializationInfo["InputSPN"] = (shape).InBlockSelect_SPN.ToString();
            }

        }

        /// <summary>
        /// Handler for the global SerializationService event subscribed in the constructor; items
        /// that are not BlockShape are ignored.
        /// </summary>
        private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {
            BlockShape shape = (e.Entity as BlockShape);
            if (shape != null)
                this.SerializeBlockShape(shape, e.SerializationInfo);
        }

        private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape shape = (e.Shape as BlockShape);
            if (shape != null)
            {
                // Skips shapes whose data the service event already wrote.
                if(e.SerializationInfo["MyName"] == null)
                    this.SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        /// <summary>
        /// Rebuilds a BlockShape from MyName and MyID. Comments get fixed text. Input, Output and
        /// QAMonitor blocks get their stored fields back and are marked used. Every other type
        /// claims a free controller block through FindFreeBlock and ConfigureNewBlockShape.
        /// </summary>
        private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            if (e.Shape as BlockShape != null)
            {
                // Connector names are captured before the shape is reconfigured. During paste they
                // are paired by index with the connectors present afterwards, so the shape must
                // keep at least as many connectors, in the same order.
                List<string> origUniqueIDs = new List<string>();
                origUniqueIDs.AddRange((from c in e.Shape.Connectors
                                        select c.Name));
                // The runtime enum type of InBlockSelect_SPN is used to parse the stored InputSPN
                // name back into a value.
                Type type = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();

                ((e.Shape as BlockShape)).BlockName = (e.SerializationInfo["MyName"]).ToString();
                ((e.Shape as BlockShape)).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);
                if (((e.Shape as BlockShape).BlockID & inputBlockSelectMod) == (UInt16)InputBlockSelect.Comment)
                {
                    (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as BlockShape).TypeKey = "Comment";
                }
                else if (((e.Shape as BlockShape).BlockID & inputBlockSelectMod) != (UInt16)InputBlockSelect.InputBlock1 &&
                        ((e.Shape as BlockShape).BlockID & inputBlockSelectMod) != (UInt16)InputBlockSelect.OutputBlock1 &&
                        ((e.Shape as BlockShape).BlockID & inputBlockSelectMod) != (UInt16)InputBlockSelect.FeedbackBlock1)
                {
                    // For a pasted shape this runs inside diagram.Paste, after the first phase of
                    // Diagram_Paste has passed every assignment to SetFreeBlock.
                    var freeBlock = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    if (!ViewModel.NoFreeBlock(freeBlock, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(freeBlock, (BlockShape)e.Shape, M_ID);
                }
                else
                {
                    (e.Shape as BlockShape).TypeKey = (e.SerializationInfo["MyType"]).ToString();
                    (e.Shape as BlockShape).CustomText = (e.SerializationInfo["MyText"]).ToString();
                    (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(type, (e.SerializationInfo["InputSPN"]).ToString());
                    // These three kinds keep the ID stored in the XML rather than claiming a free
                    // one.
                    ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
                }

                if(ViewModel.Pasting)
                {
                    for (int i = 0; i < origUniqueIDs.Count; i++)
                    {
                        // The key is the connector name from the XML and the value is the new
                        // connector name and its shape; Dictionary.Add throws if two pasted shapes
                        // carry the same original name.
                        connectorMappings.Add(origUniqueIDs[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, (e.Shape as BlockShape)));
                    }
                }

            }
        }

#endregion
//**************************************
//** END SERIALIZING SECTION

        // ConnectionManipulationCompleted handler for diagram
        private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
        {
            // Every path sets Handled except one. That path needs an attaching link with exactly
            // two manipulation points, end prefixes that are the same letter in different case, no
            // A-prefixed end already in use, and no loop. It is the only path that thickens the
            // link and records it with selectInput.
            bool okToAdd = false;
            if ((e.ManipulationStatus == Telerik.Windows.Diagrams.Core.ManipulationStatus.Attaching) &&
                (e.Connection.SourceConnectorResult != null) &&
                (e.Connector != null))
            {
                // Any other count of manipulation points is handled in the else below.
                if (e.Connection.ManipulationPoints.Count == 2)
                {
                    string SRCposition = e.Connection.SourceConnectorResult.Name;
                    string TGTposition = e.Connector.Name;

                    Macro8DisplayDiagram diag = (Macro8DisplayDiagram)sender;

                    // The prefix is the first character and the number the rest, so a12 gives
                    // prefix a and number 12; Int32.Parse throws for a name without a numeric
                    // tail.
                    string SRCprefix = SRCposition.Substring(0, 1);
                    string TGTprefix = TGTposition.Substring(0, 1);

                    int SRCnumber = Int32.Parse(SRCposition.Substring(1));
                    int TGTnumber = Int32.Parse(TGTposition.Substring(1));


                    // If the A-prefixed end's name already appears at either end of an existing
                    // connection, okToAdd becomes true and the event is handled.
                    if (SRCprefix == "A") // is the driver an analog output
                    {
                        foreach (IConnection conn in diag.Connections)
                        {
                            if ((SRCposition == conn.SourceConnectorPosition) ||
                                (SRCposition == conn.TargetConnectorPosition))
                            {
                                okToAdd = true;
                            }
                        }
                    }
                    else if (TGTprefix == "A") // is the destination an analog output
                    {
                        foreach (IConnection conn in diag.Connections)
                        {
                            if ((TGTposition == conn.SourceConnectorPosition) ||
                                (TGTposition == conn.TargetConnectorPosition))
                            {
                                okToAdd = true;
                            }
                        }
                    }

                    if (okToAdd)
                    {
                        e.Handled = true;
                    }
                    else if (SRCprefix == TGTprefix)
                    {
                        // Identical prefixes such as A to A are handled, as are different letters
                        // in the final else.
                        e.Handled = true;
                    }
                    else if (SRCprefix.ToUpper() == TGTprefix.ToUpper())
                    {
                        // The lowercase end is the block-select side, so its number becomes
                        // blockSelect and the other end's number the SPN, as in Diagram_Paste.
                        SPN spn;
                        InputBlockSelect blockSelect;
                        if (Char.IsLower(SRCprefix[0]))
                        {
                            spn = (SPN)TGTnumber;
                            blockSelect = (InputBlockSelect)SRCnumber;
                        }
                        else
                        {
                            spn = (SPN)SRCnumber;
                            blockSelect = (InputBlockSelect)TGTnumber;
                        }
                        // A link that would feed back into its own input chain is handled;
                        // otherwise it is thickened and recorded.
                        if (is_it_a_loop(blockSelect, spn))
                            e.Handled = true;
                        else
                        {
                            ((e.Connection as RadDiagramConnection)).StrokeThickness = 2;
                            ViewModel.selectInput(spn, blockSelect);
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
            else if ((e.ManipulationStatus == Telerik.Windows.Diagrams.Core.ManipulationStatus.Detaching) ||
                     (e.ManipulationStatus == Telerik.Windows.Diagrams.Core.ManipulationStatus.Moved))
            {
                // Detaching, Moved and every other status are handled too.
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true when selecting block select as the input of spn would close a loop, by
        /// following input selections back from that block. Bits 8 to 15 index the ToolboxGallery
        /// tables. The low byte times BlockNumParams, added to BlockInSelSPN, gives the block's
        /// input-select SPN, whose current value is the next block in the chain.
        /// </summary>
        private bool is_it_a_loop(InputBlockSelect select, SPN spn)
        {
            bool returnVal = false;
            var blockSelect = select;
            // For select 0x0302 the number is 2 and the table index 3; if BlockInSelSPN[3] were
            // 100 and BlockNumParams[3] 5, the SPN read would be 100 + 2 * 5 = 110.
            int blockSelNumParams = (int)blockSelect & 0xff;
            int blockSelBlockID = ((int)blockSelect >> 8) & 0xff;
            // Stays 0 when the walk below does not run, which happens for LoopbackBlock1 and for
            // blocks with other than two connectors.
            SPN blockInSelSPN = (SPN)0;

            if (blockSelect != InputBlockSelect.NotUsed)
            {
                var blockConnections = ViewModel.ToolboxGallery.BlockNumConnectors[blockSelBlockID];
                // A two-connector block has a single input, so its chain is followed one step at a
                // time; LoopbackBlock1 ends the chain.
                if ((blockConnections == 2) && ((blockSelect & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1))
                {
                    do
                    {
                        // Each step reads the block's input-select SPN and turns its value into
                        // the next block. The walk stops at a zero or unused selection, at a
                        // LoopbackBlock1, at the target SPN itself, or at a block without exactly
                        // two connectors.
                        blockInSelSPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[blockSelBlockID] + ((int)blockSelNumParams * ViewModel.ToolboxGallery.BlockNumParams[blockSelBlockID]));
                        blockSelect = (InputBlockSelect)ViewModel.GetValueFromSPN(blockInSelSPN);
                        blockSelBlockID = (int)((ushort)blockSelect >> 8) & 0xff;
                        blockSelNumParams = (int)blockSelect & 0xff;
                        // An unused selection sets blockConnections to 0, so neither this walk nor
                        // the multi-input check continues.
                        if (blockSelect != InputBlockSelect.NotUsed)
                            blockConnections = ViewModel.ToolboxGallery.BlockNumConnectors[blockSelBlockID];
                        else
                            blockConnections = 0;

                    }
                    while (((int)blockSelect != 0) && ((blockSelect & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1) && (blockInSelSPN != spn) && (blockConnections == 2));
                }

                //Test the actual driver SPN to see if it is also the selected SPN for input to a LoopbackBlock1
                returnVal = blockInSelSPN == spn;

                //finally, test the remaining SPNs on the selected block (if it is a multi-input block)
                if ((returnVal == false) && (blockConnections > 2))
                {
                    // For a block with more than two connectors, its blockConnections - 1
                    // input-select SPNs are consecutive from the base. Each is compared with spn,
                    // then its own selection is searched recursively, stopping at the first hit.
                    // With base 110 and 3 connectors, SPNs 110 and 111 are checked.
                    blockInSelSPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[blockSelBlockID] + ((int)blockSelNumParams * ViewModel.ToolboxGallery.BlockNumParams[blockSelBlockID]));

                    for (uint k = 0; (k < (blockConnections - 1)) && (returnVal == false); k++)
                    {
                        blockSelect = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)blockInSelSPN + k));

                        returnVal = (uint)blockInSelSPN + k == (uint)spn;

                        if (returnVal == false)
                            returnVal = is_it_a_loop(blockSelect, spn);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Prepares the settings pane for a single selected BlockShape; connections, MacroConnShape
        /// items and multiple selections are handled here. The tabs first get the default of
        /// visible text entry with settings selected, and then the TypeKey branch sets the pane
        /// size and may switch tabs.
        /// </summary>
        private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            // ContextItems must hold at least one item, since First throws otherwise.
            var selectedDiagramShape = e.ContextItems.First();
            if (selectedDiagramShape is RadDiagramConnection || e.ContextItems.Count() > 1 || selectedDiagramShape is MacroConnShape)
            {
                e.Handled = true;
            }
            else if (selectedDiagramShape is BlockShape)
            {
                string shapeKey = (selectedDiagramShape as BlockShape).TypeKey;
                ViewModel.ColorVisibility = System.Windows.Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                ViewModel.TextEntryVisibility = System.Windows.Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = System.Windows.Visibility.Visible;
                ViewModel.SettingsSelected = true;
                // The branches test TypeKey substrings in order and the first match wins, so a key
                // containing both Input and Output gets the Input size.
                if (shapeKey != null)
                {
                    if (shapeKey.IndexOf("Input") != -1 || shapeKey.IndexOf("Timer") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 175;
                        this.settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if (shapeKey.IndexOf("CANRx") != -1 || shapeKey.IndexOf("CANTx") != -1)
                    {
                        // J1939 receive blocks get a taller pane than other CAN blocks, chosen by
                        // BlockName rather than TypeKey.
                        if ((selectedDiagramShape as BlockShape).BlockName.IndexOf("J1939 Rx") != -1)
                            this.settingsPane.SettingsPaneViewHeight = 300;
                        else
                            this.settingsPane.SettingsPaneViewHeight = 250;
                        this.settingsPane.SettingsPaneViewWidth = 375;
                    }
                    else if (shapeKey.IndexOf("Monitor") != -1 ||
                             shapeKey.IndexOf("Feedback") != -1 ||
                             shapeKey.IndexOf("Latch") != -1 ||
                             shapeKey.IndexOf("Loop") != -1 ||
                             shapeKey.IndexOf("Select") != -1 ||
                             shapeKey.IndexOf("Boolean") != -1 ||
                             shapeKey.IndexOf("Compare") != -1 ||
                             (selectedDiagramShape as BlockShape).BlockName.IndexOf("LED") != -1)
                    {
                        // This group, and LED blocks by name, have no settings tab; the pane opens
                        // on text entry instead.
                        this.settingsPane.SettingsPaneViewHeight = 80;
                        this.settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (shapeKey.IndexOf("PID") != -1)
                    {
                        // Custom PID blocks get a height of 255, other PID blocks 150.
                        if ((selectedDiagramShape as BlockShape).BlockName.IndexOf("Custom") != -1)
                            this.settingsPane.SettingsPaneViewHeight = 255;
                        else
                            this.settingsPane.SettingsPaneViewHeight = 150;
                        this.settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if(shapeKey.IndexOf("Scale") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 350;
                        this.settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (shapeKey.IndexOf("Sequence") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 300;
                        this.settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (shapeKey.IndexOf("Ramp") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 125;
                        this.settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (shapeKey.IndexOf("Fault") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 125;
                        this.settingsPane.SettingsPaneViewWidth = 500;
                    }
                    else if (shapeKey.IndexOf("Write") != -1 ||
                            shapeKey.IndexOf("Variable") != -1 ||
                            shapeKey.IndexOf("Constant") != -1 ||
                            shapeKey.IndexOf("Retain") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 100;
                        this.settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (shapeKey.IndexOf("Math") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 80;
                        this.settingsPane.SettingsPaneViewWidth = 250;
                        // Only Add, Multiply, Subtract and Power math blocks keep the settings
                        // tab; other math blocks open on text entry.
                        if ((selectedDiagramShape as BlockShape).BlockName.IndexOf("Add") == -1 &&
                            (selectedDiagramShape as BlockShape).BlockName.IndexOf("Multiply") == -1 &&
                            (selectedDiagramShape as BlockShape).BlockName.IndexOf("Subtract") == -1 &&
                            (selectedDiagramShape as BlockShape).BlockName.IndexOf("Power") == -1)
                        {
                            ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if(shapeKey.IndexOf("Output") != -1)
                    {
                        // Output keys containing 5 get a shorter pane, 165 instead of 220.
                        if(shapeKey.IndexOf("5") == -1)
                            this.settingsPane.SettingsPaneViewHeight = 220;
                        else
                            this.settingsPane.SettingsPaneViewHeight = 165;
                        this.settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (shapeKey.IndexOf("Comment") != -1)
                    {
                        this.settingsPane.SettingsPaneViewHeight = 100;
                        this.settingsPane.SettingsPaneViewWidth = 250;
                        // Comment blocks show only the color tab, with text entry and settings
                        // hidden.
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntryVisibility = Visibility.Collapsed;
                        ViewModel.ColorVisibility = System.Windows.Visibility.Visible;
                        ViewModel.ColorSelected = true;
                    }
                }
            }


        }
        //******************************
        //**  ItemsChanged Handler

        private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            object shape;
            // Keeps block claims, SPN selections and memory use in step with the diagram. Grid
            // snapping and the release of links and blocks are skipped while DrawingDiagram is
            // set. Memory and ST-block tracking below run for every change.
            if (!ViewModel.DrawingDiagram)
            {
                foreach (var tempShape in e.NewItems)
                {
                    shape = tempShape;
                    if (shape is BlockShape)
                    {
                        int xSnap = (sender as Macro8DisplayDiagram).SnapX;
                        int ySnap = (sender as Macro8DisplayDiagram).SnapY;
                        // Rounds to the nearest grid line by adding 0.5 before truncating. X 57
                        // with SnapX 20 gives 2.85 + 0.5 = 3.35, truncated to 3, times 20 gives
                        // 60.
                        int coord = (int)((shape as BlockShape).X / xSnap + 0.5);
                        coord *= xSnap;
                        (shape as BlockShape).X = coord;
                        coord = (int)((shape as BlockShape).Y / ySnap + 0.5);
                        coord *= ySnap;
                        (shape as BlockShape).Y = coord;
                        // Only a block named exactly "Comment " with the trailing space is sent
                        // behind the other items.
                        if (((BlockShape)(shape as BlockShape)).BlockName == "Comment ")
                        {
                            List<BlockShape> items = new List<BlockShape>();
                            items.Add(shape as BlockShape);
                            diagram.SendToBack(items, true);
                        }
                    }
                }
                foreach (var tempShape in e.OldItems)
                {
                    if (tempShape is RadDiagramConnection)
                    {
                        RadDiagramConnection connectItem = tempShape as RadDiagramConnection;
                        // Positions can be empty, so Substring runs only on non-empty names; the
                        // number of an A end is the SPN whose input selection is reset to NotUsed.
                        if (connectItem.SourceConnectorPosition != "")
                        {
                            if (connectItem.SourceConnectorPosition.Substring(0, 1) == "A")
                            {
                                var spn = (SPN)(uint)int.Parse(connectItem.SourceConnectorPosition.Substring(1));
                                ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                        if (connectItem.TargetConnectorPosition != "")
                        {
                            if (connectItem.TargetConnectorPosition.Substring(0, 1) == "A")
                            {
                                var spn = (SPN)(uint)int.Parse(connectItem.TargetConnectorPosition.Substring(1));
                                ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                    }
                    // Alert the viewModel that this block has now gone away and it can no longer be touched
                    if (tempShape is BlockShape)
                    {
                        // Comment blocks are not passed to SetFreeBlock.
                        if ((tempShape as BlockShape).BlockID != (UInt16)InputBlockSelect.Comment)
                            ViewModel.SetFreeBlock((tempShape as BlockShape).BlockID);
                    }



                }//End of oldItems loop

            }//End of test to see if the program is loading a new diagram
            // The action is compared by its enum name. Add and Remove are handled item by item;
            // any other action zeroes memory usage.
            if (e.Action.ToString() == "Add")
            {
                foreach (var tempComplex in e.NewItems)
                {
                    shape = tempComplex;
                    if (shape is BlockShape)
                    {
                        // Memory is updated with the block ID. Blocks whose TypeKey contains
                        // Retain, Monitor, Input or Output are also registered with AddSTBlock
                        // under their custom text.
                        ViewModel.MemoryBarUpdate((shape as BlockShape).BlockID);
                        if ((shape as BlockShape).TypeKey.IndexOf("Retain") != -1 ||
                            (shape as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                            (shape as BlockShape).TypeKey.IndexOf("Input") != -1 ||
                            (shape as BlockShape).TypeKey.IndexOf("Output") != -1)
                        {
                            ViewModel.AddSTBlock((shape as BlockShape).BlockID, (shape as BlockShape).CustomText);
                        }
                        // The block stays in the diagram when memory use goes past 100; the user
                        // is only warned.
                        if (ViewModel.MemUsage > 100)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else if (e.Action.ToString() == "Remove")
            {
                foreach (var tempShape in e.OldItems)
                {
                    shape = tempShape;
                    if (shape is BlockShape)
                    {
                        // Non-comment blocks are passed to SetFreeBlock and MemoryBarUpdate, and
                        // the same four TypeKey kinds are removed from the ST-block list.
                        if ((shape as BlockShape).BlockID != (UInt16)InputBlockSelect.Comment)
                        {
                            ViewModel.SetFreeBlock((shape as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((shape as BlockShape).BlockID);
                            if ((shape as BlockShape).TypeKey.IndexOf("Retain") != -1 ||
                                (shape as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                                (shape as BlockShape).TypeKey.IndexOf("Input") != -1 ||
                                (shape as BlockShape).TypeKey.IndexOf("Output") != -1)
                            {
                                ViewModel.RemoveSTBlock((shape as BlockShape).BlockID);
                            }
                        }
                    }
                }
            }
            else
            {
                ViewModel.MemoryUsage = 0;
                ViewModel.MemoryBarUpdate(0);
            }
        }

        /// <summary>
        /// Without Ctrl, the wheel scrolls vertically by a fifth of its delta, so a 120 notch moves
        /// 24 units; with Ctrl held, zooming is left to the diagram.
        /// </summary>
        private void xDiagram_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            RadDiagram diag = sender as RadDiagram;
            if (System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.LeftCtrl) &&
                System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.RightCtrl))
                diag.Scroll(0, e.Delta / 5);
        }

        /// <summary>
        /// Cancels zoom unless a Ctrl key is held, so plain wheel turns scroll instead.
        /// </summary>
        private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.LeftCtrl) &&
                System.Windows.Input.Keyboard.IsKeyUp(System.Windows.Input.Key.RightCtrl))
                e.Handled = true;
        }

        // IsVisibleChanged handler for UserControl screen
        // This will handle ribbon button stuff when moving to screen
        private void Macro8Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The ribbon view model is shared, so this screen sets it on every visibility change.
            // The editor buttons follow visibility and the print button becomes Hidden rather than
            // Collapsed. CurrentMacroIndex, the diagram and connectorMappings are assigned on
            // hiding as well as showing.
            RibbonTabViewModel ribbonModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            ribbonModel.MacroEditorButtonsVisibility = ((bool)e.NewValue == true ? Visibility.Visible : Visibility.Collapsed);
            ribbonModel.CurrentMacroIndex = M_ID;
            ribbonModel.PrintButtonVisibility = (bool)e.NewValue == true ? Visibility.Visible : Visibility.Hidden;
            ribbonModel.Display_diagram = diagram;
            ribbonModel.connectorMappings = this.connectorMappings;
            // Clears the selection and any settings content, so neither carries over when the
            // screen is shown or hidden.
            diagram.SelectedItem = null;
            if (diagram.SettingsContentPresenter != null)
                diagram.SettingsContentPresenter.Content = null;
        }
    } //End of Macro8DiagramScreen class
}//End of Namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
