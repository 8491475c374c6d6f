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
			for (int i = 0; i < 22; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					FreeBlocks[i, j] = 0U;
					for (int k = 0; k < (int)ToolboxGallery.MaxBlocks[i]; k++)
					{
						CusTxt andMonitorCustomText = GetAndMonitorCustomText((InputBlockSelect)(i << 8 | k), "RestoreGallery");
						if (andMonitorCustomText != null)
						{
							andMonitorCustomText.DefaultValue = "";
							andMonitorCustomText.X = new decimal(-1);
							andMonitorCustomText.Y = new decimal(-1);
						}
					}
				}
			}
			PinText andMonitorPinText;
			InputBlockSelect inputBlockSelect = InputBlockSelect.ConnectorBlock1;
			for (int m = 0; m < 21; m++, inputBlockSelect += 1)
			{
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "In 1";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "In 2";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "In 3";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "In 4";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "In 5";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "In 6";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "Out 1";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "Out 2";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "Out 3";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "Out 4";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "Out 5";
				}
				inputBlockSelect += 1;
				andMonitorPinText = GetAndMonitorPinText(inputBlockSelect, "RestoreGallery");
				if (andMonitorPinText != null)
				{
					andMonitorPinText.DefaultValue = "Out 6";
				}
			}
			OutXpos = -1.0;
			OutIdx = -1;
			for (int l = 0; l <= (int)(ToolboxGallery.MaxBlocks[19] / 12U); l++)
			{
				colridx[l] = 0;
			}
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
			Array.Clear(CurrBlockCount, 0, CurrBlockCount.GetLength(0));
			try
			{
				ServiceToolData.Retain.Clear();
				ServiceToolData.Monitor.Clear();
			}
			catch (Exception obj) { obj.GetType(); }
		} // RestoreGallery


		public void SetBlockCount()
		{
			Array values = Enum.GetValues(typeof(InputBlockSelect));
			foreach (InputBlockSelect inputBlockSelect in values)
			{
				if ((int)inputBlockSelect > 256 && (int)inputBlockSelect < 5632 && inputBlockSelect != InputBlockSelect.FeedbackBlock1)
				{
					int num = ((ushort)inputBlockSelect >> 8 & 255);
					if ((int)inputBlockSelect > 2816)
					{
						num--;
					}
					num *= 1000;
					Parm andMonitorParameter = GetAndMonitorParameter((SPN)num, "SetBlockCount");
					int blockCount = GetBlockCount((ushort)inputBlockSelect);
					if (andMonitorParameter != null)
					{
						andMonitorParameter.DefaultValue = blockCount;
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

		public void DrawDiagram()
		{
			DrawingDiagram = true;
			CustomGalleryShape customGalleryShape = null;
			int num = 0;
			int num3 = 0;
			uint num2 = 19U;
			X[0] = 20.0;
			Xshift[0] = 0.0;
			YMax[0] = 16.0;
			for (int i = 1; i <= (int)(ToolboxGallery.MaxBlocks[(int)num2] / 12U); i++)
			{
				X[i] = 160.0;
				Xshift[i] = 0.0;
				YMax[i] = 16.0;
			}
			Parm andMonitorParameter = GetAndMonitorParameter(SPN.NumConnectorBlocks, "DrawDiagram");
			if (andMonitorParameter != null)
			{
				num = (int)andMonitorParameter.DefaultValue;
				num2 = 19U;
				for (int j = 0; j < num; j++)
				{
					if ((long)j >= (long)((ulong)ToolboxGallery.MaxBlocks[(int)num2]))
					{
						break;
					}
					num3 = (j % 12 >= 6) ? (j / 12 + 1) : 0;
					X[num3] = ((num3 == 0) ? 20.0 : 160.0);
					customGalleryShape = null;
					Y[num3] = YMax[num3];
					double num4 = loadBlock((SPN)(18001 + j), (InputBlockSelect)(4864 + (ushort)j), ref customGalleryShape);
					if (num4 > 0.0)
					{
						YMax[num3] += num4;
						Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
					}
				}
			}
			for (int k = 0; k < (int)ToolboxGallery.MaxBlocks[0]; k++)
			{
				InputBlockSelect inputBlockSelect = (InputBlockSelect)k;
				num3 = GetMacroID(inputBlockSelect);
				X[num3] = ((num3 == 0) ? 20.0 : 160.0);
				customGalleryShape = null;
				Y[num3] = YMax[num3];
				double num4 = loadBlock((SPN)(1 + k), inputBlockSelect, ref customGalleryShape);
				if (num4 > 0.0)
				{
					YMax[num3] += num4;
					Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
				}
			}
			num = 20;
			num2 = 4U;
			for (int i = 0; i < num; i++)
			{
				if ((long)i >= (long)((ulong)ToolboxGallery.MaxBlocks[(int)num2]))
				{
					break;
				}
				num3 = GetMacroID((InputBlockSelect)(1024 + (ushort)i));
				X[num3] = ((num3 == 0) ? 20.0 : 160.0);
				customGalleryShape = null;
				Y[num3] = YMax[num3];
				double num4 = loadBlock((SPN)(4001 + i * (int)ToolboxGallery.BlockNumParams[(int)num2]), (InputBlockSelect)(1024 + (ushort)i), ref customGalleryShape);
				if (num4 > 0.0)
				{
					YMax[num3] += num4;
					Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
				}
			}
			andMonitorParameter = GetAndMonitorParameter(SPN.NumCanTxBlocks, "DrawDiagram");
			if (andMonitorParameter != null)
			{
				num = (int)andMonitorParameter.DefaultValue;
				num2 = 10U;
				for (int i = 0; i < num; i++)
				{
					if ((long)i >= (long)((ulong)ToolboxGallery.MaxBlocks[(int)num2]))
					{
						break;
					}
					num3 = GetMacroID((InputBlockSelect)(2560 + (ushort)i));
					X[num3] = ((num3 == 0) ? 20.0 : 160.0);
					customGalleryShape = null;
					Y[num3] = YMax[num3];
					double num4 = loadBlock((SPN)(10001 + i * (int)ToolboxGallery.BlockNumParams[(int)num2]), (InputBlockSelect)(2560 + (ushort)i), ref customGalleryShape);
					if (num4 > 0.0)
					{
						YMax[num3] += num4;
						Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
					}
				}
			}
			andMonitorParameter = GetAndMonitorParameter(SPN.NumWriteBlocks, "DrawDiagram");
			if (andMonitorParameter != null)
			{
				num = (int)andMonitorParameter.DefaultValue;
				num2 = 7U;
				for (int i = 0; i < num; i++)
				{
					if ((long)i >= (long)((ulong)ToolboxGallery.MaxBlocks[(int)num2]))
					{
						break;
					}
					num3 = GetMacroID((InputBlockSelect)(1792 + (ushort)i));
					X[num3] = ((num3 == 0) ? 20.0 : 160.0);
					customGalleryShape = null;
					Y[num3] = YMax[num3];
					double num4 = loadBlock((SPN)(7001 + i * (int)ToolboxGallery.BlockNumParams[(int)num2]), (InputBlockSelect)(1792 + (ushort)i), ref customGalleryShape);
					if (num4 > 0.0)
					{
						YMax[num3] += num4;
						Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
					}
				}
			}
			andMonitorParameter = GetAndMonitorParameter(SPN.NumFaultBlocks, "DrawDiagram");
			if (andMonitorParameter != null)
			{
				num = (int)andMonitorParameter.DefaultValue;
				num2 = 21U;
				for (int i = 0; i < num; i++)
				{
					if ((long)i >= (long)((ulong)ToolboxGallery.MaxBlocks[(int)num2]))
					{
						break;
					}
					num3 = GetMacroID((InputBlockSelect)(5376 + (ushort)i));
					X[num3] = ((num3 == 0) ? 20.0 : 160.0);
					customGalleryShape = null;
					Y[num3] = YMax[num3];
					double num4 = loadBlock((SPN)(20003 + i * (int)ToolboxGallery.BlockNumParams[(int)num2]), (InputBlockSelect)(5376 + (ushort)i), ref customGalleryShape);
					if (num4 > 0.0)
					{
						YMax[num3] += num4;
						Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
					}
				}
			}
			int num5 = 22;
			for (int l = 0; l < num5; l++)
			{
				if (l >= 2 && l != 4 && l != 7 && l != 10 && l != 11 && l != 19 && l != 21)
				{
					int num6 = (l > 11) ? (l - 1) : l;
					Parm andMonitorParameter2 = GetAndMonitorParameter((SPN)(num6 * 1000), "DrawDiagram");
					if (andMonitorParameter2 != null)
					{
						int num7 = (int)andMonitorParameter2.DefaultValue;
						for (int j = 0; j < num7; j++)
						{
							if ((long)j >= (long)((ulong)ToolboxGallery.MaxBlocks[l]))
							{
								break;
							}
							if (!(ToolboxGallery.BlockInSelSPN[l] == SPN.None))
							{
								num3 = GetMacroID((InputBlockSelect)((((ushort)l << 8) + (ushort)j)));
								X[num3] = ((num3 == 0) ? 20.0 : 160.0);
								customGalleryShape = null;
								Y[num3] = YMax[num3];
								double num4 = loadBlock((SPN)((uint)ToolboxGallery.BlockInSelSPN[l] + (uint)((long)j * (long)((ulong)ToolboxGallery.BlockNumParams[l]))), (InputBlockSelect)((((ushort)l << 8) + (ushort)j)), ref customGalleryShape);
								if (num4 > 0.0)
								{
									YMax[num3] += num4;
									Xshift[num3] = (Xshift[num3] + 10.0) % 40.0;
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
