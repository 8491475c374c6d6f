/*
 * Code-behind for a block-diagram editor whose view model keeps the pool of free block IDs, the
 * memory bar and the input-selection values. The constructor sets global routing constants, hooks
 * serialization and replaces Copy, Paste and Print on every Macro3DisplayDiagram. Paste reserves
 * free blocks, strips the clipboard's connections and pastes the shapes. During that paste the
 * deserialization handler fills connectorMappings, and the connections are then rebuilt from it
 * and block settings copied. Connection drags are checked by connector name and by is_it_a_loop
 * before selectInput runs. Item changes snap shapes to the grid, release block IDs and update
 * memory use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.Diagrams;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using System.Xml.Linq;
using System.Xml.XPath;
using Telerik.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Controls.Diagrams.Extensions;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
	/// <summary>
	/// Interaction logic for Macro3DiagramScreen.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class Macro3DiagramScreen : UserControl
	{

		/// <summary>
		/// Passed to ConfigureNewBlockShape when a deserialized shape is given a fresh block index.
		/// </summary>
		private const int M_ID = 3;
		/// <summary>
		/// Maps a connector name as read during deserialization to the same connector's name after
		/// the shape is configured, plus the owning shape. It is filled only while
		/// ViewModel.Pasting is set and is cleared at the end of each paste. The same instance is
		/// handed to the ribbon view model when the screen becomes visible. Dictionary.Add throws
		/// if two pasted connectors share a name.
		/// </summary>
		public Dictionary<string, Tuple<string, BlockShape>> connectorMappings = new Dictionary<string, Tuple<string, BlockShape>>();
		
		public Macro3DiagramScreen()
		{
			// Set before InitializeComponent so the controls the XAML creates already see the
			// custom manager.
			LocalizationManager.Manager = new CustomLocalizationManager();
			InitializeComponent();
			
			//Set global routing properties
			DiagramConstants.RoutingGridSize = 40;
			DiagramConstants.ContainerMargin = 0; //Gets rid of some problems connecting left input blocks when stuck to container border

			//Register for Serialization Events
			SerializationService.Default.ItemSerializing += Custom_ItemSerializing;

			//Create binding for Diagram Paste and replace Diagram default behavior
			var pasteBinding = new CommandBinding(DiagramCommands.Paste, Diagram_Paste);
			// Class-level bindings apply to every Macro3DisplayDiagram instance, not just the
			// diagram on this screen.
			CommandManager.RegisterClassCommandBinding(typeof(Macro3DisplayDiagram), pasteBinding);

			//Create binding for Diagram Copy and replace Diagram default behavior
			var copyBinding = new CommandBinding(DiagramCommands.Copy, Diagram_Copy);
			CommandManager.RegisterClassCommandBinding(typeof(Macro3DisplayDiagram), copyBinding);

			//Create binding for Diagram Print and replace Diagram default behavior
			var printBinding = new CommandBinding(DiagramExtensionCommands.Print, Diagram_Print);
			CommandManager.RegisterClassCommandBinding(typeof(Macro3DisplayDiagram), printBinding);

			// One router instance serves both attached and free-ended connections, so both kinds
			// route around shapes the same way. The DiagramConstants above are static and affect
			// every diagram in the process.
			AStarRouter R = new AStarRouter(this.diagram) { WallOptimization = false, AvoidShapes = true };

			diagram.RoutingService.Router = R;

			diagram.RoutingService.FreeRouter = R;

			//Don't initialize DiagramViewModel from here.
			DataContext = null;

		}

		/// <summary>
		/// Property injection runs after the constructor. The setter ignores the injected value and
		/// resolves the view model from the service locator into DataContext instead.
		/// </summary>
		[Import]
		private RadDiagramViewModel ViewModel
		{
			// Every read calls MemoryBarUpdate first, so each ViewModel access in this class
			// refreshes the memory bar. The getter needs DataContext to already hold a
			// RadDiagramViewModel.
			get
			{
				(DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
				return DataContext as RadDiagramViewModel;
			}
			set
			{
				DataContext = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
				(DataContext as RadDiagramViewModel).MemoryBarUpdate(0);
			}
		}

		//*************************************************************
		//override Print command and replace it with our own
		//*************************************************************
		private void Diagram_Print(object sender, ExecutedRoutedEventArgs e)
		{
			// Prints with a 30-unit margin on every side and fixed settings, in place of the
			// default print behaviour.
			diagram.Print(new RadDiagramPrintSettings("", new Thickness(30), 300));
		}

		//*************************************************************
		//override Copy command and replace it with our own
		//*************************************************************
		private void Diagram_Copy(object sender, ExecutedRoutedEventArgs e)
		{
			// Items are deselected inside the loop, which changes SelectedItems, so the loop runs
			// over a snapshot list.
			List<object> s_items = new List<object>();
			s_items = diagram.SelectedItems.ToList();
			// Shapes whose AllowCopy is false are deselected, so diagram.Copy leaves them out.
			foreach (object item in s_items)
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

			// If nothing copyable is left, the clipboard is cleared so a later paste cannot bring
			// back older content.
			if (diagram.SelectedItems.Count() == 0)
				Clipboard.Clear();
			else
				diagram.Copy();
		}

		//*************************************************************
		//override Paste command and replace it with our own
		//*************************************************************
		private void Diagram_Paste(object sender, ExecutedRoutedEventArgs e)
		{
			// The untouched clipboard text is kept so it can be restored after diagram.Paste has
			// consumed a connection-free copy.
			string ClipBoard = Clipboard.GetText();
			List<Tuple<string, string>> MyConnectors = new List<Tuple<string, string>>();
			// Pairs of (block ID from the clipboard, block ID it will take in this diagram).
			List<Tuple<UInt16, UInt16>> blockSwaps = new List<Tuple<UInt16, UInt16>>();

			bool PasteOK = false;

			try
			{
				XDocument source = XDocument.Parse(ClipBoard);

				// Select all the block shape elements (ignore connections)
				var items = source.XPathSelectElements("/RadDiagram/Shapes/BlockShape");

				//////////////////////////////////
				// Go through the items and pull out the specific info we need
				//////////////////////////////////
				foreach (var xa in items)
				{
					// Set inside the loop, so a clipboard without BlockShape elements leaves
					// PasteOK false and nothing is pasted.
					PasteOK = true;
					var idAttribute = xa.Attribute("MyID");
					if (idAttribute == null)
					{
						// if this element doesn't have this expected attribute, skip it;
						PasteOK = false;
						// One shape without MyID stops the whole paste, not just that shape.
						break;
					}

					// A non-numeric or out-of-range value throws here and is caught below,
					// cancelling the paste.
					UInt16 blockID = Convert.ToUInt16(idAttribute.Value);

					// Find a free block
					int freeBlockIndex = ViewModel.FindFreeBlock(blockID);

					if (freeBlockIndex == -1)
					{
						//No Free Block To Copy To So STOP!
						PasteOK = false;

						// The high byte of the ID selects the block type name, e.g. 0x0305 >> 8 =
						// 3.
						MessageBox.Show(" Not enough " + ViewModel.ToolboxGallery.BlockNames[blockID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
						break;
					}

					InputBlockSelect typeID = (InputBlockSelect)(blockID & 0xFF00);
					// The new ID keeps the type byte and takes the free index as the low byte,
					// e.g. 0x0305 with free index 2 becomes 0x0302.
					blockSwaps.Add(new Tuple<UInt16, UInt16>(blockID, (UInt16)(typeID + freeBlockIndex)));
				}
				//////////////////////////////////
				//If ok Clip Out Connections
				//We do this now b/c the paste clears the clipboard
				//////////////////////////////////
				if (PasteOK)
				{
					// Materialized before the Remove call below so the removal does not change a
					// sequence still being read.
					var connectionItems = source.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
					if (connectionItems.Any())
					{
						foreach (var xc in connectionItems)
						{
							// A connection without these attributes throws on .Value, which lands
							// in the catch and cancels the paste.
							var sourcePosAttribute = xc.Attribute("SourceConnectorPosition").Value;
							var targetPosAttribute = xc.Attribute("TargetConnectorPosition").Value;

							MyConnectors.Add(new Tuple<string, string>(sourcePosAttribute, targetPosAttribute));
						}
						// The diagram then pastes shapes only; connections are rebuilt after the
						// paste from MyConnectors through the renamed connectors.
						source.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();

						Clipboard.SetText(source.ToString());
					}
				}
			}
			catch (Exception) //Incomplete/Corrupted Data prevents paste
			{
				// Malformed XML, missing elements or bad numbers all cancel the paste without a
				// message.
				PasteOK = false;
			}
			finally
			{
				// Runs on every outcome. Each reserved ID is handed back to SetFreeBlock before
				// the real paste, and RadDiagram_ShapeDeserialized asks FindFreeBlock again for
				// the pasted shapes.
				foreach (Tuple<UInt16, UInt16> blockSwap in blockSwaps)
				{
					//not happy with messing with tuple directly,
					//but don't want to pollute the view model with tuple stuff
					//especially since it's only used here for swaps
					ViewModel.SetFreeBlock(blockSwap.Item2);
				}
			}

			if (PasteOK)
			{
				try
				{
					// While this flag is set, RadDiagram_ShapeDeserialized records every pasted
					// connector in connectorMappings.
					ViewModel.Pasting = true;
					diagram.Paste(); // We do this last because it Clears The Clipboard
					foreach (Tuple<string, string> item in MyConnectors)
					{
						// A connection is recreated only when both of its ends belong to pasted
						// shapes.
						if (connectorMappings.ContainsKey(item.Item1) && connectorMappings.ContainsKey(item.Item2))
						{
							Tuple<string, BlockShape> source = connectorMappings[item.Item1];
							Tuple<string, BlockShape> target = connectorMappings[item.Item2];
							string sourcePos = source.Item1;
							string targetPos = target.Item1;

							IConnection MyConnection = diagram.AddConnection(source.Item2, target.Item2, sourcePos, targetPos, false);
							// Connector names are one letter followed by a number. The
							// lowercase-letter end carries the InputBlockSelect value and the
							// other end the SPN. For example, source "x258" and target "X40" give
							// selection 258 and SPN 40.
							string First = sourcePos.Substring(0, 1);
							string Second = targetPos.Substring(0, 1);
							int firstnum = int.Parse(sourcePos.Substring(1));
							int secondnum = int.Parse(targetPos.Substring(1));
							SPN theSPN;
							InputBlockSelect theSelection;

							if (Char.IsLower(First[0]))
							{
								theSPN = (SPN)((UInt32)secondnum);
								theSelection = (InputBlockSelect)((UInt32)firstnum);
							}
							else
							{
								theSPN = (SPN)((UInt32)firstnum);
								theSelection = (InputBlockSelect)((UInt32)secondnum);
							}

							(MyConnection as RadDiagramConnection).StrokeThickness = 2.0;
							ViewModel.selectInput(theSPN, theSelection);
						}
					}
					// The settings of each clipboard block are copied onto the block ID it was
					// paired with.
					foreach (Tuple<UInt16, UInt16> blockSwap in blockSwaps)
					{
						//not happy with messing with tuple directly
						ViewModel.Copy_Block_Settings(blockSwap.Item1, blockSwap.Item2, 3);
					}
				}

				finally
				{
					// Restores the original text so the same content can be pasted again, and
					// clears the mappings so the next paste starts empty.
					Clipboard.SetText(ClipBoard);
					connectorMappings.Clear();
					ViewModel.Pasting = false;
				}
			}
		}

		//*************************************************************
		// Shape Serialize Routine
		//*************************************************************
		private void SerializeBlockShape(BlockShape shape, SerializationInfo serializationInfo)
		{
			serializationInfo["MyName"] = shape.BlockName.ToString();
			serializationInfo["MyID"] = shape.BlockID.ToString();
			// Block IDs whose high byte is 0x00, 0x01 or 0x0B carry three extra fields.
			// RadDiagram_ShapeDeserialized reads exactly this set back, so the two conditions must
			// stay in step.
			if (((shape.BlockID & 0xFF00) == 0x0100) || ((shape.BlockID & 0xFF00) == 0x0) || ((shape.BlockID & 0xFF00) == 0x0B00))
			{
				serializationInfo["MyType"] = shape.TypeKey.ToString();
				serializationInfo["MyText"] = shape.CustomText.ToString();
				serializationInfo["InputSPN"] = shape.InBlockSelect_SPN.ToString();
			}
		}

		//*************************************************************
		// Diagram Serialize Routine
		//*************************************************************
		private void Custom_ItemSerializing(object sender, SerializationEventArgs<IDiagramItem> e)
		{
			// Registered on SerializationService.Default in the constructor, so it runs for items
			// of every diagram serialized through that service.
			BlockShape shape = e.Entity as BlockShape;
			if (shape != null)
			{
				SerializeBlockShape(shape, e.SerializationInfo);
			}
		}

		//*************************************************************
		// Shape Serialize Routine
		//*************************************************************
		private void RadDiagram_ShapeSerialized(object sender, ShapeSerializationRoutedEventArgs e)
		{
			BlockShape shape = e.Shape as BlockShape;
			if (shape != null)
			{
				// Writes only when MyName is missing, so fields already written by
				// Custom_ItemSerializing are left as they are.
				if (e.SerializationInfo["MyName"] == null)
				{
					SerializeBlockShape(shape, e.SerializationInfo);
				}
			}
		}

		//*************************************************************
		// Shape Deserialize Routine
		//*************************************************************
		private void RadDiagram_ShapeDeserialized(object sender, ShapeSerializationRoutedEventArgs e)
		{
			if (e.Shape as BlockShape != null)
			{
				// Connector names are captured before the shape is reconfigured; they become the
				// keys that the clipboard's connection positions refer to.
				List<string> MyNames = new List<string>();
				MyNames.AddRange(e.Shape.Connectors.Select(c => c.Name));
				// The runtime enum type of the current value is used by Enum.Parse below.
				Type dataType = (e.Shape as BlockShape).InBlockSelect_SPN.GetType();
				(e.Shape as BlockShape).BlockName = e.SerializationInfo["MyName"].ToString();
				(e.Shape as BlockShape).BlockID = Convert.ToUInt16(e.SerializationInfo["MyID"]);
				// A high byte of 0xFF marks a comment shape, whose text is set to a fixed default
				// rather than read from the serialization info.
				if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0xFF00)
				{
					(e.Shape as BlockShape).CommentText = "Comments Can Be\nPlaced Here";
					(e.Shape as BlockShape).TypeKey = "Comment";
				}
				else if (((e.Shape as BlockShape).BlockID & 0xFF00) == 0x0100 ||
						((e.Shape as BlockShape).BlockID & 0xFF00) == 0x0 ||
						((e.Shape as BlockShape).BlockID & 0xFF00) == 0x0B00)
				{
					(e.Shape as BlockShape).TypeKey = e.SerializationInfo["MyType"].ToString();
					(e.Shape as BlockShape).CustomText = e.SerializationInfo["MyText"].ToString();
					(e.Shape as BlockShape).InBlockSelect_SPN = (SPN)Enum.Parse(dataType, e.SerializationInfo["InputSPN"].ToString());
					// These types keep the serialized BlockID and mark it as used.
					ViewModel.SetUsedBlock((e.Shape as BlockShape).BlockID);
				}
				else
				{
					// All other types are given a free index of their type and configured as new
					// blocks.
					int index = ViewModel.FindFreeBlock((e.Shape as BlockShape).BlockID);

					if (!ViewModel.NoFreeBlock(index, (BlockShape)e.Shape, diagram))
					    ViewModel.ConfigureNewBlockShape(index, (BlockShape)e.Shape, M_ID);
				}
				//If We Are Pasting Then Load The Clipboard Connections Dictionary
				if (ViewModel.Pasting)
				{
					for (int i = 0; i < MyNames.Count; i++)
					{
						// Keys are the names captured before configuration, values the names the
						// shape has after it.
						connectorMappings.Add(MyNames[i], new Tuple<string, BlockShape>(e.Shape.Connectors[i].Name, e.Shape as BlockShape));
					}
				}
			}
		}

		//*************************************************************
		// Determines If A Connection Gets Made
		//*************************************************************
		private void diagram_ConnectionManipulationCompleted(object sender, ManipulationRoutedEventArgs e)
		{
			bool alreadyConnected = false;
			ManipulationStatus ManipStatus = e.ManipulationStatus;

			// Only an attach with both ends known is evaluated. Every other branch sets Handled,
			// which is how this handler refuses the change.
			if (ManipStatus == ManipulationStatus.Attaching && e.Connection.SourceConnectorResult != null && e.Connector != null)
			{
				// A connection being attached must have exactly two manipulation points.
				if (e.Connection.ManipulationPoints.Count == 2)
				{
					string hoverconnector = e.Connection.SourceConnectorResult.Name;
					string connector = e.Connector.Name;
					Macro3DisplayDiagram Diagram = (Macro3DisplayDiagram)sender;
					string First = hoverconnector.Substring(0, 1);
					string Second = connector.Substring(0, 1);
					int firstnum = int.Parse(hoverconnector.Substring(1));
					int secondnum = int.Parse(connector.Substring(1));
					// A connector whose name starts with uppercase "A" takes one connection only;
					// any existing connection on it blocks the new one.
					if (First == "A")
					{
						foreach (IConnection item in Diagram.Connections)
						{
							IConnection ic = item;
							if (hoverconnector == ic.SourceConnectorPosition || hoverconnector == ic.TargetConnectorPosition)
							{
								alreadyConnected = true;
							}
						}
					}
					else if (Second == "A")
					{
						foreach (IConnection item in Diagram.Connections)
						{
							IConnection ic = item;
							if (connector == ic.SourceConnectorPosition || connector == ic.TargetConnectorPosition)
							{
								alreadyConnected = true;
							}
						}
					}
					//If the input is already connected - don't allow the connection 
					if (alreadyConnected)
					{
						e.Handled = true;
					}
					else if (First == Second)
					{
						e.Handled = true;
					}
					else if (First.ToUpper() == Second.ToUpper())
					{
						SPN theSPN;
						InputBlockSelect theSelection;

						if (Char.IsLower(First[0]))
						{
							theSPN = (SPN)((UInt32)secondnum);
							theSelection = (InputBlockSelect)((UInt32)firstnum);
						}
						else
						{
							theSPN = (SPN)((UInt32)firstnum);
							theSelection = (InputBlockSelect)((UInt32)secondnum);
						}
						// The link is refused if it would close a loop; otherwise it is drawn
						// thicker and the selection is written to the view model.
						if (is_it_a_loop(theSelection, theSPN)) e.Handled = true;
						else
						{
							(e.Connection as RadDiagramConnection).StrokeThickness = 2.0;
							ViewModel.selectInput(theSPN, theSelection);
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
			else if (ManipStatus == ManipulationStatus.Detaching || ManipStatus == ManipulationStatus.Moved)
			{
				e.Handled = true;
			}
			else
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Walks backwards from the block that the selection names. The high byte is the type and
		/// the low byte the index, e.g. 0x0305 gives type 3, index 5. The walk returns true if it
		/// reaches spn.
		/// </summary>
		private bool is_it_a_loop(InputBlockSelect select, SPN spn)
		{
			//Loop Through From All SPN's On The Block To The Original Network To Find Loops
			bool loop_detected = false;

			InputBlockSelect sel = select;
			int index = (int)((UInt16)sel & 0x00ff);
			int typeID = (int)(((UInt16)sel & 0xff00) >> 8);

			SPN spn_temp = 0;
			if (sel != InputBlockSelect.NotUsed)
			{
				UInt32 num_conn = ViewModel.ToolboxGallery.BlockNumConnectors[typeID];
				// Per the comment, a block with two connectors has one input; a block of type
				// LoopbackBlock1 ends the walk.
				if ((num_conn == 2) && ((sel & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1)) //One input Blocks
				{
					do
					{
						// The SPN holding a block's input selection is BlockInSelSPN[type] + index
						// × BlockNumParams[type], e.g. 100 + 5 × 4 = 120. Its current value names
						// the next block upstream.
						spn_temp = (SPN)((UInt32)ViewModel.ToolboxGallery.BlockInSelSPN[typeID] + (UInt32)(index * (long)ViewModel.ToolboxGallery.BlockNumParams[typeID]));
						sel = (InputBlockSelect)ViewModel.GetValueFromSPN(spn_temp);    // Next InputSel
						typeID = (int)(((UInt16)sel & 0xff00) >> 8);
						index = (int)((UInt16)sel & 0x00ff);
						if (sel != InputBlockSelect.NotUsed)
						{
							num_conn = ViewModel.ToolboxGallery.BlockNumConnectors[typeID];
						}
						else
						{
							num_conn = 0;
						}

					} while ((sel != InputBlockSelect.NotUsed) && ((sel & (InputBlockSelect)0xff00) != InputBlockSelect.LoopbackBlock1) && (spn_temp != spn) && (num_conn == 2));  // Get to the end of the 1 input chain  
				}

				// True only if the one-input chain stopped on the SPN being connected.
				loop_detected = (bool)(spn_temp == spn);

				// A block with more inputs has its input-selection SPNs at consecutive addresses.
				// Each one is checked directly and then followed recursively.
				if ((loop_detected == false) && (num_conn > 2))
				{
					spn_temp = (SPN)((UInt32)ViewModel.ToolboxGallery.BlockInSelSPN[typeID] + (UInt32)(index * (long)ViewModel.ToolboxGallery.BlockNumParams[typeID]));
					for (UInt32 i = 0; i < (num_conn - 1) && (loop_detected == false); i++)
					{
						sel = (InputBlockSelect)ViewModel.GetValueFromSPN((SPN)((UInt32)spn_temp + i));
						loop_detected = (((UInt32)spn_temp + i) == (UInt32)spn) ? true : false;
						if (loop_detected == false)
							loop_detected = is_it_a_loop(sel, spn);
					}
				}
			}

			return loop_detected;
		}

		private void diagram_PreviewAdditionalContentActivated(object sender, AdditionalContentActivatedEventArgs e)
		{
			// Connections, multi-selections and MacroConnShape items get no settings content.
			IDiagramItem item = e.ContextItems.First();
			if (item is RadDiagramConnection || e.ContextItems.Count() > 1 || item is MacroConnShape)
			{
				e.Handled = true;
			}
			else if (item is BlockShape)
			{
				// The defaults below show the settings and text tabs with settings selected; the
				// branches may then hide tabs and resize the pane.
				string typekey = ((item as BlockShape)).TypeKey;
				ViewModel.ColorVisibility = Visibility.Collapsed;
				ViewModel.ColorSelected = false;
				ViewModel.TextEntryVisibility = Visibility.Visible;
				ViewModel.TextEntrySelected = false;
				ViewModel.SettingsTabVisibility = Visibility.Visible;
				ViewModel.SettingsSelected = true;
				if (typekey != null)
				{

					// TypeKey is matched by substring in this order and the first match wins. A
					// key containing both "Input" and "Select" gets the Input size; a key matching
					// nothing keeps the previous pane size.
					if (typekey.IndexOf("Input") != -1 || typekey.IndexOf("Timer") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 175;
						settingsPane.SettingsPaneViewWidth = 400;
					}
					else if (typekey.IndexOf("CANRx") != -1 || typekey.IndexOf("CANTx") != -1)
					{
						if ((item as BlockShape).BlockName.IndexOf("J1939 Rx") != -1) settingsPane.SettingsPaneViewHeight = 300;
						else settingsPane.SettingsPaneViewHeight = 250;
						settingsPane.SettingsPaneViewWidth = 375;
					}
					else if (typekey.IndexOf("Monitor") != -1 || typekey.IndexOf("Feedback") != -1 || typekey.IndexOf("Latch") != -1 || typekey.IndexOf("Loop") != -1
							|| typekey.IndexOf("Select") != -1 || typekey.IndexOf("Boolean") != -1 || typekey.IndexOf("Compare") != -1 || (item as BlockShape).BlockName.IndexOf("LED") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 80;
						settingsPane.SettingsPaneViewWidth = 250;
						ViewModel.SettingsTabVisibility = Visibility.Collapsed;
						ViewModel.SettingsSelected = false;
						ViewModel.TextEntrySelected = true;
					}
					else if (typekey.IndexOf("PID") != -1)
					{
						if ((item as BlockShape).BlockName.IndexOf("Custom") != -1) settingsPane.SettingsPaneViewHeight = 255;
						else settingsPane.SettingsPaneViewHeight = 150;
						settingsPane.SettingsPaneViewWidth = 260;
					}
					else if (typekey.IndexOf("Scale") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 350;
						settingsPane.SettingsPaneViewWidth = 700;
					}
					else if (typekey.IndexOf("Sequence") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 300;
						settingsPane.SettingsPaneViewWidth = 700;
					}
					else if (typekey.IndexOf("Ramp") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 125;
						settingsPane.SettingsPaneViewWidth = 250;
					}
					else if (typekey.IndexOf("Fault") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 125;
						settingsPane.SettingsPaneViewWidth = 500;
					}
					else if (typekey.IndexOf("Write") != -1 || typekey.IndexOf("Variable") != -1 || typekey.IndexOf("Constant") != -1 || typekey.IndexOf("Retain") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 100;
						settingsPane.SettingsPaneViewWidth = 250;
					}
					else if (typekey.IndexOf("Math") != -1)
					{
						settingsPane.SettingsPaneViewHeight = 80;
						settingsPane.SettingsPaneViewWidth = 250;
						if ((item as BlockShape).BlockName.IndexOf("Add") == -1 && (item as BlockShape).BlockName.IndexOf("Multiply") == -1
							&& (item as BlockShape).BlockName.IndexOf("Subtract") == -1 && (item as BlockShape).BlockName.IndexOf("Power") == -1)
						{
							ViewModel.SettingsTabVisibility = Visibility.Collapsed;
							ViewModel.SettingsSelected = false;
							ViewModel.TextEntrySelected = true;
						}
					}
					else if (typekey.IndexOf("Output") != -1)
					{
						// Output keys containing "5" get the shorter pane.
						if (typekey.IndexOf("5") == -1) settingsPane.SettingsPaneViewHeight = 220;
						else settingsPane.SettingsPaneViewHeight = 165;
						settingsPane.SettingsPaneViewWidth = 340;
					}
					else if (typekey.IndexOf("Comment") != -1)
					{
						// Comments offer only the colour tab.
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

		private void diagram_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
		{
			// While the view model is drawing the diagram, the snapping and freeing below are
			// skipped; the memory accounting after it still runs.
			if (!ViewModel.DrawingDiagram)
			{
				//Do The Action
				foreach (object item in e.NewItems)
				{
					object ob = item;
					if (ob is BlockShape)
					{
						int snapx = (sender as Macro3DisplayDiagram).SnapX;
						int snapy = (sender as Macro3DisplayDiagram).SnapY;
						// Rounds to the nearest grid multiple, e.g. X = 57 with snap 20 gives
						// (int)(2.85 + 0.5) = 3, so X = 60.
						int tmp = (int)((ob as BlockShape).X / snapx + 0.5);
						tmp *= snapx;
						(ob as BlockShape).X = tmp;
						tmp = (int)((ob as BlockShape).Y / snapy + 0.5);
						tmp *= snapy;
						(ob as BlockShape).Y = tmp;
						// Matches the block name exactly, trailing space included.
						if ((ob as BlockShape).BlockName == "Comment ")
						{
							//Send Comment Shape To Back
							List<BlockShape> send = new List<BlockShape>();
							send.Add(ob as BlockShape);
							diagram.SendToBack(send, true);
						}
					}
				}
				foreach (object item in e.OldItems)
				{
					if (item is RadDiagramConnection)
					{
						RadDiagramConnection conn = item as RadDiagramConnection;
						// The empty check keeps Substring from throwing on an unattached end.
						if (conn.SourceConnectorPosition != "")
						{
							// Whichever end carries an "A" connector has its SPN reset to NotUsed
							// when the connection is removed.
							if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
							{
								SPN spn = (SPN)(uint)int.Parse(conn.SourceConnectorPosition.Substring(1));
								ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
							}
						}
						if (conn.TargetConnectorPosition != "")
						{
							if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
							{
								SPN spn = (SPN)(uint)int.Parse(conn.TargetConnectorPosition.Substring(1));
								ViewModel.selectInput(spn, InputBlockSelect.NotUsed);
							}
						}
					}
					if (item is BlockShape)
					{
						// Comment shapes (0xFF00) do not belong to the block pool and are not
						// freed.
						if (!((item as BlockShape).BlockID == 0xFF00))
							ViewModel.SetFreeBlock((item as BlockShape).BlockID);
					}
				}

			}
			// Any action other than Add or Remove resets memory usage to zero and recomputes the
			// bar.
			if (e.Action.ToString() == "Add")
			{
				foreach (object item in e.NewItems)
				{
					object ob = item;
					if (ob is BlockShape)
					{
						ViewModel.MemoryBarUpdate((ob as BlockShape).BlockID);
						if ((ob as BlockShape).TypeKey.IndexOf("Retain") != -1 || (ob as BlockShape).TypeKey.IndexOf("Monitor") != -1
										|| (ob as BlockShape).TypeKey.IndexOf("Input") != -1 || (ob as BlockShape).TypeKey.IndexOf("Output") != -1)
						{
							ViewModel.AddSTBlock((ob as BlockShape).BlockID, (ob as BlockShape).CustomText);
						}
						// The warning does not block the add; the shape stays in the diagram.
						if (ViewModel.MemUsage > 100) //Memory Limit Exceeded
							MessageBox.Show("Memory Limit Exceeded. Blocks Must Be Removed Before Downloading.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
			}
			else if (e.Action.ToString() == "Remove")
			{
				foreach (object item in e.OldItems)
				{
					object ob = item;
					if (ob is BlockShape)
					{
						if (!((ob as BlockShape).BlockID == 0xFF00)) //Not A Comment
						{
							ViewModel.SetFreeBlock((ob as BlockShape).BlockID);
							ViewModel.MemoryBarUpdate((ob as BlockShape).BlockID);
							if ((ob as BlockShape).TypeKey.IndexOf("Retain") != -1 || (ob as BlockShape).TypeKey.IndexOf("Monitor") != -1
										|| (ob as BlockShape).TypeKey.IndexOf("Input") != -1 || (ob as BlockShape).TypeKey.IndexOf("Output") != -1)
							{
								ViewModel.RemoveSTBlock((ob as BlockShape).BlockID);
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
		private void xDiagram_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			RadDiagram xd = sender as RadDiagram;
			// Without Ctrl the wheel scrolls vertically by a fifth of the delta, e.g. 120 scrolls
			// 24.
			if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
				xd.Scroll(0, (e.Delta / 5));
		}

		private void xDiagram_PreviewZoom(object sender, DiagramZoomEventArgs e)
		{
			// Zooming happens only while a Ctrl key is held.
			if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
				e.Handled = true;
		}

		private void Macro3Diagram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var ribbonViewModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();
			// The ribbon shows the macro buttons and the print button only while this screen is
			// visible; CurrentMacroIndex is set to 3 on both show and hide.
			ribbonViewModel.MacroEditorButtonsVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
			ribbonViewModel.CurrentMacroIndex = 3;
			ribbonViewModel.PrintButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
			ribbonViewModel.Display_diagram = diagram;
			// The ribbon gets the same dictionary instance, so clearing it here also clears it
			// there.
			ribbonViewModel.connectorMappings = connectorMappings;
			diagram.SelectedItem = null;
			// Clear the collapsed settings panel to avoid memory issues 
			if (diagram.SettingsContentPresenter != null)
				diagram.SettingsContentPresenter.Content = null;
		}
	}
}
