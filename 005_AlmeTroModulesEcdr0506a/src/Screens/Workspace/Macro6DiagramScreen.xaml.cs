/*
 * Hosts the macro 6 block-diagram editor and keeps its blocks, wires and memory figures in step
 * with the shared RadDiagramViewModel. Copy and paste go through the clipboard as diagram XML:
 * paste first checks that enough free blocks exist, strips the wires, lets the diagram rebuild the
 * shapes, and then redraws the wires through connectorMappings, which ShapeDeserialized fills only
 * while ViewModel.Pasting is set. Connection drags are checked for endpoint type, reuse and loops
 * before the view model's input select is written. Item additions and removals return block IDs to
 * the pool and update the memory bar. Becoming visible hands this diagram and its mapping table to
 * the ribbon view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using System.Xml.Linq;
using System.Xml.XPath;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace {
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class Macro6DiagramScreen {
        public Macro6DiagramScreen() {

            // Set before InitializeComponent, so the localization manager is already in place when
            // the XAML controls are built.
            LocalizationManager.Manager = new CustomLocalizationManager();

            InitializeComponent();

            //This forces the lines to always start up/down
            DiagramConstants.RoutingGridSize = 40;
            DiagramConstants.ContainerMargin = 0;

            // SerializationService.Default is a static service, so this handler runs for every
            // diagram that serializes, not only this one; it acts only on BlockShape items.
            SerializationService.Default.ItemSerializing += new EventHandler<SerializationEventArgs<IDiagramItem>>(Custom_ItemSerializing);

            //Basic Copy/Paste/Print
            var pasteBinding = new CommandBinding(DiagramCommands.Paste, Diagram_Paste);
            // Class bindings apply to every Macro6DisplayDiagram and route the commands to this
            // instance's handlers. The Shared creation policy means MEF builds one screen, so each
            // binding is registered once.
            CommandManager.RegisterClassCommandBinding(typeof(Macro6DisplayDiagram), pasteBinding);
            var copyBinding = new CommandBinding(DiagramCommands.Copy, Diagram_Copy);
            CommandManager.RegisterClassCommandBinding(typeof(Macro6DisplayDiagram), copyBinding);
            var PrintBinding = new CommandBinding(DiagramExtensionCommands.Print, Diagram_Print);
            CommandManager.RegisterClassCommandBinding(typeof(Macro6DisplayDiagram), PrintBinding);

            //This forces all the lines to not seek same position on boxes
            var router = new AStarRouter(diagram)
            {
                WallOptimization = false,
                AvoidShapes = true,
            };
            // The same A* router serves both normal and free routing, so wires drawn by either
            // path avoid shapes in the same way.
            diagram.RoutingService.Router = router;
            diagram.RoutingService.FreeRouter = router;

            // The DataContext stays null until MEF sets the imported ViewModel property, and that
            // setter assigns it.
            DataContext = null;
        }

        /// <summary>
        /// The macro number this screen passes to the view model when configuring blocks and
        /// copying block settings.
        /// </summary>
        private const int M_ID = 6;

        [Import]
        RadDiagramViewModel ViewModel
        {
            // Each read also calls MemoryBarUpdate(0) on the current view model. A read before the
            // import has set the DataContext would dereference null.
            get
            {
                (DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
                return DataContext as RadDiagramViewModel;
            }
            set
            {
                // The imported value is not stored. The DataContext is resolved from the
                // ServiceLocator, so screen and ribbon share whatever instance the container
                // returns.
                DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
                (DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
            }
        }

        /// <summary>
        /// Maps each connector name found in the pasted XML to the name that connector has after
        /// the block is reconfigured, together with its new shape. It is filled during paste
        /// deserialization, read when wires are rebuilt and cleared after every paste. The same
        /// dictionary instance is shared with the ribbon view model.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

        //Extra Commands

        void Diagram_Print(Object sender, ExecutedRoutedEventArgs e) {
            diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
        }

        void Diagram_Copy(Object sender, ExecutedRoutedEventArgs e) {
            // Items whose AllowCopy is false are deselected, so only copyable blocks and connector
            // shapes reach diagram.Copy.
            var selected = diagram.SelectedItems.ToList();
            foreach (var shape in selected) {
                if (shape is BlockShape) {
                    (shape as BlockShape).IsSelected = (shape as BlockShape).AllowCopy;
                }
                if (shape is MacroConnShape) {
                    (shape as MacroConnShape).IsSelected = (shape as MacroConnShape).AllowCopy;
                }
            }
            // If nothing copyable is left, the clipboard is emptied, so a later paste has no XML
            // to parse and refuses.
            if (diagram.SelectedItems.Count() == 0)
                Clipboard.Clear();
            else
                diagram.Copy();
        }

        void Diagram_Paste(Object sender, ExecutedRoutedEventArgs e) {

            // The original clipboard text is kept so it can be put back after the stripped copy
            // has been pasted.
            var clipText = Clipboard.GetText();

            var connections = new List<Tuple<string, string>>();
            var rTGB = new List<Tuple<ushort, ushort>>();

            bool allowPaste = false;

            // Empty or non-XML clipboard text makes Parse throw. The catch turns that into a
            // refused paste.
            try {
                XDocument myXML = XDocument.Parse(clipText);

                // allowPaste becomes true only inside this loop, so clipboard XML with no
                // BlockShape elements is never pasted.
                var blocks = myXML.XPathSelectElements("/RadDiagram/Shapes/BlockShape");
                foreach (XElement block in blocks) {
                    allowPaste = true;
                    var blockID = block.Attribute("MyID");
                    if (blockID == null) {
                        allowPaste = false;
                        break;
                    }
                    // A block ID keeps the block type in its high byte and the block's index in
                    // its low byte. BlockNames is indexed by that high byte.
                    var blockShapeID = Convert.ToUInt16(blockID.Value);
                    // Checks for each copied block that a free block of the same type exists. One
                    // shortage refuses the whole paste.
                    var newID = ViewModel.FindFreeBlock(blockShapeID);
                    if (newID == -1) {
                        allowPaste = false;
                        MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[blockShapeID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                    }
                    var blockType = (InputBlockSelect)(blockShapeID & 0xff00);
                    // The pair holds the old and new IDs. For example, an ID of 0x0305 with 2
                    // returned by FindFreeBlock gives 0x0300 + 2 = 0x0302. Copy_Block_Settings
                    // later copies from Item1 to Item2, which assumes deserialization claims the
                    // same free IDs in the same order.
                    rTGB.Add(new Tuple<ushort, ushort>(blockShapeID, (ushort)((int)blockType + newID)));
                }
                if (allowPaste) {
                    var fromConnections = myXML.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (fromConnections.Any()) {
                        foreach (XElement fromConnection in fromConnections) {
                            // Connector positions are connector names. They are recorded before
                            // the wires are removed from the XML and are matched against
                            // connectorMappings after the paste.
                            var sourceConnectorPosition = fromConnection.Attribute("SourceConnectorPosition").Value;
                            var targetConnectorPosition = fromConnection.Attribute("TargetConnectorPosition").Value;
                            connections.Add(new Tuple<string, string>(sourceConnectorPosition, targetConnectorPosition));
                        }
                        //remove any connections as we won't know how to match them
                        myXML.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        // The clipboard temporarily holds the XML without wires, so diagram.Paste
                        // creates only shapes. The inner finally below puts the original text
                        // back.
                        Clipboard.SetText(myXML.ToString());
                    }
                }
            } catch (Exception) {
                allowPaste = false;
            } finally {
                // Each ID gathered during the check is passed back to SetFreeBlock whether or not
                // the check succeeded, before deserialization claims blocks for real.
                foreach (var item in rTGB) {
                    ViewModel.SetFreeBlock(item.Item2);
                }
            }

            if (allowPaste) {
                try {
                    // Pasting makes ShapeDeserialized record old-to-new connector names in
                    // connectorMappings while diagram.Paste rebuilds the shapes.
                    ViewModel.Pasting = true;
                    diagram.Paste();

                    foreach (var connection in connections) {
                        // A wire is rebuilt only when both of its ends belong to pasted shapes. A
                        // wire leading to an unpasted block is dropped.
                        if (connectorMappings.ContainsKey(connection.Item1) && connectorMappings.ContainsKey(connection.Item2)) {
                            var sourceConn = connectorMappings[connection.Item1];
                            var targetConn = connectorMappings[connection.Item2];

                            var sourceName = sourceConn.Item1;
                            var targetName = targetConn.Item1;
                            // The wire is drawn between the new shapes using the renamed
                            // connectors, without the checks that a drag would go through.
                            var newConn = diagram.AddConnection(sourceConn.Item2, targetConn.Item2, sourceName, targetName, false);

                            //Make sure that the input and output are backwards
                            var sourceType = sourceName.Substring(0, 1);
                            var targetType = targetName.Substring(0, 1);

                            var sourceNumber = Int32.Parse(sourceName.Substring(1));
                            var targetNumber = Int32.Parse(targetName.Substring(1));

                            SPN spn;
                            InputBlockSelect select;

                            // A connector name is a letter followed by a number. The lowercase
                            // end's number is the InputBlockSelect value and the uppercase end's
                            // number is the SPN. For example, source "a773" and target "A20" give
                            // spn 20 and select 773.
                            if (Char.IsLower(sourceType[0])) {
                                spn = (SPN)(uint)targetNumber;
                                select = (InputBlockSelect)sourceNumber;
                            } else {
                                spn = (SPN)(uint)sourceNumber;
                                select = (InputBlockSelect)targetNumber;
                            }
                            (newConn as RadDiagramConnection).StrokeThickness = 2;
                            // Records the rebuilt link in the view model, as a completed drag
                            // would.
                            ViewModel.selectInput(spn, select);
                        }
                    }
                    foreach (var item in rTGB) {
                        ViewModel.Copy_Block_Settings(item.Item1, item.Item2, M_ID);
                    }
                } finally {
                    // Runs even if Paste or the rebuild throws, so the original clipboard text, an
                    // empty mapping table and a cleared Pasting flag are always restored.
                    Clipboard.SetText(clipText);
                    connectorMappings.Clear();
                    ViewModel.Pasting = false;
                }
            }
        }

        /// <summary>
        /// MyName and MyID are always written. The type key, custom text and input SPN are written
        /// only for the high-byte types 0x00, 0x01 and 0x0B, which RadDiagram_ShapeDeserialized
        /// reads back in the same split.
        /// </summary>
        void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo) {
            serializationInfo["MyName"] = shape.BlockName.ToString();
            serializationInfo["MyID"] = shape.BlockID.ToString();
            if ((shape.BlockID & 0xff00) == 0x0100 || (shape.BlockID & 0xff00) == 0x0000 || (shape.BlockID & 0xff00) == 0x0b00) {
                serializationInfo["MyType"] = shape.TypeKey.ToString();
                serializationInfo["MyText"] = shape.CustomText.ToString();
                serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
            }
        }

        void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e) {
            var shape = e.Entity as BlockShape;
            if (shape != null) {
                SerializeBlockShape(shape, e.SerializationInfo);
            }
        }

        void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e) {
            BlockShape shape = e.Shape as BlockShape;
            if (shape != null) {
                // A missing MyName means Custom_ItemSerializing did not fill this info, so the
                // same fields are written here instead of a second time.
                if (e.SerializationInfo["MyName"] == null) {
                    SerializeBlockShape(shape, e.SerializationInfo);
                }
            }
        }

        /// <summary>
        /// Connector names are captured before the ID and configuration change, so they become the
        /// old-name keys of connectorMappings.
        /// </summary>
        void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e) {
            if ((e.Shape as BlockShape) != null) {
                var tags = new List<string>();
                tags.AddRange(e.Shape.Connectors.Select((IConnector c) => c.Name));
                // The runtime type of the current InBlockSelect_SPN value is the enum type that
                // Enum.Parse uses to restore the saved SPN text below.
                var type = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();
                (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
                (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);
                // Any ID whose high byte is 0xFF becomes a comment shape with default text, and it
                // claims no pool block.
                if (((e.Shape as BlockShape).BlockID & 0xff00) == 0xff00) {
                    (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
                    (e.Shape as BlockShape).TypeKey = "Comment";
                } else if (((e.Shape as BlockShape).BlockID & 0xff00) != 0x0100 &&
                              ((e.Shape as BlockShape).BlockID & 0xff00) != 0x0000 &&
                              ((e.Shape as BlockShape).BlockID & 0xff00) != 0x0b00) {
                    // Other types take a fresh free block and are reconfigured for this macro,
                    // which can rename their connectors. Those types serialize no MyType, MyText
                    // or InputSPN, so nothing of them is read back.
                    var freeBlock = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
                    if (!ViewModel.NoFreeBlock(freeBlock, (BlockShape)e.Shape, diagram))
                        ViewModel.ConfigureNewBlockShape(freeBlock, e.Shape as BlockShape, new decimal(M_ID));
                } else {
                    (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
                    (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
                    (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(type, e.SerializationInfo["InputSPN"].ToString());
                    // The 0x00, 0x01 and 0x0B types keep their saved ID and restore their saved
                    // fields. The ID is marked used instead of a new one being found.
                    ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
                }
                if (ViewModel.Pasting) {
                    for (int i = 0; i < tags.Count; i++) {
                        // Pairs each old connector name with the connector at the same index after
                        // configuration. Dictionary.Add throws if two pasted shapes share an old
                        // name.
                        connectorMappings.Add(tags[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
                    }
                }
            }
        }

        void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e) {
            var inputUsed = false;
            // Only a drop that attaches to a connector while a source connector exists is checked.
            // Every other status and result is marked handled, which cancels the change.
            if (e.ManipulationStatus == ManipulationStatus.Attaching && e.Connection.SourceConnectorResult != null && e.Connector != null) {
                // Only a two-point, unbent wire is accepted.
                if (e.Connection.ManipulationPoints.Count == 2) {
                    var sourceConn = (string)e.Connection.SourceConnectorResult.Name;
                    var targetConn = (string)e.Connector.Name;
                    var Diag = (Macro6DisplayDiagram)sender;
                    var sourceType = sourceConn.Substring(0, 1);
                    var targetType = targetConn.Substring(0, 1);

                    var sourceNumber = Int32.Parse((string)sourceConn.Substring(1));
                    var targetNumber = Int32.Parse((string)targetConn.Substring(1));

                    // An "A" endpoint already referenced by any existing connection refuses the
                    // drag, so each such connector takes one wire.
                    if (sourceType == "A") {
                        foreach (IConnection connect in Diag.Connections) {
                            var connection = connect;
                            if (sourceConn == connection.SourceConnectorPosition || sourceConn == connection.TargetConnectorPosition) {
                                inputUsed = true;
                            }
                        }
                    } else if (targetType == "A") {
                        foreach (IConnection connect in Diag.Connections) {
                            var connection = connect;
                            if (targetConn == connection.SourceConnectorPosition || targetConn == connection.TargetConnectorPosition) {
                                inputUsed = true;
                            }
                        }
                    }

                    if (inputUsed) {
                        e.Handled = true;
                    } else if (sourceType == targetType) {
                        e.Handled = true;
                    } else if (sourceType.ToUpper() == targetType.ToUpper()) {
                        SPN spn;
                        InputBlockSelect select;
                        if (Char.IsLower(sourceType[0])) {
                            spn = (SPN)(uint)targetNumber;
                            select = (InputBlockSelect)sourceNumber;
                        } else {
                            spn = (SPN)(uint)sourceNumber;
                            select = (InputBlockSelect)targetNumber;
                        }
                        // The link is written to the view model only when it would not feed the
                        // block's output back into its own input chain.
                        if (is_it_a_loop(select, spn))
                            e.Handled = true;
                        else {
                            (e.Connection as RadDiagramConnection).StrokeThickness = 2;
                            ViewModel.selectInput(spn, select);
                        }
                    } else {
                        e.Handled = true;
                    }
                } else {
                    e.Handled = true;
                }
            } else if (e.ManipulationStatus == ManipulationStatus.Detaching || e.ManipulationStatus == ManipulationStatus.Moved) {
                e.Handled = true;
            } else {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks upstream from select, reading each block's input select through GetValueFromSPN,
        /// and reports whether the chain reaches spn.
        /// </summary>
        bool is_it_a_loop(InputBlockSelect select, SPN spn) {
            var isLoop = false;
            InputBlockSelect selectCheck = select;
            // The low byte of a select gives the block index and the high byte gives the block
            // type, used to index the ToolboxGallery tables.
            int checkIndex = (ushort)selectCheck & 0xff;
            int checkType = ((ushort)selectCheck >> 8) & 0xff;
            SPN checkSpn = 0;
            if (selectCheck != InputBlockSelect.NotUsed) {
                var moreSel = ViewModel.ToolboxGallery.BlockNumConnectors[checkType];
                // Blocks with exactly two connectors have a single input and are followed in a
                // simple chain. The walk never starts from a LoopbackBlock1-type select.
                if (moreSel == 2 && ((selectCheck & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1)) {
                    do {
                        // The input select SPN is the type's base SPN plus index times parameters
                        // per block. For example, a base of 500, an index of 2 and 4 parameters
                        // give SPN 508.
                        checkSpn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[checkType] + (checkIndex * ViewModel.ToolboxGallery.BlockNumParams[checkType]));
                        selectCheck = (InputBlockSelect)ViewModel.GetValueFromSPN(checkSpn);
                        checkType = ((ushort)selectCheck >> 8) & 0xff;
                        checkIndex = (ushort)selectCheck & 0xff;
                        // The walk stops at an unused input, a loopback block, the target SPN, or
                        // a block that does not have exactly two connectors. Loopback blocks
                        // therefore never count as loops.
                        if (selectCheck != InputBlockSelect.NotUsed)
                            moreSel = ViewModel.ToolboxGallery.BlockNumConnectors[checkType];
                        else
                            moreSel = 0;
                    } while (((int)selectCheck != 0) && ((selectCheck & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1) && (checkSpn != spn) && (moreSel == 2));
                }
                // For a chain that never walked, checkSpn is still 0, so this compares spn with 0.
                isLoop = (checkSpn == spn);
                // A block with more than two connectors has moreSel - 1 inputs at consecutive SPNs
                // from its base. Each one is compared with spn and then followed recursively.
                if (!isLoop && (moreSel > 2)) {
                    checkSpn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[checkType] + (checkIndex * ViewModel.ToolboxGallery.BlockNumParams[checkType]));
                    for (uint i = 0; ((i < moreSel - 1) && !isLoop) ; ++i) {
                        selectCheck = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)checkSpn + i));
                        isLoop = (((uint)checkSpn + i) == (uint)spn);
                        if (!isLoop) isLoop = is_it_a_loop(selectCheck, spn);
                    }
                }
            }
            return isLoop;
        }

        void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e) {
            var contextItem = e.ContextItems.First();
            // Connections, connector shapes and multi-selections get no settings pane.
            if (contextItem is RadDiagramConnection || e.ContextItems.Count() > 1 || contextItem is MacroConnShape) {
                e.Handled = true;
            } else if (contextItem is BlockShape) {
                var typeConv = (contextItem as BlockShape).TypeKey;
                ViewModel.ColorVisibility = Visibility.Collapsed;
                ViewModel.ColorSelected = false;
                // Defaults are the settings tab shown and selected, text entry shown and the
                // colour tab hidden. The branches below resize the pane and change these per type.
                ViewModel.TextEntryVisibility = Visibility.Visible;
                ViewModel.TextEntrySelected = false;
                ViewModel.SettingsTabVisibility = Visibility.Visible;
                ViewModel.SettingsSelected = true;
                if (typeConv != null) {
                    // TypeKey substrings are tested in this order and the first match wins. A
                    // TypeKey containing both "Input" and "Output" gets the Input size. A TypeKey
                    // that matches nothing keeps the previous pane size.
                    if (typeConv.IndexOf("Input") != -1 || typeConv.IndexOf("Timer") != -1) {
                        settingsPane.SettingsPaneViewHeight = 175;
                        settingsPane.SettingsPaneViewWidth = 400;
                    } else if (typeConv.IndexOf("CANRx") != -1 || typeConv.IndexOf("CANTx") != -1) {
                        // This branch and the LED, PID "Custom" and Math tests look at BlockName
                        // rather than TypeKey.
                        if (((contextItem as BlockShape).BlockName.IndexOf("J1939 Rx") != -1))
                            settingsPane.SettingsPaneViewHeight = 300;
                        else
                            settingsPane.SettingsPaneViewHeight = 250;
                        settingsPane.SettingsPaneViewWidth = 375;
                    } else if ((typeConv.IndexOf("Monitor") != -1) || (typeConv.IndexOf("Feedback") != -1) || (typeConv.IndexOf("Latch") != -1) || (typeConv.IndexOf("Loop") != -1) ||
                                (typeConv.IndexOf("Select") != -1) || (typeConv.IndexOf("Boolean") != -1) || (typeConv.IndexOf("Compare") != -1) || ((contextItem as BlockShape).BlockName.IndexOf("LED") != -1)) {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // These types have no settings tab, so the pane opens on text entry.
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntrySelected = true;
                    } else if (typeConv.IndexOf("PID") != -1) {
                        if (((contextItem as BlockShape).BlockName.IndexOf("Custom") != -1))
                            settingsPane.SettingsPaneViewHeight = 255;
                        else
                            settingsPane.SettingsPaneViewHeight = 150;
                        settingsPane.SettingsPaneViewWidth = 260;
                    } else if (typeConv.IndexOf("Scale") != -1) {
                        settingsPane.SettingsPaneViewHeight = 350;
                        settingsPane.SettingsPaneViewWidth = 700;
                    } else if (typeConv.IndexOf("Sequence") != -1) {
                        settingsPane.SettingsPaneViewHeight = 300;
                        settingsPane.SettingsPaneViewWidth = 700;
                    } else if (typeConv.IndexOf("Ramp") != -1) {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 250;
                    } else if (typeConv.IndexOf("Fault") != -1) {
                        settingsPane.SettingsPaneViewHeight = 125;
                        settingsPane.SettingsPaneViewWidth = 500;
                    } else if (typeConv.IndexOf("Write") != -1 || typeConv.IndexOf("Variable") != -1 || typeConv.IndexOf("Constant") != -1 || typeConv.IndexOf("Retain") != -1) {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                    } else if (typeConv.IndexOf("Math") != -1) {
                        settingsPane.SettingsPaneViewHeight = 80;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Only the Add, Multiply, Subtract and Power math blocks keep the settings
                        // tab. Other math blocks open on text entry.
                        if (((contextItem as BlockShape).BlockName.IndexOf("Add") == -1) &&
                            ((contextItem as BlockShape).BlockName.IndexOf("Multiply") == -1) &&
                            ((contextItem as BlockShape).BlockName.IndexOf("Subtract") == -1) &&
                            ((contextItem as BlockShape).BlockName.IndexOf("Power") == -1)) {
                            ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                            ViewModel.SettingsSelected = false;
                            ViewModel.TextEntrySelected = true;
                        }
                    } else if (typeConv.IndexOf("Output") != -1) {
                        // An Output TypeKey containing "5" gets the shorter 165 height. All others
                        // get 220.
                        if (typeConv.IndexOf("5") == -1)
                            settingsPane.SettingsPaneViewHeight = 220;
                        else
                            settingsPane.SettingsPaneViewHeight = 165;
                        settingsPane.SettingsPaneViewWidth = 340;
                    } else if (typeConv.IndexOf("Comment") != -1) {
                        settingsPane.SettingsPaneViewHeight = 100;
                        settingsPane.SettingsPaneViewWidth = 250;
                        // Comments show only the colour tab.
                        ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                        ViewModel.SettingsSelected = false;
                        ViewModel.TextEntryVisibility = Visibility.Collapsed;
                        ViewModel.ColorVisibility = Visibility.Visible;
                        ViewModel.ColorSelected = true;
                    }
                }
            }
        }

        void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e) {
            // Snapping and freeing are skipped while the view model is drawing the diagram. The
            // memory and ST bookkeeping below runs in either case.
            if (!ViewModel.DrawingDiagram) {
                foreach (var newItem in e.NewItems) {
                    if (newItem is BlockShape) {
                        var snapX = (sender as Macro6DisplayDiagram).SnapX;
                        var snapY = (sender as Macro6DisplayDiagram).SnapY;
                        int newX, newY;
                        // Rounds to the nearest grid step. With a snap of 20, X = 57 gives 2.85 +
                        // 0.5 = 3.35, truncated to 3, so X becomes 60. X = 49 gives 2.95, which
                        // becomes 40.
                        newX = (int)((newItem as BlockShape).X / snapX + 0.5);
                        newX *= snapX;
                        (newItem as BlockShape).X = newX;
                        newY = (int)((newItem as BlockShape).Y / snapY + 0.5);
                        newY *= snapY;
                        (newItem as BlockShape).Y = newY;
                        // This BlockName ends in a space. Matching comments are sent behind other
                        // items.
                        if ((newItem as BlockShape).BlockName == "Comment ") {
                            var newItemList = new List<BlockShape>();
                            newItemList.Add(newItem as BlockShape);
                            diagram.SendToBack(newItemList, true);
                        }
                    }
                }
                foreach (var oldItem in e.OldItems) {
                    if (oldItem is RadDiagramConnection) {
                        var sourceConn = oldItem as RadDiagramConnection;
                        // An "A" end of a removed wire names an SPN, which is reset to NotUsed.
                        // Empty positions are skipped.
                        if (sourceConn.SourceConnectorPosition != "") {
                            if (sourceConn.SourceConnectorPosition.Substring(0, 1) == "A") {
                                SPN spn = (SPN)(uint)(Int32.Parse((string)sourceConn.SourceConnectorPosition.Substring(1)));
                                ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                        if (sourceConn.TargetConnectorPosition != "") {
                            if (sourceConn.TargetConnectorPosition.Substring(0, 1) == "A") {
                                SPN spn = (SPN)(uint)(Int32.Parse((string)sourceConn.TargetConnectorPosition.Substring(1)));
                                ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                    }
                    if (oldItem is BlockShape) {
                        // 65280 is 0xFF00, the comment ID that never held a pool block.
                        if ((oldItem as BlockShape).BlockID != 65280)
                            ViewModel.SetFreeBlock((oldItem as BlockShape).BlockID);
                    }
                }
            }
            // The action is compared by its enum name. For Remove, SetFreeBlock runs here too,
            // even while DrawingDiagram is set.
            if (e.Action.ToString() == "Add") {
                foreach (var newItem in e.NewItems) {
                    if (newItem is BlockShape) {
                        ViewModel.MemoryBarUpdate((newItem as BlockShape).BlockID);
                        if ((newItem as BlockShape).TypeKey.IndexOf("Retain") != -1 || (newItem as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                            (newItem as BlockShape).TypeKey.IndexOf("Input") != -1 || (newItem as BlockShape).TypeKey.IndexOf("Output") != -1) {
                            ViewModel.AddSTBlock((newItem as BlockShape).BlockID, (newItem as BlockShape).CustomText);
                        }
                        // Over 100 only warns. The added block stays in the diagram.
                        if (ViewModel.MemUsage > 100)
                            MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            } else if (e.Action.ToString() == "Remove") {
                foreach (var oldItem in e.OldItems) {
                    if (oldItem is BlockShape) {
                        if ((oldItem as BlockShape).BlockID != 65280) {
                            ViewModel.SetFreeBlock((oldItem as BlockShape).BlockID);
                            ViewModel.MemoryBarUpdate((oldItem as BlockShape).BlockID);
                            if ((oldItem as BlockShape).TypeKey.IndexOf("Retain") != -1 || (oldItem as BlockShape).TypeKey.IndexOf("Monitor") != -1 ||
                                (oldItem as BlockShape).TypeKey.IndexOf("Input") != -1 || (oldItem as BlockShape).TypeKey.IndexOf("Output") != -1) {
                                ViewModel.RemoveSTBlock((oldItem as BlockShape).BlockID);
                            }
                        }
                    }
                }
            } else {
                // Any other action, such as a reset, zeroes the memory figure and refreshes the
                // bar.
                ViewModel.MemoryUsage = 0;
                ViewModel.MemoryBarUpdate(0);
            }
        }

        void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e) {
            var dias = sender as RadDiagram;
            // Without Ctrl the wheel scrolls. One notch of 120 moves 24.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                dias.Scroll(0, e.Delta / 5);
        }

        void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e) {
            // Zooming is allowed only while Ctrl is held.
            if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
                e.Handled = true;
        }

        void Macro6Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var ribbonTabViewModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
            // Editor buttons collapse when the screen is hidden, while the print button is only
            // hidden, so it keeps its layout space.
            ribbonTabViewModel.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            ribbonTabViewModel.CurrentMacroIndex = 6;
            ribbonTabViewModel.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
            ribbonTabViewModel.Display_diagram = diagram;
            // The ribbon gets this diagram and the same mapping dictionary, so its code works on
            // the shapes and names shown here.
            ribbonTabViewModel.connectorMappings = connectorMappings;
            // Clearing the selection and the settings content keeps a stale pane from reappearing
            // when the screen is shown again.
            diagram.SelectedItem = null;
            if (diagram.SettingsContentPresenter != null)
                diagram.SettingsContentPresenter.Content = null;
        }
    }
}
