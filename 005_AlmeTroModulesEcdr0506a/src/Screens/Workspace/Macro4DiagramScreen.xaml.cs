/*
 * Workspace screen for diagram 4 that keeps the controller's block and input-select state in step
 * with what the user edits. Copy and paste go through class-level command bindings: a paste is
 * first checked against the free-block pool using the clipboard XML, then pasted with its
 * connections stripped. Deserialization records old-to-new connector names in connectorMappings,
 * and the paste then redraws the connections from that table. Connection drags are checked for
 * marker pairing and feedback loops before they write an input selection, and item adds and
 * removes drive block freeing and the memory bar. The view model is resolved through
 * ServiceLocator, and visibility changes hand the diagram and the mapping table to the ribbon view
 * model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.Xml.Linq;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Telerik.Windows.Controls;
using System.Xml.XPath;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
   [Export]
   [PartCreationPolicy(CreationPolicy.Shared)]
   public partial class Macro4DiagramScreen : UserControl
   {
      /// <summary>
      /// Index of this diagram. It is passed to Copy_Block_Settings and to the ribbon as
      /// CurrentMacroIndex, and it matches the literal 4 given to ConfigureNewBlockShape during
      /// deserialization.
      /// </summary>
      private const int M_ID = 4;

      /// <summary>
      /// Filled only while ViewModel.Pasting is set. The key is a connector's name as read from the
      /// clipboard XML; the value is that connector's name after deserialization plus the shape
      /// that owns it. It is cleared after every paste and shared by reference with
      /// RibbonTabViewModel when the screen becomes visible.
      /// </summary>
      public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();

      /// <summary>
      /// With CreationPolicy.Shared, MEF hands out one instance of this screen per container. Its
      /// handlers are also registered on the Macro4DisplayDiagram class.
      /// </summary>
      public Macro4DiagramScreen()
      {

         /* Update Telerik Localization */
         global::Telerik.Windows.Controls.LocalizationManager.Manager = new CustomLocalizationManager();

         // Must run before any use of diagram or settingsPane, because both come from the XAML.
         InitializeComponent();

         /* Set Telerik Routing */
         DiagramConstants.RoutingGridSize = 40;
         // DiagramConstants and SerializationService.Default are static, so these settings and the
         // ItemSerializing handler affect every diagram in the process, not just this one.
         DiagramConstants.ContainerMargin = 0;

         // Writes the block fields into each item the default serialization service saves, which
         // is what Diagram_Copy's call to diagram.Copy produces.
         SerializationService.Default.ItemSerializing += Custom_ItemSerializing;

         // Register the overridden Diagram_Paste method to be used when the Paste command is triggered
         var pasteCommandBinding = new CommandBinding(DiagramCommands.Paste, Diagram_Paste);
         // Class-level bindings attach these handlers to every Macro4DisplayDiagram, so Paste,
         // Copy and Print run this screen's logic in place of the diagram's built-in handling.
         CommandManager.RegisterClassCommandBinding(typeof(Macro4DisplayDiagram), pasteCommandBinding);

         // Register the overridden Diagram_Copy method to be used when the Copy command is triggered
         var copyCommandBinding = new CommandBinding(DiagramCommands.Copy, Diagram_Copy);
         CommandManager.RegisterClassCommandBinding(typeof(Macro4DisplayDiagram), copyCommandBinding);

         // Register the overriden Diagram_Print method to be used when the Print command is triggered
         var printCommandBinding = new CommandBinding(DiagramExtensionCommands.Print, Diagram_Print);
         CommandManager.RegisterClassCommandBinding(typeof(Macro4DisplayDiagram), printCommandBinding);

         // The same A* router serves as both the normal and the free router, so connections are
         // routed around shapes either way.
         var router = new AStarRouter(diagram)
         {
            WallOptimization = false,
            AvoidShapes = true
         };

         diagram.RoutingService.Router = router;
         diagram.RoutingService.FreeRouter = router;

         /* Clear Datacontext */
         this.DataContext = null;
      }

      /// <summary>
      /// Through MEF's Import, the setter runs once, ignores the value passed in and takes the
      /// instance from ServiceLocator instead. Until then DataContext stays null, as the
      /// constructor leaves it.
      /// </summary>
      [Import]
      private RadDiagramViewModel ViewModel
      {
         // Every read calls MemoryBarUpdate(0) before it returns, so each ViewModel use below also
         // triggers a memory bar update.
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

      /* Diagram Print Settings */
      private void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
      {
         // Prints the whole diagram with an empty title string and a uniform 30-unit margin.
         diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
      }

      /* Diagram Copy Settings */
      private void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
      {
         // Iterates over a snapshot, because clearing IsSelected changes diagram.SelectedItems
         // during the loop. Items whose AllowCopy is false end up deselected, and if nothing is
         // left the clipboard is cleared so a later paste finds no XML.
         List<object> diagram_selected_items = diagram.SelectedItems.ToList();
         foreach (object selected_item in diagram_selected_items)
         {
            if (selected_item is BlockShape)
            {
               // Select block if copy is allowed
               (selected_item as BlockShape).IsSelected = (selected_item as BlockShape).AllowCopy;
            }
            if (selected_item is MacroConnShape)
            {
               // Select macro if copy is allowed
               (selected_item as MacroConnShape).IsSelected = (selected_item as MacroConnShape).AllowCopy;
            }
         }
         // Clear clipboard if no object selected
         if (diagram.SelectedItems.Count() == 0)
            Clipboard.Clear();
         // Copy selected block
         else
            diagram.Copy();
      }

      /* Diagram Paste Settings*/
      private void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
      {
         //Get the text from the Clipboard
         string xmlText = Clipboard.GetText();

         /* Get copied blocks ID's */
         List<Tuple<string, string>> connection_select_mapping = new List<Tuple<string, string>>();
         // Each pair holds a block's original ID from the clipboard and the ID reserved for it
         // here. Example: MyID 0x0302 has type byte 0x03; if FindFreeBlock returns 5, the reserved
         // ID is 0x0300 + 5 = 0x0305.
         List<Tuple<ushort, ushort>> allocated_blocks = new List<Tuple<ushort, ushort>>();
         bool allocationSuccessful = false;
         // Any parse or attribute failure lands in the catch, so plain text or XML from another
         // source just ends the paste without changing the diagram.
         try
         {
            XDocument xmlDocument = XDocument.Parse(xmlText);

            var shapesXPathSelector = global::System.Xml.XPath.Extensions.XPathSelectElements(xmlDocument, "/RadDiagram/Shapes/BlockShape");
            // The paste is all-or-nothing: a shape without MyID, or a block type with no free
            // instance, stops the loop and cancels the whole paste. XML with no BlockShape
            // elements leaves allocationSuccessful false, so nothing is pasted.
            foreach (XElement element in shapesXPathSelector)
            {
               allocationSuccessful = true;
               var attrib = element.Attribute("MyID");
               if (attrib == null)
               {
                  allocationSuccessful = false;
                  break;
               }
               var myId = Convert.ToUInt16(attrib.Value);
               // Returns -1 when no instance of this type is free. The high byte of myId also
               // indexes BlockNames for the message.
               var freeBlock = ViewModel.FindFreeBlock(myId);
               if (freeBlock == -1)
               {
                  allocationSuccessful = false;
                  MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[(myId & 0xFF00) >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                  break;
               }
               // Keeping only the high byte and adding the free index swaps the instance number
               // while keeping the block type.
               var blockSelect = (InputBlockSelect)(myId & 0xFF00);
               allocated_blocks.Add(new Tuple<ushort, ushort>(myId, (ushort)(blockSelect + freeBlock)));
            }

            if (allocationSuccessful)
            {
               // Saves each connection's connector names, then removes the connections from the
               // XML. diagram.Paste therefore creates only shapes, and the loop after the paste
               // rebuilds the links through connectorMappings. If there are no connections, the
               // clipboard is left as it is.
               var connections = xmlDocument.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
               if (connections.Any())
               {
                  foreach (var connection in connections)
                  {
                     var connectionMappingSource = connection.Attribute("SourceConnectorPosition").Value;
                     var connectionMappingTarget = connection.Attribute("TargetConnectorPosition").Value;
                     connection_select_mapping.Add(new Tuple<string, string>(connectionMappingSource, connectionMappingTarget));
                  }
                  xmlDocument.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();

                  // Set Text to clipboard since we have allocated new block successfully through this paste method
                  Clipboard.SetText(xmlDocument.ToString());
               }
            }
         }
         catch (Exception)
         {
            allocationSuccessful = false;
         }
         finally
         {
            // Runs whether the check passed or failed. Every ID recorded above goes back through
            // SetFreeBlock, so this pass leaves no reservation behind. The blocks are claimed for
            // real when the pasted shapes are deserialized.
            foreach (Tuple<ushort, ushort> mapping in allocated_blocks)
            {
               //unallocate all blocks
               ViewModel.SetFreeBlock(mapping.Item2);
            }
         }


         if (allocationSuccessful)
         {

            try
            {
               // Pasting makes RadDiagram_ShapeDeserialized fill connectorMappings for each shape
               // that diagram.Paste creates from the rewritten clipboard XML.
               ViewModel.Pasting = true;
               //Paste the value of the Clipboard into the diagram
               diagram.Paste();

               // A connection is recreated only if both of its ends belong to pasted shapes. Links
               // to blocks outside the copied selection are dropped.
               foreach (Tuple<string, string> mapping in connection_select_mapping)
               {
                  if (connectorMappings.ContainsKey(mapping.Item1) && connectorMappings.ContainsKey(mapping.Item2))
                  {

                     var sourceMapping = connectorMappings[mapping.Item1];
                     var targetMapping = connectorMappings[mapping.Item2];

                     var sourcePosition = sourceMapping.Item1;
                     var targetPosition = targetMapping.Item1;

                     // Joins the new shapes on their new connector names. The marker letter and
                     // number of those names then drive the same input selection as a manual link
                     // in diagram_ConnectionManipulationCompleted.
                     var connection = diagram.AddConnection(sourceMapping.Item2, targetMapping.Item2, sourcePosition, targetPosition, false);

                     var sourceMarker = sourcePosition.Substring(0, 1);
                     var targetMarker = targetPosition.Substring(0, 1);
                     var sourceId = Int32.Parse(sourcePosition.Substring(1));
                     var targetId = Int32.Parse(targetPosition.Substring(1));
                     SPN spn;
                     InputBlockSelect select;

                     // A lowercase marker means the source end carries the input-select value and
                     // the target number is the SPN; otherwise the roles swap. Example: "b12" to
                     // "B7" gives SPN 7 and select 12.
                     if (char.IsLower(sourceMarker[0]))
                     {
                        spn = (SPN)targetId;
                        select = (InputBlockSelect)sourceId;
                     }
                     else
                     {
                        spn = (SPN)sourceId;
                        select = (InputBlockSelect)targetId;
                     }

                     ((RadDiagramItem)connection as RadDiagramConnection).StrokeThickness = 2;
                     ViewModel.selectInput(spn, select);
                  }
               }

               // Passes each block's original ID, the ID reserved for it during the check, and
               // M_ID.
               foreach (Tuple<ushort, ushort> mapping in allocated_blocks)
               {
                  ViewModel.Copy_Block_Settings(mapping.Item1, mapping.Item2, M_ID);
               }
            }
            finally
            {
               // Puts back the clipboard text as it was before the rewrite, connections included,
               // so the same clipboard can be pasted again. This runs even if the paste or the
               // reconnection throws.
               Clipboard.SetText(xmlText);
               connectorMappings.Clear();
               ViewModel.Pasting = false;
            }
         }
      }

      /// <summary>
      /// Writes the name and ID for every block. Type, text and input SPN are written only for the
      /// type bytes 0x00, 0x01 and 0x0B, matching the branch in RadDiagram_ShapeDeserialized that
      /// reads them back.
      /// </summary>
      private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
      {
         //save our custom object's properties here
         serializationInfo["MyName"] = shape.BlockName.ToString();
         serializationInfo["MyID"] = shape.BlockID.ToString();

         // The mask keeps the high byte, the block type, so every instance of the same type takes
         // the same branch.
         if ((shape.BlockID & 0xFF00) == 0x100 || (shape.BlockID & 0xFF00) == 0 || (shape.BlockID & 0xFF00) == 0xB00)
         {
            serializationInfo["MyType"] = shape.TypeKey.ToString();
            serializationInfo["MyText"] = shape.CustomText.ToString();
            serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
         }
      }

      /// <summary>
      /// Hooked to SerializationService.Default in the constructor. Items that are not BlockShape
      /// are serialized without extra fields.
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
      /// Fills the block fields only when Custom_ItemSerializing has not already done so, which it
      /// signals by writing MyName first. This keeps the fields from being written twice.
      /// </summary>
      private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
      {
         BlockShape shape = e.Shape as BlockShape;
         if (shape != null)
         {
            if (e.SerializationInfo["MyName"] == null)
            {
               SerializeBlockShape(shape, e.SerializationInfo);
            }
         }

      }

      /// <summary>
      /// Connector names are captured before ConfigureNewBlockShape can rename them. Pairing them
      /// by index with the names afterwards gives the old-to-new table that Diagram_Paste uses.
      /// </summary>
      private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
      {
         if (e.Shape as BlockShape != null)
         {
            List<string> connectors = new List<string>();
            connectors.AddRange(e.Shape.Connectors.Select(c => c.Name));

            // The enum type comes from the shape's current value, so the Enum.Parse below reads
            // back the name that SPN.ToString wrote when the shape was saved.
            Type EnumType = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();

            (e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
            (e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);

            //Comment
            if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0xFF00)
            {
               (e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
               (e.Shape as BlockShape).TypeKey = "Comment";
            }
            //Not Program, Data, or Comment
            else if (((e.Shape as BlockShape).BlockID & 0xFF00) != 0x100 && ((e.Shape as BlockShape).BlockID & 0xFF00) != 0 && ((e.Shape as BlockShape).BlockID & 0xFF00) != 0xB00)
            {
               // Other block types get a fresh free instance of the same type and are set up by
               // ConfigureNewBlockShape. The saved ID is used only for its type.
               var blockid = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);
               if (!ViewModel.NoFreeBlock(blockid, (BlockShape)e.Shape, diagram))
                   ViewModel.ConfigureNewBlockShape(blockid, (BlockShape)e.Shape, 4);
            }
            //Program, Data, Algorithm
            else
            {
               (e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
               (e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
               (e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(EnumType, e.SerializationInfo["InputSPN"].ToString());
               // These types keep their saved ID, and it is marked as in use.
               ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
            }

            // Add throws if a key already exists, so each old connector name can be recorded only
            // once per paste.
            if (ViewModel.Pasting)
            {
               for (int i = 0; i < connectors.Count; i++)
               {
                  connectorMappings.Add(connectors[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
               }
            }
         }
      }

      /// <summary>
      /// Every branch that rejects a drag sets e.Handled. A link is accepted only if it attaches
      /// both ends, has exactly two manipulation points, joins two markers that differ only in
      /// letter case, and forms no loop. Detaching, moving and every other status are all marked
      /// handled.
      /// </summary>
      private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
      {
         var invalidConnection = false;
         if (e.ManipulationStatus == ManipulationStatus.Attaching && e.Connection.SourceConnectorResult != null && e.Connector != null)
         {
            // Connector names are one marker letter followed by a decimal number, as in "a3" or
            // "B17". Int32.Parse reads the number after the marker.
            if (e.Connection.ManipulationPoints.Count == 2)
            {
               var source = e.Connection.SourceConnectorResult.Name;
               var pin = e.Connector.Name;
               Macro4DisplayDiagram this_diagram = (Macro4DisplayDiagram)sender;
               var sourceMarker = source.Substring(0, 1);
               var pinMarker = pin.Substring(0, 1);
               var sourceId = Int32.Parse(source.Substring(1));
               var pinId = Int32.Parse(pin.Substring(1));


               // A connector with marker "A" may carry only one link. If any existing connection
               // already uses it at either end, the new link is rejected.
               if (sourceMarker == "A")
               {
                  foreach (var connection in this_diagram.Connections)
                  {
                     if (source == connection.SourceConnectorPosition || source == connection.TargetConnectorPosition)
                     {
                        invalidConnection = true;
                     }
                  }
               }
               else if (pinMarker == "A")
               {
                  foreach (var connection in this_diagram.Connections)
                  {
                     if (pin == connection.SourceConnectorPosition || pin == connection.TargetConnectorPosition)
                     {
                        invalidConnection = true;
                     }
                  }
               }

               // Identical markers, such as "B" to "B", fail the case-only test below and are
               // rejected.
               if (invalidConnection)
               {
                  e.Handled = true;
               }
               else if (sourceMarker == pinMarker)
               {
                  e.Handled = true;
               }
               else if (sourceMarker.ToUpper() == pinMarker.ToUpper())
               {
                  SPN spn;
                  InputBlockSelect select;

                  // The lowercase end carries the input-select value and the uppercase end's
                  // number is the SPN.
                  if (char.IsLower(sourceMarker[0]))
                  {
                     spn = (SPN)pinId;
                     select = (InputBlockSelect)sourceId;
                  }
                  else
                  {
                     spn = (SPN)sourceId;
                     select = (InputBlockSelect)pinId;
                  }

                  // The link is rejected if following the selected block's inputs leads back to
                  // this SPN.
                  if (is_it_a_loop(select, spn))
                     e.Handled = true;
                  else
                  {
                     ((RadDiagramItem)e.Connection as RadDiagramConnection).StrokeThickness = 2;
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
         else if (e.ManipulationStatus == ManipulationStatus.Detaching || e.ManipulationStatus == ManipulationStatus.Moved)
         {
            e.Handled = true;
         }
         else
         {
            e.Handled = true;
         }
      }
      /// <summary>
      /// Walks backwards from the block named by select, reading each block's input-select SPNs
      /// through ViewModel.GetValueFromSPN, and reports whether the walk reaches spn. A select
      /// value is a low-byte instance number and a high-byte type index into the ToolboxGallery
      /// tables.
      /// </summary>
      private bool is_it_a_loop(InputBlockSelect select, SPN spn)
      {
         bool is_loop = false;
         var value = select;
         // Example: select 0x0302 gives block 2 and type 3.
         var block = ((ushort)(value) >> 0) & 0xFF;
         var blockid = ((ushort)(value) >> 8) & 0xFF;
         int numConns;
         SPN startspn = default(SPN);

         if (value != InputBlockSelect.NotUsed)
         {
            //check blocktype since visible spns are not consecutive
            numConns = (int)ViewModel.ToolboxGallery.BlockNumConnectors[blockid];

            // A block type with two connectors has a single input, so the chain is followed in a
            // loop with no recursion. The walk stops at NotUsed, at a LoopbackBlock1 type, on
            // reaching spn, or at a block type that does not have two connectors.
            if ((numConns == 2) && ((value & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1))
            {
               do
               {
                  // A block's first input-select SPN is its type's base SPN plus instance times
                  // parameters per instance. Example: base 100, 4 parameters per instance,
                  // instance 2 gives SPN 108.
                  startspn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[blockid] + (uint)(block * ViewModel.ToolboxGallery.BlockNumParams[blockid]));
                  value = (InputBlockSelect)ViewModel.GetValueFromSPN(startspn);
                  blockid = (((ushort)(value) >> 8) & 0xFF);
                  block = (((ushort)(value) >> 0) & 0xFF);

                  if (value != InputBlockSelect.NotUsed)
                     numConns = (int)ViewModel.ToolboxGallery.BlockNumConnectors[blockid];
                  else
                     numConns = 0;
               } while ((value != InputBlockSelect.NotUsed) && ((value & (InputBlockSelect)0xFF00) != InputBlockSelect.LoopbackBlock1) && (startspn != spn) && (numConns == 2));
            }
            // If the chain stopped at a block with more than two connectors, the check below
            // carries on from that block.
            is_loop = (startspn == spn);

            //check recursively if needed
            if (!is_loop && numConns > 2)
            {
               // A block with n connectors has n - 1 input SPNs in a row from its base. Each one
               // is either the target SPN itself or is checked recursively, and the first hit ends
               // the loop.
               startspn = (SPN)((uint)ViewModel.ToolboxGallery.BlockInSelSPN[blockid] + (uint)(block * ViewModel.ToolboxGallery.BlockNumParams[blockid]));
               for (uint i = 0; (i < (numConns - 1)) && !is_loop; i++)
               {
                  value = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((uint)startspn + i));
                  is_loop = (((uint)startspn + i) == ((uint)spn));
                  if (!is_loop)
                     is_loop = is_it_a_loop(value, spn);
               }
            }
         }

         return is_loop;
      }

      /// <summary>
      /// Suppresses the settings pane for connections, multi-item selections and MacroConnShape.
      /// For a single BlockShape it resets the tab flags, then sizes the pane and picks tabs from
      /// its TypeKey.
      /// </summary>
      private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
      {
         IDiagramItem item = e.ContextItems.First();

         // e.ContextItems.Count() > 1 blocks the pane for any multi-item selection, even one made
         // of blocks only.
         if (item is RadDiagramConnection || e.ContextItems.Count() > 1 || item is MacroConnShape)
         {
            e.Handled = true;
         }
         else if (item is BlockShape)
         {
            String blockType = (item as BlockShape).TypeKey;
            ViewModel.ColorVisibility = Visibility.Collapsed;
            ViewModel.ColorSelected = false;
            ViewModel.TextEntryVisibility = Visibility.Visible;
            ViewModel.TextEntrySelected = false;
            ViewModel.SettingsTabVisibility = Visibility.Visible;
            ViewModel.SettingsSelected = true;

            // With a null TypeKey the pane keeps its previous size, and the default tab flags set
            // above still apply.
            if (blockType != null)
            {
               // Matching is by substring, and the first branch that matches wins. A TypeKey
               // containing both "Input" and "Select" is therefore sized as Input, and reordering
               // the branches changes which size a block gets.
               if (blockType.IndexOf("Input") != -1 || blockType.IndexOf("Timer") != -1)
               {
                  settingsPane.SettingsPaneViewHeight = 175;
                  settingsPane.SettingsPaneViewWidth = 400;
               }

               else if (blockType.IndexOf("CANRx") != -1 || blockType.IndexOf("CANTx") != -1)
               {
                  if ((item as BlockShape).BlockName.IndexOf("J1939 Rx") != -1)
                     settingsPane.SettingsPaneViewHeight = 300;
                  else
                     settingsPane.SettingsPaneViewHeight = 250;

                  settingsPane.SettingsPaneViewWidth = 375;
               }
               else if (blockType.IndexOf("Monitor") != -1 || blockType.IndexOf("Feedback") != -1 || blockType.IndexOf("Latch") != -1 || blockType.IndexOf("Loop") != -1 || blockType.IndexOf("Select") != -1 || blockType.IndexOf("Boolean") != -1 || blockType.IndexOf("Compare") != -1 || (item as BlockShape).BlockName.IndexOf("LED") != -1)
               {
                  // These types get only the text entry tab. The "LED" test is made on BlockName,
                  // not TypeKey.
                  settingsPane.SettingsPaneViewHeight = 80;
                  settingsPane.SettingsPaneViewWidth = 250;
                  ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                  ViewModel.SettingsSelected = false;
                  ViewModel.TextEntrySelected = true;
               }

               else if (blockType.IndexOf("PID") != -1)
               {
                  if ((item as BlockShape).BlockName.IndexOf("Custom") != -1)
                     settingsPane.SettingsPaneViewHeight = 255;
                  else
                     settingsPane.SettingsPaneViewHeight = 150;

                  settingsPane.SettingsPaneViewWidth = 260;
               }
               else if (blockType.IndexOf("Scale") != -1)
               {
                  settingsPane.SettingsPaneViewHeight = 350;
                  settingsPane.SettingsPaneViewWidth = 700;
               }
               else if (blockType.IndexOf("Sequence") != -1)
               {
                  settingsPane.SettingsPaneViewHeight = 300;
                  settingsPane.SettingsPaneViewWidth = 700;
               }
               else if (blockType.IndexOf("Ramp") != -1)
               {
                  settingsPane.SettingsPaneViewHeight = 125;
                  settingsPane.SettingsPaneViewWidth = 250;
               }
               else if (blockType.IndexOf("Fault") != -1)
               {
                  settingsPane.SettingsPaneViewHeight = 125;
                  settingsPane.SettingsPaneViewWidth = 500;
               }
               else if (blockType.IndexOf("Write") != -1 || blockType.IndexOf("Variable") != -1 || blockType.IndexOf("Constant") != -1 || (blockType.IndexOf("Retain") != -1))
               {
                  settingsPane.SettingsPaneViewHeight = 100;
                  settingsPane.SettingsPaneViewWidth = 250;
               }
               else if (blockType.IndexOf("Math") != -1)
               {
                  settingsPane.SettingsPaneViewHeight = 80;
                  settingsPane.SettingsPaneViewWidth = 250;
                  // Math blocks other than Add, Multiply, Subtract and Power get only the text
                  // entry tab, like the branch above.
                  if ((item as BlockShape).BlockName.IndexOf("Add") == -1 && (item as BlockShape).BlockName.IndexOf("Multiply") == -1 && (item as BlockShape).BlockName.IndexOf("Subtract") == -1 && (item as BlockShape).BlockName.IndexOf("Power") == -1)
                  {
                     ViewModel.SettingsTabVisibility = Visibility.Collapsed;
                     ViewModel.SettingsSelected = false;
                     ViewModel.TextEntrySelected = true;
                  }
               }
               else if (blockType.IndexOf("Output") != -1)
               {
                  // An Output TypeKey that contains the character "5" gets the shorter 165 pane,
                  // and every other Output gets 220.
                  if (blockType.IndexOf("5") == -1)
                     settingsPane.SettingsPaneViewHeight = 220;
                  else
                     settingsPane.SettingsPaneViewHeight = 165;

                  settingsPane.SettingsPaneViewWidth = 340;
               }
               else if (blockType.IndexOf("Comment") != -1)
               {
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
      /// Keeps the view model in step with items added to or removed from the diagram. The snapping
      /// and freeing in the first block are skipped while DrawingDiagram is set, but the memory bar
      /// and tracked-block updates after it always run.
      /// </summary>
      private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
      {
         object obj;
         if (!ViewModel.DrawingDiagram)
         {
            foreach (object item in e.NewItems)
            {
               obj = item;
               if (obj is BlockShape)
               {
                  //create grid
                  int snap_x = (sender as Macro4DisplayDiagram).SnapX;
                  // X and Y are rounded to the nearest grid line. Example: X 130 with SnapX 40
                  // gives (int)(3.25 + 0.5) = 3, so X becomes 120. The cast truncates toward zero.
                  int snap_y = (sender as Macro4DisplayDiagram).SnapY;

                  //snap shape to grid
                  int s_pos = (int)(((BlockShape)obj).X / snap_x + 0.5);
                  s_pos *= snap_x;
                  ((BlockShape)obj).X = (double)s_pos;

                  s_pos = (int)(((BlockShape)obj).Y / snap_y + 0.5);
                  s_pos *= snap_y;
                  ((BlockShape)obj).Y = (double)s_pos;

                  //put comment shapes in back
                  if ((obj as BlockShape).BlockName == "Comment ")
                  {
                     // Only a BlockName equal to "Comment " with its trailing space matches. Such
                     // a shape is sent behind the other items.
                     List<BlockShape> comment = new List<BlockShape>();
                     comment.Add((obj as BlockShape));
                     diagram.SendToBack(comment, true);
                  }
               }
            }

            // When a connection is deleted, any end on an "A" connector resets that SPN's
            // selection to NotUsed. Its other end holds no state here.
            foreach (object item in e.OldItems)
            {
               //if deleting connection, update to free in viewmodel 
               if (item is RadDiagramConnection)
               {
                  RadDiagramConnection conn = (item as RadDiagramConnection);
                  // An empty connector position is skipped, so a connection with a free end does
                  // not reach Substring or int.Parse on that end.
                  if (conn.SourceConnectorPosition != "")
                  {
                     if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
                     {
                        SPN spn = (SPN)int.Parse(conn.SourceConnectorPosition.Substring(1));
                        ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                     }
                  }
                  if (conn.TargetConnectorPosition != "")
                  {
                     if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
                     {
                        SPN spn = (SPN)int.Parse(conn.TargetConnectorPosition.Substring(1));
                        ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
                     }
                  }
               }
               //if deleting block, update to free in viewmodel 
               if (item is BlockShape)
               {
                  // The type byte 0xFF00 is the comment block, which is never released to the free
                  // pool.
                  if ((item as BlockShape).BlockID != 0xFF00)
                     ViewModel.SetFreeBlock((item as BlockShape).BlockID);
               }
            }
         }


         // The action is compared by its name. Add and Remove update the memory bar per block, and
         // any other action resets memory usage to zero.
         if (e.Action.ToString() == "Add")
         {
            foreach (object item in e.NewItems)
            {
               obj = item;
               if (obj is BlockShape)
               {
                  ViewModel.MemoryBarUpdate((obj as BlockShape).BlockID);

                  // Only Retain, Monitor, Input and Output types are registered with AddSTBlock
                  // and RemoveSTBlock, along with the block's CustomText.
                  if ((obj as BlockShape).TypeKey.IndexOf("Retain") != -1 || (obj as BlockShape).TypeKey.IndexOf("Monitor") != -1 || (obj as BlockShape).TypeKey.IndexOf("Input") != -1 || (obj as BlockShape).TypeKey.IndexOf("Output") != -1)
                  {
                     ViewModel.AddSTBlock((obj as BlockShape).BlockID, (obj as BlockShape).CustomText);
                  }


                  // The add still goes through when usage passes 100; the user is only warned.
                  if (ViewModel.MemUsage > 100.0)
                     MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
               }

            }
         }
         else if (e.Action.ToString() == "Remove")
         {
            foreach (object item in e.OldItems)
            {
               obj = item;
               if (obj is BlockShape)
               {
                  // Runs whether or not DrawingDiagram is set, so a removed non-comment block goes
                  // through SetFreeBlock here as well.
                  if ((obj as BlockShape).BlockID != 0xFF00)
                  {
                     ViewModel.SetFreeBlock((obj as BlockShape).BlockID);
                     ViewModel.MemoryBarUpdate((obj as BlockShape).BlockID);

                     if ((obj as BlockShape).TypeKey.IndexOf("Retain") != -1 || (obj as BlockShape).TypeKey.IndexOf("Monitor") != -1 || (obj as BlockShape).TypeKey.IndexOf("Input") != -1 || (obj as BlockShape).TypeKey.IndexOf("Output") != -1)
                     {
                        ViewModel.RemoveSTBlock((obj as BlockShape).BlockID);
                     }

                  }

               }
            }

         }
         else
         {
            // Covers every action other than Add and Remove.
            ViewModel.MemoryUsage = 0;
            ViewModel.MemoryBarUpdate(0);
         }


      }

      /// <summary>
      /// Without Ctrl held, the wheel scrolls vertically by a fifth of its delta. For example, a
      /// standard 120 notch scrolls 24.
      /// </summary>
      void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
      {
         RadDiagram diag = sender as RadDiagram;
         if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
            diag.Scroll(0, (e.Delta / 5));
      }

      /// <summary>
      /// Wheel zoom is cancelled unless a Ctrl key is held, so the plain wheel only scrolls through
      /// xDiagram_MouseWheel.
      /// </summary>
      void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
      {
         if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
            e.Handled = true;
      }

      /// <summary>
      /// On both show and hide, this publishes the diagram, M_ID and the shared connectorMappings
      /// instance to the ribbon view model. It also clears the selection and any open settings
      /// content.
      /// </summary>
      private void Macro4Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         RibbonTabViewModel rtvm = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
         rtvm.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
         rtvm.CurrentMacroIndex = M_ID;
         // When the screen is hidden, the print button uses Hidden rather than Collapsed, so it
         // keeps its layout space in the ribbon.
         rtvm.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
         rtvm.Display_diagram = diagram;
         rtvm.connectorMappings = connectorMappings;
         diagram.SelectedItem = null;
         if (diagram.SettingsContentPresenter != null)
            diagram.SettingsContentPresenter.Content = null;
      }
   }

}
