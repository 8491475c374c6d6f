/*
 * Runs the editing surface for one macro. It takes over copy, paste and print on the diagram type,
 * keeps the view model's pool of hardware blocks and its input wiring in step with the shapes and
 * connections that are added, removed or pasted, and sizes the settings popup by block type. Paste
 * is the longest path: Diagram_Paste checks the clipboard XML and sets ViewModel.Pasting,
 * diagram.Paste then raises RadDiagram_ShapeDeserialized for each shape, which claims a block and
 * fills connectorMappings, and Diagram_Paste finally redraws the stripped connections from that
 * map and clears it. Interactive wiring goes through diagram_ConnectionManipulationCompleted,
 * which uses is_it_a_loop to reject looping links before it calls selectInput.
 * diagram_ItemsChanged undoes wiring and frees blocks when items are removed. Every view model
 * access goes through the ViewModel property, whose getter refreshes the memory bar on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using System.ComponentModel.Composition;

using Microsoft.Practices.ServiceLocation;

using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls;
   
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class Macro10DiagramScreen : UserControl
    {
        /// <summary>
        /// Macro index for this screen. It is passed to Copy_Block_Settings and
        /// ConfigureNewBlockShape and is published as the ribbon's CurrentMacroIndex, so each block
        /// setting that is copied or configured here is tied to this macro.
        /// </summary>
        private const int M_ID = 10;

        //This dictionary is used when pasting to handle the fact that guids need to be regenerated for blocks
        //when a paste occurs.  Remember, each block has two unique connectors (e.g. "B5"), but we
        //add an extra to the drawing surface.  So in this dictionary we store the ports that exist without this
        //new port.  A port could be "B5" or "b4" (generic inputs/outputs are lower case).
        //Once a clear has occurred (i.e. we have mapped all old to new block ports), we clear the dictionary out
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

        //When instantiated, do a few things
        public Macro10DiagramScreen()
        {
            // Assigned before InitializeComponent so that the Telerik controls created from the
            // XAML pick up the custom localization manager when they are built.
            LocalizationManager.Manager = new CustomLocalizationManager();
            InitializeComponent();

            //This ensures that all connectors always start and terminate at a grid point.  Just make sure SnapX in xaml matches this
            DiagramConstants.RoutingGridSize = 40;

            //This made blocks peek faintly over the juction in the overview graphic
            DiagramConstants.ContainerMargin = 0;

            //Called to process a shape and subdiagram into XAML code.  We use this here to make sure
            //we don't serialize some items that aren't required (e.g. the generic input and output connectors,
            //as well as some fluff for the more complex blocks.  This serialized text gets handled in the Copy and
            //Paste routines when the user types CTRL-C or CTRL-V, and gets inserted into the system clipboard
            SerializationService.Default.ItemSerializing += Custom_ItemSerializing;

            //===============================
            //The next three snippets are for CTRL-C and CTRL-V behavior override and print overrides

            //For Paste, we intercept it because we don't want a random program pasting into this application
            CommandBinding PasteControlCommand = new CommandBinding(DiagramCommands.Paste, Diagram_Paste);
            // A class command binding applies to every Macro10DisplayDiagram instance, not only to
            // the diagram on this screen. The handlers always act on this screen's own diagram
            // field, whichever diagram raised the command.
            CommandManager.RegisterClassCommandBinding(typeof(Macro10DisplayDiagram), PasteControlCommand);

            //For Copy, we intercept it because we need to remove the input and output blocks and associated connectors.  This is what
            //would happen when a program copies (CTRL-C) to the system clipboard, and ruin the drawing surface
            CommandBinding CopyControlCommand = new CommandBinding(DiagramCommands.Copy, Diagram_Copy);
            // Copy is rerouted through Diagram_Copy so that shapes marked non-copyable are
            // deselected before anything is serialized to the system clipboard.
            CommandManager.RegisterClassCommandBinding(typeof(Macro10DisplayDiagram), CopyControlCommand);


            //We need to override either the menu System(key combo) or the Print command.
            CommandBinding PrintControlCommand = new CommandBinding(DiagramExtensionCommands.Print, Diagram_Print);
            // Print is routed to Diagram_Print, which ignores the command target and always prints
            // this screen's diagram.
            CommandManager.RegisterClassCommandBinding(typeof(Macro10DisplayDiagram), PrintControlCommand);
            //===============================

            AStarRouter router = new AStarRouter(diagram) { WallOptimization = false, AvoidShapes = true };
            // One router instance serves both routing modes, so connections drawn freely and
            // routed connections follow the same shape-avoiding grid path.
            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;

            // The DataContext stays null until MEF runs the ViewModel setter. Any read of
            // ViewModel before that throws, because the getter casts DataContext and calls it.
            this.DataContext = null;
        }
        /// <summary>
        /// MEF import point. The setter ignores the imported value and takes the shared
        /// RadDiagramViewModel from the service locator instead. The getter calls
        /// MemoryBarUpdate(0) on every read, so each ViewModel access in this class also refreshes
        /// the memory bar.
        /// </summary>
        [Import]
        private RadDiagramViewModel ViewModel
        {
            get
            {
                //Ensure that Memory tab gets udpated to true usage value of this spreadsheet
                (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                return (this.DataContext as RadDiagramViewModel);
            }
            set
            {
                this.DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                (this.DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
            }
        }

        /// <summary>
        /// Prints this screen's diagram straight away with a uniform 30-unit margin. No print
        /// preview is opened first.
        /// </summary>
        void Diagram_Print(object target, ExecutedRoutedEventArgs e)
        {
            //This is the same as clicking on the "Print", then "Send To Printer" button
            diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
        }


        
        /// <summary>
        /// Copies only shapes that may be copied. Each selected BlockShape or MacroConnShape stays
        /// selected only if its AllowCopy is true, so diagram.Copy serializes just those shapes.
        /// </summary>
        void Diagram_Copy(object target, ExecutedRoutedEventArgs e)
        {
            // The selection is copied into a list first, because changing IsSelected inside the
            // loop changes diagram.SelectedItems while it is being enumerated.
            var items = diagram.SelectedItems.ToList();
            foreach (object shape in items)
            {
                if (shape is BlockShape)
                {
                  ((shape as BlockShape) as RadDiagramItem).IsSelected = ((shape as BlockShape) as RadDiagramItem).AllowCopy;
                }
                if (shape is MacroConnShape)
                {
                    ((shape as MacroConnShape) as RadDiagramItem).IsSelected = ((shape as MacroConnShape) as RadDiagramItem).AllowCopy;
                }
            }
            // When nothing copyable is left, the clipboard is cleared so that a later paste cannot
            // pick up text from an earlier copy. Otherwise diagram.Copy serializes the selection,
            // which raises Custom_ItemSerializing for each shape.
            if (diagram.SelectedItems.Count() == 0) Clipboard.Clear(); else diagram.Copy();
        }

        /// <summary>
        /// Validates and runs a paste in two phases. The first phase parses the clipboard XML,
        /// checks that every BlockShape has a MyID and a free hardware block, and records the
        /// connection endpoints. The second phase pastes the shapes and then rebuilds their
        /// connections from connectorMappings. Any failure in the first phase cancels the whole
        /// paste.
        /// </summary>
        void Diagram_Paste(object target, ExecutedRoutedEventArgs e)
        {
            string objectText = Clipboard.GetText();
            List<Tuple<string, string>> connections = new List<Tuple<string, string>>();
            // Each entry pairs a shape's source ID with the ID it would get in this macro: the
            // source ID's high byte plus the free index. For example, source 0x0503 with free
            // index 2 gives 0x0502.
            List<Tuple<ushort, ushort>> usedBlocks = new List<Tuple<ushort, ushort>>();
            // Starts false, so clipboard XML without any BlockShape element pastes nothing and the
            // method returns early.
            bool paste_valid = false;
            try
            {
                XDocument xml = XDocument.Parse(objectText);
                //You can create new blocks from the XML paste if you want, but only if you make a new GUID and then repaste everything
                //back into a new clipboard at the end of the function
                var bShapes = xml.XPathSelectElements("/RadDiagram/Shapes/BlockShape");
                foreach (XElement bShape in bShapes)
                {
                    // Reset for each shape. Only a run that finishes every shape without a break
                    // leaves it true.
                    paste_valid = true;

                    //First get the ID of the block.  Only paste if we have available ones.  Do not paste if we do not have
                    //this block enabled (e.g. ADC, CanRx and CanTx might be disabled/enabled)
                    var idAttribute = bShape.Attribute("MyID");
                    // A shape without a MyID attribute, such as text serialized by some other
                    // source, cancels the whole paste.
                    if (idAttribute == null)
                    {
                        paste_valid = false;
                        break;
                    }
                    // Convert.ToUInt16 throws on text that is not numeric or on a value above
                    // 65535. The catch below turns that into a cancelled paste.
                    ushort shapeID = Convert.ToUInt16(idAttribute.Value);

                    //Check for free block
                    int myFreeBlock = ViewModel.FindFreeBlock(shapeID);
     
                    //See if this block is available in our hardware yet
                    if (myFreeBlock == -1)
                    {
                        // One block type without a free block cancels the whole paste, including
                        // shapes that were already accepted. Their IDs are still released in the
                        // finally block.
                        paste_valid = false;
                        //Notify the user of the issue (at least how many we have)
                        System.Windows.MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[shapeID >> 8] + " blocks free.", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        break;
                    }

                    //Else, we pasted, this block is available to be pasted in the graphic
                    InputBlockSelect blockAndIndex = (InputBlockSelect)(shapeID & 0xFF00);
                    // Adds the free index to the type bits, which were kept by masking off the low
                    // byte.
                    usedBlocks.Add(new Tuple<ushort, ushort>(shapeID, (ushort)((ushort)blockAndIndex + myFreeBlock)));
                }

                //Match all old guids to new guids
                if (paste_valid)
                {
                    // Each connection is recorded only by its two connector names, such as "B5"
                    // and "b4". These names later serve as keys into connectorMappings.
                    var connectors = xml.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (connectors.Any())
                    {
                        foreach (var cConnector in connectors)
                        {
                            // A missing attribute makes .Value throw a NullReferenceException,
                            // which the catch turns into a cancelled paste.
                            string srcConnLocation = cConnector.Attribute("SourceConnectorPosition").Value;
                            string dstConnLocation = cConnector.Attribute("TargetConnectorPosition").Value;
                            connections.Add(new Tuple<string, string>(srcConnLocation, dstConnLocation));
                        }
                        //Now remove the connectors, and re-put the pasted items back into the clipboard
                        //We do this because certain paste functions will not keep track of the connector/block relationship.
                        //So instead, we just eliminate the use of connectors (this looselly keeps track of these values)
                        //and later only use the values to match up drawn connectors with the blocks
                        xml.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        // The clipboard is rewritten only when connections existed. Otherwise the
                        // original text is pasted unchanged.
                        Clipboard.SetText(xml.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // Any parse or lookup error, for example clipboard text that is not XML, means
                // nothing is pasted.
                paste_valid = false;
            }
            finally
            {
                // Every recorded new ID is handed to SetFreeBlock, so the check phase leaves no
                // block held. Blocks are claimed again when RadDiagram_ShapeDeserialized handles
                // each pasted shape.
                foreach (Tuple<ushort, ushort> usedBlock in usedBlocks)
                {
                    ViewModel.SetFreeBlock(usedBlock.Item2);
                }
            }
            
            if (!paste_valid) return;

            //Now do the paste
            try
            {
                // While Pasting is true, RadDiagram_ShapeDeserialized records each old connector
                // name in connectorMappings. The flag must be set before diagram.Paste and cleared
                // only after the connections are rebuilt.
                ViewModel.Pasting = true;
                // Deserializing the clipboard shapes raises RadDiagram_ShapeDeserialized for each
                // one. That fills connectorMappings with old name -> (new name, new shape).
                diagram.Paste();

                //Now go see if we have any connector records to draw
                foreach (Tuple<string, string> myConnectorPair in connections)
                {
                    //Make sure our map exists
                    if (connectorMappings.ContainsKey(myConnectorPair.Item1) && connectorMappings.ContainsKey(myConnectorPair.Item2))
                    {
                        
                        // A connection is redrawn only if both of its old endpoints belong to
                        // shapes that were pasted. Links to shapes left out of the copy are
                        // dropped.
                        Tuple<string, BlockShape> connectorA = connectorMappings[myConnectorPair.Item1];
                        Tuple<string, BlockShape> connectorB = connectorMappings[myConnectorPair.Item2];

                        //Draw the connector based on port name (16 bit address for this prototype).  We get the names as the first element in the Tuple, and the
                        //the block id as the the second
                        string portName1 = connectorA.Item1;
                        // The new connector names differ from the old ones whenever a shape was
                        // given a different block than its source.
                        string portName2 = connectorB.Item1;

                        //Draw the connector based on the port name.  For this, let's treat it as an A to A connection.  We can worry
                        //about which is which later in the add connection function in this class
                        var conn = diagram.AddConnection(connectorA.Item2, connectorB.Item2, portName1, portName2, false);

                        //Find the register assignment, and enable the checkbox through the viewmodel (setting this parameter draws a blue line to confirm)
                        string conn1 = portName1.Substring(0, 1);
                        // The first character marks the connector kind and the remainder is its
                        // number. For example, "B5" gives "B" and 5, and "b4" gives "b" and 4.
                        string conn2 = portName2.Substring(0, 1);
                        // Int32.Parse throws on a name whose tail is not numeric. That exception
                        // is not caught in this try, although the finally still restores the
                        // clipboard and clears the map.
                        int src = Int32.Parse(portName1.Substring(1));
                        // The destination number is parsed the same way as the source number.
                        int dst = Int32.Parse(portName2.Substring(1));

                        // Filled from the uppercase endpoint's number.
                        SPN spn;
                        // Filled from the lowercase endpoint's number.
                        InputBlockSelect blockAndIndex;
                        // A lowercase first name means the first endpoint is the input. For
                        // example, "b4" to "B5" gives spn 5 and selector 4. The reverse order,
                        // "B5" to "b4", gives the same pair.
                        if (Char.IsLower(conn1[0])) //if first is an input
                        {
                            // The destination is the uppercase endpoint here, so its number is
                            // taken as the SPN.
                            spn = (SPN)dst;
                            // The lowercase source number becomes the selector.
                            blockAndIndex = (InputBlockSelect)src;
                        }
                        else //first was an output
                        {
                            // The roles are swapped: the uppercase source gives the SPN.
                            spn = (SPN)src;
                            // The lowercase destination gives the selector.
                            blockAndIndex = (InputBlockSelect)dst;
                        }
                        (conn as RadDiagramConnection).StrokeThickness = 2;
                        // The same call that interactive wiring makes, so the view model records
                        // the pasted link in the same way.
                        ViewModel.selectInput(spn, blockAndIndex);
                    }
                }

                //3)Set the X/Y properties of the block we just pasted
                foreach (Tuple<ushort, ushort> usedBlock in usedBlocks)
                {
                    // Copies the source block's settings onto the newly claimed block, passing the
                    // old ID, the new ID and this macro's index.
                    ViewModel.Copy_Block_Settings(usedBlock.Item1, usedBlock.Item2, M_ID);
                }
            }
            finally
            {
                // Puts the clipboard text back as it was before the connections were stripped, so
                // the same content can be pasted again with its wiring.
                Clipboard.SetText(objectText);
                // Cleared every time, so the next paste does not match old names against shapes
                // from this one.
                connectorMappings.Clear();
                // Reset in the finally block so a failed paste does not leave later
                // deserialization recording mappings.
                ViewModel.Pasting = false;
            }
        }

        /// <summary>
        /// Writes the custom attributes that Diagram_Paste and RadDiagram_ShapeDeserialized read.
        /// MyName and MyID are always written. Type, text and input SPN are written only for the
        /// high bytes 0x00, 0x01 and 0x0B, which are the same three that the deserializer restores
        /// directly instead of taking from the free pool. For example, ID 0x0B02 masks to 0x0B00
        /// and gets all five values.
        /// </summary>
        private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
            if ((shape.BlockID & 0xFF00) == 0x0100 ||
                (shape.BlockID & 0xFF00) == 0 ||
                (shape.BlockID & 0xFF00) == 0x0B00)
            {
                //At a minimum we configure the type (eg "Hardware.Input"), the blocks displayed text (BlockName), 
                //and the input reference (only for gain blocks)
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                // CustomText is copied only for these unique block types. Pooled blocks are
                // rebuilt from the view model when they are claimed.
                serializationInfo["MyText"] = shape.CustomText.ToString();
                // The SPN is stored by its enum name. The deserializer reads it back with
                // Enum.Parse, so the stored name must match an existing enum member.
                serializationInfo["InputSPN"] = ((SPN)shape.InBlockSelect_SPN).ToString();
            }
        }

        /// <summary>
        /// Handler on the global SerializationService. It receives every serialized item, and items
        /// that are not a BlockShape are passed over.
        /// </summary>
        void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {
            var shape = e.Entity as BlockShape;
            if (shape != null)
            {
                //Call this so we can remove certain elements that we dont need.
                SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        /// <summary>
        /// Fills in the block attributes only when MyName is still absent. Shapes already handled
        /// by Custom_ItemSerializing are therefore not written twice.
        /// </summary>
        private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            var shape = e.Shape as BlockShape;
            if (shape != null)
            {
                if (e.SerializationInfo["MyName"] == null)
                {
                    //Not sure why, but paste calls this function.
                    SerializeBlockShape(shape, e.SerializationInfo);
                }
            }
        }

        /// <summary>
        /// Rebuilds a BlockShape from its serialized attributes. Comments get placeholder text,
        /// pooled types claim a free block, and unique types restore their text and SPN and are
        /// marked as used. During a paste, it also maps each old connector name to the new one.
        /// </summary>
        private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            var shape = e.Shape as BlockShape;
            if (shape != null)
            {
               // The connector names are saved before the block is reconfigured, because
               // reconfiguration can rename them. The old names become the keys used to find
               // pasted connections.
               List<string> prevConnectorIDs = new List<string>();
               prevConnectorIDs.AddRange(e.Shape.Connectors.Select(c => c.Name));
               // Takes the property's runtime enum type, so Enum.Parse below produces a value of
               // the same type that is assigned back.
               Type enumtype = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();

               (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
               (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

               // A high byte of 0xFF marks a comment. It gets fixed text and TypeKey and claims no
               // hardware block.
               if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0xFF00) //its a comment
               {
                   (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                   (e.Shape as BlockShape).TypeKey = "Comment";
               }
               else if (((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0100 &&
                        ((e.Shape as BlockShape).BlockID & 0xFF00) != 0 &&
                        ((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0B00)
               {
                    //Now get a free block and claim it
                    int myFreeBlock = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    // Claims the first free block of this type for this macro and configures the
                    // shape from it. This can change the shape's ID and connector names compared
                    // with the serialized source.
                    if (!ViewModel.NoFreeBlock(myFreeBlock, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(myFreeBlock, (e.Shape as BlockShape), (Decimal)M_ID);
               }
               else
               {
                   //For these blocks, they are unique so they dont need to be found in free blocks
                   
                   //If this is the input, we need to pull the descriptive text and also the input reference
                   (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                   (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                   (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(enumtype, e.SerializationInfo["InputSPN"].ToString());

                   // Marks this exact ID as used, since these block types are not taken from the
                   // free pool.
                   ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
               }
                
                //------------------
                //Do this block when pasting shape
                if (ViewModel.Pasting)
                {
                    //For each connector, put it in the mapping of old to new, including its port location (ie "B5")
                    //and the new pasted shape reference to which it belongs
                    for (int i = 0; i < prevConnectorIDs.Count; i++)
                    {
                        // Old and new connectors are paired by position, so the shape must keep
                        // the same connector order and at least as many connectors after
                        // reconfiguration. Dictionary.Add throws if an old name appears twice
                        // within one paste.
                        connectorMappings.Add(prevConnectorIDs[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }

        //When a new connection is completed, we highlight its line with a solid color (white) and then update the block
        //state tree and correspondly cause that line to turn from green (open connector) to blue (there is a connection)
        private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
        {
            // Decides whether a finished connection drag is accepted. Setting e.Handled cancels
            // the attach. An accepted link is drawn thicker and recorded through selectInput.
            bool seen_before = false;
            if ((e.ManipulationStatus == ManipulationStatus.Attaching) && (e.Connection.SourceConnectorResult != null) && (e.Connector != null))
            {
                // Only a connection with exactly two manipulation points reaches the checks below.
                // Anything else is cancelled.
                if (e.Connection.ManipulationPoints.Count == 2)
                {
                    string conn1 = e.Connection.SourceConnectorResult.Name;
                    string conn2 = e.Connector.Name;
                    // sender is cast to the concrete diagram type so that all of its existing
                    // connections can be searched.
                    Macro10DisplayDiagram d = (Macro10DisplayDiagram)sender;

                        // The first letter of each connector name decides its role. Uppercase and
                        // lowercase forms of the same letter are the two ends that may be joined.
                        string from_conn = conn1.Substring(0, 1);
                        string to_conn = conn2.Substring(0, 1);
                        // The numeric tails become the SPN and the selector once the input end is
                        // known.
                        int src = Int32.Parse(conn1.Substring(1));
                        int dst = Int32.Parse(conn2.Substring(1));


                        //if we have already seen this connection in one of our connectable blocks, say "NO" and clear out the connector arrows
                        SPN spn;
                        // Both values are set only in the branch where the two connector letters
                        // match ignoring case.
                        InputBlockSelect blockAndIndex;
                        // An "A" connector may hold only one connection. If any existing
                        // connection already starts or ends at the same name, the new one is
                        // rejected.
                        if (from_conn == "A")
                        {
                            foreach (Telerik.Windows.Diagrams.Core.IConnection cur_conn in d.Connections)
                            {
                                 //if either, then set to blank and force to say no
                                if (conn1 == cur_conn.SourceConnectorPosition || conn1 == cur_conn.TargetConnectorPosition)
                                {
                                    seen_before = true;
                                }
                            }
                        }
                        else if (to_conn == "A")
                        {
                            // The same single-use rule for "A", checked when "A" is the target
                            // end.
                            foreach (Telerik.Windows.Diagrams.Core.IConnection cur_conn in d.Connections)
                            {
                                 //if either, then set to blank and force to say no
                                if (conn2 == cur_conn.SourceConnectorPosition || conn2 == cur_conn.TargetConnectorPosition)
                                {
                                    seen_before = true;
                                }
                            }
                        }

                        // Rejection for a second connection on an "A" connector.
                        if (seen_before)
                        {
                            e.Handled = true;
                        }
                        else if (from_conn == to_conn)
                        {
                            //We dont want people to use connector for input -> input, or output -> output
                            e.Handled = true;
                        }
                        else if (from_conn.ToUpper() == to_conn.ToUpper()) //for example between B and b both are allowed
                        {
                            //We need to see which index is for the input and which is for the output
                            if (Char.IsLower(from_conn[0])) //if first is an input
                            {
                                // Input first: the destination number is the SPN and the source
                                // number is the selector.
                                spn = (SPN)dst;
                                blockAndIndex = (InputBlockSelect)src;
                            }
                            else //first was an output
                            {
                                // Output first: the numbers are used the other way round.
                                spn = (SPN)src;
                                blockAndIndex = (InputBlockSelect)dst;
                            }
                                //Now check if our output references our own outputsieither directly or indirectly.  
                            //If so, cancel the right now since we dont want looping references
                            if (is_it_a_loop(blockAndIndex, spn))
                                e.Handled = true;
                            else
                            {
                                (e.Connection as RadDiagramConnection).StrokeThickness = 2;
                                // Records the link in the view model only after the loop check has
                                // passed.
                                ViewModel.selectInput(spn, blockAndIndex);
                            }

                        }
                        else
                        {
                            // Letters that differ even ignoring case cannot be wired together.
                            e.Handled = true;
                        }
                }
                else
                {
                    //Cancel the connector.  This was not an intended connector, wiring of blocks onto a line, etc.  
                    e.Handled = true;
                }
            }
            else if (e.ManipulationStatus == ManipulationStatus.Detaching || e.ManipulationStatus == ManipulationStatus.Moved)
            {
                // Moving or detaching an existing connection end is always cancelled, so wiring
                // changes only through a fresh attach.
                e.Handled = true;
            }
            else
            {
                //Error
                e.Handled = true;
            }
        }

        //When a new connection is drawn, we need to see if it will stem a recursive loop (nest block output
        //referring to first block input (or recursively to second input, and so on).
        private bool is_it_a_loop(InputBlockSelect select,  SPN spn)
        {
            // Becomes true as soon as spn is found on the chain.
            bool recursive_at_first = false;

            InputBlockSelect cur_select = select;
            // The low byte is the instance index within the block type.
            int cur_index = (ushort)cur_select & 0xFF;
            // The high byte is used as the index into every ToolboxGallery table.
            int cur_spreadsheet = ((ushort)cur_select & 0xFF00) >> 8;
            // Holds the SPN most recently read. It stays 0 if the chain walk below never runs.
            SPN original_spn = 0;

            //If this selector is an input block, and there is correct recursive referenceing
            if (cur_select != InputBlockSelect.NotUsed)
            {
                // Two connectors means one input and one output. Such blocks are walked through in
                // the loop below.
                uint myNumConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[cur_spreadsheet];

               //See whether we are a select block, need to keep checking our references until we find an io block or we come back to where we started
                if (myNumConnectors == 2 && ((cur_select & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1))
                {
                    // Each pass reads the current block's input selector and moves to the block it
                    // names. The walk stops on an unused input, a LoopbackBlock1 block, a block
                    // with a different connector count, or when the SPN just read equals spn.
                    do
                    {
                        // The stride BlockNumParams[type] steps over the parameters of earlier
                        // instances of the same type.
                        original_spn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[cur_spreadsheet] + cur_index * ViewModel.ToolboxGallery.BlockNumParams[cur_spreadsheet]);
                        // The value stored at that SPN is itself a selector, which names the next
                        // block up the chain.
                        cur_select = (InputBlockSelect)(int)ViewModel.GetValueFromSPN(original_spn);

                        //then check recursively again.  if we reach a block that is not 
                        //a loopback block (meaning it could be a relattive or absolute block ... regardless)
                        cur_spreadsheet = ((ushort)cur_select & 0xFF00) >> 8;
                        // The next selector is split into type and instance in the same way as the
                        // starting one.
                        cur_index = (ushort)cur_select & 0xFF;
                        if (cur_select != InputBlockSelect.NotUsed)
                            myNumConnectors = ViewModel.ToolboxGallery.BlockNumConnectors[cur_spreadsheet];
                        else
                            myNumConnectors = 0;


                    } while ((cur_select != 0)&& ((cur_select & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1) && (original_spn != spn) && (myNumConnectors == 2));

                }//end if select type

                //If we come back to where we started (and all our connect blocks were select types, return true for recursive)
                recursive_at_first = (original_spn == spn);

                //otherwise if it is an IO block, but had multiple ins or outs, search for any reference loop contained within it that reference us
                uint myCout = myNumConnectors;
                // Runs only when the walk ended on a block with more than two connectors. Each of
                // its input slots is then checked, both as a direct match and by following it
                // recursively.
                if (!recursive_at_first && (myCout > 2)) //IO Type Data Blocks
                {
                    // The first input slot of this block. The remaining slots follow at
                    // consecutive SPNs.
                    original_spn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[cur_spreadsheet] + cur_index * ViewModel.ToolboxGallery.BlockNumParams[cur_spreadsheet]);
                    // Checks myCout - 1 slots. For example, 4 connectors give slots original_spn,
                    // +1 and +2. The loop stops early once a loop is found.
                    for (uint cb = 0; cb < (myCout-1) && !recursive_at_first; cb++)
                    {
                        //Find old de-referenced spndescription, get blockname, then use its inBlockSPN to get reference, then pass that as block to this function
                        cur_select = (InputBlockSelect)(int)ViewModel.GetValueFromSPN((SPN)((uint)original_spn+cb));

                        // A direct hit: one of this block's input slots is the SPN being wired.
                        recursive_at_first = (((uint)original_spn + cb) == (uint)spn); //Output is referring to us (or loops back to our input)
                        if (!recursive_at_first)
                            recursive_at_first = is_it_a_loop(cur_select, spn);
                    }
                }
            }//end if not not-used block (might be outputblock or some other type on input to comware against us)

            // False when the chain ends without reaching spn, including when select is NotUsed.
            return recursive_at_first;
        }//end is-it-a-loop


        //When the user gets a pop up box over a connector this function gets called.  
        //We are going to allow it only on connectors (and block shapes, but not line type)
        private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            //Take the first item in the context menu and see if its a connector.  
            IDiagramItem diagramItem = e.ContextItems.First();
            // Blocks the settings popup for connections, for selections of more than one item, and
            // for MacroConnShape items.
            if ((diagramItem is RadDiagramConnection) || (e.ContextItems.Count() > 1) || (diagramItem is MacroConnShape))
            {
                e.Handled = true;
            }
            else if (diagramItem is BlockShape)
            {
                // TypeKey is matched by substring below and the first matching branch wins. A key
                // containing "Input" is therefore sized as an input even if it also contains
                // "Output".
                string blockType = (diagramItem as BlockShape).TypeKey;
                //We need to modify the size of the popup tab displayed based on the block size
                ViewModel.ColorVisibility = Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                ViewModel.TextEntryVisibility = Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = Visibility.Visible;
                // The settings tab is selected by default. Only the branches below that hide it
                // select the text entry tab instead.
                ViewModel.SettingsSelected = true;

                if (blockType != null)
                {
                    if (blockType.IndexOf("Input") != -1 || blockType.IndexOf("Timer") != -1)
                    {
                        //Multiple spreadsheets, timer being one of them
                        settingsPane.SettingsPaneViewHeight = 175;
                        // Input and Timer blocks share a 400 x 175 pane.
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if (blockType.IndexOf("CANRx") != -1 || blockType.IndexOf("CANTx") != -1) 
                    {
                        //Multiple spreadsheets, J1939 Rx block being one of them
                        if ((diagramItem as BlockShape).BlockName.IndexOf("J1939 Rx") != -1)
                            settingsPane.SettingsPaneViewHeight = 300; //Extra height for J1939 Rx Block Only
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                        // CAN blocks are 375 wide. Only names containing "J1939 Rx" get height
                        // 300; the others get 250.
                        settingsPane.SettingsPaneViewWidth = 375;
                    }
                    else if (blockType.IndexOf("Monitor") != -1 || blockType.IndexOf("Feedback") != -1 || 
                             blockType.IndexOf("Latch") != -1 || blockType.IndexOf("Loop") != -1 || 
                             blockType.IndexOf("Select") != -1 || blockType.IndexOf("Boolean") != -1 || 
                             blockType.IndexOf("Compare") != -1 || (diagramItem as BlockShape).BlockName.IndexOf("LED") != -1)
                    {
                        // These simple blocks have no settings tab, so the popup opens on text
                        // entry.
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (blockType.IndexOf("PID") != -1) 
                    {
                        //Multiple spreadsheets, config, and another one for InternalOffset.
                        if ((diagramItem as BlockShape).BlockName.IndexOf("Custom") != -1)
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;
                        // PID blocks whose name contains "Custom" get height 255 and the others
                        // 150, all 260 wide.
                        settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if (blockType.IndexOf("Scale") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        // Scale gets the largest pane, 700 x 350.
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (blockType.IndexOf("Sequence") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        // Sequence blocks get a wide pane of 700 x 300.
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (blockType.IndexOf("Ramp") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        // Ramp blocks get 250 x 125.
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (blockType.IndexOf("Fault") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        // Fault blocks get 500 x 125.
                        settingsPane.SettingsPaneViewWidth = 500;
                    }
                    else if (blockType.IndexOf("Write") != -1 || blockType.IndexOf("Variable") != -1 ||
                             blockType.IndexOf("Constant") != -1 || blockType.IndexOf("Retain") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        // Write, Variable, Constant and Retain blocks share a 250 x 100 pane.
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (blockType.IndexOf("Math") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Math blocks other than Add, Multiply, Subtract and Power have no
                        // settings tab and open on text entry.
                        if ((diagramItem as BlockShape).BlockName.IndexOf("Add") == -1 &&
                            (diagramItem as BlockShape).BlockName.IndexOf("Multiply") == -1 &&
                            (diagramItem as BlockShape).BlockName.IndexOf("Subtract") == -1 &&
                            (diagramItem as BlockShape).BlockName.IndexOf("Power") == -1)
                        {
                            ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if (blockType.IndexOf("Output") != -1)
                    {
                        // An Output TypeKey containing "5" gets height 165; the others get 220,
                        // all 340 wide.
                        if (blockType.IndexOf("5") == -1)
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (blockType.IndexOf("Comment") != -1)
                    {
                        // Comments show only the color tab: settings and text entry are both
                        // hidden.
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

        //This function is called also during the copy/paste function calls, so you need to make sure you know
        //what is going on when doing the copy/paste event handling routines.
        //One thing to keep in mind, this function gets called multiple parts of the diagram copy/paste event
        void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            if (!ViewModel.DrawingDiagram)
            {
                //The item has changed so we can just set our general purpose X/Y snap variables here
                foreach (object t in e.NewItems)
                {
                    var pasteTarget = t;
                    if (pasteTarget is BlockShape)
                    {
                        int xSnap = (sender as Macro10DisplayDiagram).SnapX;
                        int ySnap = (sender as Macro10DisplayDiagram).SnapY;
                        // Rounds to the nearest grid line. For example, with SnapX 40 and X 117:
                        // 117 / 40 + 0.5 = 3.425, truncated to 3, which gives 120. Because the int
                        // cast truncates toward zero, negative positions round toward zero.
                        int temp = (int)((pasteTarget as BlockShape).X / xSnap + 0.5);
                        temp *= xSnap;
                        (pasteTarget as BlockShape).X = (double)temp;
                        temp = (int)((pasteTarget as BlockShape).Y / ySnap + 0.5);
                        temp *= ySnap;
                        (pasteTarget as BlockShape).Y = (double)temp;

                        //Hack for now to ensure bigger blocks land on top of smaller blocks
                        if ((pasteTarget as BlockShape).BlockName == "Comment ")
                        {
                            // Comments are sent to the back so other blocks draw over them. The
                            // name must equal "Comment " exactly, including the trailing space.
                            List<BlockShape> myDiagramSendToBackList = new List<BlockShape>();
                            myDiagramSendToBackList.Add(pasteTarget as BlockShape);
                            diagram.SendToBack(myDiagramSendToBackList, true);
                        }
                    }
                }
                foreach (object shape in e.OldItems)
                {
                    //Now free connector and blocks if we had those
                    if (shape is RadDiagramConnection)
                    {
                        RadDiagramConnection tempRemovePtr = (shape as RadDiagramConnection);
                        // Empty positions are skipped before Substring is called. Only an "A" end
                        // clears a selection.
                        if (tempRemovePtr.SourceConnectorPosition != "")
                        {
                            if (tempRemovePtr.SourceConnectorPosition.Substring(0, 1) == "A")
                            {
                                // The number after "A" is the SPN that was wired. For example,
                                // "A12" resets SPN 12 to NotUsed.
                                SPN src = (SPN)Int32.Parse(tempRemovePtr.SourceConnectorPosition.Substring(1));
                                ViewModel.selectInput(src, InputBlockSelect.NotUsed);
                            }

                        }
                        if (tempRemovePtr.TargetConnectorPosition != "")
                        {
                            if (tempRemovePtr.TargetConnectorPosition.Substring(0, 1) == "A")
                            {
                                // Same reset for an "A" connector at the target end.
                                SPN src = (SPN)Int32.Parse(tempRemovePtr.TargetConnectorPosition.Substring(1));
                                ViewModel.selectInput(src, InputBlockSelect.NotUsed);
                            }
                        }
                    }
                    if (shape is BlockShape)
                    {
                        // Only the exact ID 0xFF00 is kept out of SetFreeBlock here.
                        if ((shape as BlockShape).BlockID != 0xFF00)
                            ViewModel.SetFreeBlock((shape as BlockShape).BlockID);
                    }
                }
            }

            // The action is compared by its name. Anything other than "Add" or "Remove" falls
            // through to the final else, which treats it as a clear.
            if ((e.Action).ToString() == "Add")
            {
                foreach (object t in e.NewItems)
                {
                    var pasteTarget = t;
                    if (pasteTarget is BlockShape)
                    {
                        // Memory is recalculated for each added block, so pasting several blocks
                        // updates the bar once per block.
                        ViewModel.MemoryBarUpdate((pasteTarget as BlockShape).BlockID);

                        //Add the description of this block internally to our master list
                        //Only apply to those blocks that had a description
                        if ((pasteTarget as BlockShape).TypeKey.IndexOf("Retain") != -1 ||
                            (pasteTarget as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                            (pasteTarget as BlockShape).TypeKey.IndexOf("Input") != -1 ||
                            (pasteTarget as BlockShape).TypeKey.IndexOf("Output") != -1)
                        {
                            // Only Retain, Monitor, Input and Output blocks carry a description.
                            // The Remove branch removes it using the same four substrings.
                            ViewModel.AddSTBlock((pasteTarget as BlockShape).BlockID, (pasteTarget as BlockShape).CustomText);
                        }

                        // The block is still added when the limit is passed. The user only gets a
                        // warning, once for each block added over the limit.
                        if (ViewModel.MemUsage > 100.0)
                            System.Windows.MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);


                    }
                }
            }
            else if ((e.Action).ToString() == "Remove")
            {
                foreach (object shape in e.OldItems)
                {
                    if (shape is BlockShape)
                    {
                        // ID 0xFF00 is neither freed nor counted against memory.
                        if ((shape as BlockShape).BlockID != 0xFF00)
                        {
                            // The block ID goes back to the pool so a later add or paste can claim
                            // it again.
                            ViewModel.SetFreeBlock((shape as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((shape as BlockShape).BlockID);

                            // Removal uses the same four TypeKey substrings as the Add branch, so
                            // descriptions are added and removed for the same blocks.
                            if ((shape as BlockShape).TypeKey.IndexOf("Retain") != -1 ||
                                (shape as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                                (shape as BlockShape).TypeKey.IndexOf("Input") != -1 ||
                                (shape as BlockShape).TypeKey.IndexOf("Output") != -1)
                            {
                                //remove the description for this block internally from our master list
                                ViewModel.RemoveSTBlock((shape as BlockShape).BlockID);
                            }
                        }
                    }
                }
            }
            else
            {
                //Its a clear all command so clear out all memory we have used, and own to 0
                ViewModel.MemoryUsage = 0.0;
                // After a clear, the bar is redrawn from the reset usage value.
                ViewModel.MemoryBarUpdate(0);
            }
        }


        //MOUSE SCOLL WHEEL SUPPORT FOR UP/DOWN, can be easily extended to left/right
        private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // sender is cast to the base RadDiagram, since Scroll is all that is needed.
            RadDiagram tempDiagramPtr = sender as RadDiagram;

            // Scrolls vertically by one fifth of the wheel delta, using integer division. For
            // example, a delta of 120 scrolls 24. With Ctrl held nothing happens here and zooming
            // is left to the diagram.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                tempDiagramPtr.Scroll(0, e.Delta / 5);

            //If control + wheel turned, it will always zoom.
        }


        /// <summary>
        /// Works with xDiagram_MouseWheel: the plain wheel scrolls, and only Ctrl plus the wheel
        /// lets the diagram's zoom through.
        /// </summary>
        private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
        {
            //Dont Zoom if control key is up, its rediculus to zoom in with a wheel up
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }


        /// <summary>
        /// Passes this screen's state to the shared ribbon view model when the screen is shown or
        /// hidden. The editor buttons collapse when it hides, while the print button only becomes
        /// Hidden and keeps its layout space.
        /// </summary>
        void Macro10Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RibbonTabViewModel ribbonTabViewModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            // e.NewValue is the boolean visibility state. Shown gives Visible, hidden gives
            // Collapsed.
            ribbonTabViewModel.MacroEditorButtonsVisibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            // Written on hide as well as on show, so hiding this screen still sets this macro's
            // index.
            ribbonTabViewModel.CurrentMacroIndex = M_ID;
            ribbonTabViewModel.PrintButtonVisibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Hidden;
            //Update the gridactive flag for this display diagram when made visible.
            ribbonTabViewModel.Display_diagram = diagram;
            // The same Dictionary instance is shared, so the ribbon view model sees every entry
            // added or cleared during a paste.
            ribbonTabViewModel.connectorMappings = connectorMappings;
            // Clears the selection when visibility changes so that no stale item stays selected.
            diagram.SelectedItem = null;
            // Empties the settings presenter so an old block's settings are not shown when the
            // screen appears again.
            if (diagram.SettingsContentPresenter != null)
                diagram.SettingsContentPresenter.Content = null;
        }
    }
}
