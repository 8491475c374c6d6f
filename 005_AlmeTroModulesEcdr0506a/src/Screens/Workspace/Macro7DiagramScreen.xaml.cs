/*
 * Hosts the block diagram editor for macro 7 and keeps the view model's block slots, inputs and
 * memory figures in step with what the diagram holds. Copy, paste and print arrive through class
 * command bindings. Paste checks that free slots exist, strips connections from the clipboard XML
 * and lets the diagram paste only shapes. While the view model's Pasting flag is set, the
 * deserialization handler fills connectorMappings, and paste then rebuilds each connection from
 * it. Interactive connections are accepted only for matching lower/upper-case letter pairs that
 * reuse no occupied "A" connector and form no loop, and are then written through selectInput.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;

using Microsoft.Practices.ServiceLocation;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;


using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class Macro7DiagramScreen : UserControl
    {
        /// <summary>
        /// Filled by RadDiagram_ShapeDeserialized only while a paste runs. Each key is a connector
        /// name as read from the clipboard shape, before the shape was configured. Each value is
        /// the connector name paired with it by position, read after configuration, plus the new
        /// shape. Diagram_Paste looks up both ends of every stripped connection here and clears the
        /// map in its finally block, so names from one paste never meet names from the next. A
        /// repeated key within one paste would make Dictionary.Add throw. The same instance is
        /// handed to the ribbon view model whenever visibility changes.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

        /// <summary>
        /// Sent to the view model as the macro index in Copy_Block_Settings and
        /// ConfigureNewBlockShape, and set as the ribbon's CurrentMacroIndex, so every call from
        /// this screen carries the same value.
        /// </summary>
        private const int M_ID = 7;

        public Macro7DiagramScreen()
        {
            // Assigned before InitializeComponent so the Telerik controls built from the XAML are
            // created after the custom localization manager is in place.
            Telerik.Windows.Controls.LocalizationManager.Manager = new CustomLocalizationManager();

            this.InitializeComponent();

            // DiagramConstants is static, so these grid and margin values hold for every
            // RadDiagram in the process, not only this one.
            DiagramConstants.RoutingGridSize = 40;
            DiagramConstants.ContainerMargin = 0;

            // SerializationService.Default is shared, so this handler sees items serialized by any
            // diagram using it; Custom_ItemSerializing acts only on BlockShape entities.
            SerializationService.Default.ItemSerializing += new EventHandler<SerializationEventArgs<IDiagramItem>>(this.Custom_ItemSerializing);

            // Class command bindings attach to the Macro7DisplayDiagram type, so copy, paste and
            // print on any instance of that type reach these handlers, which always act on this
            // screen's diagram field.
            CommandBinding cmdPaste = new CommandBinding(DiagramCommands.Paste, new ExecutedRoutedEventHandler(Diagram_Paste));
            CommandManager.RegisterClassCommandBinding(typeof(Macro7DisplayDiagram), cmdPaste);
            CommandBinding cmdCopy = new CommandBinding(DiagramCommands.Copy, new ExecutedRoutedEventHandler(Diagram_Copy));
            CommandManager.RegisterClassCommandBinding(typeof(Macro7DisplayDiagram), cmdCopy);
            CommandBinding cmdPrint = new CommandBinding(DiagramExtensionCommands.Print, new ExecutedRoutedEventHandler(Diagram_Print));
            CommandManager.RegisterClassCommandBinding(typeof(Macro7DisplayDiagram), cmdPrint);

            // One A* router serves as both Router and FreeRouter, so connections avoid shapes
            // whether or not both ends are attached.
            var router = new AStarRouter(this.diagram) { WallOptimization = false };
            router.AvoidShapes = true;
            diagram.RoutingService.Router = router;

            diagram.RoutingService.FreeRouter = router;


            this.DataContext = null;  // Force data context to be null, to prevent other tabs loading on top each other
        }

        /// <summary>
        /// MEF sets this import after the constructor has left DataContext null. The setter ignores
        /// the imported value and stores the view model taken from the service locator as
        /// DataContext. The getter calls MemoryBarUpdate(0) on every read, so each use of ViewModel
        /// in this class also refreshes the memory bar.
        /// </summary>
        [ImportAttribute]
        private RadDiagramViewModel ViewModel
        {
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
            // Prints the whole diagram through the Telerik print extension with an empty title and
            // a Thickness of 30 on every side.
            diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
	    }

	    /// <summary>
	    /// Shrinks the selection to copyable items before copying. Each BlockShape or
	    /// MacroConnShape keeps its selection only if AllowCopy is true. Items of other types, such
	    /// as connections, stay as selected.
	    /// </summary>
	    private void Diagram_Copy(Object sender, ExecutedRoutedEventArgs e)       
	    {
            // Snapshot taken because changing IsSelected alters diagram.SelectedItems while the
            // loop runs.
            List<object> selectedItems = diagram.SelectedItems.ToList();

            foreach (object item in selectedItems)
            {
                if (item is BlockShape)
                {
                    (item as BlockShape).IsSelected = (item as BlockShape).AllowCopy;
                }

                if (item is MacroConnShape)
                {
                    (item as MacroConnShape).IsSelected = (item as MacroConnShape).AllowCopy;
                }
            }
            // When nothing copyable remains, the clipboard is cleared, so a later paste cannot
            // bring back older content.
            if (diagram.SelectedItems.Count() == 0) Clipboard.Clear();
            else diagram.Copy();
        }

	    /// <summary>
	    /// Pastes in two passes. The first pass parses the clipboard XML, checks that every block
	    /// can get a free slot, records connector pairs and removes connections from the clipboard.
	    /// The second pass pastes the shapes, rebuilds connections through AddConnection so each
	    /// updates the view model's inputs, and copies block settings. The original clipboard text
	    /// is always restored at the end.
	    /// </summary>
	    private void Diagram_Paste(Object sender, ExecutedRoutedEventArgs e)
        {
            String validTemplate = Clipboard.GetText();
            List<Tuple<string, string>> connectionConnectors = new List<Tuple<string, string>>();
            List<Tuple<ushort,ushort>> pastedBlocks = new List<Tuple<ushort, ushort>>();
            // Stays false when the clipboard holds no BlockShape elements, so text without blocks,
            // or a copy holding only connections, pastes nothing.
            bool blocksFound = false;
	        XDocument cb_xdoc;

            try
            {
	            cb_xdoc = XDocument.Parse(validTemplate);

                IEnumerable<XElement> matchingElements = cb_xdoc.XPathSelectElements("/RadDiagram/Shapes/BlockShape");
                foreach (XElement matchingElement in matchingElements)
                {
                    blocksFound = true;
                    // MyID is written by SerializeBlockShape; a block without it aborts the whole
                    // paste.
                    XAttribute ID = matchingElement.Attribute("MyID");
                    if (ID == null)
                    {
                        blocksFound = false;
                        break;
                    }
                    ushort blocktype = Convert.ToUInt16(ID.Value);
                    // Every slot found here is handed back with SetFreeBlock in the first finally
                    // block. This loop therefore only proves that each block can be placed;
                    // ShapeDeserialized finds the real slots during diagram.Paste.
                    int block = ViewModel.FindFreeBlock(blocktype);
                    if (block == -1)
                    {
                        blocksFound = false;
                        // The high byte of the ID indexes BlockNames: an ID of 0x0305 reads
                        // BlockNames[3].
                        MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[blocktype >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    }
                    InputBlockSelect s = (InputBlockSelect)(blocktype & 0xFF00);
                    // Item1 keeps the copied ID for Copy_Block_Settings to read from. Item2 is the
                    // high byte plus the free slot: ID 0x0305 with free slot 2 gives 0x0302.
                    pastedBlocks.Add(new Tuple<ushort, ushort>(blocktype, (ushort)((uint)s + (uint)block)));
                }

                if (blocksFound)
                {
                    // Connections are reduced to connector-name pairs and removed from the XML, so
                    // diagram.Paste creates shapes only. A connection element missing either
                    // attribute throws here, and the catch turns that into an aborted paste.
                    XElement[] matchingConnectionElements = cb_xdoc.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (matchingConnectionElements.Any())
                    {
                        foreach (XElement matchingElement in matchingConnectionElements)
                        {
                            string source = matchingElement.Attribute("SourceConnectorPosition").Value;
                            string dest = matchingElement.Attribute("TargetConnectorPosition").Value;
                            connectionConnectors.Add(new Tuple<string, string>(source, dest));
                        }
                        cb_xdoc.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        Clipboard.SetText(cb_xdoc.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // Any parse or conversion failure lands here and cancels the paste, for example
                // clipboard text that is not XML or a MyID outside the ushort range.
                blocksFound = false;
            }
            finally
            {
                // Runs on success and on failure, so the slots taken by the checking loop are
                // always released.
                foreach (Tuple<ushort,ushort> block in pastedBlocks)
                {
                    ViewModel.SetFreeBlock(block.Item2);
                }
            }
	        if (blocksFound)
	        {
	            try
	            {
	                // Must be set before Paste, because ShapeDeserialized records connector
	                // mappings only while Pasting is true.
	                ViewModel.Pasting = true;
	                // Deserializes the rewritten clipboard, raising ShapeDeserialized once per
	                // block, which reconfigures each block and fills connectorMappings.
	                diagram.Paste();

	                foreach (Tuple<string, string> connect in connectionConnectors)
	                {
	                    Tuple<string, BlockShape> source;
	                    Tuple<string, BlockShape> dest;

	                    // A connection is rebuilt only when both ends belong to pasted shapes; a
	                    // link to a block left out of the copy is dropped.
	                    if (connectorMappings.ContainsKey(connect.Item1) && connectorMappings.ContainsKey(connect.Item2))
	                    {
	                        source = connectorMappings[connect.Item1];
	                        dest = connectorMappings[connect.Item2];
	                        string sourcename = source.Item1;
	                        string destname = dest.Item1;
	                        IConnection connection = diagram.AddConnection(source.Item2, dest.Item2, sourcename, destname, false);
	                        string lhsChar1 = sourcename.Substring(0, 1);
	                        string rhsChar1 = destname.Substring(0, 1);
	                        int lhsNum = Int32.Parse(sourcename.Substring(1));
	                        int rhsNum = Int32.Parse(destname.Substring(1));
	                        SPN spn;
	                        InputBlockSelect selection;

	                        // The lower-case end carries the input selection and the upper-case
	                        // end the SPN. Source "b12" and target "B40" give spn 40 and selection
	                        // 12.
	                        if (Char.IsLower(lhsChar1[0]))
	                        {
	                            spn = (SPN)rhsNum;
	                            selection = (InputBlockSelect)lhsNum;
	                        }
	                        else
	                        {
	                            spn = (SPN)lhsNum;
	                            selection = (InputBlockSelect)rhsNum;
	                        }
	                        (((connection as RadDiagramConnection) as RadDiagramConnection) as RadDiagramItem).StrokeThickness = 2;  // Line thickness is 2 for programmed connections
	                        ViewModel.selectInput(spn, selection);
	                    }
	                }
	                // Runs after the connections are rebuilt and copies each block's settings from
	                // its copied ID (Item1) to the new one (Item2).
	                foreach (Tuple<ushort,ushort> block in pastedBlocks)
	                {
	                    ViewModel.Copy_Block_Settings(block.Item1, block.Item2, Macro7DiagramScreen.M_ID);
	                }
	            }
	            finally
	            {
                    // Puts back the text that still includes connections, so pasting again repeats
                    // the same checks. Clearing the map and dropping Pasting stop later loads from
                    // recording mappings.
                    Clipboard.SetText(validTemplate);
                    connectorMappings.Clear();
	                ViewModel.Pasting = false;
	            }
	        }
	    }
    
        /// <summary>
        /// Always writes MyName and MyID. For IDs whose high byte is 0x01, 0x00 or 0x0B, it also
        /// writes MyType, MyText and InputSPN. The else branch of RadDiagram_ShapeDeserialized
        /// reads those three keys for the same high bytes, so the two lists have to match or
        /// ToString is called on a missing value.
        /// </summary>
        private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
            // Input IO, Timer, Retain IO
            if ((shape.BlockID & 0xFF00) == 0x0100 || (shape.BlockID & 0xFF00) == 0x0000 || (shape.BlockID & 0xFF00) == 0x0B00)
            {
                
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                serializationInfo["MyText"] = shape.CustomText.ToString();
                serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
            }
        }

        /// <summary>
        /// Fires from the shared serialization service; only BlockShape entities get the extra
        /// fields.
        /// </summary>
        private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {
            BlockShape myblock = e.Entity as BlockShape;
            if (myblock != null)
            {
                SerializeBlockShape(myblock, e.SerializationInfo);
            }
        }

        private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape myblock = e.Shape as BlockShape;
            if (myblock != null)
            {
                // Skips shapes already carrying MyName, so the fields are not written twice when
                // both serialization paths handle the same shape.
                if (e.SerializationInfo["MyName"] == null)
                {
                    SerializeBlockShape(myblock, e.SerializationInfo);
                }
            }
        }

        /// <summary>
        /// Restores a block from its serialized fields and gives it its place in the view model.
        /// Comment shapes get default text and the "Comment" type key. The three kinds written with
        /// extra fields keep their saved ID and are marked used. All other blocks get a fresh slot
        /// through ConfigureNewBlockShape.
        /// </summary>
        private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape myblock = e.Shape as BlockShape;
            if (myblock != null)
            {
                List<string> myconn = new List<string>();
                myconn.AddRange(e.Shape.Connectors.Select(c => c.Name));
                // The runtime enum type is kept so the saved InputSPN string can be parsed back
                // with Enum.Parse.
                Type type = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();
                (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
                (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

                //Comment shape
                if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0xFF00)
                {
                    (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as BlockShape).TypeKey = "Comment";
                }

                //Not Input IO, Timer, Constant, Variable, or Retain IO
                else if (((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0100 && ((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0000 && ((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0B00)
                {
                    // The saved ID only picks the block kind here; the shape is configured for
                    // whatever free slot the view model returns, so a pasted block never reuses
                    // the source block's slot.
                    int block = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    if (!ViewModel.NoFreeBlock(block, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(block, e.Shape as BlockShape, Macro7DiagramScreen.M_ID);
                }
                else
                {
                    (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                    (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(type, e.SerializationInfo["InputSPN"].ToString());
                    // These kinds keep the exact saved ID, and SetUsedBlock marks it taken.
                    ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
                }

                // Loading a saved diagram also runs this handler, but mappings are recorded only
                // during a paste.
                if (ViewModel.Pasting)
                {
                    for (int i = 0; i < myconn.Count; i++)
                    {
                        connectorMappings.Add(myconn[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a finished drag becomes a connection. Setting e.Handled to true refuses
        /// it, as the inline comments describe; only a connection that passes every check is
        /// thickened and written to the view model. Connector names must be one letter followed by
        /// a number, because Int32.Parse on the rest throws otherwise.
        /// </summary>
        private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
        {
            bool flag = false;

            if ((e.ManipulationStatus == ManipulationStatus.Attaching) && (e.Connection.SourceConnectorResult != null) && (e.Connector != null) )
            {
                if (e.Connection.ManipulationPoints.Count == 2)
                {
                    string source = e.Connection.SourceConnectorResult.Name;
                    string target = e.Connector.Name;
                    Macro7DisplayDiagram diag = (Macro7DisplayDiagram)sender;
                    string lhsChar = source.Substring(0, 1);
                    string rhsChar = target.Substring(0, 1);

                    int lhsNum = Int32.Parse(source.Substring(1));
                    int rhsNum = Int32.Parse(target.Substring(1));

                    SPN spn;
                    InputBlockSelect selection;

                    // An "A" connector may be used only once. The name is compared against both
                    // ends of every existing connection. Only the source is checked when it starts
                    // with "A"; otherwise only the target is.
                    if (lhsChar == "A")
                    {
                        foreach (IConnection connection in diag.Connections)
                        {
                            if (source == connection.SourceConnectorPosition || source == connection.TargetConnectorPosition)
                            {
                                flag = true;
                            }
                        }
                    }
                    else
                        if (rhsChar == "A")
                    {
                        foreach (IConnection connection in diag.Connections)
                        {
                            if (target == connection.SourceConnectorPosition || target == connection.TargetConnectorPosition)
                            {
                                flag = true;
                            }
                        }
                    }

                    if (flag)
                    {
                    e.Handled = true;
                        return;
                    }

                    if (lhsChar == rhsChar)
                    {
                        e.Handled = true; // cancel connecting the same connectors with the same letter
                        return;
                    }

                    // The same letter in different case is the only accepted pairing. "c5" to
                    // "C300" gives selection 5 and spn 300.
                    if (lhsChar.ToUpper() == rhsChar.ToUpper())
                    {
                        if (Char.IsLower(lhsChar[0]))
                        {
                            spn = (SPN)rhsNum;
                            selection = (InputBlockSelect)lhsNum;
                        }
                        else
                        {
                            spn = (SPN)lhsNum;
                            selection = (InputBlockSelect)rhsNum;
                        }
                        
                        // Refuses the connection when following inputs from the selected block
                        // leads back to this SPN.
                        if(is_it_a_loop(selection, spn))
                            e.Handled = true;
                        else
                        {
                            (((e.Connection as RadDiagramConnection) as RadDiagramConnection) as RadDiagramItem).StrokeThickness = 2;  // Line thickness is 2 for programmed connections                            
                            ViewModel.selectInput(spn, selection);
                        }
                    }
                    else
                    {
                        e.Handled = true; // cancel connecting unlike connectors 
                    }
                }
                else
                {
                    e.Handled = true; // cancel connecting connectors with more than 1 routing point
                }
            }
            else
            {
                if (e.ManipulationStatus == ManipulationStatus.Detaching || e.ManipulationStatus == ManipulationStatus.Moved)
                {
                    e.Handled = true;  // To prevent e.Handled = false (connection left in affirmation panel) when a link is detached or moved
                }
                else
                {
                e.Handled = true;  // Cancel any other combination, no unconnected lines allowed
                }
            }
        }
        /// <summary>
        /// Walks the input chain that starts at select to see whether it reaches spn. The low byte
        /// of a selection is the block number and the high byte its type. The input-select SPN of a
        /// block is BlockInSelSPN[type] + block * BlockNumParams[type]: type 3, block 2, base 1000
        /// and 10 parameters give 1020. The value read at that SPN is the next selection in the
        /// chain.
        /// </summary>
        private bool is_it_a_loop (InputBlockSelect select, SPN spn)
        {
            bool result = false;
            InputBlockSelect temp = select;
            int block = ((ushort)temp & 0x00ff);
            int type = ((ushort)temp & 0xff00) >> 8;
            uint conection;
            SPN Mystpin = 0;

            if (temp != InputBlockSelect.NotUsed)  // temp = InputBlockSelect
            {
                conection = ViewModel.ToolboxGallery.BlockNumConnectors[type];

                // Only two-connector blocks are followed in a straight chain; a selection matching
                // LoopbackBlock1 under LoopbackMask ends the walk at once.
                if (conection == 2 && (temp & InputBlockSelect.LoopbackMask) != InputBlockSelect.LoopbackBlock1) //iterate until  no 2 input blocks or block is loopblock
                {
                    do
                    {
                        Mystpin = (SPN)(ViewModel.ToolboxGallery.BlockInSelSPN[type] + (uint)(block * ViewModel.ToolboxGallery.BlockNumParams[type]));

                        temp = (InputBlockSelect)ViewModel.GetValueFromSPN(Mystpin);

                        type = ((ushort)temp & 0xff00) >> 8;
                        block = ((ushort)temp & 0x00ff);
                        if (temp != InputBlockSelect.NotUsed)
                            conection = ViewModel.ToolboxGallery.BlockNumConnectors[type];
                        else
                            conection = 0;
                    } while (temp != 0 && (temp & InputBlockSelect.LoopbackMask) != InputBlockSelect.LoopbackBlock1 && Mystpin != spn && conection == 2);
                        //condtion that means that type != notused, loopback , or endofblocks (2 input blocks arent at the end) and not loop back
                }

                // A loop exists when the last input SPN visited is the one being connected.
                result = Mystpin == spn; 

                // A block with more than two connectors has conection - 1 consecutive input SPNs
                // starting at its base. Each one is compared with spn, and each one's selection is
                // followed recursively until a match is found.
                if (result == false && conection > 2)  //corner case > 2 conection blocks (recursively)
                {
                    Mystpin = (SPN)(ViewModel.ToolboxGallery.BlockInSelSPN[type] + (uint)(block * ViewModel.ToolboxGallery.BlockNumParams[type]));

                    for (uint i = 0; i < conection - 1 && result == false; i++) //not end of block, result is false so it has not yet loop found
                    {
                        temp = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)Mystpin + i));
                        result = ((uint)Mystpin + i) == (uint)spn;   // spn == actual spn

                        if (result != true)
                            result = is_it_a_loop(temp, spn);   // check recurively 

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sizes and arranges the settings pane for the block being opened. The defaults hide the
        /// color tab, show the text tab unselected and show and select the settings tab; the
        /// branches change size and tabs per block kind. Matching uses IndexOf anywhere in the type
        /// key, so the first branch that matches wins: a key holding both "Input" and "Scale" gets
        /// the Input size.
        /// </summary>
        private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
			var item = e.ContextItems.First();

            if (item is RadDiagramConnection || e.ContextItems.Count() > 1 || item is MacroConnShape)
            {
                e.Handled = true; // no settings pane for connections, multiple items or macro connections
            }

            //settingsPane
			else
            if (item is BlockShape)
			{

                string typename = (item as BlockShape).TypeKey;

                ViewModel.ColorVisibility = Visibility.Collapsed;
                ViewModel.ColorSelected = false;

                // Set up the 3 tabs for the blocks.
                ViewModel.TextEntryVisibility = Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = Visibility.Visible;
                ViewModel.SettingsSelected = true;

                // A null type key keeps the default tabs and leaves the pane at the size the
                // previous block set.
                if (typename != null)
                {

                    if (typename.IndexOf("Input") != -1 || typename.IndexOf("Timer") != -1) // Input and Timer Block
                    {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if (typename.IndexOf("CANRx") != -1 || typename.IndexOf("CANTx") != -1)  // CANRx and CANTx Blocks
                    {
                        // The name test picks only the height; width 375 is set for every CAN
                        // block.
                        if ((item as BlockShape).BlockName.IndexOf("J1939 Rx") != -1)
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                            settingsPane.SettingsPaneViewWidth = 375;
                        }
                    else if (typename.IndexOf("Monitor") != -1 || typename.IndexOf("Feedback") != -1 || typename.IndexOf("Latch") != -1 || 
                        typename.IndexOf("Loop") != -1 || typename.IndexOf("Select") != -1 || typename.IndexOf("Boolean") != -1 || typename.IndexOf("Compare") != -1
                        || (item as BlockShape).BlockName.IndexOf("LED") != -1) // Boolean, CustomFeedback, Compare, DelayLatch, and Loopback Block
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // These blocks open on the text tab with the settings tab hidden.
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (typename.IndexOf("PID") != -1)  // PID Block
                    {
                        if ((item as BlockShape).BlockName.IndexOf("Custom") != -1)
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;
                        settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if (typename.IndexOf("Scale") != -1) // Scale Block
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (typename.IndexOf("Sequence") != -1) // Sequence Block
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (typename.IndexOf("Ramp") != -1) // Ramp Block
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (typename.IndexOf("Fault") != -1) // Fault Block
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;
                    }
                    else if (typename.IndexOf("Write") != -1 || typename.IndexOf("Variable") != -1 || typename.IndexOf("Constant") != -1 || typename.IndexOf("Retain") != -1) // Retain IO, SharedVariable, or Constant
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (typename.IndexOf("Math") != -1) // MathBlock
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Math blocks other than Add, Multiply, Subtract and Power have no
                        // settings tab and open on text entry.
                        if ((item as BlockShape).BlockName.IndexOf("Add") == -1 && (item as BlockShape).BlockName.IndexOf("Multiply") == -1 && 
                            (item as BlockShape).BlockName.IndexOf("Subtract") == -1 && (item as BlockShape).BlockName.IndexOf("Power") == -1)
                        {
                            ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if (typename.IndexOf("Output") != -1)
                    {
                        // Output type keys containing "5" get the shorter 165 height, all others
                        // 220.
                        if (typename.IndexOf("5") == -1)
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (typename.IndexOf("Comment") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Comment blocks show only the color tab, selected.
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
        /// Keeps layout and bookkeeping in step with diagram changes. Unless the view model is
        /// drawing, new blocks are snapped and comments sent back, removed connections clear their
        /// "A" inputs, and removed non-comment blocks free their slots. After that the change
        /// action decides the memory and ST block updates.
        /// </summary>
        private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            if (!ViewModel.DrawingDiagram)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is BlockShape)
                    {
                        int snapX = (sender as Macro7DisplayDiagram).SnapX;
                        int snapY = (sender as Macro7DisplayDiagram).SnapY;
                        int snap_pos;

                        // Rounds to the nearest multiple of the snap step: X 157 with snapX 40
                        // gives 3.925 + 0.5 = 4.425, truncated to 4, so X becomes 160.
                        snap_pos = (int)(((item as BlockShape).X / snapX) + 0.5);
                        snap_pos *= snapX;
                        (item as BlockShape).X = snap_pos;

                        snap_pos = (int)(((item as BlockShape).Y / snapY) + 0.5);
                        snap_pos *= snapY;
                        (item as BlockShape).Y = snap_pos;

                        // An exact comparison, trailing space included, so only shapes with
                        // exactly that name go to the back.
                        if ((item as BlockShape).BlockName == "Comment ") // Comment Device Box
                        {
                  
                            /* Comment boxes should always be put in the background */
                            List<BlockShape> shape = new List<BlockShape>();
                            shape.Add(item as BlockShape);
                            diagram.SendToBack(shape, true);

                        }



                    }
                }

                foreach (var item in e.OldItems)
                {
                    if (item is RadDiagramConnection)
                    {
                        RadDiagramConnection connection = item as RadDiagramConnection;
                        if (connection.SourceConnectorPosition != "")
                        {
                            // The number after "A" is taken as the SPN, so removing a connection
                            // at "A215" sets SPN 215 to NotUsed; ends with other letters are left
                            // alone.
                            if (connection.SourceConnectorPosition.Substring(0, 1) == "A")         // Inputs are labeled A. and .A
                            {                                                                      // Need to clear speciific input (ManualInput)
                                SPN spn;
                                spn = (SPN)((uint)Int32.Parse(connection.SourceConnectorPosition.Substring(1)));
                                ViewModel.selectInput(spn, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                            }
                        }
                        if (connection.TargetConnectorPosition != "")
                        {
                            if (connection.TargetConnectorPosition.Substring(0, 1) == "A")         // Inputs are labeled A. and .A
                            {                                                                      // Need to clear speciific input (ManualInput)
                                SPN spn;
                                spn = (SPN)((uint)Int32.Parse(connection.TargetConnectorPosition.Substring(1)));
                                ViewModel.selectInput(spn, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                            }
                        }
                    }
                    if (item is BlockShape)
					{
                        if((item as BlockShape).BlockID != 0xFF00) // Free block if not a comment shape
        	  				ViewModel.SetFreeBlock((item as BlockShape).BlockID);
          			}
                }
            }
            // Runs even while the view model is drawing, so memory use and ST blocks still follow
            // every added or removed block.
            if (e.Action.ToString() == "Add")
            {
                foreach (var item in e.NewItems)
                {
                    if (item is BlockShape)
                    {
                    	
                        // Memory Stuff
                        ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);


                        if ((item as BlockShape).TypeKey.IndexOf("Retain") != -1 || (item as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                            (item as BlockShape).TypeKey.IndexOf("Input") != -1 || (item as BlockShape).TypeKey.IndexOf("Output") != -1)
                        {
                            // Only type keys containing Retain, Monitor, Input or Output are
                            // registered with AddSTBlock, along with their custom text.
                            ViewModel.AddSTBlock((item as BlockShape).BlockID, (item as BlockShape).CustomText);
                        }
                        
                        // Checked after each added block, so a paste that crosses the limit shows
                        // a box for each block added past it.
                        if (ViewModel.MemUsage > 100)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            else if (e.Action.ToString() == "Remove")
            {
                foreach (var item in e.OldItems)
                {
                    if (item is BlockShape)
                    {
                        // Comment shapes take no slot, memory or ST entry, so nothing is released
                        // for them.
                        if ((item as BlockShape).BlockID != 0xFF00) 
                        {
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);

                            // Memory Stuff
                            ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);
                            if ((item as BlockShape).TypeKey.IndexOf("Retain") != -1 || (item as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                                (item as BlockShape).TypeKey.IndexOf("Input") != -1 || (item as BlockShape).TypeKey.IndexOf("Output") != -1)
                            {
                                ViewModel.RemoveSTBlock((item as BlockShape).BlockID);
                            }
                        }
                    }
                }
            }
            else // Clear, Move, Replace, Reset actions
            {
                // Sets the usage to zero and then calls MemoryBarUpdate with 0.
                ViewModel.MemoryUsage = 0;
                ViewModel.MemoryBarUpdate(0);
            }
        }

        private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Ctrl the wheel scrolls vertically by a fifth of its delta; one notch of 120
            // moves 24.
            RadDiagram myScrollViewer = sender as RadDiagram;
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
            myScrollViewer.Scroll(0, e.Delta / 5);
        }

        private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
        {
            // handling the right hand delivery of keyboard state to MouseWheel Handler
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }

        private void Macro7Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide. The editor and print buttons follow visibility; print
            // uses Hidden, so it keeps its layout space. The macro index, the diagram and the
            // mappings dictionary (the same instance, not a copy) are assigned in both cases.
            RibbonTabViewModel rvm = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            rvm.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            rvm.CurrentMacroIndex = M_ID;
            rvm.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
	        rvm.Display_diagram = diagram;
	        rvm.connectorMappings = connectorMappings;
            diagram.SelectedItem = null;            // There are times when a disabled shape is left open when changing tabs.  Make sure settings pane is closed.
            if (diagram.SettingsContentPresenter != null) diagram.SettingsContentPresenter.Content = null;
        }
    }
}
