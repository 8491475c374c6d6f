/*
 * Runs the editor screen for macro 9. It wires copy, paste and print commands, serialization hooks
 * and diagram events to a shared RadDiagramViewModel, which keeps free-block slots, input links,
 * settings and memory use. A paste first checks the clipboard XML for free block slots and removes
 * its connections. It then pastes the shapes, rebuilds the links through connectorMappings, which
 * RadDiagram_ShapeDeserialized fills while ViewModel.Pasting is true, and copies each old block's
 * settings to its new block. A hand-drawn link is accepted only when its connector letters pair
 * one lowercase end with one uppercase end, an "A" connector is still free, and is_it_a_loop finds
 * no cycle. ItemsChanged keeps the free-block count, the ST blocks and the memory bar in step with
 * blocks being added and removed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.Xml;
using System.Windows.Input.StylusPlugIns;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.IO;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for Macro9DiagramScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class Macro9DiagramScreen : UserControl
    {
        //expose the view model through IOC as region context so the bindings will resolve

        [Import]
        private RadDiagramViewModel ViewModel
        {
            // Every read also calls MemoryBarUpdate(0) on the current DataContext before returning
            // it, so the memory bar is refreshed whenever any handler here reaches the view model.
            get
            {
                (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                return this.DataContext as RadDiagramViewModel;
            }
            // MEF assigns this import after the constructor has run. The setter ignores the
            // supplied value, sets DataContext to the RadDiagramViewModel from the service locator
            // (replacing the null set at the end of the constructor) and refreshes the memory bar.
            set
            {
                this.DataContext =
                    Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
            }
        }

        /// <summary>
        /// Macro number passed to Copy_Block_Settings and ConfigureNewBlockShape so block settings
        /// are kept under this macro.
        /// </summary>
        private const int M_ID = 9;
        /// <summary>
        /// Filled only while pasting. The key is a connector name as it stood before a pasted shape
        /// was configured; the value is that connector's name afterwards plus the new shape. Paste
        /// clears it when done, and IsVisibleChanged hands this same dictionary to
        /// RibbonTabViewModel.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();
        public Macro9DiagramScreen()
        {
            // This is a static Telerik setting, so it applies to every Telerik control in the
            // process, not just this screen.
            Telerik.Windows.Controls.LocalizationManager.Manager = new CustomLocalizationManager();
            InitializeComponent();

            // These DiagramConstants are static as well, so the 40-unit routing grid and zero
            // container margin apply to every diagram.
            Telerik.Windows.Diagrams.Core.DiagramConstants.RoutingGridSize = 40.0;
            Telerik.Windows.Diagrams.Core.DiagramConstants.ContainerMargin = 0.0;
            //serialization stuff
            Telerik.Windows.Diagrams.Core.SerializationService.Default.ItemSerializing += Custom_ItemSerializing;

            // The bindings are registered on the Macro9DisplayDiagram class. Copy, paste and print
            // on any diagram of that type therefore reach this instance's handlers, just as the
            // serialization hook above sits on the process-wide default service.
            CommandBinding pasteCommandBinding = new CommandBinding(Telerik.Windows.Controls.Diagrams.DiagramCommands.Paste, Diagram_Paste);
            CommandManager.RegisterClassCommandBinding(typeof(Macro9DisplayDiagram), pasteCommandBinding);
            CommandBinding copyCommandBinding = new CommandBinding(Telerik.Windows.Controls.Diagrams.DiagramCommands.Copy, Diagram_Copy);
            CommandManager.RegisterClassCommandBinding(typeof(Macro9DisplayDiagram), copyCommandBinding);
            CommandBinding printCommandBinding = new CommandBinding(Telerik.Windows.Controls.Diagrams.Extensions.DiagramExtensionCommands.Print, Diagram_Print);
            CommandManager.RegisterClassCommandBinding(typeof(Macro9DisplayDiagram), printCommandBinding);

            // One A* router serves both normal and free routing, and AvoidShapes makes links route
            // around blocks.
            Telerik.Windows.Diagrams.Core.AStarRouter router = new Telerik.Windows.Diagrams.Core.AStarRouter(diagram) { WallOptimization = false, AvoidShapes = true };
            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;
            // DataContext stays null until MEF sets the ViewModel import.
            this.DataContext = null;
        }

        private void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
        {
            // Prints the whole diagram with an empty document name and a 30-unit margin on every
            // side.
            diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
        }

        private void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            // ToList takes a snapshot, because changing IsSelected alters SelectedItems during the
            // loop.
            List<object> Selecteds = diagram.SelectedItems.ToList();
            foreach (var s in Selecteds)
            {
                // Blocks and macro connector shapes whose AllowCopy is false are deselected, so
                // they never reach the clipboard.
                if(s is BlockShape)
                    (s as BlockShape).IsSelected = (s as BlockShape).AllowCopy;
                if (s is MacroConnShape)
                    (s as MacroConnShape).IsSelected = (s as MacroConnShape).AllowCopy;
            }
            // When nothing copyable is left, the clipboard is cleared so that a later paste cannot
            // reuse older content.
            if (diagram.SelectedItems.Count() == 0)
                Clipboard.Clear();
            else diagram.Copy();
        }
        
        private void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            // The original clipboard text is kept so the finally block further down can put it
            // back, which lets the same content be pasted again.
            string temp = Clipboard.GetText();
            List<Tuple<string, string>> connectorNames = new List<Tuple<string, string>>();
            List<Tuple<ushort, ushort>> usedBlockIDs = new List<Tuple<ushort, ushort>>();
            bool success = false;
                try
                {
                    XDocument xmlDoc;
                    // DTD processing is refused and no resolver is set, so the clipboard XML
                    // cannot pull in external entities.
                    XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(new StringReader(temp), readerSettings))
                        xmlDoc = XDocument.Load(reader);
                    // The first pass only checks capacity: every pasted BlockShape needs a free
                    // block of the type held in the high byte of its MyID. If any shape fails, the
                    // paste stops.
                    var shapes = xmlDoc.XPathSelectElements("/RadDiagram/Shapes/BlockShape");
                    foreach (var shape in shapes)
                    {
                        //try parsing here, if it fails then break out
                        success = true;
                        // A shape without MyID cancels the whole paste.
                        var att = shape.Attribute("MyID");
                        if (att == null)
                        {
                            success = false;
                            break;
                        }
                        ushort ID = Convert.ToUInt16(att.Value);
                        int freeBlock = ViewModel.FindFreeBlock(ID);
                        // FindFreeBlock returns -1 when no block of that type is free. The message
                        // names the type through BlockNames, indexed by the ID's high byte.
                        if(freeBlock == -1)
                        {
                            success = false;
                            MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[ID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Stop);
                            break;
                        }
                        // Keeps the type's high byte and puts the free index in the low byte. For
                        // example, ID 0x0305 with freeBlock 2 gives 0x0300 + 2 = 0x0302. The pair
                        // (old ID, new ID) later lets Copy_Block_Settings carry settings across.
                        InputBlockSelect inSelect = (InputBlockSelect)(ID & 0xff00);
                        usedBlockIDs.Add(new Tuple<ushort, ushort>(ID, (ushort)((int)inSelect + freeBlock)));
                    }
                    if (success)
                    {
                        // Connection ends are saved, then every connection is removed from the XML
                        // and the trimmed XML is placed on the clipboard. diagram.Paste then
                        // creates shapes only, and the links are rebuilt below through
                        // connectorMappings.
                        var items = xmlDoc.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                        if (items.Any())
                        {
                            foreach (var item in items)
                            {
                                // A connection missing either position attribute throws here, and
                                // the catch cancels the paste.
                                var sourceConnectorName = item.Attribute("SourceConnectorPosition").Value;
                                var targetConnectorName = item.Attribute("TargetConnectorPosition").Value;
                                connectorNames.Add(new Tuple<string, string>(sourceConnectorName, targetConnectorName));
                            }
                            xmlDoc.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                            Clipboard.SetText(xmlDoc.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                    // Any parse or conversion failure cancels the paste without a message.
                    success = false;
                }
                finally
                {
                    // Whatever the outcome, every slot found above goes back through SetFreeBlock.
                    // The slots actually used are looked up again when Paste deserializes each
                    // shape.
                    foreach (var item in usedBlockIDs)
                        ViewModel.SetFreeBlock(item.Item2);
                }
            if (success)
            {
                try
                {
                    // Pasting makes RadDiagram_ShapeDeserialized record each pasted shape's
                    // connector names in connectorMappings while Paste runs.
                    ViewModel.Pasting = true;
                    diagram.Paste();
                    foreach (var item in connectorNames)
                    {
                        // Only links with both ends among the pasted shapes are rebuilt; links to
                        // shapes that were not pasted are dropped.
                        if(connectorMappings.ContainsKey(item.Item1) && connectorMappings.ContainsKey(item.Item2))
                        {
                            var sourceShape = connectorMappings[item.Item1];
                            var targetShape = connectorMappings[item.Item2];
                            var sourceConnectorName = sourceShape.Item1;
                            var targetConnectorName = targetShape.Item1;
                            var connection = diagram.AddConnection(sourceShape.Item2, targetShape.Item2, sourceConnectorName, targetConnectorName);

                            // find input
                            string sourceConnectorLetter = sourceConnectorName.Substring(0, 1);
                            string targetConnectorLetter = targetConnectorName.Substring(0, 1);
                            // Connector names are one letter followed by a number. Int32.Parse
                            // throws on anything else, and the finally below still runs.
                            int sourceConnectorNumber = Int32.Parse(sourceConnectorName.Substring(1));
                            int targetConnectorNumber = Int32.Parse(targetConnectorName.Substring(1));
                            SPN spn;
                            InputBlockSelect blockSel;
                            // Same rule as for drawn links: the lowercase end carries the block
                            // select and the uppercase end the SPN. For example, "b3" to "B17"
                            // gives spn 17 and blockSel 3.
                            if (Char.IsLower(sourceConnectorLetter[0]))
                            {
                                spn = (SPN)(uint)targetConnectorNumber;
                                blockSel = (InputBlockSelect)sourceConnectorNumber;
                            }
                            else
                            {
                                spn = (SPN)(uint)sourceConnectorNumber;
                                blockSel = (InputBlockSelect)targetConnectorNumber;
                            }
                            (connection as RadDiagramConnection).StrokeThickness = 2.0;
                            // Stores the link in the view model the same way a drawn connection
                            // does. After all links are in, each old block's settings are copied
                            // to its new block.
                            ViewModel.selectInput(spn, blockSel);
                        }
                    }
                    
                    // now copy the settings into the newly pasted blocks
                    foreach (var item in usedBlockIDs)
                        ViewModel.Copy_Block_Settings(item.Item1, item.Item2, M_ID);
                }
                finally
                {
                    // Runs even if pasting throws: it restores the user's clipboard text, empties
                    // the mappings and clears Pasting so later deserialization stops recording.
                    Clipboard.SetText(temp);
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }
        }

        /// <summary>
        /// Writes the keys RadDiagram_ShapeDeserialized reads back. Name and ID are always written;
        /// type key, custom text and input SPN are written only for the three ID types shown in the
        /// condition.
        /// </summary>
        private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
            if ((shape.BlockID & 0xff00) == 0x0000 || (shape.BlockID & 0xff00) == 0x0100 || (shape.BlockID & 0xff00) == 0x0b00)//Inputs or Outputs
            {
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                serializationInfo["MyText"] = shape.CustomText.ToString();
                serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
            }
        }

        /// <summary>
        /// Raised by the default serialization service for every item being serialized, including
        /// during copy.
        /// </summary>
        private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {
            if (e.Entity is BlockShape shape)
            {
                SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        private void RadDiagram_ShapeSerialized(object sender, Telerik.Windows.Controls.Diagrams.ShapeSerializationRoutedEventArgs e)
        {
            if (e.Shape is BlockShape shape)
            {
                // Skips shapes that already carry MyName, so the keys are not written twice when
                // both serialization hooks fire.
                if (e.SerializationInfo["MyName"] == null)
                {
                    SerializeBlockShape(shape, e.SerializationInfo);
                }
            }
        }

        private void RadDiagram_ShapeDeserialized(object sender, Telerik.Windows.Controls.Diagrams.ShapeSerializationRoutedEventArgs e)
        {
            if ((e.Shape as BlockShape) != null)
            {
                // Connector names are captured before BlockID and configuration change, so they
                // can later be paired by index with the names the connectors end up with.
                var currentNames = new List<string>();
                currentNames.AddRange(e.Shape.Connectors.Select(c => c.Name));
                // The runtime enum type of InBlockSelect_SPN, used below by Enum.Parse.
                Type spn = ((e.Shape as BlockShape).InBlockSelect_SPN).GetType();
                (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
                (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);
                // Comment blocks (high byte 0xff) get default text and the Comment type key; they
                // take no block slot.
                if (((e.Shape as BlockShape).BlockID & 0xff00) == 0xff00)//Comments
                {
                    (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as BlockShape).TypeKey = "Comment";
                }
                else if ((((e.Shape as BlockShape).BlockID & 0xff00) != 0x0000) && (((e.Shape as BlockShape).BlockID & 0xff00) != 0x0100) && (((e.Shape as BlockShape).BlockID & 0xff00) != 0x0b00))//not Input, Output or Latch
                {
                    // Every other type claims a fresh free block of the saved ID's type and is set
                    // up by ConfigureNewBlockShape. The stored ID's low byte is not reused.
                    int freeBlock = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    if (!ViewModel.NoFreeBlock(freeBlock, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(freeBlock, (BlockShape)e.Shape, M_ID);
                }
                else
                {
                    (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                    (e.Shape as BlockShape).InBlockSelect_SPN = (Enums.SPN)Enum.Parse(spn, e.SerializationInfo["InputSPN"].ToString());
                    // Input, output and latch blocks keep their saved ID and restore type, text
                    // and SPN, and that ID is marked used.
                    ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
                }
                if (ViewModel.Pasting)
                {
                    // This relies on the connectors keeping their order, so that index i is the
                    // same connector before and after configuration.
                    for (int i = 0; i < currentNames.Count; i++)
                    {
                        connectorMappings.Add(currentNames[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a link being dropped onto a connector is kept. Setting e.Handled refuses
        /// it; otherwise the link stays and its SPN and block select are passed to the view model.
        /// </summary>
        private void diagram_ConnectionManipulationCompleted(object sender, Telerik.Windows.Controls.Diagrams.ManipulationRoutedEventArgs e)
        {
            bool invalidConnection = false;

            // Only a drop onto a connector during Attaching is judged; every other status is
            // marked handled.
            if (e.ManipulationStatus == ManipulationStatus.Attaching && e.Connection.SourceConnectorResult != null && e.Connector != null)
            {
                // A link is accepted only when it has exactly two manipulation points.
                if (e.Connection.ManipulationPoints.Count == 2)
                {
                    string scName = e.Connection.SourceConnectorResult.Name;
                    string tcName = e.Connector.Name;
                    string sourceConnectorLetter = scName.Substring(0, 1);
                    string targetConnectorLetter = tcName.Substring(0, 1);
                    int sourceConnectorNumber = Int32.Parse(scName.Substring(1));
                    int targetConnectorNumber = Int32.Parse(tcName.Substring(1));
                    Macro9DisplayDiagram X = (Macro9DisplayDiagram)sender;
                    // An "A" connector takes a single link. Any existing connection already using
                    // that name as an end makes the new one invalid.
                    if (sourceConnectorLetter == "A")
                    {
                        foreach (IConnection connector in X.Connections)
                        {
                            if (scName == connector.SourceConnectorPosition || scName == connector.TargetConnectorPosition)
                                invalidConnection = true;
                        }
                    }
                    else if (targetConnectorLetter == "A")
                    {
                        foreach (IConnection connector in X.Connections)
                        {
                            if (tcName == connector.SourceConnectorPosition || tcName == connector.TargetConnectorPosition)
                                invalidConnection = true;
                        }
                    }
                    if (invalidConnection)
                    {
                        e.Handled = true;
                        //    //invalid connection, sink it (its invalid)
                    }
                    else if (sourceConnectorLetter == targetConnectorLetter)
                    {
                        // Identical letters put two ends of the same case together, which cannot
                        // pair a block-select end with an SPN end.
                        e.Handled = true;
                        //    //invalid connection, sink it (its invalid)
                    }
                    else if (sourceConnectorLetter.ToUpper() == targetConnectorLetter.ToUpper())
                    {
                        //    // Source of the connection is now !baked in! in the diagram data structures
                        //    // all we need to add to have everything completed is the Spn needed

                        //    //which block is the input and which is the output, match the connector
                        //    //to a block on the 9 macro scree ( Inputs 1-8, state 1-8, outputs 1-8)
                        //    // First get the SPN from the input (state) side
                        SPN spn;
                        InputBlockSelect blockSel;
                        // Letters now differ only by case. Example: source "c5" and target "C40"
                        // give spn 40 and blockSel 5, while source "C40" and target "c5" give the
                        // same result.
                        if (Char.IsLower(sourceConnectorLetter[0]))
                        {
                            spn = (SPN)(uint)targetConnectorNumber;
                            blockSel = (InputBlockSelect)sourceConnectorNumber;
                        }
                        else
                        {
                            spn = (SPN)(uint)sourceConnectorNumber;
                            blockSel = (InputBlockSelect)targetConnectorNumber;
                        }
                        // A link that would close a cycle through the blocks' input selects is
                        // refused.
                        if (is_it_a_loop(blockSel, spn))
                            e.Handled = true;
                        else
                        {
                            (e.Connection as RadDiagramConnection).StrokeThickness = 2.0;
                            //    // call the viewmodel to add it to the appropriate storage (already added to diagram in the xaml)
                            ViewModel.selectInput(spn, blockSel);
                        }
                    }
                    else
                    {
                        // Different letters mean connectors of unrelated kinds.
                        e.Handled = true;
                        //    //invalid connection, sink it (its invalid)
                    }
                }
                else
                {
                    e.Handled = true;
                    //    //invalid connection, sink it
                }

            }
            else if (e.ManipulationStatus == ManipulationStatus.Detaching || e.ManipulationStatus == ManipulationStatus.Moved)
            {
                // Detaching and Moved are also marked handled, so only the Attaching path above
                // can add a link to the view model.
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Follows input selects upstream from select and returns true if the chain reaches spn.
        /// Two-connector blocks are walked in a loop; blocks with more connectors check each input
        /// SPN and recurse. The walk stops at NotUsed or at a LoopbackBlock1 block.
        /// </summary>
        private bool is_it_a_loop(InputBlockSelect select, SPN spn)
        {
            bool isLooped = false;
            var dlg_select = select;

            // The high byte of an InputBlockSelect is the block type, used to index the
            // ToolboxGallery tables, and the low byte is the block number.
            var block_number = (0x00ff & (ushort)dlg_select);
            var block_type = ((0xff00 & (ushort)dlg_select) >> 8);

            // Stays 0 when no walk happens, so the comparison after the loop then checks spn
            // against 0.
            SPN new_spn = 0;

            if (dlg_select != InputBlockSelect.NotUsed)
            {
                uint numConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[(int)block_type];
                // LoopbackBlock1 blocks end the search, so a chain passing through one is never
                // reported as a loop.
                if (numConnectors == 2 && (dlg_select & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1)
                {
                    do
                    {
                        // Each block's input-select SPN is its type's base SPN plus block number
                        // times parameters per block. For example, base 1000, number 2 and 5
                        // parameters give SPN 1010.
                        new_spn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[(int)block_type] + ((uint)block_number * ViewModel.ToolboxGallery.BlockNumParams[(int)block_type]));
                        // The value stored at that SPN is the upstream block's select, and it
                        // becomes the next step of the walk.
                        dlg_select = (InputBlockSelect)ViewModel.GetValueFromSPN(new_spn);
                        block_type = ((0xff00 & (ushort)dlg_select) >> 8);
                        block_number = (0x00ff & (ushort)dlg_select);

                        // get the next num connectors
                        if (dlg_select != InputBlockSelect.NotUsed)
                            numConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[(int)block_type];
                        else
                            numConnectors = 0;
                    }
                    // could be false if 1) at the end of the chain or 2) it is a loop
                    while (dlg_select != InputBlockSelect.NotUsed && (dlg_select & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1 && new_spn != spn && numConnectors == 2);
                }
                // new_spn == spn means we detected a loop
                isLooped = new_spn == spn;
                // A block with more than two connectors has numConnectors - 1 inputs at
                // consecutive SPNs from its base. Each is compared to spn and then searched
                // recursively.
                if (!isLooped && numConnectors > 2)
                {
                    new_spn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[(int)block_type] + ((uint)block_number * ViewModel.ToolboxGallery.BlockNumParams[(int)block_type]));
                    for (uint idx = 0; idx < numConnectors - 1 && !isLooped; idx++)
                    {
                        dlg_select = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)new_spn + idx));
                        isLooped = (uint)new_spn + idx == (uint)spn;
                        if (!isLooped)
                            isLooped = is_it_a_loop(dlg_select, spn);
                    }

                }
            }
            return isLooped;
        }

        /// <summary>
        /// Shows a settings pane sized for the right-clicked block and chooses which tabs it shows.
        /// Connections, macro connector shapes and multiple selections get no pane.
        /// </summary>
        private void diagram_PreviewAdditionalContentActivated(object sender, Telerik.Windows.Controls.Diagrams.AdditionalContentActivatedEventArgs e)
        {
            //Get that shape we right clicked on (serial it won't work if multi-selected)
            var s = e.ContextItems.First();
            if (s is RadDiagramConnection || e.ContextItems.Count() > 1 || s is MacroConnShape)
                e.Handled = true;
            else if (s is BlockShape)
            {
                string category = (s as BlockShape).TypeKey;

                // Default tabs are text entry and settings, with settings selected; the branches
                // below narrow this per type.
                ViewModel.ColorVisibility = System.Windows.Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                ViewModel.TextEntryVisibility = System.Windows.Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = System.Windows.Visibility.Visible;
                ViewModel.SettingsSelected = true;

                // TypeKey is matched by substring and the first matching branch wins, so moving a
                // branch can change which size a type gets.
                if (category != null)
                {
                    // shape with built in config items like SPN, dropdowns, tables...
                    if (category.IndexOf("Input") != -1 || category.IndexOf("Timer")!= -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if (category.IndexOf("CANRx") != -1 || category.IndexOf("CANTx") != -1)
                    {
                        // Within CAN blocks, only a block name containing "J1939 Rx" gets the
                        // taller pane.
                        if( ((s as BlockShape).BlockName).IndexOf("J1939 Rx")!= -1)
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                        settingsPane.SettingsPaneViewWidth = 375;
                        
                    }
                    else if (category.IndexOf("Monitor") != -1 || category.IndexOf("Feedback") != -1 || category.IndexOf("Latch") != -1 ||
                        category.IndexOf("Loop") != -1 || category.IndexOf("Select") != -1 || category.IndexOf("Boolean") != -1 ||
                        category.IndexOf("Compare") != -1 || (s as BlockShape).BlockName.IndexOf("LED") != -1)
                    {
                        // These types have no settings tab; the pane opens on text entry.
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (category.IndexOf("PID") != -1)
                    {
                        if (((s as BlockShape).BlockName).IndexOf("Custom") != -1)
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;
                        settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if (category.IndexOf("Scale") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (category.IndexOf("Sequence") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (category.IndexOf("Ramp") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (category.IndexOf("Fault") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;
                    }
                    else if (category.IndexOf("Write") != -1 || category.IndexOf("Variable") != -1 || category.IndexOf("Constant") != -1 || category.IndexOf("Retain") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (category.IndexOf("Math") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Only Add, Multiply, Subtract and Power math blocks keep the settings
                        // tab; the others open on text entry.
                        if((s as BlockShape).BlockName.IndexOf("Add") == -1 && (s as BlockShape).BlockName.IndexOf("Multiply") == -1 && (s as BlockShape).BlockName.IndexOf("Subtract") == -1 && (s as BlockShape).BlockName.IndexOf("Power") == -1)
                        {
                            ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if (category.IndexOf("Output") != -1)
                    {
                        // A type key containing "5" gets the shorter pane.
                        if (category.IndexOf("5") == -1)//not output 5
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (category.IndexOf("Comment") != -1)
                    {
                        // Comments show only the color tab.
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntryVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.ColorVisibility = System.Windows.Visibility.Visible;
                        ViewModel.ColorSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps block positions, freed slots, input links, ST blocks and the memory bar in step
        /// with diagram changes. The first part is skipped while the view model is drawing the
        /// diagram.
        /// </summary>
        private void diagram_ItemsChanged(object sender, Telerik.Windows.Controls.Diagrams.DiagramItemsChangedEventArgs e)
        {
            if (!ViewModel.DrawingDiagram)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is BlockShape)
                    {
                        int XSnap = (sender as Macro9DisplayDiagram).SnapX, YSnap = (sender as Macro9DisplayDiagram).SnapY, Snap;
                        // Rounds to the nearest snap step. For example, X = 47 with SnapX = 20
                        // gives (int)(2.35 + 0.5) = 2, so X becomes 40.
                        Snap = (int)((item as BlockShape).X / XSnap + 0.5);
                        Snap *= XSnap;
                        (item as BlockShape).X = Snap;
                        Snap = (int)((item as BlockShape).Y / YSnap + 0.5);
                        Snap *= YSnap;
                        (item as BlockShape).Y = Snap;
                        // Matches the comment block name with its trailing space and sends it
                        // behind the other items.
                        if ((item as BlockShape).BlockName == "Comment ")//comments go to the back
                        {
                            List<BlockShape> tempList = new List<BlockShape>();
                            tempList.Add(item as BlockShape);
                            diagram.SendToBack(tempList,true);
                        }
                    }
                }
                foreach(var item in e.OldItems)
                {
                    if(item is RadDiagramConnection)
                    {
                        RadDiagramConnection temp = item as RadDiagramConnection;
                        // A removed link with an "A" end sets the input select of that end's SPN
                        // to NotUsed. Other letters leave the view model unchanged.
                        if (temp.SourceConnectorPosition != "")
                        {
                            if (temp.SourceConnectorPosition.Substring(0, 1) == "A")
                            {
                                SPN spn = (Enums.SPN)(uint)int.Parse(temp.SourceConnectorPosition.Substring(1));
                                ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                        if (temp.TargetConnectorPosition != "")
                        {
                            if (temp.TargetConnectorPosition.Substring(0, 1) == "A")
                            {
                                SPN spn = (Enums.SPN)(uint)int.Parse(temp.TargetConnectorPosition.Substring(1));
                                ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                    }
                    if (item is BlockShape)
                    {
                        // Comment blocks (0xff00) hold no slot, so they are never freed.
                        if ((item as BlockShape).BlockID != 0xff00)
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                    }
                }
            }
            // This part runs whether or not DrawingDiagram is set.
            if (e.Action.ToString() == "Add")
            {
                foreach (var item in e.NewItems)
                {
                    if (item is BlockShape)
                    {
                        ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);
                        // Blocks whose type key contains Retain, Monitor, Input or Output are also
                        // added as ST blocks with their custom text.
                        if ((item as BlockShape).TypeKey.IndexOf("Retain") != -1 || (item as BlockShape).TypeKey.IndexOf("Monitor") != -1
                            || (item as BlockShape).TypeKey.IndexOf("Input") != -1 || (item as BlockShape).TypeKey.IndexOf("Output") != -1)
                        {
                            ViewModel.AddSTBlock((item as BlockShape).BlockID, (item as BlockShape).CustomText);
                        }
                        // The warning appears after the block is already added; the diagram still
                        // accepts it.
                        if (ViewModel.MemUsage > 100.0)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
            else if (e.Action.ToString() == "Remove")
            {
                foreach (var item in e.OldItems)
                {
                    if (item is BlockShape)
                    {
                        // Comment blocks are skipped here too: no slot, memory update or ST
                        // removal.
                        if ((item as BlockShape).BlockID != 0xff00)
                        {
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);
                            if ((item as BlockShape).TypeKey.IndexOf("Retain") != -1 || (item as BlockShape).TypeKey.IndexOf("Monitor") != -1
                            || (item as BlockShape).TypeKey.IndexOf("Input") != -1 || (item as BlockShape).TypeKey.IndexOf("Output") != -1)
                            {
                                ViewModel.RemoveSTBlock((item as BlockShape).BlockID);
                            }
                        }
                    }
                }
            }
            else
            {
                // Any action other than Add or Remove, such as clearing the diagram, resets memory
                // usage to zero before redrawing the bar.
                ViewModel.MemoryUsage = 0.0;
                ViewModel.MemoryBarUpdate(0);
            }
        }

        private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            RadDiagram senderDiagram = sender as RadDiagram;
            // Without Ctrl the wheel scrolls vertically by a fifth of its delta, so a delta of 120
            // scrolls 24.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                senderDiagram.Scroll(0, e.Delta / 5);
        }

        private void xDiagram_PreviewZoom(object sender, Telerik.Windows.Controls.Diagrams.DiagramZoomEventArgs e)
        {
            // Zooming is cancelled unless Ctrl is held, so Ctrl+wheel zooms and the plain wheel
            // scrolls.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }

        private void Macro9Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Shows or hides the ribbon's macro editor buttons and print button with this screen,
            // and marks macro 9 as current.
            RibbonTabViewModel viewModel =
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            viewModel.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            viewModel.CurrentMacroIndex = 9;
            viewModel.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;

            // The ribbon view model gets this diagram and the same connectorMappings instance, so
            // both work on shared state.
            viewModel.Display_diagram = diagram;
            viewModel.connectorMappings = connectorMappings;

            // Clears any selection and the open settings content each time visibility changes.
            diagram.SelectedItem = null;
            if (diagram.SettingsContentPresenter != null)
                diagram.SettingsContentPresenter.Content = null;
        }
    }
}
