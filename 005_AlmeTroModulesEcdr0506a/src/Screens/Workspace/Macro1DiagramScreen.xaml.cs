/*
 * Hosts the block-diagram editor for macro 1 and keeps the shared view model's block pool, input
 * selections and memory figures in step with the canvas. Wiring goes through
 * diagram_ConnectionManipulationCompleted, which decodes connector names into an SPN and an
 * input-block select, refuses bad pairs and loops via is_it_a_loop, and records accepted links
 * with selectInput. Copy and paste go through class command bindings. Paste strips connections
 * from the clipboard XML and lets RadDiagram_ShapeDeserialized fill connectorMappings with
 * old-to-new connector names, then rebuilds the links itself. diagram_ItemsChanged snaps new
 * blocks to the grid, releases blocks and SPNs when items go, and updates the memory bar.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
    using AlmeTro.Modules.Ecdr0506a.Enums;
    using Microsoft.Practices.ServiceLocation;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Controls.Diagrams.Extensions;
    using Telerik.Windows.Diagrams.Core;
    using System.Collections.Generic;
    using System;
    using System.Windows.Documents;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class Macro1DiagramScreen : UserControl
    {
        /// <summary>
        /// Macro index passed to Copy_Block_Settings after a paste and published to the ribbon view
        /// model as CurrentMacroIndex.
        /// </summary>
        private const int M_ID = 1;      // our macro 1 ID
        /// <summary>
        /// Filled only while ViewModel.Pasting is true, by RadDiagram_ShapeDeserialized. Each key
        /// is a connector name read before the pasted block is configured, and each value is the
        /// name read afterwards plus the owning shape. Diagram_Paste reads it to rebuild links and
        /// clears it when done. The same instance is handed to the ribbon view model whenever
        /// visibility changes.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

        /// <summary>
        /// The custom localization manager is installed before InitializeComponent so the Telerik
        /// controls built from the XAML pick it up.
        /// </summary>
        public Macro1DiagramScreen()
        {
            // setup the custom localization
            Telerik.Windows.Controls.LocalizationManager.Manager = new CustomLocalizationManager();
            InitializeComponent();

            // Setup our smaller routing grid and remove margin around containers
            DiagramConstants.RoutingGridSize = 40;
            // These are static DiagramConstants values, so they apply to every diagram in the
            // process, not just this one.
            DiagramConstants.ContainerMargin = 0;

            // select the routing engine
            Telerik.Windows.Diagrams.Core.AStarRouter tmpAStarRouter =
                new AStarRouter(diagram) { WallOptimization = false, AvoidShapes = true };
            // One AStarRouter instance serves as both the normal and the free router, with shape
            // avoidance on and wall optimization off.
            diagram.RoutingService.Router = tmpAStarRouter;
            diagram.RoutingService.FreeRouter = tmpAStarRouter;

            // Don't redefine keyboard command defaults here !
            // register some Command Binding for things we handle differently
            CommandBinding pasteBinding = new CommandBinding(DiagramCommands.Paste, new ExecutedRoutedEventHandler(Diagram_Paste));
            // Class command bindings attach to every Macro1DisplayDiagram instance, so Paste, Copy
            // and Print on any such diagram reach the handlers below.
            CommandManager.RegisterClassCommandBinding(typeof(Macro1DisplayDiagram), pasteBinding);
            CommandBinding copyBinding = new CommandBinding(DiagramCommands.Copy, new ExecutedRoutedEventHandler(Diagram_Copy));
            CommandManager.RegisterClassCommandBinding(typeof(Macro1DisplayDiagram), copyBinding);
            CommandBinding printBinding = new CommandBinding(DiagramExtensionCommands.Print, new ExecutedRoutedEventHandler(Diagram_Print));
            // The ItemSerializing subscription that follows is on the shared default
            // SerializationService, so OnCustomItemSerializing also sees items serialized outside
            // this diagram.
            CommandManager.RegisterClassCommandBinding(typeof(Macro1DisplayDiagram), printBinding);

            //NOTE: Event Handlers are now added in the UI XAML

            Telerik.Windows.Diagrams.Core.SerializationService.Default.ItemSerializing +=
                 new EventHandler<Telerik.Windows.Diagrams.Core.SerializationEventArgs<Telerik.Windows.Diagrams.Core.IDiagramItem>>(OnCustomItemSerializing);


            // we must set the datacontext to null here since we don't want to bind to the designer
            // the MEF frame calls into this class to setup the data context under a different 
            // instance of this class so we don't have to worry about this null effecting that
            DataContext = null;
        }

        /// <summary>
        /// This is a MEF import whose setter ignores the injected value and resolves
        /// RadDiagramViewModel from the ServiceLocator into DataContext instead. Both accessors
        /// call MemoryBarUpdate(0), so every read of ViewModel in this class also refreshes the
        /// memory bar.
        /// </summary>
        [Import]
        private RadDiagramViewModel ViewModel
        {
            get
            {
                // refresh the memory bar with current values
                (DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                return DataContext as RadDiagramViewModel;
            }
            set
            {
                DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();

                // refresh the memory bar with current values
                (DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
            }
        }

        /// <summary>
        /// Custom handle for diagram print
        /// </summary>
        void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
        {
            // Prints with an empty string, a uniform margin of 30 and 300 as the settings
            // arguments.
            this.diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
        }

        /// <summary>
        /// Custom handler for diagram copy shapes
        /// </summary>
        void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            // Backup selection
            List<object> selectedItems = diagram.SelectedItems.ToList();
            // Items whose AllowCopy is false are deselected so diagram.Copy serializes only the
            // rest. The selection stays reduced after the copy.
            foreach (object t in selectedItems)
            {
                if (t is BlockShape)
                {
                    (t as BlockShape).IsSelected = (t as BlockShape).AllowCopy;
                }
                if (t is MacroConnShape)
                {
                    (t as MacroConnShape).IsSelected = (t as MacroConnShape).AllowCopy;
                }
            }

            // Do not copy to clipboard if nothing should be copied
            if (diagram.SelectedItems.Count() == 0)
                System.Windows.Clipboard.Clear();
            else
                diagram.Copy();
        }

        /// <summary>
        /// Custom handler for diagram paste
        /// </summary>
        void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            // The original clipboard text is kept so the finally block can restore it after the
            // clipboard was rewritten without connections.
            string txt = System.Windows.Clipboard.GetText();
            // Source and target connector-name pairs of the pasted connections, in the names the
            // shapes had when copied.
            List<Tuple<string, string>> tmpMappings = new List<Tuple<string, string>>();
            // Per pasted block, its original ID and the free block select found for it. For
            // example, MyID 0x0305 with free index 2 gives 0x0300 + 2 = 0x0302.
            List<Tuple<ushort, ushort>> saveBlocks = new List<Tuple<ushort, ushort>>();

            // Stays false when the clipboard holds no BlockShape elements, so a paste without
            // blocks does nothing.
            bool freeBlockFound = false;

            // The finally hands every block found here back through SetFreeBlock whether or not
            // the paste goes ahead, so this pass only checks availability. The pasted shapes claim
            // their own blocks during deserialization.
            try
            {
                System.Xml.Linq.XDocument doc;
                // Clipboard text is parsed with DTDs prohibited and no resolver. Text that is not
                // XML throws and lands in the catch, which cancels the paste.
                System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings
                {
                    DtdProcessing = System.Xml.DtdProcessing.Prohibit,
                    XmlResolver = null,
                    IgnoreWhitespace = true
                };
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(txt), readerSettings))
                {
                    doc = System.Xml.Linq.XDocument.Load(reader);
                }
                // Only direct BlockShape children of /RadDiagram/Shapes are counted, and each must
                // carry a MyID attribute or the paste is cancelled.
                var diagramBlocks = doc.XPathSelectElements("/RadDiagram/Shapes/BlockShape");

                // Find out if there is enough free blocks else
                // Do not paste
                foreach (var diagramBlock in diagramBlocks)
                {
                    // Set again for each block so that any break below leaves it false.
                    freeBlockFound = true;
                    var ID = diagramBlock.Attribute("MyID");

                    if (ID == null)
                    {
                        freeBlockFound = false;
                        break;
                    }
                    // Convert.ToUInt16 throws on non-numeric or out-of-range text, which the catch
                    // treats as a failed paste.
                    ushort MyID = Convert.ToUInt16(ID.Value);

                    // FindFreeBlock returns -1 when no block of that kind is free. The warning
                    // takes the kind's name from BlockNames, indexed by the ID's high byte.
                    int i = ViewModel.FindFreeBlock(MyID);

                    if (i == -1)
                    {
                        freeBlockFound = false;
                        System.Windows.MessageBox.Show(
                            " Not enough " + ViewModel.ToolboxGallery.BlockNames[MyID >> 8] +
                            " blocks free.",
                            "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                    }

                    // Keeps the high byte of the ID and adds the free index to form the new block
                    // select.
                    InputBlockSelect ibs = (InputBlockSelect)(MyID & 0xFF00);
                    saveBlocks.Add(new Tuple<ushort, ushort>(MyID, (ushort)((int)ibs + i)));
                }

                // Remap connector indexes
                if (freeBlockFound)
                {

                    // Find out all used IDs
                    var connections = doc.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();

                    if (connections.Any())
                    {

                        foreach (var connection in connections)
                        {
                            // Attribute(...).Value throws if either position attribute is missing,
                            // which also cancels the paste.
                            var sourceID = connection.Attribute("SourceConnectorPosition").Value;
                            var targetID = connection.Attribute("TargetConnectorPosition").Value;

                            tmpMappings.Add(new Tuple<string, string>(sourceID, targetID));
                        }

                        // Connections are removed from the XML and the clipboard is rewritten, so
                        // diagram.Paste below creates only the shapes. The links are recreated
                        // from tmpMappings once connectorMappings holds the new connector names.
                        doc.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        System.Windows.Clipboard.SetText(doc.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // Any parse or lookup failure abandons the paste without a message.
                freeBlockFound = false;
            }
            finally
            {
                // Free our selected blocks
                foreach (var item in saveBlocks)
                    ViewModel.SetFreeBlock(item.Item2);
            }

            if (freeBlockFound)
            {
                // At this point we can paste
                try
                {
                    // Set Pasting Flag
                    ViewModel.Pasting = true;
                    // Pasting is set first because RadDiagram_ShapeDeserialized records connector
                    // mappings only while it is true.
                    diagram.Paste();


                    // A link is rebuilt only when both of its old connector names were mapped by
                    // pasted shapes, so links to shapes outside the copied set are dropped.
                    foreach (var item in tmpMappings)
                    {
                        if (connectorMappings.ContainsKey(item.Item1) && connectorMappings.ContainsKey(item.Item2))
                        {
                            Tuple<string, BlockShape> source = connectorMappings[item.Item1];
                            Tuple<string, BlockShape> target = connectorMappings[item.Item2];

                            var connectorNameSource = source.Item1;
                            var connectorNameTarget = target.Item1;

                            IConnection con = this.diagram.AddConnection(source.Item2, target.Item2, connectorNameSource, connectorNameTarget, false);

                            // Connector names are one letter followed by a number, so "b300" gives
                            // letter b and number 300. int.Parse throws if the rest is not a
                            // number.
                            string b1 = connectorNameSource.Substring(0, 1);
                            string b2 = connectorNameTarget.Substring(0, 1);
                            int sel1 = int.Parse(connectorNameSource.Substring(1));
                            int sel2 = int.Parse(connectorNameTarget.Substring(1));

                            // If there is a lower case used as the selection movedestination knows
                            // then swap the selects
                            // assumes isdigit is a uint always
                            SPN spn;
                            InputBlockSelect select;

                            // Same decoding as in diagram_ConnectionManipulationCompleted: the
                            // number on the upper-case connector becomes the SPN, and the number
                            // on the lower-case one becomes the input select, whichever end is the
                            // source.
                            if (char.IsLower(b1[0]))
                            {
                                spn = (SPN)sel2;
                                select = (InputBlockSelect)sel1;
                            }
                            else
                            {
                                spn = (SPN)sel1;
                                select = (InputBlockSelect)sel2;
                            }

                            var diagramCon = (con as RadDiagramConnection);
                            // Width 2 matches the width given to links the user draws by hand.
                            diagramCon.StrokeThickness = 2;

                            // Records the link in the view model as a hand-drawn connection would,
                            // but without the loop or single-use checks. After all links,
                            // Copy_Block_Settings copies each original block's settings to its new
                            // select for this macro.
                            ViewModel.selectInput(spn, select);
                        }
                    }
                    // Update our memory
                    foreach (var item in saveBlocks)
                        ViewModel.Copy_Block_Settings(item.Item1, item.Item2, M_ID);
                }
                finally
                {
                    // Puts the full copied text, connections included, back on the clipboard so
                    // the same copy can be pasted again. Mappings are cleared and Pasting is reset
                    // even when the paste throws.
                    System.Windows.Clipboard.SetText(txt);
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }
        }

        /// <summary>
        /// Custom serialization handler for BlockShape items.
        /// </summary>
        void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            // MyName and MyID are written for every block. RadDiagram_ShapeDeserialized reads both
            // back, converting MyID with Convert.ToUInt16.
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();

            // Only Special blocks used different fields for serialize
            // Input/Output block settings are extracted from Math engine once downloaded
            if ((shape.BlockID & 0xFF00) == 0x0100 ||
                (shape.BlockID & 0xFF00) == 0x0000 ||
                (shape.BlockID & 0xFF00) == 0x0B00)
            {
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                serializationInfo["MyText"] = shape.CustomText.ToString();
                serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
            }
        }

        /// <summary>
        /// Custom serialization handler in case we serialize shapes outside of diagram extensions.
        /// </summary>
        void OnCustomItemSerializing(object sender, Telerik.Windows.Diagrams.Core.SerializationEventArgs<Telerik.Windows.Diagrams.Core.IDiagramItem> e)
        {
            // Runs for any diagram item serialized through the default service; items that are not
            // BlockShape are ignored.
            BlockShape shape = e.Entity as BlockShape;
            if (shape != null)
            {
                SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        /// <summary>
        /// Custom serialization handler for the diagram.
        /// </summary>
        void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape shape = e.Shape as BlockShape;
            if (shape != null)
            {
                // If the shape has a custom serialized format, then skip the default one.
                if (e.SerializationInfo["MyName"] == null)
                {
                    SerializeBlockShape(shape, e.SerializationInfo);
                }
            }
        }

        /// <summary>
        /// Custom deserialization handler for the Diagram extension.
        /// </summary>
        void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            if (e.Shape as BlockShape != null)
            {
                // Connector names are captured before the block is configured, because they become
                // the keys of connectorMappings. They are paired with the names read again after
                // configuration.
                List<string> conName = new List<string>();
                conName.AddRange(e.Shape.Connectors.Select(c => c.Name));

                // Load saved values
                var type = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();
                (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
                (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

                // A high byte of 0xFF marks the comment block, which gets default comment text and
                // the Comment type key without touching the block pool.
                if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0xFF00)
                {
                    // Comment Block
                    (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as BlockShape).TypeKey = "Comment";
                }
                else if (((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0100 &&
                         ((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0000 &&
                         ((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0b00)
                {
                    // If a other type of input then get a free block
                    int i = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    // Blocks outside the stored group claim the next free block of their kind
                    // through FindFreeBlock and are configured from it.
                    if (!ViewModel.NoFreeBlock(i, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(i, (BlockShape)e.Shape, 1);
                }
                else
                {
                    // input block
                    (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                    (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(type, e.SerializationInfo["InputSPN"].ToString());
                    // The stored group keeps its saved ID and restores its type key, text and SPN.
                    // The SPN enum type is taken from the shape's current value. The block is then
                    // marked used.
                    ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
                }

                // Copy,Paste we remember track of mapping between old and new connector ids
                if (ViewModel.Pasting)
                {
                    // Connectors are matched by position, so old and new names pair up only if the
                    // shape lists them in the same order. Dictionary.Add throws if a name is
                    // already mapped.
                    for (int i = 0; i < conName.Count() ; ++i)
                    {
                        connectorMappings.Add(conName[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }


        /// <summary>
        /// Configure our line selection
        /// </summary>
        void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
        {

            // don't allow connections unless both source and target connection points are our defined one
            // centers will not allow this link since that just returns the center of the shape
            // 1 B1 select 255 ---> A9 B2 select 1
            bool multipleSets = false;
            // Only an attaching manipulation with both a source connector and a target connector is
            // examined. Every other outcome is marked handled, which refuses the link.
            if ((e.ManipulationStatus == ManipulationStatus.Attaching) &&
                (null != e.Connection.SourceConnectorResult) &&
                (null != e.Connector))
            {
                // Require exactly two manipulation points
                if (2 == e.Connection.ManipulationPoints.Count)
                {
                    var sourceMe = e.Connection.SourceConnectorResult.Name;
                    var targetMe = e.Connector.Name;
                    Macro1DisplayDiagram md = (Macro1DisplayDiagram)sender;

                    // The letter A or B gives the pin family, and its case decides which end is
                    // the select. For example, "B12" yields b1 "B" and sel1 12.
                    string b1 = sourceMe.Substring(0, 1);
                    string b2 = targetMe.Substring(0, 1);
                    int sel1 = int.Parse(sourceMe.Substring(1));
                    int sel2 = int.Parse(targetMe.Substring(1));

                    // Check for boolean output. If 2nd connection add return
                    if (b1 == "A")
                    {
                        // An upper-case A connector may take part in only one connection. If it
                        // already appears at either end of an existing connection, the new link is
                        // refused.
                        foreach (IConnection irc in md.Connections)
                        {
                            if (sourceMe == irc.SourceConnectorPosition
                                || sourceMe == irc.TargetConnectorPosition)
                            {
                                multipleSets = true;
                            }
                        }
                    }
                    else if (b2 == "A")
                    {
                        foreach (IConnection irc in md.Connections)
                        {
                            if (targetMe == irc.SourceConnectorPosition
                                || targetMe == irc.TargetConnectorPosition)
                            {
                                multipleSets = true;
                            }
                        }
                    }

                    // After the single-use check, the pair must be the same letter in different
                    // case. A to A or b to b is refused, and so are A to b and B to a.
                    if (multipleSets)
                    {
                        e.Handled = true;
                    }
                    else if (b1 == b2)
                    {
                        // from input to input or output to output
                        e.Handled = true;
                    }
                    else if (b1.ToUpper() == b2.ToUpper())
                    {
                        // If the start is not always on the Input side
                        // then we swap our selects and start (emulate what type of output select we use)
                        // A0 B4 100-->255
                        // 2 B0 0-->113

                        // If there is a lower case used as the selection movedestination knows
                        // then swap the selects
                        // assumes isdigit is a uint always
                        SPN spn;
                        InputBlockSelect select;
                        // Example: dragging from "b300" to "B20" sees b1 lower case, so spn is 20
                        // and select is 300. Dragging from "B20" to "b300" gives the same pair.
                        if (char.IsLower(b1[0]))
                        {
                            spn = (SPN)sel2;
                            select = (InputBlockSelect)sel1;
                        }
                        else
                        {
                            spn = (SPN)sel1;
                            select = (InputBlockSelect)sel2;
                        }

                        // check for a loop backback
                        if (is_it_a_loop(select, spn))
                            e.Handled = true;
                        else
                        {
                            // Only accepted links get width 2 and are stored in the view model
                            // with select as the input of spn.
                            var diagramCon = (e.Connection as RadDiagramConnection);
                            diagramCon.StrokeThickness = 2;

                            ViewModel.selectInput(spn, select);
                        }
                    }
                    else
                    {
                        // An AXX - > BXX or BXX -> AXX connection
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }

            }
            else if ((e.ManipulationStatus == ManipulationStatus.Detaching) ||
                      (e.ManipulationStatus == ManipulationStatus.Moved))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Determines if our destination has a loop back (changed path) that's the same as our target.
        /// If it loops back, this is a bad connection
        /// </summary>
        /// <param name="select">destination of this connection</param>
        /// <param name="spn">target of this connection</param>
        /// <returns>returns true if our path through to the destination makes a loop with our target</returns>
        private bool is_it_a_loop(InputBlockSelect select, SPN spn)
        {
            bool isLoop = false;
            InputBlockSelect destinationBS = select;

            // cache block and block parameter
            int parameter = (int)(destinationBS & (InputBlockSelect)0xff);
            int block = ((int)destinationBS >> 8) & 0xff;

            // Stays 0 when no chain is followed, in which case the comparison with spn below tests
            // spn against 0.
            SPN destinationSPN = 0;

            // assume the destination is not a loop until we look at it
            if (destinationBS != InputBlockSelect.NotUsed)
            {
                // number of connectors
                uint numberConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[block];

                // Since we have to follow the logic path all the way through
                // even if this is an output block, we have to get the previous input block and then
                // check if the output we are destined too has any loops
                if (numberConnectors == 2)
                {
                    // A chain that starts at LoopbackBlock1 is not followed.
                    if ((destinationBS & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1)
                    {
                        do
                        {
                            // Each step finds the SPN holding this block's input select as
                            // BlockInSelSPN[block] + parameter * BlockNumParams[block]. For
                            // example, base 100, 4 params and parameter 2 give SPN 108, whose
                            // stored value is the next select upstream.
                            destinationSPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[block] + parameter * ViewModel.ToolboxGallery.BlockNumParams[block]);
                            destinationBS = (InputBlockSelect)(int)ViewModel.GetValueFromSPN(destinationSPN);

                            block = ((int)destinationBS >> 8) & 0xff;
                            parameter = ((int)destinationBS & 0xff);

                            // The walk stops at a zero select, at LoopbackBlock1, on reaching spn,
                            // or at a block without exactly two connectors. NotUsed sets the count
                            // to 0 so its tables are never indexed.
                            if (destinationBS != InputBlockSelect.NotUsed)
                                numberConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[block];
                            else
                                numberConnectors = 0;
                            // check for 255 and not defined select
                            // and keep following if more input chain
                        } while (((int)destinationBS != 0) && (destinationBS & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1 && destinationSPN != spn && numberConnectors == 2);
                    }
                }

                // did we follow the chain back to source
                isLoop = destinationSPN == spn;

                // if we still have good connections we must check multi input blocks
                if (!isLoop && numberConnectors > 2)
                {
                    // search the inputs of a block to see if we loop to the specified spn
                    destinationSPN = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[block] + parameter * ViewModel.ToolboxGallery.BlockNumParams[block]);
                    // Starts from the block and parameter where the walk stopped, or the
                    // originals. Each input SPN from the block's base upward is compared with spn,
                    // and if it differs, its stored select is checked recursively. The search
                    // stops at the first loop found.
                    for (uint i = 0; (i < numberConnectors - 1) && !isLoop; ++i)
                    {
                        destinationBS = (InputBlockSelect)(int)ViewModel.GetValueFromSPN((SPN)((uint)destinationSPN + i));
                        isLoop = ((uint)destinationSPN + i) == (uint)spn;
                        if (!isLoop)
                            isLoop = is_it_a_loop(destinationBS, spn);
                    }
                }

            }
            return isLoop;
        }

        /// <summary>
        /// Determine if there is something to be drawn at the current mouse position
        /// </summary>
        void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            // The settings pane opens only for a single BlockShape. Connections, connection shapes
            // and multi-item contexts are suppressed by marking the event handled.
            IDiagramItem irItem = e.ContextItems.First();
            if ((irItem is RadDiagramConnection) ||
                (e.ContextItems.Count() > 1) ||
                (irItem is MacroConnShape))
            {
                e.Handled = true;
                return; // for now we don't want or need to show a context menu on a connection
            }

            if (irItem is BlockShape)
            {
                string s = (irItem as BlockShape).TypeKey;

                // Defaults before the per-type rules: settings tab shown and selected, text entry
                // tab shown, colour tab hidden.
                ViewModel.ColorVisibility = Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                ViewModel.TextEntryVisibility = Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = Visibility.Visible;
                ViewModel.SettingsSelected = true;

                // Input BlockSelect and Timer block settings
                if (s != null)
                {
                    // Sizes are chosen by substring of TypeKey in this order, and the first match
                    // wins. A key containing both Input and Select gets the 175 by 400 input size.
                    // A null TypeKey keeps the defaults and the current pane size.
                    if ((s.IndexOf("Input") != -1) || (s.IndexOf("Timer") != -1))
                    {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if ((s.IndexOf("CANRx") != -1) || (s.IndexOf("CANTx") != -1))
                    {
                        // Within CAN blocks, a BlockName containing J1939 Rx gets the taller 300
                        // pane.
                        if ((irItem as BlockShape).BlockName.IndexOf("J1939 Rx") != -1)
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                        settingsPane.SettingsPaneViewWidth = 375;
                    }
                    else if (((s.IndexOf("Monitor") != -1) ||
                              (s.IndexOf("Feedback") != -1) ||
                              (s.IndexOf("Latch") != -1) ||
                              (s.IndexOf("Loop") != -1) ||
                              (s.IndexOf("Select") != -1) ||
                              (s.IndexOf("Boolean") != -1) ||
                              (s.IndexOf("Compare") != -1) ||
                              ((irItem as BlockShape).BlockName.IndexOf("LED") != -1)))
                    {
                        // These blocks, and any BlockName containing LED, get no settings tab, so
                        // the pane is small and opens on text entry.
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;

                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (s.IndexOf("PID") != -1)
                    {
                        // A PID block whose BlockName contains Custom gets 255 instead of 150.
                        if ((irItem as BlockShape).BlockName.IndexOf("Custom") != -1)
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;
                        settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if (s.IndexOf("Scale") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (s.IndexOf("Sequence") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (s.IndexOf("Ramp") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (s.IndexOf("Fault") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;
                    }
                    else if ((s.IndexOf("Write") != -1) ||
                             (s.IndexOf("Variable") != -1) ||
                             (s.IndexOf("Constant") != -1) ||
                             (s.IndexOf("Retain") != -1))
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (s.IndexOf("Math") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;

                        // Math blocks other than Add, Multiply, Subtract and Power hide the
                        // settings tab and open on text entry.
                        if ((irItem as BlockShape).BlockName.IndexOf("Add") == -1 &&
                            (irItem as BlockShape).BlockName.IndexOf("Multiply") == -1 &&
                            (irItem as BlockShape).BlockName.IndexOf("Subtract") == -1 &&
                            (irItem as BlockShape).BlockName.IndexOf("Power") == -1)
                        {
                            ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if (s.IndexOf("Output") != -1)
                    {
                        // An Output key containing the digit 5 gets 165 instead of 220.
                        if (s.IndexOf("5") == -1)
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (s.IndexOf("Comment") != -1)
                    {
                        // Comment blocks show only the colour tab, selected.
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;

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
        /// Handles our custom free and used block refresh
        /// </summary>
        void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            object item;
            // While ViewModel.DrawingDiagram is true, snapping and block freeing are skipped, but
            // the memory figures below are still updated.
            if (!ViewModel.DrawingDiagram)
            {
                // Snap to the grid
                foreach (var it in e.NewItems)
                {
                    item = it;
                    if (item is BlockShape)
                    {
                        int mSnapX = (sender as Macro1DisplayDiagram).SnapX;
                        int mSnapY = (sender as Macro1DisplayDiagram).SnapY;

                        // Rounds to the nearest snap step. For example, X 47 with SnapX 20 gives
                        // 47 / 20 + 0.5 = 2.85, truncated to 2, so X becomes 40.
                        int r = (int)((item as BlockShape).X / mSnapX + .5);
                        r *= mSnapX;
                        (item as BlockShape).X = r;

                        r = (int)((item as BlockShape).Y / mSnapY + .5);
                        r *= mSnapY;
                        (item as BlockShape).Y = r;

                        // Send comment to back
                        if ((item as BlockShape).BlockName == "Comment ")
                        {
                            // A block whose name equals "Comment " exactly, trailing space
                            // included, is sent behind the other items.
                            List<BlockShape> lCom = new List<BlockShape>();
                            lCom.Add(item as BlockShape);
                            diagram.SendToBack(lCom, true);
                        }
                    }
                }

                // Free blocks
                foreach (var it in e.OldItems) // Remove
                {
                    // A removed connection clears the select of an SPN on an upper-case A end to
                    // NotUsed. An empty position is skipped before Substring is called.
                    if (it is RadDiagramConnection)
                    {
                        RadDiagramConnection con = it as RadDiagramConnection;

                        // decode current a\b connections
                        if ((con.SourceConnectorPosition != "") && (con.SourceConnectorPosition.Substring(0, 1) == "A"))
                        {
                            // For example, position "A57" clears SPN 57.
                            SPN spn = (SPN)(uint)int.Parse(con.SourceConnectorPosition.Substring(1));

                            // Set SPN to not used
                            ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                        }

                        if ((con.TargetConnectorPosition != "") && (con.TargetConnectorPosition.Substring(0, 1) == "A"))
                        {
                            SPN spn = (SPN)(uint)int.Parse(con.TargetConnectorPosition.Substring(1));

                            // Set SPN to not used
                            ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                        }
                    }

                    if (it is BlockShape)
                    {
                        // Free the block using the blockID
                        // Do not put the comment block back onto the free block stack
                        if ((it as BlockShape).BlockID != 0xFF00)
                            ViewModel.SetFreeBlock((it as BlockShape).BlockID);
                    }
                }
            }

            // Calculate Memory
            if (e.Action.ToString() == "Add")
            {
                // Action is compared by name. Add charges each new block to the memory bar by its
                // ID, and Remove below frees and uncharges each one.
                foreach (var it in e.NewItems)
                {
                    item = it;
                    if (item is BlockShape)
                    {
                        ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);

                        // Add saveable blocks to our tool tip list
                        if ((item as BlockShape).TypeKey.IndexOf("Retain") != -1 ||
                            (item as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                            (item as BlockShape).TypeKey.IndexOf("Input") != -1 ||
                            (item as BlockShape).TypeKey.IndexOf("Output") != -1)
                        {
                            // Blocks whose TypeKey contains Retain, Monitor, Input or Output go to
                            // the tool tip list with their custom text, and the same test removes
                            // them on Remove.
                            ViewModel.AddSTBlock((item as BlockShape).BlockID, (item as BlockShape).CustomText);
                        }

                        // The warning appears after each added block while MemUsage is above 100,
                        // but the block is still added.
                        if (ViewModel.MemUsage > 100)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.",
                                            "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else if (e.Action.ToString() == "Remove")
            {
                foreach (var it in e.OldItems)
                {
                    item = it;
                    if (item is BlockShape)
                    {
                        // The comment block is skipped here too, so it neither frees a block nor
                        // changes memory.
                        if ((item as BlockShape).BlockID != 0xFF00)
                        {
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);

                            // update our state table to remember saveable blocks
                            if ((item as BlockShape).TypeKey.IndexOf("Retain") != -1 ||
                                (item as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                                (item as BlockShape).TypeKey.IndexOf("Input") != -1 ||
                                (item as BlockShape).TypeKey.IndexOf("Output") != -1)
                            {
                                ViewModel.RemoveSTBlock((item as BlockShape).BlockID);
                            }
                        }
                    }
                }
            }
            else
            {
                // Any other action zeroes MemoryUsage and redraws the bar from zero.
                ViewModel.MemoryUsage = 0;
                ViewModel.MemoryBarUpdate(0);
            }

        }

        /// <summary>
        /// Closes the control key l/r scroll wheel zoom issue when using control key for a macro
        /// </summary>
        private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Ctrl the wheel scrolls the diagram by (0, Delta / 5), so one 120 notch moves
            // 24. With Ctrl held nothing happens here and zoom proceeds.
            RadDiagram tmpRg = (sender as RadDiagram);

            if (Keyboard.IsKeyUp(Key.LeftCtrl) &&
                 Keyboard.IsKeyUp(Key.RightCtrl))
                tmpRg.Scroll(0, e.Delta / 5);
        }

        /// <summary>
        /// closes the left/right scroll wheel zoom issue when using control key for a macro
        /// </summary>
        private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
        {
            // Zoom is cancelled unless a Ctrl key is down, so the wheel alone only scrolls.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) &&
                 Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }

        /// <summary>
        /// Enables/Disables the control button visibilities based on this tab
        /// </summary>
        private void Macro1Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide. Macro editor buttons are visible only while this screen
            // is, print is hidden rather than collapsed, and CurrentMacroIndex is set to this
            // macro either way.
            var vm = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            vm.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            vm.CurrentMacroIndex = M_ID;
            vm.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
            // The ribbon view model receives this diagram and the same connectorMappings
            // dictionary instance, not a copy.
            vm.Display_diagram = diagram;
            vm.connectorMappings = connectorMappings;

            // reset the on screen settings
            diagram.SelectedItem = null;
            // Clears the selection and any open settings content whenever visibility changes, so a
            // block's pane is not left showing.
            if (diagram.SettingsContentPresenter != null) diagram.SettingsContentPresenter.Content = null;
        }
    }
}
