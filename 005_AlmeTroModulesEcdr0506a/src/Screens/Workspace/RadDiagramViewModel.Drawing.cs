/*
 * Resets and redraws the block diagram of the workspace, made of a main canvas and ten macro
 * canvases. RestoreGallery returns every toolbox gallery, the free-block table, the stored custom
 * texts and pin labels, the layout cursors and all eleven canvases to an empty state, then gives
 * each macro canvas its In and Out connector shapes. SetBlockCount writes the number of blocks of
 * each type into that type's count parameter. DrawDiagram walks the block types in a fixed order
 * and hands each root parameter to loadBlock, sharing the X, Y, YMax and Xshift cursors with it.
 * DrawDiagram clears nothing itself, so a redraw starts from empty canvases only after
 * RestoreGallery has run.
 */
using System;
using System.Windows;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
	public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
	{
		/// <summary>
		/// Puts the workspace back to an empty state. Custom texts and pin labels come from
		/// GetAndMonitor lookups, and any lookup that yields null is skipped rather than failing
		/// the reset.
		/// </summary>
		public void RestoreGallery()
		{
			ToolboxGallery.RestoreAllItems();
			M1ToolboxGallery.RestoreAllItems();
			M2ToolboxGallery.RestoreAllItems();
			M3ToolboxGallery.RestoreAllItems();
			M4ToolboxGallery.RestoreAllItems();
			M5ToolboxGallery.RestoreAllItems();
			M6ToolboxGallery.RestoreAllItems();
			M7ToolboxGallery.RestoreAllItems();
			M8ToolboxGallery.RestoreAllItems();
			M9ToolboxGallery.RestoreAllItems();
			M10ToolboxGallery.RestoreAllItems();
			// Clears the 22 by 8 FreeBlocks table and resets the custom text of every block of
			// each of the 22 types. A block ID carries the type in its high byte and the index in
			// its low byte, so type 3, index 5 gives 0x0305. The reset text is empty at position
			// -1,-1, which loadBlock reads as no stored position. The k loop sits inside the j
			// loop, so each type's texts are reset eight times, each time with the same result.
			for (int i = 0; i < 22; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					FreeBlocks[i, j] = 0U;
					for (int k = 0; k < (int)ToolboxGallery.MaxBlocks[i]; k++)
					{
						CusTxt customText = GetAndMonitorCustomText((InputBlockSelect)(i << 8 | k), "RestoreGallery");
						if (customText != null)
						{
							customText.DefaultValue = "";
							customText.X = new decimal(-1);
							customText.Y = new decimal(-1);
						}
					}
				}
			}
			PinText pinText;
			InputBlockSelect connectorBlock = InputBlockSelect.ConnectorBlock1;
			// Connector blocks come in groups of twelve, one group per macro. Each pass labels six
			// pins In 1 to In 6 and six pins Out 1 to Out 6. The eleven increments in the body
			// plus the one in the for header advance connectorBlock by 12, so pass m covers
			// ConnectorBlock1 + 12m through + 12m + 11, over 21 groups.
			for (int m = 0; m < 21; m++, connectorBlock += 1)
			{
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "In 1";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "In 2";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "In 3";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "In 4";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "In 5";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "In 6";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "Out 1";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "Out 2";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "Out 3";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "Out 4";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "Out 5";
				}
				connectorBlock += 1;
				pinText = GetAndMonitorPinText(connectorBlock, "RestoreGallery");
				if (pinText != null)
				{
					pinText.DefaultValue = "Out 6";
				}
			}
			// OutXpos and OutIdx at -1 mean that no output column and no output shape are recorded
			// yet, and loadBlock tests for -1 before it lines up output blocks. colridx holds one
			// wire-colour index per canvas, and entries 0 to MaxBlocks[19]/12 are zeroed, the same
			// range DrawDiagram sets up its cursors for.
			OutXpos = -1.0;
			OutIdx = -1;
			for (int l = 0; l <= ToolboxGallery.MaxBlocks[19] / 12U; l++)
			{
				colridx[l] = 0;
			}
			// Each canvas is emptied, and each macro canvas then gets its In connector at (10,8)
			// and its Out connector at (1000,8). loadBlock finds these shapes by searching
			// BlockName for "In" and "Out", so the names have to keep those words. The Count check
			// right after Clear adds the connectors only to a canvas that is actually empty.
			DiagramContent.diagram.Clear();
			M1DiagramContent.diagram.Clear();
			if (M1DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 1 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M1DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 1 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M1DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M2DiagramContent.diagram.Clear();
			if (M2DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 2 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M2DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 2 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M2DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M3DiagramContent.diagram.Clear();
			if (M3DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 3 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M3DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 3 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M3DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M4DiagramContent.diagram.Clear();
			if (M4DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 4 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M4DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 4 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M4DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M5DiagramContent.diagram.Clear();
			if (M5DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 5 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M5DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 5 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M5DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M6DiagramContent.diagram.Clear();
			if (M6DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 6 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M6DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 6 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M6DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M7DiagramContent.diagram.Clear();
			if (M7DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 7 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M7DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 7 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M7DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M8DiagramContent.diagram.Clear();
			if (M8DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 8 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M8DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 8 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M8DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M9DiagramContent.diagram.Clear();
			if (M9DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 9 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M9DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 9 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M9DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			M10DiagramContent.diagram.Clear();
			if (M10DiagramContent.diagram.Shapes.Count == 0)
			{
				MacroConnShape macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 10 In"
				};
				Point shapeAbsPos = new Point
				{
					X = 10.0,
					Y = 8.0
				};
				M10DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
				macroConnShape = new MacroConnShape
				{
					BlockName = "Macro 10 Out"
				};
				shapeAbsPos = new Point
				{
					X = 1000.0,
					Y = 8.0
				};
				M10DiagramContent.diagram.AddShape(macroConnShape, new Point?(shapeAbsPos), false);
			}
			// CurrBlockCount is zeroed from index 0 for GetLength(0) elements. Any exception from
			// clearing Retain or Monitor is caught and discarded, so the reset runs to the end.
			Array.Clear(CurrBlockCount, 0, CurrBlockCount.GetLength(0));
			try
			{
				ServiceToolData.Retain.Clear();
				ServiceToolData.Monitor.Clear();
			}
			catch (Exception ex) { ex.GetType(); }
		} // RestoreGallery


		/// <summary>
		/// Writes the block count of each type into that type's count parameter, whose SPN is the
		/// type (the high byte of the enum value) times 1000. Types after FeedbackBlock1 move down
		/// by one, as DrawDiagram's spnGroup does for types above 11. Example: a value with high
		/// byte 5 gives SPN 5000, and one past FeedbackBlock1 with high byte 14 gives 13000.
		/// Enum.GetValues returns every defined member, so if the enum has several members of one
		/// type, that parameter is written once per member, each time with what GetBlockCount
		/// returns.
		/// </summary>
		public void SetBlockCount()
		{
			Array values = Enum.GetValues(typeof(InputBlockSelect));
			foreach (InputBlockSelect firstBlock in values)
			{
				if (firstBlock > InputBlockSelect.InputBlock1 && firstBlock < InputBlockSelect.InvalidBlock && firstBlock != InputBlockSelect.FeedbackBlock1)
				{
					int countSpn = ((ushort)firstBlock >> 8 & 255);
					if (firstBlock > InputBlockSelect.FeedbackBlock1)
					{
						countSpn--;
					}
					countSpn *= 1000;
					Parm countParm = GetAndMonitorParameter((SPN)countSpn, "SetBlockCount");
					int blockCount = GetBlockCount((ushort)firstBlock);
					if (countParm != null)
					{
						countParm.DefaultValue = blockCount;
					}
				}
			}
		} // SetBlockCount

		public bool Pasting
		{
			get
			{
				return os;
			}
			set
			{
				os = value;
			}
		}

		/// <summary>
		/// True only while DrawDiagram runs; it is set on entry and cleared on the last line.
		/// </summary>
		public bool DrawingDiagram
		{
			get
			{
				return ot;
			}
			set
			{
				ot = value;
			}
		}

		/// <summary>
		/// Lays out every configured block by calling loadBlock once per root parameter, type by
		/// type: connector blocks, output blocks, monitor blocks, CAN transmit, write and fault
		/// blocks, then the remaining types. A block that an earlier pass claims through loadBlock
		/// is already placed when a later pass reaches it, so changing the order changes the
		/// layout. Before each root, the canvas cursor X goes back to the left column (20 on the
		/// main canvas, 160 on a macro canvas) and Y to the lowest row used so far.
		/// </summary>
		public void DrawDiagram()
		{
			DrawingDiagram = true;
			CustomGalleryShape galleryShape = null;
			int blockCount = 0;
			int macroID = 0;
			uint blockType = 19U;
			// The cursor arrays are indexed by canvas: 0 is the main canvas and 1 to
			// MaxBlocks[19]/12 are the macro canvases. Rows start at Y = 16 and Xshift at 0.
			X[0] = 20.0;
			Xshift[0] = 0.0;
			YMax[0] = 16.0;
			for (int i = 1; i <= ToolboxGallery.MaxBlocks[blockType] / 12U; i++)
			{
				X[i] = 160.0;
				Xshift[i] = 0.0;
				YMax[i] = 16.0;
			}
			Parm countParm = GetAndMonitorParameter(SPN.NumConnectorBlocks, "DrawDiagram");
			if (countParm != null)
			{
				blockCount = (int)countParm.DefaultValue;
				blockType = 19U;
				for (int j = 0; j < blockCount; j++)
				{
					if (j >= ToolboxGallery.MaxBlocks[blockType])
					{
						break;
					}
					// Connector blocks are numbered in groups of 12. The first six of each group
					// are drawn on the main canvas and the last six inside macro j/12 + 1.
					// Examples: j = 4 gives 0, j = 7 gives 1, j = 13 gives 0 and j = 18 gives 2.
					// Connector j is read from SPN 18001 + j, and the count parameter caps how
					// many are tried.
					macroID = (j % 12 >= 6) ? (j / 12 + 1) : 0;
					X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
					galleryShape = null;
					Y[macroID] = YMax[macroID];
					double yShift = loadBlock((SPN)(18001 + j), InputBlockSelect.ConnectorBlock1 + (ushort)j, ref galleryShape);
					// loadBlock returns 96 when it placed a new shape, and 0 otherwise. A positive
					// result moves the next row down by that amount and steps Xshift through 0,
					// 10, 20, 30 and back to 0, which staggers consecutive rows. The same update
					// follows every loadBlock call below.
					if (yShift > 0.0)
					{
						YMax[macroID] += yShift;
						Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
					}
				}
			}
			// Output blocks are type 0 with IDs 0 to MaxBlocks[0] - 1. Block k is read from SPN k
			// + 1, and there is no count parameter, so every slot is tried.
			for (int k = 0; k < (int)ToolboxGallery.MaxBlocks[0]; k++)
			{
				InputBlockSelect outputBlock = (InputBlockSelect)k;
				macroID = GetMacroID(outputBlock);
				X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
				galleryShape = null;
				Y[macroID] = YMax[macroID];
				double yShift = loadBlock((SPN)(1 + k), outputBlock, ref galleryShape);
				if (yShift > 0.0)
				{
					YMax[macroID] += yShift;
					Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
				}
			}
			// Monitor blocks are tried up to a fixed 20, capped by MaxBlocks[4], instead of using
			// a count parameter. Block i's first parameter is 4001 + i × BlockNumParams[4]; with 3
			// parameters per block, block 2 starts at 4007.
			blockCount = 20;
			blockType = 4U;
			for (int i = 0; i < blockCount; i++)
			{
				if (i >= ToolboxGallery.MaxBlocks[blockType])
				{
					break;
				}
				macroID = GetMacroID(InputBlockSelect.MonitorBlock1 + (ushort)i);
				X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
				galleryShape = null;
				Y[macroID] = YMax[macroID];
				double yShift = loadBlock((SPN)(4001 + i * (int)ToolboxGallery.BlockNumParams[blockType]), InputBlockSelect.MonitorBlock1 + (ushort)i, ref galleryShape);
				if (yShift > 0.0)
				{
					YMax[macroID] += yShift;
					Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
				}
			}
			// CAN transmit, write and fault blocks each read their count from a dedicated count
			// parameter and are skipped when that parameter is missing. Their first parameters
			// start at 10001, 7001 and 20003, stepping by the type's BlockNumParams.
			countParm = GetAndMonitorParameter(SPN.NumCanTxBlocks, "DrawDiagram");
			if (countParm != null)
			{
				blockCount = (int)countParm.DefaultValue;
				blockType = 10U;
				for (int i = 0; i < blockCount; i++)
				{
					if (i >= ToolboxGallery.MaxBlocks[blockType])
					{
						break;
					}
					macroID = GetMacroID(InputBlockSelect.CAN_TxBlock1 + (ushort)i);
					X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
					galleryShape = null;
					Y[macroID] = YMax[macroID];
					double yShift = loadBlock((SPN)(10001 + i * (int)ToolboxGallery.BlockNumParams[blockType]), InputBlockSelect.CAN_TxBlock1 + (ushort)i, ref galleryShape);
					if (yShift > 0.0)
					{
						YMax[macroID] += yShift;
						Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
					}
				}
			}
			countParm = GetAndMonitorParameter(SPN.NumWriteBlocks, "DrawDiagram");
			if (countParm != null)
			{
				blockCount = (int)countParm.DefaultValue;
				blockType = 7U;
				for (int i = 0; i < blockCount; i++)
				{
					if (i >= ToolboxGallery.MaxBlocks[blockType])
					{
						break;
					}
					macroID = GetMacroID(InputBlockSelect.WriteBlock1 + (ushort)i);
					X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
					galleryShape = null;
					Y[macroID] = YMax[macroID];
					double yShift = loadBlock((SPN)(7001 + i * (int)ToolboxGallery.BlockNumParams[blockType]), InputBlockSelect.WriteBlock1 + (ushort)i, ref galleryShape);
					if (yShift > 0.0)
					{
						YMax[macroID] += yShift;
						Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
					}
				}
			}
			countParm = GetAndMonitorParameter(SPN.NumFaultBlocks, "DrawDiagram");
			if (countParm != null)
			{
				blockCount = (int)countParm.DefaultValue;
				blockType = 21U;
				for (int i = 0; i < blockCount; i++)
				{
					if (i >= ToolboxGallery.MaxBlocks[blockType])
					{
						break;
					}
					macroID = GetMacroID(InputBlockSelect.FaultBlock1 + (ushort)i);
					X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
					galleryShape = null;
					Y[macroID] = YMax[macroID];
					double yShift = loadBlock((SPN)(20003 + i * (int)ToolboxGallery.BlockNumParams[blockType]), InputBlockSelect.FaultBlock1 + (ushort)i, ref galleryShape);
					if (yShift > 0.0)
					{
						YMax[macroID] += yShift;
						Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
					}
				}
			}
			int blockTypeCount = 22;
			for (int l = 0; l < blockTypeCount; l++)
			{
				// The remaining types. Type 0 was drawn above, and type 1 is not walked as a root.
				// Types 4, 7, 10, 19 and 21 were handled above, and 11 is skipped. The count
				// parameter follows the SetBlockCount rule, type times 1000 with types above 11
				// moved down by one, so l = 15 gives 14000. A type whose BlockInSelSPN is None is
				// skipped. Otherwise block j is ID l << 8 | j, and its first parameter is
				// BlockInSelSPN[l] + j × BlockNumParams[l].
				if (l >= 2 && l != 4 && l != 7 && l != 10 && l != 11 && l != 19 && l != 21)
				{
					int spnGroup = (l > 11) ? (l - 1) : l;
					Parm typeCountParm = GetAndMonitorParameter((SPN)(spnGroup * 1000), "DrawDiagram");
					if (typeCountParm != null)
					{
						int typeBlockCount = (int)typeCountParm.DefaultValue;
						for (int j = 0; j < typeBlockCount; j++)
						{
							if (j >= ToolboxGallery.MaxBlocks[l])
							{
								break;
							}
							if (!(ToolboxGallery.BlockInSelSPN[l] == SPN.None))
							{
								macroID = GetMacroID((InputBlockSelect)(((ushort)l << 8) + (ushort)j));
								X[macroID] = ((macroID == 0) ? 20.0 : 160.0);
								galleryShape = null;
								Y[macroID] = YMax[macroID];
								double yShift = loadBlock((SPN)((uint)ToolboxGallery.BlockInSelSPN[l] + (uint)(j * ToolboxGallery.BlockNumParams[l])), (InputBlockSelect)(((ushort)l << 8) + (ushort)j), ref galleryShape);
								if (yShift > 0.0)
								{
									YMax[macroID] += yShift;
									Xshift[macroID] = (Xshift[macroID] + 10.0) % 40.0;
								}
							}
						}
					}
				}
			}
			DrawingDiagram = false;
		} // DrawDiagram
	}
}
