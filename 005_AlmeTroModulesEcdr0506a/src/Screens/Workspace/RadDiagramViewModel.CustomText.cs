/*
 * Moves user-entered annotations between the diagram canvases and the project data, for one home
 * diagram and ten macro diagrams, M1 to M10. loadCommentBoxes rebuilds comment shapes from
 * ProjectData.CommentBoxes and places each one by its MacroID. SaveCustomText_and_Position goes
 * the other way: it first resets comment boxes, custom text and pin text, then walks every
 * diagram's shapes and writes their text, position and comment data back. GetMacroID and
 * SetMacroID decode a block selector into a parameter number and read or write the macro that
 * block belongs to, within 0 to MaxBlocks[19] / 12. The two SetCustomText overloads are the
 * per-shape write step of the save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using NLog;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        /// <summary>
        /// Creates one comment shape for each stored comment box and adds it to the diagram chosen
        /// by its MacroID: 0 is the home diagram and 1 to 10 are the macro diagrams. After all
        /// shapes are added, the comments on each diagram are pushed behind that diagram's other
        /// shapes.
        /// </summary>
        public void loadCommentBoxes()
        {
            // Load comment boxes into the porper diagram

            CustomGalleryShape trShape = null;
            BlockShape newShape;

            // There is one list per diagram, so each diagram gets a single SendToBack call that
            // covers only its own comments. A list stays empty when no comment box names that
            // diagram.
            List<BlockShape> HomeBlocks = new List<BlockShape>();
            List<BlockShape> M1Blocks = new List<BlockShape>();
            List<BlockShape> M2Blocks = new List<BlockShape>();
            List<BlockShape> M3Blocks = new List<BlockShape>();
            List<BlockShape> M4Blocks = new List<BlockShape>();
            List<BlockShape> M5Blocks = new List<BlockShape>();
            List<BlockShape> M6Blocks = new List<BlockShape>();
            List<BlockShape> M7Blocks = new List<BlockShape>();
            List<BlockShape> M8Blocks = new List<BlockShape>();
            List<BlockShape> M9Blocks = new List<BlockShape>();
            List<BlockShape> M10Blocks = new List<BlockShape>();

            foreach (CommentBox cb in ProjectData.CommentBoxes)
            {
                // BlockID 0xFF00 is the marker that SaveCustomText_and_Position tests to recognise
                // comment boxes, so the two values must stay in step. Geometry, text and colour
                // are copied straight from the stored box.
                newShape = new BlockShape() { BlockName = "Comment ", BlockID = (UInt16)0xFF00, X = cb.X, Y = cb.Y, Width = cb.Width, Height = cb.Height, CommentText = cb.DefaultValue, CommentColor = cb.Color, TypeKey = "Comment"};
                trShape = new CustomGalleryShape() { Header = "Comment", Shape = newShape };

                // These values match what the save writes: MacroID i + 1 for a comment on macro
                // diagram index i. Any MacroID outside 0 to 10 falls to default, so the shape is
                // built but never added to a diagram. The next save rebuilds CommentBoxes only
                // from the diagrams, so that box is then lost.
                switch (cb.MacroID)
                {
                    case 0:
                        DiagramContent.diagram.AddShape(newShape);
                        HomeBlocks.Add(newShape);
                        break;
                    case 1:
                        M1DiagramContent.diagram.AddShape(newShape);
                        M1Blocks.Add(newShape);
                        break;
                    case 2:
                        M2DiagramContent.diagram.AddShape(newShape);
                        M2Blocks.Add(newShape);
                        break;
                    case 3:
                        M3DiagramContent.diagram.AddShape(newShape);
                        M3Blocks.Add(newShape);
                        break;
                    case 4:
                        M4DiagramContent.diagram.AddShape(newShape);
                        M4Blocks.Add(newShape);
                        break;
                    case 5:
                        M5DiagramContent.diagram.AddShape(newShape);
                        M5Blocks.Add(newShape);
                        break;
                    case 6:
                        M6DiagramContent.diagram.AddShape(newShape);
                        M6Blocks.Add(newShape);
                        break;
                    case 7:
                        M7DiagramContent.diagram.AddShape(newShape);
                        M7Blocks.Add(newShape);
                        break;
                    case 8:
                        M8DiagramContent.diagram.AddShape(newShape);
                        M8Blocks.Add(newShape);
                        break;
                    case 9:
                        M9DiagramContent.diagram.AddShape(newShape);
                        M9Blocks.Add(newShape);
                        break;
                    case 10:
                        M10DiagramContent.diagram.AddShape(newShape);
                        M10Blocks.Add(newShape);
                        break;
                    default:
                        break;
                }

            }
            // Sending the comments to the back only after every one is placed means all of them
            // are drawn beneath the blocks already on each diagram.
            DiagramContent.diagram.SendToBack(HomeBlocks, true);
            M1DiagramContent.diagram.SendToBack(M1Blocks, true);
            M2DiagramContent.diagram.SendToBack(M2Blocks, true);
            M3DiagramContent.diagram.SendToBack(M3Blocks, true);
            M4DiagramContent.diagram.SendToBack(M4Blocks, true);
            M5DiagramContent.diagram.SendToBack(M5Blocks, true);
            M6DiagramContent.diagram.SendToBack(M6Blocks, true);
            M7DiagramContent.diagram.SendToBack(M7Blocks, true);
            M8DiagramContent.diagram.SendToBack(M8Blocks, true);
            M9DiagramContent.diagram.SendToBack(M9Blocks, true);
            M10DiagramContent.diagram.SendToBack(M10Blocks, true);
        }
        //############################################################################################
        /*
         * Get and Set the Macro ID Blocks Parameter
         */
        private int GetMacroID(InputBlockSelect ibs)
        {
            // spn starts at 0xffff, the value noted for NotUsed. It keeps that value for
            // connector, input, feedback, NotUsed and unlisted selector types, none of which have
            // a case that computes a parameter number.
            SPN spn = (SPN)0xffff;
            // The selector packs the block type into the high byte and the block's index within
            // that type into the low byte. For example, 0x1305 gives blockType 0x13 (19) and
            // blockIndex 5.
            int blockType = ((ushort)ibs >> 8) & 0xff;
            int blockIndex = (ushort)ibs & 0xff;
            int Macro_ID = 0;

            // Masking off the low byte turns any block of a type into that type's first member, so
            // one case per type covers all its instances. Each case adds the macro-setting
            // parameter number of block 1 to blockIndex times that type's parameters per block.
            // For example, a monitor block at index 2, with 5 parameters per block, resolves to
            // 4002 + 2 * 5 = 4012.
            switch ((InputBlockSelect)((ushort)ibs & 0xff00))
            {
                case InputBlockSelect.MonitorBlock1: spn = (SPN)(4002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;                                                                //overall param block number  | index for blocktype
                case InputBlockSelect.CAN_RxBlock1: spn = (SPN)(2006 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.ScaleBlock1: spn = (SPN)(3014 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.SequenceBlock1: spn = (SPN)(5014 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.RampBlock1: spn = (SPN)(6005 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.WriteBlock1: spn = (SPN)(7004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.VariableBlock1: spn = (SPN)(8002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.PIDBlock1: spn = (SPN)(9011 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.CAN_TxBlock1: spn = (SPN)(10007 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.LatchBlock1: spn = (SPN)(11003 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.LoopbackBlock1: spn = (SPN)(12002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.CompareBlock1: spn = (SPN)(13004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.BooleanBlock1: spn = (SPN)(14004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.SelectBlock1: spn = (SPN)(15004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.TimerBlock1: spn = (SPN)(16005 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.MathBlock1: spn = (SPN)(17005 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.RetainBlock1: spn = (SPN)(19002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;  // its retain
                case InputBlockSelect.FaultBlock1: spn = (SPN)(20004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.ConnectorBlock1:
                    // Connectors take their macro from their own index, in groups of 12 per macro.
                    // Index 14: 14 % 12 = 2, which is below 6, so Macro_ID = 14 / 12 + 1 = 2.
                    // Index 20: 20 % 12 = 8, so Macro_ID = 0, the home diagram.
                    if (blockIndex % 12 < 6)
                    {
                        Macro_ID = blockIndex / 12 + 1; break;
                    }
                    else { Macro_ID = 0; break; }
                case InputBlockSelect.NotUsed: break;    //spn: 65535
                case InputBlockSelect.InputBlock1: break;
                case InputBlockSelect.FeedbackBlock1: break;
                default: break;
            }
            // If this lookup returns a parameter, its stored value replaces any Macro_ID worked
            // out above.
            Parm p = GetAndMonitorParameter(spn,"GetMacroID");
            if (p != null)
            {
                int mtype = 19;
                // Valid macro IDs run from 0 to MaxBlocks[19] / 12 inclusive. Type 19 (0x13) is
                // the connector type, which the rest of this file groups 12 to a macro. An
                // out-of-range stored value is returned as 0 and also written back as 0, so this
                // getter can change project data.
                if ((int)p.DefaultValue > ToolboxGallery.MaxBlocks[mtype] / 12 || (int)p.DefaultValue < 0)
                {
                    Macro_ID = 0;
                    p.DefaultValue = 0;
                }
                else Macro_ID = (int)p.DefaultValue;                
            }
            return Macro_ID;
        }

        /// <summary>
        /// Resolves the same parameter number as GetMacroID and stores Macro_ID in it. Connector,
        /// input, feedback and NotUsed selectors leave spn at 0xffff instead of a block parameter
        /// number. An out-of-range Macro_ID is ignored, not clamped, so the parameter keeps its
        /// previous value.
        /// </summary>
        public void SetMacroID(InputBlockSelect ibs, int Macro_ID)
        {
            SPN spn = (SPN)0xffff;
            int blockType = ((ushort)ibs >> 8) & 0xff;
            int blockIndex = (ushort)ibs & 0xff;
            switch ((InputBlockSelect)((ushort)ibs & 0xff00))
            {
                // These base numbers must stay identical to the ones in GetMacroID, or a value
                // would be written to one parameter and read back from another.
                case InputBlockSelect.MonitorBlock1: spn = (SPN)(4002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;                                                                //overall param block number  | index for blocktype
                case InputBlockSelect.CAN_RxBlock1: spn = (SPN)(2006 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.ScaleBlock1: spn = (SPN)(3014 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.SequenceBlock1: spn = (SPN)(5014 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.RampBlock1: spn = (SPN)(6005 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.WriteBlock1: spn = (SPN)(7004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.VariableBlock1: spn = (SPN)(8002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.PIDBlock1: spn = (SPN)(9011 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.CAN_TxBlock1: spn = (SPN)(10007 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.LatchBlock1: spn = (SPN)(11003 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.LoopbackBlock1: spn = (SPN)(12002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.CompareBlock1: spn = (SPN)(13004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.BooleanBlock1: spn = (SPN)(14004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.SelectBlock1: spn = (SPN)(15004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.TimerBlock1: spn = (SPN)(16005 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.MathBlock1: spn = (SPN)(17005 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.RetainBlock1: spn = (SPN)(19002 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;  // its retain
                case InputBlockSelect.FaultBlock1: spn = (SPN)(20004 + blockIndex * ToolboxGallery.BlockNumParams[blockType]); break;
                case InputBlockSelect.NotUsed: break;    //spn: 65535
                case InputBlockSelect.InputBlock1: break;
                case InputBlockSelect.FeedbackBlock1: break;
                case InputBlockSelect.ConnectorBlock1: break;
                default: break;
            }
            Parm p = GetAndMonitorParameter(spn,"SetMacroID");
            if (p != null)
            {
                int mtype = 19;
                // This is the same inclusive range that GetMacroID checks, 0 to MaxBlocks[19] /
                // 12.
                if (Macro_ID <= ToolboxGallery.MaxBlocks[mtype] / 12 && Macro_ID >= 0)
                {
                    p.DefaultValue = Macro_ID;
                }
            }
        }
        //############################################################################################
        public void SaveCustomText_and_Position()
        {
            // before saving the custom text i need to clear any uneeded gui items
            // ie. comment boxes

            ProjectData.CommentBoxes.Clear();  // empty commentbox array to erase the old one and accept the new ones

            // and then reset the custom text
            foreach (CusTxt ct in ProjectData.CustomTxt)
            {
                // Every custom-text entry is blanked and its position set to -1 before the
                // diagrams are read. An entry whose block is no longer on any diagram therefore
                // ends up empty instead of keeping old text. Entries for blocks still present are
                // refilled by SetCustomText below.
                ct.DefaultValue = "";
                ct.X = -1;
                ct.Y = -1;
            }

            uint num;
            foreach (PinText pt in ProjectData.MacroPinTxt)
            {
                // The low byte is the connector index. Indices 0 to 5 of each group of 12 get "In
                // n" and indices 6 to 11 get "Out n". Index 15: 15 % 12 = 3 gives "In 4". Index
                // 20: 20 % 12 = 8, and 20 % 6 = 2 gives "Out 3". SetPinText later overwrites these
                // defaults for connectors found on the home diagram.
                num = pt.BlockID & 0xff;
                if ((num % 12) < 6)
                {
                    pt.DefaultValue = "In " + (num % 12 + 1);
                }
                else
                {
                    pt.DefaultValue = "Out " + (num % 6 + 1);
                }
            }

            IShape shape;

            // Pin text is saved only from this home-diagram pass. Comment boxes found here are
            // stored without setting MacroID, while boxes from the macro diagrams below are
            // stamped with their macro number.
            foreach (IShape s in DiagramContent.diagram.Shapes)
            {
                shape = (IShape) s;
                if (shape is BlockShape)// if its a blockshape
                {
                    SetCustomText(shape as BlockShape); // and save custom text

                    // 0x1300 in the high byte marks the connector type. A comment box (0xFF00)
                    // never matches it, so a shape takes at most one of the two extra steps.
                    if ((((shape as BlockShape).BlockID & 0xff00) == 0x1300)) //if its also a connectorblock1
                        SetPinText(shape as BlockShape); // and save the pin text
                    if ((shape as BlockShape).BlockID == 0xFF00) // if its a comment box
                    {
                        ProjectData.CommentBoxes.Add(new CommentBox() { X = (shape as BlockShape).X, Y = (shape as BlockShape).Y, Width = (shape as BlockShape).Width, Height = (shape as BlockShape).Height, DefaultValue = (shape as BlockShape).CommentText, Color = (shape as BlockShape).CommentColor});  // open a new comment box
                    }
                }
            }

            // also need to access state of the other 10 diagrams and store the custom text as well
            Telerik.Windows.Diagrams.Core.ShapeCollection shapes = null;
            // The loop count comes from the connector maximum divided by 12, one macro diagram per
            // group. Index i maps to diagram M(i+1) for i from 0 to 9.
            for (int i = 0; i < ToolboxGallery.MaxBlocks[19] / 12; i++)
            {
                switch (i)
                {
                    case 0:
                        shapes = M1DiagramContent.diagram.Shapes;
                        break;
                    case 1:
                        shapes = M2DiagramContent.diagram.Shapes;
                        break;
                    case 2:
                        shapes = M3DiagramContent.diagram.Shapes;
                        break;
                    case 3:
                        shapes = M4DiagramContent.diagram.Shapes;
                        break;
                    case 4:
                        shapes = M5DiagramContent.diagram.Shapes;
                        break;
                    case 5:
                        shapes = M6DiagramContent.diagram.Shapes;
                        break;
                    case 6:
                        shapes = M7DiagramContent.diagram.Shapes;
                        break;
                    case 7:
                        shapes = M8DiagramContent.diagram.Shapes;
                        break;
                    case 8:
                        shapes = M9DiagramContent.diagram.Shapes;
                        break;
                    case 9:
                        shapes = M10DiagramContent.diagram.Shapes;
                        break;
                    default:
                        break;
                }

                // Inside a macro diagram, both block shapes and macro connector shapes carry
                // custom text. Comment boxes get MacroID i + 1, the value loadCommentBoxes
                // switches on to put them back on this same diagram.
                foreach (IShape s in shapes)
                {
                    shape = (IShape)s;
                    if (shape is BlockShape)
                    {
                        SetCustomText(shape as BlockShape);
                        if ((shape as BlockShape).BlockID == 0xFF00)
                        {
                            ProjectData.CommentBoxes.Add(new CommentBox() { X = (shape as BlockShape).X, Y = (shape as BlockShape).Y, Width = (shape as BlockShape).Width, Height = (shape as BlockShape).Height, DefaultValue = (shape as BlockShape).CommentText, Color = (shape as BlockShape).CommentColor, MacroID = i + 1});  // open a new comment box
                        }
                   }
                    if (shape is MacroConnShape)
                    {
                        SetCustomText(shape as MacroConnShape);
                    }
                }
            }   
        }

        /// <summary>
        /// Copies the shape's label and canvas position into the custom-text entry found by its
        /// BlockID. When no entry is found, nothing is stored, and that entry keeps the blank text
        /// and -1 position set at the start of the save.
        /// </summary>
        private void SetCustomText(BlockShape BShape)
        {
            CusTxt CustText = GetAndMonitorCustomText((InputBlockSelect)BShape.BlockID,"SetCustomText");
            if (CustText != null)
            {
                CustText.DefaultValue = BShape.CustomText;
                CustText.X = (decimal)BShape.X;
                CustText.Y = (decimal)BShape.Y;
            }
        }

        /// <summary>
        /// Does the same copy for macro connector shapes, whose entry is looked up by BlockID in
        /// the same way. A missing entry again leaves the reset values in place.
        /// </summary>
        private void SetCustomText(MacroConnShape BShape)
        {
            CusTxt CustText = GetAndMonitorCustomText((InputBlockSelect)BShape.BlockID,"SetCustomText");
            if (CustText != null)
            {
                CustText.DefaultValue = BShape.CustomText;
                CustText.X = (decimal)BShape.X;
                CustText.Y = (decimal)BShape.Y;
            }
        }
    }
}
