/*
 * Hosts the block-diagram editor and enforces its wiring rules. It registers copy, paste and print
 * commands on every DisplayDiagram, and it hooks shape serialization so that each BlockShape
 * carries its name and id, plus its type, text and input SPN for some id groups. On
 * deserialization it rebuilds those values and claims a block in the view model. Paste checks the
 * clipboard XML, strips the connections so the diagram recreates shapes only, and then reconnects
 * them through connectorMappings, which ShapeDeserialized fills only while ViewModel.Pasting is
 * set. Hand-drawn links are accepted only between a lower-case and an upper-case connector of the
 * same letter, and only when is_it_a_loop finds no cycle; ItemsChanged snaps shapes, frees blocks
 * and keeps memory use current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using System.Windows.Input;
using System.Windows.Threading;


namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    public partial class RadDiagramScreen : UserControl
    {
        /// <summary>
        /// Passed as the last argument to Copy_Block_Settings for every block copied by a paste.
        /// </summary>
        private const int M_ID = 0;  

         
        /// <summary>
        /// Filled by RadDiagram_ShapeDeserialized only while ViewModel.Pasting is true. The key is
        /// a connector name as the shape was deserialized, and the value holds that connector's
        /// name after the shape is configured, plus the shape itself. Diagram_Paste looks up saved
        /// connection ends here to rebuild links, then clears the dictionary; the same dictionary
        /// is handed to the ribbon view model whenever visibility changes.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings =
            new Dictionary<string, Tuple<string, BlockShape>>();

        public RadDiagramScreen()
        {
            // Assigned before InitializeComponent so that Telerik controls created from the markup
            // already see the custom localization manager.
            LocalizationManager.Manager = new CustomLocalizationManager();
            InitializeComponent();
            // These are static Telerik settings, so the 40-unit routing grid and zero container
            // margin apply to every diagram in the process, not just this one.
            DiagramConstants.RoutingGridSize = 40;
            DiagramConstants.ContainerMargin = 0;

            // The default serialization service is process-wide, so this hook runs for every
            // diagram item serialized anywhere, including during diagram.Copy.
            SerializationService.Default.ItemSerializing += Custom_ItemSerializing;

            // Class command bindings attach to the DisplayDiagram type, so every DisplayDiagram
            // instance routes Paste, Copy and Print to this screen's handlers.
            CommandBinding paste_diag = new CommandBinding(DiagramCommands.Paste,
                new ExecutedRoutedEventHandler(Diagram_Paste));
            CommandManager.RegisterClassCommandBinding(typeof(DisplayDiagram), paste_diag);

            CommandBinding copy_diag = new CommandBinding(DiagramCommands.Copy,
                new ExecutedRoutedEventHandler(Diagram_Copy)); 
            CommandManager.RegisterClassCommandBinding(typeof(DisplayDiagram), copy_diag);

            CommandBinding print_diag = new CommandBinding(DiagramExtensionCommands.Print,
                new ExecutedRoutedEventHandler(Diagram_Print));
            CommandManager.RegisterClassCommandBinding(typeof(DisplayDiagram), print_diag);

            // One A* router with AvoidShapes on serves both the normal and the free routing paths,
            // so every connection is routed around block shapes.
            AStarRouter router = new AStarRouter(diagram)
            {
                WallOptimization = false,
                AvoidShapes = true
            };

            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;

            // DataContext stays null until MEF sets ViewModel; anything that reads ViewModel
            // earlier casts null.
            DataContext = null;
        }

        /// <summary>
        /// The setter ignores the imported value and resolves the view model from the service
        /// locator, then makes it the DataContext so markup bindings see it.
        /// </summary>
        [Import]
        RadDiagramViewModel ViewModel
        {
            // Every read also calls MemoryBarUpdate(0), so each ViewModel access in the handlers
            // below refreshes the memory bar as a side effect.
            get
            {
                ((RadDiagramViewModel)DataContext).MemoryBarUpdate(0);
                return (RadDiagramViewModel)DataContext;
            }
            set
            {
                DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                ((RadDiagramViewModel)DataContext).MemoryBarUpdate(0);
            }
        }

        // Performed when the user selects Print within diagram's context menu.
        void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
        {
            // Prints the whole diagram with an empty title and a uniform 30-unit margin.
            diagram.Print(new RadDiagramPrintSettings(string.Empty, new Thickness(30), 300));
        }

        // Performed when the user selects Copy within diagram's context menu.
        void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied to a list first because changing IsSelected below alters
            // diagram.SelectedItems while it is being walked.
            List<object> objlist = diagram.SelectedItems.ToList();

            foreach (object obj in objlist)
            {
                // Block shapes whose AllowCopy is false are deselected, so they never reach the
                // clipboard; connections stay selected as they were.
                if (obj is BlockShape)
                {
                    ((obj as BlockShape) as RadDiagramItem).IsSelected = ((obj as BlockShape) as RadDiagramItem).AllowCopy;
                }
            }

            // When nothing copyable remains, the clipboard is emptied. A later paste then fails
            // XDocument.Parse and does nothing.
            if (diagram.SelectedItems.Count() == 0)
                Clipboard.Clear();
            else
                diagram.Copy();
        }

        // Performed when the user selects Paste within diagram's context menu.
        void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            // The original clipboard text is kept so the finally block below can put it back after
            // the connections have been stripped for pasting.
            var text = Clipboard.GetText();
            List<Tuple<string, string>> connectorlist = new List<Tuple<string, string>>();

            List<Tuple<ushort,ushort>> replacelist = new List<Tuple<ushort, ushort>>();

            // pastevalid is set only inside the shape loop, so clipboard XML with no BlockShape
            // elements leaves it false and nothing is pasted.
            bool pastevalid = false;
            try
            {
                XDocument doc = XDocument.Parse(text);
                // Only XML in the diagram's own serialized layout qualifies; any text that fails
                // to parse throws and is caught below as an invalid paste.
                IEnumerable<XElement> shapeElements = doc.XPathSelectElements("/RadDiagram/Shapes/BlockShape");
                foreach (XElement shape in shapeElements)
                {
                    pastevalid = true;
                    // MyID is written by SerializeBlockShape; a shape without it cannot be mapped
                    // to a free block, so the whole paste is refused.
                    var myID = shape.Attribute("MyID");
                    if (myID == null)
                    {
                        pastevalid = false;
                        break;
                    }

                    // The high byte of the id selects the block kind and the low byte its
                    // instance, as the masks and shifts below show.
                    ushort blockid = Convert.ToUInt16(myID.Value);
                    // FindFreeBlock returns -1 when no instance of this kind is free. The first
                    // shortage aborts the whole paste, so a partial paste never happens.
                    int freeblock = ViewModel.FindFreeBlock(blockid);
                    if (freeblock == -1)
                    {
                        pastevalid = false;
                        // blockid >> 8 is the high byte, used as the index into the toolbox's
                        // BlockNames to name the kind that ran out.
                        MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[blockid >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                    }

                    // The new id keeps the source's high byte and takes the free instance number
                    // as its low byte. For example, blockid 0x0305 with freeblock 2 gives 0x0300 +
                    // 2 = 0x0302.
                    InputBlockSelect index = (InputBlockSelect)(blockid & 0xFF00);
                    replacelist.Add(new Tuple<ushort, ushort>(blockid, (ushort)((ushort)index + (ushort)freeblock)));
                }

                if (pastevalid)
                {
                    // Each connection's end connector names are saved so that links can be rebuilt
                    // after the shapes exist and their connector names are known.
                    XElement[] connections = doc.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (connections.Any())
                    {
                        foreach (XElement item in connections)
                        {
                            string source = item.Attribute("SourceConnectorPosition").Value;
                            string target = item.Attribute("TargetConnectorPosition").Value;
                            connectorlist.Add(new Tuple<string, string>(source, target));
                        }

                        // Connections are removed from the XML and the stripped text is placed on
                        // the clipboard, so diagram.Paste creates shapes only. When there are no
                        // connections, the clipboard is left untouched.
                        doc.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        Clipboard.SetText(doc.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // A parse error, or a connection missing its SourceConnectorPosition or
                // TargetConnectorPosition attribute, also lands here, and the paste is dropped.
                pastevalid = false;
            }
            finally
            {
                // Every id found during the check is handed back through SetFreeBlock whether or
                // not the paste goes ahead. The pasted shapes claim their blocks again when they
                // are deserialized inside diagram.Paste.
                foreach (Tuple<ushort, ushort> item in replacelist)
                {
                    ViewModel.SetFreeBlock(item.Item2);
                }
            }

            if (pastevalid)
            {
                try
                {
                    // Pasting must be true before diagram.Paste so that
                    // RadDiagram_ShapeDeserialized records each new shape's connectors in
                    // connectorMappings.
                    ViewModel.Pasting = true;
                    diagram.Paste();

                    foreach (Tuple<string,string> item in connectorlist)
                    {
                        // A saved connection is rebuilt only when both ends were recorded during
                        // deserialization; links to shapes that were not pasted are dropped.
                        if (connectorMappings.ContainsKey(item.Item1) && connectorMappings.ContainsKey(item.Item2))
                        {
                            Tuple<string, BlockShape> source = connectorMappings[item.Item1];
                            Tuple<string, BlockShape> target = connectorMappings[item.Item2];

                            string in_key = source.Item1;
                            string out_key = target.Item1;


                            // The new connection joins the pasted shapes at the mapped connector
                            // names, which may differ from the names saved in the clipboard XML.
                            IConnection conn = diagram.AddConnection(source.Item2, target.Item2, in_key, out_key, false);

                            // Connector names are one letter followed by a number, and the
                            // lower-case end supplies the input select. For example, in_key "b12"
                            // and out_key "B7" give spn 7 and select 12, which is the same rule
                            // diagram_ConnectionManipulationCompleted applies to hand-drawn links.
                            string s1 = in_key.Substring(0, 1);
                            string s2 = out_key.Substring(0, 1);
                            int sourceNumber = int.Parse(in_key.Substring(1));
                            int targetNumber = int.Parse(out_key.Substring(1));
                            SPN spn;
                            InputBlockSelect select;
                            if (Char.IsLower(s1[0]))
                            {
                                spn = (SPN)targetNumber;
                                select = (InputBlockSelect)sourceNumber;
                            }
                            else
                            {
                                spn = (SPN)sourceNumber;
                                select = (InputBlockSelect)targetNumber;
                            }

                            (conn as RadDiagramConnection).StrokeThickness = 2;
                            // The view model records that this SPN now takes its input from the
                            // given select, and the thicker stroke matches links drawn by hand.
                            ViewModel.selectInput(spn, select);
                        }
                    }

                    // Settings are copied from each source block to the id computed for its copy
                    // in the check above.
                    foreach (Tuple<ushort, ushort> item in replacelist)
                    {
                        ViewModel.Copy_Block_Settings(item.Item1, item.Item2, M_ID);
                    }
                }
                finally
                {
                    // The finally block runs even if reconnection throws. It restores the full
                    // copied text, including connections, so pasting again sees the original
                    // clipboard, and it clears the mappings and Pasting so later deserialization
                    // records nothing.
                    Clipboard.SetText(text);
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }
        }

        /// <summary>
        /// MyName and MyID are always written. Only ids whose high byte is 0x01, 0x00 or 0x0B also
        /// store type, text and input SPN, because RadDiagram_ShapeDeserialized restores exactly
        /// those groups from the stored values instead of reconfiguring them.
        /// </summary>
        private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
        {
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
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
        /// Runs for every serialized diagram item; items that are not BlockShapes pass through
        /// unchanged.
        /// </summary>
        private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
        {
            BlockShape shape = e.Entity as BlockShape;
            if (shape != null)
            {
                SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        /// <summary>
        /// If the global ItemSerializing hook has already written MyName, this returns without
        /// writing, so the block's fields are not written twice.
        /// </summary>
        private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape shape = e.Shape as BlockShape;
            if (shape != null)
            {
                object serInfo = e.SerializationInfo["MyName"];
                if (serInfo == null)
                {
                    SerializeBlockShape(shape, e.SerializationInfo);
                }
            }
        }

        /// <summary>
        /// Rebuilds a BlockShape from its serialized values. Ids with high byte 0xFF become
        /// comments, the groups 0x01, 0x00 and 0x0B get their stored type, text and SPN back and
        /// are marked used, and every other block is configured afresh on a free block.
        /// </summary>
        private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
        {
            BlockShape shape = e.Shape as BlockShape;
            if (shape != null)
            {
                // Connector names are captured before the id is applied and the shape is
                // reconfigured. This lets the mapping below pair each name as deserialized with
                // the name the shape ends up with.
                List<string> connKeys = new List<string>();
                connKeys.AddRange(e.Shape.Connectors.Select(c => c.Name));

                // The enum type is taken from the property's current value, so Enum.Parse below
                // converts the stored InputSPN text into that same type.
                Type itemType = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();
                
                (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
                (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

                // The mask means any id with high byte 0xFF is treated as a comment, and it gets
                // fixed default text and the "Comment" type key.
                if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0xFF00)
                {
                    (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as BlockShape).TypeKey = "Comment";
                }
                else if ((((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0100) &
                    (((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0000) &
                    (((e.Shape as BlockShape).BlockID & 0xFF00) != 0x0B00))
                {
                    // The block is configured on the free instance FindFreeBlock returns for this
                    // id, with 0 as the last argument.
                    int freeblock = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    if (!ViewModel.NoFreeBlock(freeblock, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(freeblock, (BlockShape)e.Shape, 0);
                }
                else
                {
                    (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                    (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(itemType, e.SerializationInfo["InputSPN"].ToString());

                    // These groups keep the id they were saved with, and that id is marked as used
                    // in the view model.
                    ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
                }

                // Connectors are paired by position: the i-th name captured above maps to the i-th
                // connector's current name.
                if (ViewModel.Pasting)
                {
                    for (int i = 0; i < connKeys.Count; i++)
                    {
                        connectorMappings.Add(connKeys[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }

        // Performed when any line is drawn onto the diagram.    
        private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
        {
            // my_flag is set when an "A" connector on one end already has a connection, which
            // rejects the new link.
            bool my_flag = false;

            // Setting e.Handled rejects the manipulation. Only an attach that has both a source
            // and a target connector can get past this handler unhandled.
            if ((e.ManipulationStatus == ManipulationStatus.Attaching) &&
                (e.Connection.SourceConnectorResult != null) &&
                (e.Connector != null))
            {

                // Exactly two manipulation points means the link runs straight from start to end;
                // any other link is rejected.
                if (e.Connection.ManipulationPoints.Count == 2)
                {
                    string s1 = e.Connection.SourceConnectorResult.Name;
                    string s2 = e.Connector.Name;
                    DisplayDiagram disp_diag = (DisplayDiagram)sender;

                    // Names are split into their leading letter and the number after it. A name
                    // with a non-numeric tail makes int.Parse throw here.
                    string str1 = s1.Substring(0, 1);
                    string str2 = s2.Substring(0, 1);
                    int sourceNumber = int.Parse(s1.Substring(1));
                    int targetNumber = int.Parse(s2.Substring(1));

                    // Test for point already linked.
                    if (str1 == "A")
                    {
                        // Only upper-case "A" connectors are limited to one link. The scan looks
                        // for the name at either end of every existing connection; a lower-case
                        // "a" is never checked.
                        foreach (IConnection item in disp_diag.Connections)
                        {
                            if ((s1 == item.SourceConnectorPosition) || (s1 == item.TargetConnectorPosition))
                            {
                                my_flag = true;
                            }
                        }
                    }
                    else if (str2 == "A")
                    {
                        foreach (IConnection item in disp_diag.Connections)
                        {
                            if ((s2 == item.SourceConnectorPosition) || (s2 == item.TargetConnectorPosition))
                            {
                                my_flag = true;
                            }
                        }
                    }

                    // Testing of valid Data Connection.
                    if (my_flag)
                    {
                        // A link to an already-linked "A" connector is refused, whichever other
                        // connector it targets.
                        e.Handled = true;
                    }
                    else if (str1 == str2)
                    {
                        // The same letter in the same case, such as "b" to "b", is refused; valid
                        // links need one lower-case and one upper-case end.
                        e.Handled = true;
                    }
                    else if (str1.ToUpper() == str2.ToUpper())
                    {
                        // Matching letters with different case, such as "c5" to "C20", are valid.
                        // The lower-case end's number is the select, so this gives spn 20 and
                        // select 5, whichever end the drag started from.
                        SPN spn;
                        InputBlockSelect select;
                        if (Char.IsLower(str1[0]))
                        {
                            spn = (SPN)targetNumber;
                            select = (InputBlockSelect)sourceNumber;
                        }
                        else
                        {
                            spn = (SPN)sourceNumber;
                            select = (InputBlockSelect)targetNumber;
                        }
                       
                        // The link is accepted only when following the existing inputs back from
                        // select never reaches spn. Otherwise it would close a cycle.
                        if (is_it_a_loop(select, spn))
                            e.Handled = true;
                        else
                        {
                            (e.Connection as RadDiagramConnection).StrokeThickness = 2;
                            ViewModel.selectInput(spn, select);
                        }
                    }
                    else
                    {
                        // Different letters, such as "b" to "C", are refused.
                        e.Handled = true;
                    }
                }
                else
                {
                    // Links with extra routing points are refused.
                    e.Handled = true;
                }
            }
            else if ((e.ManipulationStatus == ManipulationStatus.Detaching) ||
                (e.ManipulationStatus == ManipulationStatus.Moved))
            {
                // All other statuses, Detaching and Moved included, are handled, so the only
                // link accepted is the one selectInput has already recorded.
                e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true when wiring select into spn would close a cycle. It walks back from the
        /// block select names through the SPNs that hold each block's input selects, comparing each
        /// with spn.
        /// </summary>
        bool is_it_a_loop(InputBlockSelect select, SPN spn)
        {
            bool ret_val = false;
            InputBlockSelect local_select = select;
            // The select packs a block index in its high byte and a parameter in its low byte;
            // these index the toolbox tables.
            int local_param = (ushort)local_select & 0xFF;
            int local_block = ((ushort)local_select >> 8) & 0xFF;
            SPN local_spn = (SPN)0;

            // NotUsed feeds from nothing, so it can never form a loop.
            if (local_select != InputBlockSelect.NotUsed)
            {
                // Blocks with two connectors form a chain that is followed iteratively below;
                // blocks with more are handled by recursion further down.
                uint local_num_connectors = ViewModel.ToolboxGallery.BlockNumConnectors[local_block];

                // Go back further if OP1 is using block's OP1.
                if ((local_num_connectors == 2) && ((local_select & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1))
                {
                    // The SPN holding a block's input select is BlockInSelSPN[block] + param *
                    // BlockNumParams[block]. For example, base 100, param 1 and 4 params per
                    // instance give SPN 104, and the value stored there names the next block back.
                    do
                    {
                        local_spn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[local_block]
                            + (local_param * ViewModel.ToolboxGallery.BlockNumParams[local_block]));
                        local_select = (InputBlockSelect)ViewModel.GetValueFromSPN(local_spn);

                        local_block = ((ushort)local_select >> 8) & 0xFF;
                        local_param = (ushort)local_select & 0xFF;
                        if (local_select != InputBlockSelect.NotUsed)
                            local_num_connectors = ViewModel.ToolboxGallery.BlockNumConnectors[local_block];
                        else
                            local_num_connectors = 0;
                    } while ((local_select != 0) && ((local_select & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1)
                            && (local_spn != spn) && (local_num_connectors == 2));
                }

                // This is true only when the chain walk reached spn. If the first block was not a
                // two-connector block, local_spn is still 0 here.
                ret_val = (local_spn == spn);

                if (!ret_val)
                {
                    // For a block with n connectors, the first n - 1 consecutive SPNs from its
                    // base are its input selects. Each one is compared with spn and then followed
                    // back recursively until a match is found.
                    if (local_num_connectors > 2)
                    {
                        local_spn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[local_block]
                            + (local_param * ViewModel.ToolboxGallery.BlockNumParams[local_block]));
                        for (uint i = 0; (i < local_num_connectors - 1) && (!ret_val); i++)
                        {
                            local_select = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)local_spn + i));

                            ret_val = ((uint)local_spn + i == (uint)spn);
                            // check further back
                            if (!ret_val)
                                ret_val = is_it_a_loop(local_select, spn);
                        }
                    }

                }
            }
            return ret_val;
        }
 
        // Performed before the diagram context menu is shown.
       private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
        {
            // Runs before the context content opens. It decides whether the settings pane shows,
            // and for a single block it sets the pane's size and its tabs.
            IDiagramItem ditem_id = e.ContextItems.First();

            // Connections and multi-item selections get no additional content.
            if (ditem_id is RadDiagramConnection || e.ContextItems.Count() > 1)
            {
                e.Handled = true;
            }
            else if (ditem_id is BlockShape)
            {
                string block_type = (ditem_id as BlockShape).TypeKey;

                // Defaults for every block: the settings tab is visible and selected, text entry
                // is visible, and the colour tab is hidden. Some branches below change these.
                ViewModel.ColorVisibility = System.Windows.Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                ViewModel.TextEntryVisibility = System.Windows.Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = System.Windows.Visibility.Visible;
                ViewModel.SettingsSelected = true;

                // A block with no TypeKey keeps these defaults and the pane's previous size.
                if (block_type != null)
                {
                    // The type key is matched by substring in a fixed order, so a key that
                    // contains two of the names takes the earlier branch.
                    if ((block_type.IndexOf("Input") != -1) || (block_type.IndexOf("Timer") != -1))
                    {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    }
                    else if ((block_type.IndexOf("CANRx") != -1) || (block_type.IndexOf("CANTx") != -1))
                    {
                        // Blocks whose name contains "J1939 Rx" get a taller pane (300) than other
                        // CAN blocks (250).
                        if (((ditem_id as BlockShape).BlockName.IndexOf("J1939 Rx") != -1))
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                        settingsPane.SettingsPaneViewWidth = 375;
                    }
                    else if ((block_type.IndexOf("Monitor") != -1) || (block_type.IndexOf("Feedback") != -1) || (block_type.IndexOf("Latch") != -1)
                        || (block_type.IndexOf("Loop") != -1) || (block_type.IndexOf("Select") != -1) || (block_type.IndexOf("Boolean") != -1)
                        || (block_type.IndexOf("Compare") != -1) || ((ditem_id as BlockShape).BlockName.IndexOf("LED") != -1))
                    {
                        // These kinds have no settings tab; the pane opens small, on text entry.
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    }
                    else if (block_type.IndexOf("PID") != -1)
                    {
                        // PID blocks with "Custom" in their name need 255 in height, other PID
                        // blocks 150.
                        if ((ditem_id as BlockShape).BlockName.IndexOf("Custom") != -1)
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;

                        settingsPane.SettingsPaneViewWidth = 260;
                    }
                    else if (block_type.IndexOf("Scale") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (block_type.IndexOf("Sequence") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    }
                    else if (block_type.IndexOf("Ramp") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (block_type.IndexOf("Fault") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;                       
                    }
                    else if ((block_type.IndexOf("Write") != -1) || (block_type.IndexOf("Variable") != -1)
                        || (block_type.IndexOf("Constant") != -1) || (block_type.IndexOf("Retain") != -1))
                    {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    }
                    else if (block_type.IndexOf("Math") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Math blocks other than Add, Multiply, Subtract and Power have no
                        // settings, so they open on text entry.
                        if (((ditem_id as BlockShape).BlockName.IndexOf("Add") == -1) &&
                            ((ditem_id as BlockShape).BlockName.IndexOf("Multiply") == -1) &&
                            ((ditem_id as BlockShape).BlockName.IndexOf("Subtract") == -1) &&
                            ((ditem_id as BlockShape).BlockName.IndexOf("Power") == -1))
                        {
                            ViewModel.SettingsTabVisibility = System.Windows.Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    }
                    else if (block_type.IndexOf("Macro") != -1)
                    {
                        settingsPane.SettingsPaneViewHeight = 280;
                        settingsPane.SettingsPaneViewWidth = 300;
                    }
                    else if (block_type.IndexOf("Output") != -1)
                    {
                        // Output type keys without a "5" get 220 in height, those with one get
                        // 165.
                        if (block_type.IndexOf("5") == -1)
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    }
                    else if (block_type.IndexOf("Comment") != -1)
                    {
                        // Comment blocks hide both settings and text entry and open on the colour
                        // tab.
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

        // Performed when there is a change in the diagram's shapes & lines.
        private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            // While the view model is drawing a diagram itself, this block is skipped: its shapes
            // are neither snapped nor freed here.
            if (!ViewModel.DrawingDiagram)
            {
                foreach (object item in e.NewItems)
                {
                    if (item is BlockShape)
                    {
                        // Each new block is moved to the nearest snap point. For example, X = 117
                        // with SnapX = 20 gives (int)(5.85 + 0.5) = 6, which places it at 120.
                        int intSnapX = (sender as DisplayDiagram).SnapX;
                        int intSnapY = (sender as DisplayDiagram).SnapY;
                        int pos = (int)((((item as BlockShape).X) / intSnapX) + 0.5);
                         pos = (pos * intSnapX );
                        (item as BlockShape).X = pos;

                        pos = (int)((((item as BlockShape).Y) / intSnapY) + 0.5);
                        pos = (pos * intSnapY );
                        (item as BlockShape).Y = pos;

                        // The match needs the exact name "Comment " with the trailing space; such
                        // shapes are sent behind the others so they sit underneath the blocks.
                        if ((item as BlockShape).BlockName == "Comment ")
                        {
                            var items = new List<BlockShape>();
                            items.Add(item as BlockShape);
                            diagram.SendToBack(items, true);
                        }
                    }
                }

                // A removed block gives back its block id. Ids with high byte 0x13 also empty
                // another diagram first.
                foreach (object item in e.OldItems)
                {
                    if (item is BlockShape)
                    {
                        // The low byte 0 to 9 picks which of the ten M-diagram contents (M1 to
                        // M10) is emptied; any other low byte empties nothing.
                        if ((((item as BlockShape).BlockID & 0xFF00) == 0x1300))
                        {
                            // Must remove all connectioons and shapes.
                            switch ((item as BlockShape).BlockID & 0xFF)
                            {
                                case 0:
                                    {
                                        // Connections and block shapes are gathered first, because
                                        // removing them while walking diagram.Connections or
                                        // diagram.Shapes would change those collections during
                                        // enumeration.
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M1DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M1DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M1DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 1:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M2DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M2DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M2DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 2:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M3DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M3DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M3DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 3:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M4DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M4DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M4DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 4:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M5DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M5DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M5DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 5:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M6DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M6DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M6DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 6:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M7DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M7DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M7DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 7:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M8DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M8DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M8DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 8:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M9DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M9DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M9DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;

                                case 9:
                                    {
                                        List<object> list = new List<object>();
                                        foreach (IConnection conn in ViewModel.M10DiagramContent.diagram.Connections)
                                            list.Add(conn);
                                        foreach (IShape shape in ViewModel.M10DiagramContent.diagram.Shapes)
                                        {
                                            if (shape is BlockShape)
                                                list.Add(shape);
                                        }
                                        foreach (object item2 in list)
                                        {
                                            ViewModel.M10DiagramContent.diagram.Items.Remove(item2);
                                        }
                                    }
                                    break;
                            }
                        }

                        // The exact id 0xFF00 is never handed back; any other removed block is.
                        if ((item as BlockShape).BlockID != 0xFF00)
                        {
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                        }
                    }
                }


            }

            // The action is compared by its enum name. Add and Remove update memory use and the ST
            // block list even while DrawingDiagram is set.
            if (e.Action.ToString() == "Add")
            {
                foreach (object item in e.NewItems)
                {
                    if (item is BlockShape)
                    {
                        ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);

                        // Only type keys containing Retain, Monitor, Input or Output are
                        // registered with AddSTBlock, along with their custom text. The Remove
                        // branch below uses the same test to unregister them.
                        if (((item as BlockShape).TypeKey.IndexOf("Retain") != -1) ||
                            ((item as BlockShape).TypeKey.IndexOf("Monitor") != -1) ||
                            ((item as BlockShape).TypeKey.IndexOf("Input") != -1) ||
                            ((item as BlockShape).TypeKey.IndexOf("Output") != -1))
                        {
                            ViewModel.AddSTBlock((item as BlockShape).BlockID, (item as BlockShape).CustomText);
                        }

                        // The block stays on the diagram even when usage passes 100; the warning
                        // only tells the user to remove blocks before downloading.
                        if (ViewModel.MemUsage > 100.00)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else if (e.Action.ToString() == "Remove")
            {
                // Removal frees the block and refreshes the memory bar, except for the exact id
                // 0xFF00.
                foreach (object item in e.OldItems)
                {
                    if (item is BlockShape)
                    {
                        if (!((item as BlockShape).BlockID == 0xFF00))
                        {
                            ViewModel.SetFreeBlock((item as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((item as BlockShape).BlockID);

                            if (((item as BlockShape).TypeKey.IndexOf("Retain") != -1) ||
                                ((item as BlockShape).TypeKey.IndexOf("Monitor") != -1) ||
                                ((item as BlockShape).TypeKey.IndexOf("Input") != -1) ||
                                ((item as BlockShape).TypeKey.IndexOf("Output") != -1))
                            {
                                ViewModel.RemoveSTBlock((item as BlockShape).BlockID);
                            }
                        }
                    }
                }

            }
            else
            {
                // Any other action, such as a reset, sets memory usage to zero before refreshing
                // the bar.
                ViewModel.MemoryUsage = 0;
                ViewModel.MemoryBarUpdate(0);
            }
        }

        // | Performed When The Mouse is wheeled over the DIagram.
        private void xDiagram_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Without Ctrl, the wheel scrolls vertically by a fifth of its delta, so a standard
            // 120-unit notch scrolls 24.
            RadDiagram diag = sender as RadDiagram;
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                diag.Scroll(0, e.Delta / 5);
        }

        // | Performed when the Diagram is Zoomed in or Out.
        private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
        {
            // Handling the zoom when no Ctrl key is down cancels it. Together with the wheel
            // handler, this means a plain wheel scrolls and only Ctrl+wheel zooms.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }

        private void DisplayDiagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On every visibility change, the ribbon view model gets this screen's diagram and
            // connector mappings and has its macro index reset to 0. The print button shows only
            // while the screen is visible.
            RibbonTabViewModel display_diag_view_model;
            display_diag_view_model = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            
            display_diag_view_model.CurrentMacroIndex = 0;
            display_diag_view_model.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
            display_diag_view_model.Display_diagram = diagram;
            display_diag_view_model.connectorMappings = connectorMappings;
        }
    }
}
