/*
 * Draws one wire chain of the block diagram, starting from a parameter whose value selects the
 * block wired into another block. loadBlock reads that parameter, finds or creates the shape of
 * the owning block, then follows the chain of single-input blocks upstream by reading each block's
 * first parameter, and stacks the shapes in usedInByOut. It then pops them back off, placing
 * unplaced shapes one 200-unit column apart, adding them to the right canvas and joining
 * neighbours with coloured connections. Blocks with more than two connectors, and write blocks,
 * make it call itself for their input parameters. It shares the X, Y, YMax, XMax, Xshift,
 * OutShape, OutIdx, OutXpos and colridx layout state with DrawDiagram and with its own nested
 * calls.
 */
using System;
using System.ComponentModel.Composition;

using AlmeTro.Modules.Ecdr0506a.Enums;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Resources;
using Telerik.Windows.Diagrams.Core;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Media;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

using NLog;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        // Load block
        private double loadBlock(SPN InSPN, InputBlockSelect OBlock, ref CustomGalleryShape sShape)
        {
            // Firstly, initialize the necessary variables
            SPN spnFirst;
            // macroID selects the canvas being drawn (0 is the main canvas, 1 to 10 are the macro
            // canvases), and macroNxt is the canvas of the block just found. The chain is extended
            // only while the two match.
            int macroID = 0;
            int macroNxt = 0;
            // macronum is the connector count of the block type just read. A value of exactly 2
            // lets the chain walk continue, and a value above 2 makes the walk load that block's
            // inputs through nested calls.
            int macronum;
            // usedIdx is the top of the usedInByOut stack; -1 means empty, and every push
            // pre-increments it. curUsedOut walks the OutShape list downward.
            int curUsedOut, usedIdx = -1;
            bool movedOut = false;
            // Stack of the shapes met along one chain. Index 0 is the block that owns InSPN, and
            // higher indices are blocks further upstream. Its length of 21 caps the chain walk.
            CustomGalleryShape[] usedInByOut = new CustomGalleryShape[21];
            // jndDist is the value returned: it becomes 96, one row height, when this call places
            // a shape that had no position, and stays 0 otherwise. yPos starts as the main canvas
            // cursor and is replaced by the owner's canvas cursor below; later it is the row used
            // for the first source.
            double jndDist = 0, yPos = Y[0], xOffset;  // Distance along connector
            Parm parm;
            InputBlockSelect IBlock = InputBlockSelect.NotUsed;
            CustomGalleryShape srcBlockItem = null;
            CustomGalleryShape myBlockItem = null;
            // The Out and In connectors of a macro canvas. When set, they become the chain's last
            // target and first source, and each is cleared once its wire is drawn.
            MacroConnShape OutConnShape = null;
            MacroConnShape InConnShape = null;
            string sourcePinName = "", targetPinName = "";
            // bSetPosition records that a stored custom-text position was applied. It stops the
            // Out connector from being pushed right to XMax.
            bool bSetPosition = false;
            Telerik.Windows.Diagrams.Core.ShapeCollection rad_Curr_Tel_ShapeCollec = null;

            // InSPN's value is the ID of the block wired into OBlock. macroSelect starts as
            // OBlock's type, taken from the high byte, so 0x0A03 gives type 10. nesting counts
            // active calls; it is raised before anything else and lowered on both return paths.
            parm = GetAndMonitorParameter(InSPN, "loadBlock"); // read input variable
            int macroSelect = (UInt16)OBlock >> 8 & 255;
            ++nesting;
            // Integer numbers higher than 255 ar usefull for custom Text blocks only
            if (parm != null)
            {
                // Work is done only when the value is a block ID in 0x100 to 0x15FF (256 to 5631),
                // when OBlock's type has more than two connectors, or when OBlock is a write
                // block. The last two are entered even without a block ID so that their inputs can
                // be reached. The chain walk below treats values outside the same range as no
                // selection.
                if ((parm.DefaultValue > 255 && parm.DefaultValue < 5632) || ToolboxGallery.BlockNumConnectors[macroSelect] > 2 || (OBlock & (InputBlockSelect)0xff00) == InputBlockSelect.WriteBlock1)
                {
                    spnFirst = InSPN;
                    macroSelect = (UInt16)OBlock >> 8 & 255;
                    int sBlock = (UInt16)OBlock & 255;  // Selects sub-block to put on canvas
                    // Connector blocks (type 19) are placed by their slot in a group of 12: slots
                    // 0 to 5 go on the main canvas and slots 6 to 11 in macro sBlock/12 + 1. For
                    // example, sBlock 20 is slot 8, which gives macro 2. Every other type asks
                    // GetMacroID.
                    if (macroSelect == 19)
                        macroID = (sBlock % 12 < 6) ? 0 : sBlock / 12 + 1;  // Work out which macro block we are in
                    else
                        macroID = GetMacroID(OBlock);  // Work out which macro block we are in
                    // xOffset and yPos capture the owner canvas's stagger and row as they are on
                    // entry. The nested input loops below move Y and YMax on before this block's
                    // own chain is drawn.
                    xOffset = Xshift[macroID];          // Find correct offset for macro block
                    yPos = Y[macroID];                  // Find correct vertical height for macro block
                    // Ordinary blocks take this branch. Connector blocks, with high byte 0x13,
                    // take the else branch further down.
                    if (((UInt16)OBlock & 0xff00) != 0x1300) // Ignore Input and Output blocks
                    {
                        // A shape passed in by a caller is the owner's shape from a multi-input or
                        // write block, and it is reused instead of looking one up.
                        if (sShape != null)
                            srcBlockItem = sShape;
                        // A multi-input block reached through its first parameter, which holds no
                        // block ID, so the later parameters are its inputs. i runs from 1 to
                        // connectors - 3 and the last call uses connectors - 2, so a block with 5
                        // connectors loads spnFirst + 1, + 2 and + 3. Each nested call starts at
                        // the lowest row reached so far. When it places something, Xshift steps
                        // and the column resets. originalX keeps the furthest column any input
                        // reached, and XMax records it for the Out connector.
                        if ((parm.DefaultValue < 256 || parm.DefaultValue >= 5632) && ToolboxGallery.BlockNumConnectors[macroSelect] > 2 && (UInt32)spnFirst == (UInt32)ToolboxGallery.BlockInSelSPN[macroSelect] + (UInt32)(sBlock * ToolboxGallery.BlockNumParams[macroSelect]))
                        {
                            // Find the first parameter belonging to the sub-diagram
                            double originalX = (macroID==0)?20:160;
                            double macroXoffset = 0;
                            UInt32 i;
                            X[macroID] = (macroID==0)?20:160;
                            for (i = 1; i < ToolboxGallery.BlockNumConnectors[macroSelect] - 2; ++i)
                            {
                                Y[macroID] = YMax[macroID];
                                double deltaYAfter = loadBlock(spnFirst + i, OBlock, ref srcBlockItem);   // Look inside the subdiagram using SP variable
                                YMax[macroID] += deltaYAfter;
                                Y[macroID] = YMax[macroID];
                                originalX = (X[macroID] > originalX) ? X[macroID] : originalX;
                                if (deltaYAfter > 0)
                                {
                                    macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                    Xshift[macroID] = (Xshift[macroID] + 10) % 40;
                                    X[macroID] = (macroID==0)?20:160;
                                }
                            }
                            Y[macroID] = YMax[macroID];
                            double deltaYAfterLast = loadBlock(spnFirst + i, OBlock, ref srcBlockItem);
                            YMax[macroID] += deltaYAfterLast;
                            Y[macroID] = YMax[macroID];
                            macroXoffset = (deltaYAfterLast > 0 && macroXoffset == 0) ? Xshift[macroID] : macroXoffset;
                            xOffset = (macroXoffset>0)?macroXoffset:xOffset;
                            X[macroID] = (X[macroID] > originalX) ? X[macroID] : originalX;
                            XMax[macroID] = (X[macroID] > XMax[macroID]) ? X[macroID] : XMax[macroID];

                            // Nothing more is drawn for this parameter itself. The nested calls
                            // received this block's shape through the ref argument and wired each
                            // input to it.
                            --nesting;
                            return 0;  // Return zero so avoid drawing connecting wire for MBX
                        }
                        else if ((OBlock & (InputBlockSelect)0xff00) == InputBlockSelect.WriteBlock1 && (int)spnFirst == (int)ToolboxGallery.BlockInSelSPN[macroSelect] + sBlock * (int)ToolboxGallery.BlockNumParams[macroSelect])
                        {   // Find the first parameter belonging to the sub-diagram
                            double macroXoffset = 0;
                            Y[macroID] = YMax[macroID];
                            double deltaYAfter = loadBlock((SPN)((int)spnFirst + 1), OBlock, ref srcBlockItem);   // Look inside the subdiagram using SP variable
                            YMax[macroID] += deltaYAfter;
                            Y[macroID] = YMax[macroID];
                            if (deltaYAfter > 0)
                            {
                                macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                Xshift[macroID] = (Xshift[macroID] + 10) % 40;
                                X[macroID] = (macroID==0)?20:160;
                            }
                        }
                        // Find a free location on the workspace to put the block
                        if (IsBlockFree((UInt16)OBlock) == true && srcBlockItem == null)
                        {
                            if (macroID == GetMacroID((InputBlockSelect)parm.DefaultValue))
                                srcBlockItem = ToolboxGallery.GetShape(OBlock);

                            if (srcBlockItem != null)
                            {
                                // Block is free so use block and flag is as used
                                SetUsedBlock((UInt16)OBlock);
                                ConfigureNewBlockShape(ref srcBlockItem);

                                // Get custom text data
                                CusTxt cusTxt;
                                cusTxt = GetAndMonitorCustomText((InputBlockSelect)srcBlockItem.Shape.BlockID, "loadBlock");
                                if (cusTxt != null)
                                {
                                    if (cusTxt.X != -1 && cusTxt.Y != -1)
                                    {
                                        srcBlockItem.Shape.CustomText = cusTxt.DefaultValue;
                                        srcBlockItem.Shape.X = (double)cusTxt.X;
                                        srcBlockItem.Shape.Y = (double)cusTxt.Y;
                                    }
                                }
                                // Retrieve Source Pin marker
                                GetPinText(ref srcBlockItem);
                            }
                        }
                        // Do not find the next block to draw if the source block is in parent macro
                        rad_Curr_Tel_ShapeCollec = null;
                        // Reuse of a shape already drawn. On the owner's canvas, a BlockShape with
                        // OBlock's ID is taken, but only for type 0x0D blocks or blocks with more
                        // than two connectors, and the first match wins.
                        if (srcBlockItem == null)
                        {
                            switch (macroID)
                            {
                                case 0: rad_Curr_Tel_ShapeCollec = DiagramContent.diagram.Shapes; break;
                                case 1: rad_Curr_Tel_ShapeCollec = M1DiagramContent.diagram.Shapes; break;
                                case 2: rad_Curr_Tel_ShapeCollec = M2DiagramContent.diagram.Shapes; break;
                                case 3: rad_Curr_Tel_ShapeCollec = M3DiagramContent.diagram.Shapes; break;
                                case 4: rad_Curr_Tel_ShapeCollec = M4DiagramContent.diagram.Shapes; break;
                                case 5: rad_Curr_Tel_ShapeCollec = M5DiagramContent.diagram.Shapes; break;
                                case 6: rad_Curr_Tel_ShapeCollec = M6DiagramContent.diagram.Shapes; break;
                                case 7: rad_Curr_Tel_ShapeCollec = M7DiagramContent.diagram.Shapes; break;
                                case 8: rad_Curr_Tel_ShapeCollec = M8DiagramContent.diagram.Shapes; break;
                                case 9: rad_Curr_Tel_ShapeCollec = M9DiagramContent.diagram.Shapes; break;
                                case 10: rad_Curr_Tel_ShapeCollec = M10DiagramContent.diagram.Shapes; break;
                            }
                            // Look for a block that is reused
                            foreach (Telerik.Windows.Diagrams.Core.IShape shape in rad_Curr_Tel_ShapeCollec)
                            {
                                Telerik.Windows.Diagrams.Core.IShape curTelShape = shape;
                                if (curTelShape is BlockShape)
                                {
                                    if (((BlockShape)curTelShape).BlockID == (UInt16)OBlock && ((0x0d00 == ((UInt16)OBlock & 0xff00)) || curTelShape.Connectors.Count > 2))
                                    {
                                        srcBlockItem = new CustomGalleryShape()
                                        {
                                            Header = "",
                                            Shape = (BlockShape)curTelShape,
                                        };
                                        break;
                                    }
                                }
                            }
                            // A reused multi-input block reached through its first parameter still
                            // has its inputs loaded. Here the shape's own connector count is used
                            // in place of the type table, with the same 1 to count - 2 range as
                            // above.
                            if (srcBlockItem != null)
                            {
                                if (srcBlockItem.Shape.Connectors.Count > 2 && (int)spnFirst == (int)ToolboxGallery.BlockInSelSPN[macroSelect] + sBlock * (int)ToolboxGallery.BlockNumParams[macroSelect])
                                {
                                    double originalX = (macroID==0)?20:160;
                                    double macroXoffset = 0;
                                    X[macroID] = (macroID==0)?20:160;
                                    UInt32 i;
                                    for (i = 1; i < srcBlockItem.Shape.Connectors.Count - 2; ++i)
                                    {
                                        Y[macroID] = YMax[macroID];
                                        double deltaYAfter = loadBlock(spnFirst + i, OBlock, ref srcBlockItem);   // Look inside the subdiagram using SP variable
                                        YMax[macroID] += deltaYAfter;
                                        Y[macroID] = YMax[macroID];
                                        originalX = (X[macroID] > originalX) ? X[macroID] : originalX;
                                        if (deltaYAfter > 0)
                                        {
                                            macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                            Xshift[macroID] = (Xshift[macroID] + 10) % 40;
                                            X[macroID] = (macroID==0)?20:160;
                                        }
                                    }
                                    Y[macroID] = YMax[macroID];
                                    double deltaYAfterLast = loadBlock(spnFirst + i, OBlock, ref srcBlockItem);
                                    YMax[macroID] += deltaYAfterLast;
                                    Y[macroID] = YMax[macroID];
                                    macroXoffset = (deltaYAfterLast > 0 && macroXoffset == 0) ? Xshift[macroID] : macroXoffset;
                                    xOffset = (macroXoffset>0)?macroXoffset:xOffset;
                                    X[macroID] = (X[macroID] > originalX) ? X[macroID] : originalX;
                                    XMax[macroID] = (X[macroID] > XMax[macroID]) ? X[macroID] : XMax[macroID];
                                }
                            }
                        }

                        {
                            // OBlock's own custom text is applied to whichever shape was found.
                            // Its stored position is used only when the shape has none yet (X or Y
                            // is -1), and bSetPosition is set only when that stored position is
                            // real, with both values above -1.
                            CusTxt cusTxt;
                            cusTxt = GetAndMonitorCustomText(OBlock, "loadBlock");
                            if (cusTxt != null && srcBlockItem != null)
                            {
                                srcBlockItem.Shape.CustomText = cusTxt.DefaultValue;
                                if (srcBlockItem.Shape.X == -1 || srcBlockItem.Shape.Y == -1)
                                {
                                    srcBlockItem.Shape.X = (double)cusTxt.X;
                                    srcBlockItem.Shape.Y = (double)cusTxt.Y;

                                    if (cusTxt.X > -1 && cusTxt.Y > -1)
                                        bSetPosition = true;
                                }
                                // Retrieve Source Pin marker
                                GetPinText(ref srcBlockItem);
                            }

                            // The owner goes to the bottom of the stack. macroID is worked out
                            // again from the shape, so a shape that belongs to another canvas
                            // switches where the chain is drawn. Connector-type shapes count as
                            // the main canvas.
                            if (srcBlockItem != null)
                            {
                                usedInByOut[++usedIdx] = srcBlockItem;  // Save used block data
                                if (((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300))
                                    macroID = GetMacroID((InputBlockSelect)srcBlockItem.Shape.BlockID);    // Look if new block is in different macro
                                else
                                    macroID = 0;
                            }
                        }

                        // Hands the owner's shape back to the caller through the ref parameter, so
                        // every input of a multi-input block is wired to the same shape.
                        if (sShape == null)
                            sShape = srcBlockItem;

                        // Output blocks (ID below 0x100) are recorded in OutShape in the order
                        // first met, with OutIdx pointing at the last entry. The drawing loop
                        // lines these up in one column. Entries are compared by reference, so a
                        // shape already in the list is not added twice.
                        if ((UInt16)OBlock < 0x100)
                        {
                            // Save Out source shape for ordered placement
                            int k;
                            for (k = 0; k <= OutIdx; ++k)
                            {
                                if (OutShape[k] == srcBlockItem)
                                {
                                    break;
                                }
                            }
                            // Is origianl or has it changed?
                            if (k > OutIdx)
                            {
                                OutShape[++OutIdx] = srcBlockItem;
                            }
                        }
                    }
                    else // Input and Output blocks
                    {
                        // A connector block as owner. Slots 6 to 11 of a group are a macro's
                        // outputs: the owner is that macro canvas's Out connector, found by "Out"
                        // in its BlockName. It becomes the chain's final target instead of a
                        // stacked shape, and a stored position sets bSetPosition.
                        rad_Curr_Tel_ShapeCollec = null;
                        if ((sBlock % 12) > 5)
                        {
                            macroID = sBlock / 12 + 1;
                            switch (macroID)
                            {
                                case 1: rad_Curr_Tel_ShapeCollec = M1DiagramContent.diagram.Shapes; break;
                                case 2: rad_Curr_Tel_ShapeCollec = M2DiagramContent.diagram.Shapes; break;
                                case 3: rad_Curr_Tel_ShapeCollec = M3DiagramContent.diagram.Shapes; break;
                                case 4: rad_Curr_Tel_ShapeCollec = M4DiagramContent.diagram.Shapes; break;
                                case 5: rad_Curr_Tel_ShapeCollec = M5DiagramContent.diagram.Shapes; break;
                                case 6: rad_Curr_Tel_ShapeCollec = M6DiagramContent.diagram.Shapes; break;
                                case 7: rad_Curr_Tel_ShapeCollec = M7DiagramContent.diagram.Shapes; break;
                                case 8: rad_Curr_Tel_ShapeCollec = M8DiagramContent.diagram.Shapes; break;
                                case 9: rad_Curr_Tel_ShapeCollec = M9DiagramContent.diagram.Shapes; break;
                                case 10: rad_Curr_Tel_ShapeCollec = M10DiagramContent.diagram.Shapes; break;
                            }
                            foreach (Telerik.Windows.Diagrams.Core.IShape shape in rad_Curr_Tel_ShapeCollec)
                            {
                                Telerik.Windows.Diagrams.Core.IShape curTelShape = shape;
                                if (curTelShape is MacroConnShape)
                                {
                                    if ((curTelShape as MacroConnShape).BlockName.IndexOf("Out") != -1)
                                    {
                                        OutConnShape = curTelShape as MacroConnShape;
                                        GetPinText(ref OutConnShape);
                                        // Get custom text data
                                        CusTxt cusTxt1;
                                        cusTxt1 = GetAndMonitorCustomText((InputBlockSelect)OutConnShape.BlockID, "loadBlock");
                                        if (cusTxt1 != null)
                                        {
                                            if (cusTxt1.X != -1 && cusTxt1.Y != -1)
                                            {
                                                OutConnShape.X = (double)cusTxt1.X;
                                                OutConnShape.Y = (double)cusTxt1.Y;
                                                bSetPosition = true;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Slots 0 to 5 are a macro's inputs as seen from the main canvas. A
                            // free connector block gets a gallery shape. Otherwise the owner is
                            // the main-canvas block whose name contains "Macro" and whose ID is
                            // 0x1300 plus the group number; sBlock 14 gives 0x1301. If several
                            // shapes match, the last one wins.
                            macroID = 0;
                            if (IsBlockFree((UInt16)OBlock) == true && srcBlockItem == null)  // Check to see if Input or Output block
                            {
                                // Block is free so use block and flag is as used
                                srcBlockItem = ToolboxGallery.GetShape((InputBlockSelect)OBlock);

                                if (srcBlockItem != null)
                                {
                                    SetUsedBlock((UInt16)OBlock);
                                    ConfigureNewBlockShape(ref srcBlockItem);

                                    // Get custom text data
                                    CusTxt cusTxt;
                                    cusTxt = GetAndMonitorCustomText((InputBlockSelect)srcBlockItem.Shape.BlockID, "loadBlock");
                                    if (cusTxt != null)
                                    {
                                        if (cusTxt.X != -1 && cusTxt.Y != -1)
                                        {
                                            srcBlockItem.Shape.CustomText = cusTxt.DefaultValue;
                                            srcBlockItem.Shape.X = (double)cusTxt.X;
                                            srcBlockItem.Shape.Y = (double)cusTxt.Y;
                                        }
                                    }

                                    // Retrieve Source Pin marker
                                    GetPinText(ref srcBlockItem);
                                }
                            }
                            else  // Find the block that has Input or Output
                            {
                                foreach (Telerik.Windows.Diagrams.Core.IShape shape in DiagramContent.diagram.Shapes)
                                {
                                    Telerik.Windows.Diagrams.Core.IShape curTelShape = shape as Telerik.Windows.Diagrams.Core.IShape;
                                    if (curTelShape is BlockShape)
                                    {
                                        if ((curTelShape as BlockShape).BlockName.IndexOf("Macro") != -1)  // Only look at blocks named Macro
                                        {
                                            if ((curTelShape as BlockShape).BlockID == 0x1300 + sBlock / 12)  // Look for block that is same as Input or Output block
                                            {
                                                srcBlockItem = new CustomGalleryShape()
                                                {
                                                    Header = "Macro",
                                                    Shape = (curTelShape as BlockShape),
                                                };
                                                // Get custom text data
                                                CusTxt cusTxt;
                                                cusTxt = GetAndMonitorCustomText((InputBlockSelect)srcBlockItem.Shape.BlockID, "loadBlock");
                                                if (cusTxt != null)
                                                {
                                                    if (cusTxt.X != -1 && cusTxt.Y != -1)
                                                    {
                                                        srcBlockItem.Shape.X = (double)cusTxt.X;
                                                        srcBlockItem.Shape.Y = (double)cusTxt.Y;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (srcBlockItem != null)
                                usedInByOut[++usedIdx] = srcBlockItem;  // Save used block data
                        }
                    }

                    // Chain walk. Each pass reads the parameter at spnFirst, whose value names the
                    // block feeding the current one, then moves spnFirst to that block's first
                    // parameter through FindSPN, so the next pass looks one block further
                    // upstream. The first pass reads InSPN again. The walk continues only through
                    // blocks with exactly two connectors on the same canvas. It stops at type 0x0D
                    // blocks, connector blocks, a null shape or parameter, and a full 21-slot
                    // stack.
                    do
                    {
                        macronum = 0;
                        parm = GetAndMonitorParameter(spnFirst, "loadBlock");  // Look at next SP variable
                        if (parm != null)
                        {
                            IBlock = (InputBlockSelect)parm.DefaultValue;  // IBlock saved as it is used again later
                            // A value outside the block-ID range ends the walk: IBlock becomes
                            // NotUsed, and the type, index and next parameter are zeroed. For a
                            // block ID, 0x0205 gives type 2, index 5, and a macronum equal to type
                            // 2's connector count.
                            if ((int)IBlock < 0x100 || (int)IBlock >= 0x1600)
                            {
                                IBlock = InputBlockSelect.NotUsed;  // Ignore special variables
                                macroSelect = sBlock = 0;
                                spnFirst = (SPN)0;
                                macronum = 0;
                            }
                            else
                            {
                                macroSelect = ((UInt16)IBlock >> 8) & 255;  // Macro number
                                sBlock = (UInt16)IBlock & 255;              // Subblock number
                                spnFirst = ToolboxGallery.FindSPN(IBlock);  // Returns zero if block not found
                                macronum = (int)ToolboxGallery.BlockNumConnectors[macroSelect];
                            }
                            // Cleared before each lookup, because a null here at the end of the
                            // pass is what stops the walk.
                            srcBlockItem = null;  // Clear source data
                            if (IBlock != InputBlockSelect.NotUsed)
                            {
                                // Ordinary blocks, and connector blocks while the main canvas is
                                // being drawn, are looked up as shapes. A connector block inside a
                                // macro canvas maps to that canvas's In connector in the else
                                // branch.
                                if (((UInt16)IBlock & 0xff00) != 0x1300 || macroID == 0) // Identify Input and Output blocks
                                {
                                    // Normal Blocks block can be used more than once, a New is created each time rather than using the same one
                                    if (IsBlockFree((UInt16)IBlock) == true)
                                    {
                                        // Block is free so use block and flag is as used
                                        srcBlockItem = ToolboxGallery.GetShape(IBlock);

                                        if (srcBlockItem != null)
                                        {
                                            // A freshly taken gallery shape is marked used at
                                            // once, so any later lookup of the same block ID takes
                                            // the reuse path instead of creating a second shape.
                                            SetUsedBlock((UInt16)IBlock);
                                            ConfigureNewBlockShape(ref srcBlockItem);

                                            // Get custom text data
                                            CusTxt cusTxt;
                                            cusTxt = GetAndMonitorCustomText((InputBlockSelect)srcBlockItem.Shape.BlockID, "loadBlock");
                                            if (cusTxt != null)
                                            {
                                                if (cusTxt.X != -1 && cusTxt.Y != -1)
                                                {
                                                    srcBlockItem.Shape.CustomText = cusTxt.DefaultValue;
                                                    srcBlockItem.Shape.X = (double)cusTxt.X;
                                                    srcBlockItem.Shape.Y = (double)cusTxt.Y;
                                                }
                                            }
                                            // Retrieve Source Pin marker
                                            GetPinText(ref srcBlockItem);
                                        }
                                    }
                                    else
                                    {
                                        // IBlock is already in use. On the main canvas, a
                                        // connector input is looked up as its macro's main-canvas
                                        // block, 0x1300 plus the group number, so sBlock 30 gives
                                        // 0x1302. The scan has no break, so the last matching
                                        // shape wins. A macroID outside 0 to 10 searches the main
                                        // canvas.
                                        InputBlockSelect myBlock = IBlock;
                                        switch (macroID)
                                        {
                                            case 0:
                                                rad_Curr_Tel_ShapeCollec = DiagramContent.diagram.Shapes;
                                                if (((UInt16)IBlock & 0xff00) == 0x1300)
                                                    myBlock = (InputBlockSelect)(0x1300 + (UInt16)(sBlock / 12));
                                                break;
                                            case 1: rad_Curr_Tel_ShapeCollec = M1DiagramContent.diagram.Shapes; break;
                                            case 2: rad_Curr_Tel_ShapeCollec = M2DiagramContent.diagram.Shapes; break;
                                            case 3: rad_Curr_Tel_ShapeCollec = M3DiagramContent.diagram.Shapes; break;
                                            case 4: rad_Curr_Tel_ShapeCollec = M4DiagramContent.diagram.Shapes; break;
                                            case 5: rad_Curr_Tel_ShapeCollec = M5DiagramContent.diagram.Shapes; break;
                                            default: rad_Curr_Tel_ShapeCollec = DiagramContent.diagram.Shapes; break;
                                            case 6: rad_Curr_Tel_ShapeCollec = M6DiagramContent.diagram.Shapes; break;
                                            case 7: rad_Curr_Tel_ShapeCollec = M7DiagramContent.diagram.Shapes; break;
                                            case 8: rad_Curr_Tel_ShapeCollec = M8DiagramContent.diagram.Shapes; break;
                                            case 9: rad_Curr_Tel_ShapeCollec = M9DiagramContent.diagram.Shapes; break;
                                            case 10: rad_Curr_Tel_ShapeCollec = M10DiagramContent.diagram.Shapes; break;
                                        }
                                        foreach (Telerik.Windows.Diagrams.Core.IShape shape in rad_Curr_Tel_ShapeCollec)
                                        {
                                            Telerik.Windows.Diagrams.Core.IShape curTelShape = shape;
                                            if (curTelShape is BlockShape)
                                            {
                                                if ((curTelShape as BlockShape).BlockID == (UInt16)myBlock)
                                                    srcBlockItem = new CustomGalleryShape()
                                                    {
                                                        Header = "",
                                                        Shape = (curTelShape as BlockShape),
                                                    };
                                            }
                                        }

                                        // Found a block that is reused so dig out the shape from the macro block
                                        if (usedIdx > -1)
                                        {
                                            // When no canvas shape matched and the top of the
                                            // stack is a type 0x0D block, the block may have been
                                            // stacked in this call but not yet added to a canvas.
                                            // usedInByOut is then searched by ID, and again the
                                            // last match wins.
                                            if ((srcBlockItem == null) && ((usedInByOut[usedIdx].Shape.BlockID & 0xff00) == 0x0d00))
                                            {
                                                foreach (CustomGalleryShape x in usedInByOut)
                                                {
                                                    if (x != null)
                                                    {
                                                        if (x.Shape.BlockID == (UInt16)IBlock)
                                                            srcBlockItem = x;
                                                    }
                                                }
                                            }
                                        }
                                        // A shape found this way was drawn before, so its chain is
                                        // not followed again: srcBlockItem is cleared at the end,
                                        // which stops the walk. A multi-input block on the same
                                        // canvas still has its inputs loaded, here from spnFirst +
                                        // 0 to spnFirst + macronum - 2; macronum 4 loads + 0, + 1
                                        // and + 2. Only a shape on the same canvas is stacked, so
                                        // that it is wired into the current chain.
                                        if (srcBlockItem != null)
                                        {
                                            macroNxt = GetMacroID((InputBlockSelect)srcBlockItem.Shape.BlockID);  // Work out if block is in another macro
                                            // Source blocks can be used to connect vertically
                                            if (macronum > 2 && macroID == macroNxt && (srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            {
                                                double originalX = (macroID==0)?20:160;
                                                double macroXoffset = 0;
                                                X[macroID] = (macroID==0)?20:160;
                                                UInt32 i;
                                                for (i = 0; i < macronum - 2; ++i)
                                                {
                                                    Y[macroID] = YMax[macroID];
                                                    double deltaYAfter = loadBlock(spnFirst + i, IBlock, ref srcBlockItem);   // Look inside the subdiagram using SP variable
                                                    YMax[macroID] += deltaYAfter;
                                                    Y[macroID] = YMax[macroID];
                                                    originalX = (X[macroID] > originalX) ? X[macroID] : originalX;
                                                    if (deltaYAfter > 0)
                                                    {
                                                        macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                                        Xshift[macroID] = (Xshift[macroID] + 10) % 40;
                                                        X[macroID] = (macroID==0)?20:160;
                                                    }
                                                }
                                                Y[macroID] = YMax[macroID];
                                                double deltaYAfterLast = loadBlock(spnFirst + i, IBlock, ref srcBlockItem);
                                                if (deltaYAfterLast > 0)
                                                {
                                                    YMax[macroID] += deltaYAfterLast;
                                                    macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                                }
                                                xOffset = (macroXoffset>0)?macroXoffset:xOffset;
                                                X[macroID] = (X[macroID] > originalX) ? X[macroID] : originalX;
                                                XMax[macroID] = (X[macroID] > XMax[macroID]) ? X[macroID] : XMax[macroID];
                                                Y[macroID] = YMax[macroID];
                                            }
                                            else if ((srcBlockItem.Shape.BlockID & 0xff00) == 0x1300)
                                            {
                                                // Source blocks only vertical when using subdiagrams
                                                macroNxt = 0;  // Flag nothing to draw
                                            }
                                            // A connector-type shape has macroNxt forced to 0, so
                                            // it is stacked only while the main canvas is being
                                            // drawn.
                                            if (macroNxt == macroID)
                                                usedInByOut[++usedIdx] = srcBlockItem;  // Save used block data
                                            srcBlockItem = null;  // Used to indicate nothing to draw
                                        }
                                    }
                                    // Only a freshly taken gallery shape gets here. It joins the
                                    // chain when it is on the current canvas; a connector-type
                                    // shape sets macroNxt to 0, so it joins only on the main
                                    // canvas. Its custom text is applied, along with its stored
                                    // position if it is still unplaced. A multi-input block has
                                    // its inputs loaded as above, and then the shape is stacked
                                    // for drawing.
                                    if (srcBlockItem != null )
                                    {
                                        macroNxt = GetMacroID((InputBlockSelect)srcBlockItem.Shape.BlockID);  // Work out if block is in another macro
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) == 0x1300)
                                        {
                                            // Source blocks only vertical when using subdiagrams
                                            macroNxt = 0;  // Flag nothing to draw
                                        }
                                        if (macroNxt == macroID)
                                        {
                                            CusTxt cusTxt;
                                            cusTxt = GetAndMonitorCustomText(IBlock, "loadBlock");
                                            if (cusTxt != null)
                                            {
                                                srcBlockItem.Shape.CustomText = cusTxt.DefaultValue;
                                                if (srcBlockItem.Shape.X == -1 || srcBlockItem.Shape.Y == -1)
                                                {
                                                    srcBlockItem.Shape.X = (double)cusTxt.X;
                                                    srcBlockItem.Shape.Y = (double)cusTxt.Y;
                                                    if (cusTxt.X > -1 && cusTxt.Y > -1)
                                                        bSetPosition = true;
                                                }
                                                // Retrieve Source Pin marker
                                                GetPinText(ref srcBlockItem);
                                            }
                                            if (macronum > 2)
                                            {
                                                double originalX = (macroID==0)?20:160;
                                                double macroXoffset = 0;
                                                X[macroID] = (macroID==0)?20:160;
                                                UInt32 i;
                                                for (i = 0; i < macronum - 2; ++i)
                                                {
                                                    Y[macroID] = YMax[macroID];
                                                    double deltaYAfter = loadBlock(spnFirst + i, IBlock, ref srcBlockItem);   // Look inside the subdiagram using SP variable
                                                    YMax[macroID] += deltaYAfter;
                                                    Y[macroID] = YMax[macroID];
                                                    originalX = (X[macroID] > originalX) ? X[macroID] : originalX;
                                                    if (deltaYAfter > 0)
                                                    {
                                                        macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                                        Xshift[macroID] = (Xshift[macroID] + 10) % 40;
                                                        X[macroID] = (macroID==0)?20:160;
                                                    }
                                                }
                                                Y[macroID] = YMax[macroID];
                                                double deltaYAfterLast = loadBlock(spnFirst + i, IBlock, ref srcBlockItem);
                                                if (deltaYAfterLast > 0)
                                                {
                                                    YMax[macroID] += deltaYAfterLast;
                                                    macroXoffset = macroXoffset == 0 ? Xshift[macroID] : macroXoffset;
                                                }
                                                Y[macroID] = YMax[macroID];
                                                xOffset = (macroXoffset>0)?macroXoffset:xOffset;
                                                X[macroID] = (X[macroID] > originalX) ? X[macroID] : originalX;
                                                XMax[macroID] = (X[macroID] > XMax[macroID]) ? X[macroID] : XMax[macroID];
                                            }
                                            usedInByOut[++usedIdx] = srcBlockItem;  // Save used block data
                                        }
                                    }
                                }
                                else
                                {
                                    // A connector input inside a macro canvas. The chain's first
                                    // source becomes that canvas's In connector, found by "In" in
                                    // BlockName, provided the connector's group, sBlock/12 + 1, is
                                    // this canvas. The stored X and Y are applied separately, each
                                    // only when it is not -1. The walk stops after this pass
                                    // because macroSelect is 0x13.
                                    rad_Curr_Tel_ShapeCollec = null;
                                    switch (macroID)
                                    {
                                        case 1: rad_Curr_Tel_ShapeCollec = M1DiagramContent.diagram.Shapes; break;
                                        case 2: rad_Curr_Tel_ShapeCollec = M2DiagramContent.diagram.Shapes; break;
                                        case 3: rad_Curr_Tel_ShapeCollec = M3DiagramContent.diagram.Shapes; break;
                                        case 4: rad_Curr_Tel_ShapeCollec = M4DiagramContent.diagram.Shapes; break;
                                        case 5: rad_Curr_Tel_ShapeCollec = M5DiagramContent.diagram.Shapes; break;
                                        case 6: rad_Curr_Tel_ShapeCollec = M6DiagramContent.diagram.Shapes; break;
                                        case 7: rad_Curr_Tel_ShapeCollec = M7DiagramContent.diagram.Shapes; break;
                                        case 8: rad_Curr_Tel_ShapeCollec = M8DiagramContent.diagram.Shapes; break;
                                        case 9: rad_Curr_Tel_ShapeCollec = M9DiagramContent.diagram.Shapes; break;
                                        case 10: rad_Curr_Tel_ShapeCollec = M10DiagramContent.diagram.Shapes; break;
                                    }
                                    foreach (Telerik.Windows.Diagrams.Core.IShape shape in rad_Curr_Tel_ShapeCollec)
                                    {
                                        Telerik.Windows.Diagrams.Core.IShape curTelShape = shape;
                                        if (curTelShape is MacroConnShape)
                                        {
                                            if ((curTelShape as MacroConnShape).BlockName.IndexOf("In") != -1)
                                            {
                                                macroNxt = sBlock / 12 + 1;
                                                if (macroNxt == macroID)
                                                {
                                                    InConnShape = curTelShape as MacroConnShape;
                                                    GetPinText(ref InConnShape);
                                                    // Get custom text data
                                                    CusTxt cusTxt;
                                                    cusTxt = GetAndMonitorCustomText((InputBlockSelect)InConnShape.BlockID, "loadBlock");
                                                    if (cusTxt != null)
                                                    {
                                                        if (cusTxt.X != -1)
                                                            InConnShape.X = (double)cusTxt.X;
                                                        if (cusTxt.Y != -1)
                                                            InConnShape.Y = (double)cusTxt.Y;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } while (macronum == 2 && macroNxt == macroID && srcBlockItem != null && ((srcBlockItem.Shape.BlockID & 0xff00) != 0x0d00) && ((macroSelect << 8) != 0x1300) && ((usedIdx + 1) < usedInByOut.Length) && parm != null);

                    // Drawing phase. The top of the stack, the block furthest upstream, becomes
                    // the first source myBlockItem unless an In connector is the source. Drawing
                    // goes ahead when another stacked shape remains to be a target, or when an Out
                    // connector is waiting and there is a source for it.
                    if (usedIdx > -1 && InConnShape == null)
                        myBlockItem = usedInByOut[usedIdx--];
                    else
                        myBlockItem = null;
                    if (usedIdx > -1 || (OutConnShape != null && (myBlockItem != null || InConnShape != null)))
                    {
                        // Save Y location of source block position shape in current macro
                        double dj = Y[macroID];

                        if (myBlockItem != null)
                        {
                            // An unplaced first source goes in the current column on the entry
                            // row. The stagger ((yPos - 16)/96 mod 4) × 10 follows the row number:
                            // yPos 208 is row 2, which adds 20. dj then follows this shape's Y.
                            if (myBlockItem.Shape.X == -1 || myBlockItem.Shape.Y == -1)
                            {
                                myBlockItem.Shape.X = X[macroID] + (((yPos - 16) / 96) % 4) * 10;
                                myBlockItem.Shape.Y = yPos;
                                jndDist = 96;
                                dj = (double)myBlockItem.Shape.Y;
                            }
                            // Snaps the column cursor to the 200-unit grid counted from the
                            // canvas's left edge, keeping the shape's offset inside its cell in
                            // xOffset. Example on the main canvas: X 245 gives (245 - 20) % 200 =
                            // 25, so the cursor becomes 220.
                            xOffset = (myBlockItem.Shape.X - ((macroID==0)?20:160)) % 200;
                            X[macroID] = myBlockItem.Shape.X - xOffset;
                            // Update macro block with block data for alignment
                            switch (macroID)
                            {
                                // The main canvas takes any shape. Macro canvases never receive
                                // connector-type shapes, because those are represented there by
                                // the In and Out connectors.
                                case 0:
                                    DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 1:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M1DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 2:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M2DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 3:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M3DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 4:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M4DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 5:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M5DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 6:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M6DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 7:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M7DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 8:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M8DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 9:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M9DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                                case 10:
                                    if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                        M10DiagramContent.diagram.AddShape(myBlockItem.Shape);
                                    break;
                            }
                        }

                        // Draw x.DefaultValue blocks
                        do
                        {
                            // Each pass pops the next shape downstream as the target. An unplaced
                            // one goes one column, 200 units, right of the previous; a placed one
                            // pulls the cursor along only when it lies further right.
                            if (usedIdx > -1)  // Draw source block
                            {
                                srcBlockItem = usedInByOut[usedIdx--];
                                if (srcBlockItem.Shape.X == -1 || srcBlockItem.Shape.Y == -1)
                                {
                                    X[macroID] += 200;  // Move right when unprogrammed/unmonitored
                                    // Ordered placement of out blocks
                                    if (OutIdx > -1)
                                    {
                                        // Output column. The latest recorded output decides
                                        // OutXpos. The first output fixes it at its column. A
                                        // later output further right moves OutXpos and shifts
                                        // every recorded output to the new column, keeping each
                                        // output's offset inside its cell. An output further left
                                        // is pushed to OutXpos. Example: OutXpos 420 and a new
                                        // output at 620 move all earlier outputs to 620 plus their
                                        // offsets.
                                        if (srcBlockItem == OutShape[OutIdx])
                                        {
                                            // Only the last block in the first vertical column (left side) gets contolled output x position
                                            if (OutIdx == 0)
                                                OutXpos = X[macroID];
                                            else if (OutXpos < X[macroID]) // Shift out blocks to the right
                                            {
                                                OutXpos = X[macroID];
                                                // Set X position of all out blocks
                                                for (curUsedOut = OutIdx; curUsedOut > -1; curUsedOut--)
                                                {
                                                    double OutBlockXOffset = (OutShape[curUsedOut].Shape.X - ((macroID==0)?20:160)) % 200;
                                                    OutShape[curUsedOut].Shape.X = OutXpos + OutBlockXOffset;
                                                }
                                            }
                                            else if (X[macroID] < OutXpos)  // Prevent less coil blocks
                                                X[macroID] = OutXpos;
                                        }
                                        // Make all nodes align to the same vertical position
                                        curUsedOut = OutIdx;
                                        // An output that would land on the same row as a different
                                        // recorded output is moved to the entry row yPos instead.
                                        while (curUsedOut > -1)
                                        {
                                            if (((long)(srcBlockItem.Shape.BlockID & (UInt16)0xff00)) == 0)                     // Any srcBlockItem with BlockID at OutXX
                                                if (OutShape[curUsedOut] != srcBlockItem)
                                                    if (dj == OutShape[curUsedOut].Shape.Y)
                                                    {
                                                        dj = yPos;
                                                    }
                                            --curUsedOut;
                                        }
                                    }
                                    // This code handles to layout of branches with multi-way nodes
                                    // except where the node (out) is present before its input
                                    if (srcBlockItem.Shape.Connectors.Count <= 2 || (srcBlockItem.Shape.BlockID & 0xff00) != 0x0700)
                                    {
                                        // Write blocks (type 0x07) with more than two connectors
                                        // keep their position. Every other shape gets the column
                                        // plus the row stagger, on row dj.
                                        srcBlockItem.Shape.X = X[macroID] + (((dj - 16) / 96) % 4) * 10;
                                        srcBlockItem.Shape.Y = dj;
                                    }
                                    // Any shape placed here makes this call report one row, 96, to
                                    // its caller.
                                    jndDist = 96;
                                }
                                else if (srcBlockItem.Shape.X != -1 && srcBlockItem.Shape.X >= X[macroID])
                                    X[macroID] = srcBlockItem.Shape.X;

                                switch (macroID)
                                {
                                    case 0:
                                        DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 1:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M1DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 2:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M2DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 3:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M3DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 4:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M4DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 5:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M5DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 6:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M6DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 7:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M7DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 8:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M8DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 9:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M9DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                    case 10:
                                        if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                            M10DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                        break;
                                }

                                // If no output column is set yet and this is the latest output,
                                // OutXpos records the shape's offset within its 200-unit cell
                                // rather than an absolute column.
                                if (OutIdx > -1)
                                {
                                    if (srcBlockItem == OutShape[OutIdx] && OutXpos == -1)
                                    {
                                        OutXpos = (srcBlockItem.Shape.X - ((macroID==0)?20:160)) % 200;
                                    }
                                }

                            }
                            else
                            {
                                // No stacked shapes remain, so the only target left is the Out
                                // connector.
                                srcBlockItem = null; // Handle last block
                            }
                            // Handle Source pins
                            Telerik.Windows.Diagrams.Core.IShape sBlockShape, tBlockShape;
                            sBlockShape = tBlockShape = null;
                            // Source pin. On a block it is the last connector whose name starts
                            // with a lower-case "a". On a connector-type shape or the In connector
                            // it is "a" followed by the numeric block ID last read into IBlock.
                            // Without a block source, the In connector is used once and then
                            // cleared.
                            if (myBlockItem != null)
                            {
                                if ((myBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                {
                                    for (int loop = 0; loop < ((BlockShape)myBlockItem.Shape).Connectors.Count; ++loop)
                                    {
                                        if ("a" == ((BlockShape)myBlockItem.Shape).Connectors[loop].Name.Substring(0, 1))
                                            sourcePinName = ((BlockShape)myBlockItem.Shape).Connectors[loop].Name;
                                    }
                                }
                                else
                                    sourcePinName = "a" + (int)IBlock;
                                sBlockShape = myBlockItem.Shape;
                            }
                            else
                            {
                                sourcePinName = "a" + (int)IBlock;
                                sBlockShape = InConnShape;  // Last item
                                InConnShape = null;
                            }

                            // Handle Target pins
                            if (srcBlockItem != null)
                            {
                                // Default to "A" pin
                                if (srcBlockItem.Shape.Connectors.Count == 1)
                                {
                                    // Target pin. A lone connector is used as it is. With two
                                    // connectors, except on write blocks, the one whose name
                                    // starts with "A" is taken, checking index 1 first. Otherwise
                                    // it is the "A" connector named after InSPN, so InSPN 18005
                                    // gives "A18005", which is also the name built for
                                    // connector-type shapes.
                                    targetPinName = srcBlockItem.Shape.Connectors[0].Name;
                                }
                                else if (srcBlockItem.Shape.Connectors.Count == 2 && (srcBlockItem.Shape.BlockID & 0xff00) != 0x0700)
                                {
                                    if ("A" == srcBlockItem.Shape.Connectors[1].Name.Substring(0, 1))
                                    {
                                        targetPinName = srcBlockItem.Shape.Connectors[1].Name;
                                    }
                                    else
                                    {
                                        targetPinName = srcBlockItem.Shape.Connectors[0].Name;
                                    }
                                }
                                else if ((srcBlockItem.Shape.BlockID & 0xff00) != 0x1300)
                                {
                                    // Find out if the shape has another connection called A with a SPN Value
                                    for (int loop = 0; loop < ((BlockShape)srcBlockItem.Shape).Connectors.Count; ++loop)
                                    {
                                        if ("A" == srcBlockItem.Shape.Connectors[loop].Name.Substring(0, 1) && srcBlockItem.Shape.Connectors[loop].Name.Substring(1) == Convert.ToString((int)InSPN))
                                            targetPinName = srcBlockItem.Shape.Connectors[loop].Name;
                                    }
                                }
                                else  // Connector block only has "A" pin
                                {
                                    targetPinName = "A" + (int)InSPN;
                                }
                                tBlockShape = srcBlockItem.Shape;
                            }
                            else
                            {
                                // Handle last block, found to the left more towards outputs
                                if (!bSetPosition)
                                {
                                    // The Out connector, used as the last target, is pushed right
                                    // to XMax unless a stored position was applied. It is cleared
                                    // so that the loop ends after this wire.
                                    if (OutConnShape.X < XMax[macroID])
                                        OutConnShape.X = XMax[macroID];
                                }
                                targetPinName = "A" + (int)InSPN;
                                tBlockShape = OutConnShape;
                                OutConnShape = null;
                            }

                            Telerik.Windows.Controls.RadDiagramConnection myLine;
                            // Each new wire takes the canvas's next colour. If the lower-case "a"
                            // source or target pin already has a wire, that wire's stroke is
                            // reused and the index steps back, so a connected net keeps one
                            // colour; this happens at most once per wire. A wire with the same two
                            // pins in either direction is a duplicate: movedOut is set and no
                            // connection is added.
                            myColor = cColor[colridx[macroID]++];
                            bool colorFound = true;

                            // Find connector data for destination block
                            Telerik.Windows.Diagrams.Core.ConnectionCollection rad_Curr_Tel_ConnectionCollec = null;
                            switch (macroID)
                            {
                                case 0: rad_Curr_Tel_ConnectionCollec = DiagramContent.diagram.Connections; break;
                                case 1: rad_Curr_Tel_ConnectionCollec = M1DiagramContent.diagram.Connections; break;
                                case 2: rad_Curr_Tel_ConnectionCollec = M2DiagramContent.diagram.Connections; break;
                                case 3: rad_Curr_Tel_ConnectionCollec = M3DiagramContent.diagram.Connections; break;
                                case 4: rad_Curr_Tel_ConnectionCollec = M4DiagramContent.diagram.Connections; break;
                                case 5: rad_Curr_Tel_ConnectionCollec = M5DiagramContent.diagram.Connections; break;
                                case 6: rad_Curr_Tel_ConnectionCollec = M6DiagramContent.diagram.Connections; break;
                                case 7: rad_Curr_Tel_ConnectionCollec = M7DiagramContent.diagram.Connections; break;
                                case 8: rad_Curr_Tel_ConnectionCollec = M8DiagramContent.diagram.Connections; break;
                                case 9: rad_Curr_Tel_ConnectionCollec = M9DiagramContent.diagram.Connections; break;
                                case 10: rad_Curr_Tel_ConnectionCollec = M10DiagramContent.diagram.Connections; break;
                            }
                            foreach (RadDiagramConnection con in rad_Curr_Tel_ConnectionCollec)
                            {
                                if ((sourcePinName == con.SourceConnectorPosition && targetPinName == con.TargetConnectorPosition) || (sourcePinName == con.TargetConnectorPosition && targetPinName == con.SourceConnectorPosition))
                                {
                                    movedOut = true;
                                    break;
                                }
                                else if (colorFound == true && sourcePinName.Substring(0, 1) == "a" && (sourcePinName == con.SourceConnectorPosition || sourcePinName == con.TargetConnectorPosition))
                                {
                                    myColor = (SolidColorBrush)con.Stroke;
                                    --colridx[macroID];
                                    colorFound = false;
                                }
                                else if (colorFound == true && targetPinName.Substring(0, 1) == "a" && (targetPinName == con.SourceConnectorPosition || targetPinName == con.TargetConnectorPosition))
                                {
                                    myColor = (SolidColorBrush)con.Stroke;
                                    --colridx[macroID];
                                    colorFound = false;
                                }

                            }
                            // Wraps after use: with 8 colours, index 7 is used, becomes 8 and
                            // wraps to 0.
                            colridx[macroID] = colridx[macroID] % cColor.Count();
                            if (movedOut == false)
                            {
                                myLine = new RadDiagramConnection
                                {
                                    Source = sBlockShape,
                                    SourceConnectorPosition = sourcePinName,
                                    Target = tBlockShape,
                                    TargetConnectorPosition = targetPinName,
                                    Stroke = myColor,
                                    StrokeThickness = 2,
                                };

                                // Build drawing surface
                                if (myLine != null)
                                {
                                    // Connections go onto the canvas of the chain, the same one
                                    // whose Connections were checked for duplicates.
                                    switch (macroID)
                                    {
                                        case 0: DiagramContent.diagram.Items.Add(myLine); break;
                                        case 1: M1DiagramContent.diagram.Items.Add(myLine); break;
                                        case 2: M2DiagramContent.diagram.Items.Add(myLine); break;
                                        case 3: M3DiagramContent.diagram.Items.Add(myLine); break;
                                        case 4: M4DiagramContent.diagram.Items.Add(myLine); break;
                                        case 5: M5DiagramContent.diagram.Items.Add(myLine); break;
                                        case 6: M6DiagramContent.diagram.Items.Add(myLine); break;
                                        case 7: M7DiagramContent.diagram.Items.Add(myLine); break;
                                        case 8: M8DiagramContent.diagram.Items.Add(myLine); break;
                                        case 9: M9DiagramContent.diagram.Items.Add(myLine); break;
                                        case 10: M10DiagramContent.diagram.Items.Add(myLine); break;
                                    }
                                }
                            }
                            movedOut = false;
                            // The target becomes the next wire's source. The loop runs again while
                            // stacked shapes remain, or one more time to wire into a waiting Out
                            // connector.
                            myBlockItem = srcBlockItem;
                        } while ((usedIdx > -1 && srcBlockItem != null) || OutConnShape != null);  // Loop while more blocks to draw
                    }
                }

                // If this block is a connector block then add it to the main diagram when not yet shown
                if ((OBlock & (InputBlockSelect)0xff00) == InputBlockSelect.ConnectorBlock1)
                {
                    // Apart from the chain, a connector-block owner adds its block to the main
                    // canvas when its macro's custom text has a stored position and no shape with
                    // the macro's ID, 0x1300 plus the group number, is on that canvas yet.
                    // Example: OBlock 0x131A is index 26, which gives group 2 and 0x1302.
                    int j = ((int)OBlock & 255) / 12;                            // Get number of Connector Macro in custom text
                    InputBlockSelect myBlock = (InputBlockSelect)(0x1300 | j);   // Create Input Block Type with Connector Number
                    CusTxt cusTxt; // Get custom text data
                    cusTxt = GetAndMonitorCustomText(myBlock, "loadBlock");
                    if (cusTxt != null)
                    {
                        if (cusTxt.X != -1 && cusTxt.Y != -1)
                        {
                            if (!IsShapeInDiagram((UInt16)myBlock))
                            {
                                srcBlockItem = ToolboxGallery.GetShape((InputBlockSelect)OBlock);

                                if (srcBlockItem != null)
                                {
                                    SetUsedBlock((UInt16)OBlock);
                                    ConfigureNewBlockShape(ref srcBlockItem);

                                    // Get custom text data
                                    srcBlockItem.Shape.CustomText = cusTxt.DefaultValue;
                                    srcBlockItem.Shape.X = (double)cusTxt.X;
                                    srcBlockItem.Shape.Y = (double)cusTxt.Y;
                                    // Retrieve Source Pin marker
                                    GetPinText(ref srcBlockItem);

                                    DiagramContent.diagram.AddShape(srcBlockItem.Shape);
                                }
                            }
                        }
                    }
                }

            }
            // Both exits lower nesting, matching the increment on entry.
            --nesting;
            return jndDist;
        }
    }
}
