/*
 * Imports a macro into one of ten macro slots of the diagram workspace. MacroFindFreeBlocks works
 * on the incoming parameter and custom-text collections: it gets a free block for each custom
 * block, rewrites block IDs and parameter SPNs to those slots, and remaps parameter values that
 * refer to old block IDs. LoadMacro copies the collections' values into ProjectData, drops the six
 * leading input-block parameters and draws the blocks into layout columns, sharing the X, Y,
 * Xshift and YMax arrays with loadBlock. The remaining methods refresh connector pin text, search
 * every diagram for a block ID, and copy one block's parameters to another.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Serialization;

using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

using System.Windows.Input;

using System.Windows;
using System.Collections.ObjectModel;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        /// <summary>
        /// On success, the BlockIDs in CustomText and the Spn and DefaultValue fields in Macro are
        /// rewritten in place. Macro must hold the six input-block parameters followed by
        /// BlockNumParams entries for each CustomText item, in the same order, or indexing runs
        /// past its end. On failure, earlier CustomText items keep their rewritten BlockIDs.
        /// </summary>
        bool MacroFindFreeBlocks(ObservableCollection<Parm> Macro, 
            ObservableCollection<CusTxt> CustomText,
            int MacroID)
        {
            int k = 0; //Current value in sequence;
            int freeBlock = 0;
            // Maps an old value to its replacement; keys are compared with parameter DefaultValues
            // once every block is placed. The first six entries move input-block IDs 4864-4869
            // into this macro's group of twelve, e.g. MacroID 3 maps 4864 to 4888 and 4869 to
            // 4893.
            List<KeyValuePair<uint, int>> ValueChangeGuide = new List<KeyValuePair<uint, int>>();
            ValueChangeGuide.Add(new KeyValuePair<uint, int>(4864, (4864 + (MacroID - 1) * 12)));
            ValueChangeGuide.Add(new KeyValuePair<uint, int>(4865, (4864 + (MacroID - 1) * 12 + 1)));
            ValueChangeGuide.Add(new KeyValuePair<uint, int>(4866, (4864 + (MacroID - 1) * 12 + 2)));
            ValueChangeGuide.Add(new KeyValuePair<uint, int>(4867, (4864 + (MacroID - 1) * 12 + 3)));
            ValueChangeGuide.Add(new KeyValuePair<uint, int>(4868, (4864 + (MacroID - 1) * 12 + 4)));
            ValueChangeGuide.Add(new KeyValuePair<uint, int>(4869, (4864 + (MacroID - 1) * 12 + 5)));

            //Macro collection will come with 6 predefined input blocks
            //These need to have their SPN's adjusted
            Macro[k++].Spn = (uint)(18007 + (MacroID - 1) * 12);
            // MacroID 1 gives SPNs 18007-18012 and each further macro shifts them by 12; LoadMacro
            // draws these same SPNs as 18001 + k.
            Macro[k++].Spn = (uint)(18008 + (MacroID - 1) * 12);
            Macro[k++].Spn = (uint)(18009 + (MacroID - 1) * 12);
            Macro[k++].Spn = (uint)(18010 + (MacroID - 1) * 12);
            Macro[k++].Spn = (uint)(18011 + (MacroID - 1) * 12);
            Macro[k++].Spn = (uint)(18012 + (MacroID - 1) * 12);
            //We still need this loop to get correct k count for the rest of Macro's collection
            for (int i = 0; i < CustomText.Count; i++) //CustomText loop to get correct next k
            {
                // A result of -1 ends the import; any other value becomes the new low byte of this
                // block's ID.
                freeBlock = FindFreeBlock((ushort)CustomText[i].BlockID);
                if (freeBlock == -1)
                {
                    //Clean up the free block list;
                    while (i > 0)//subtract 1 before to avoid going above the index as we're probably out anyway
                    {
                        //This clean-up loop goes in reverse and undoes changes made to block list;
                        i--;
                        // Only items before i are passed, so the item that failed is not; their
                        // BlockIDs were already rewritten.
                        SetFreeBlock((ushort)CustomText[i].BlockID);
                    }
                    return false; //If we're out of memory, cut it off right here and return
                }
                // Block types 0x08 and 0x14 in the high byte also get a 1-based entry: an old low
                // byte of 2 placed at free block 5 maps value 3 to 6.
                if (((CustomText[i].BlockID & 0xFF00) == 0x800) || ((CustomText[i].BlockID & 0xFF00) == 0x1400))
                {
                    ValueChangeGuide.Add(new KeyValuePair<uint, int>((CustomText[i].BlockID & 0xFF) + 1, (int)freeBlock + 1));
                }
                // E.g. old ID 0x0A03 placed at free block 7 maps 0x0A03 to 0x0A07; the type in the
                // high byte is kept.
                ValueChangeGuide.Add(new KeyValuePair<uint, int>(CustomText[i].BlockID, (int)((CustomText[i].BlockID & 0xFF00) + (uint)freeBlock)));
                // The SPN loop below reads this new ID, so the rewrite must come first.
                CustomText[i].BlockID = CustomText[i].BlockID & 0xFF00 | (uint)freeBlock;
                //Since the block IDs will be different from the imported target, we must adjust the SPNs here;
                for (int j2 = 0; j2 < ToolboxGallery.BlockNumParams[(CustomText[i].BlockID >> 8) & 0xFF]; j2++)
                {
                    // Each block of a type owns BlockNumParams consecutive SPNs from
                    // blockSPN[type], so parameter j2 of free block f gets blockSPN + f*count +
                    // j2; with 4 parameters, free block 2's third parameter is blockSPN + 10.
                    Macro[k + j2].Spn = (uint)blockSPN[(CustomText[i].BlockID >> 8) & 0xFF] + (uint)((uint)freeBlock * ToolboxGallery.BlockNumParams[(CustomText[i].BlockID >> 8) & 0xFF] + j2);
                }
                k += (int)ToolboxGallery.BlockNumParams[(CustomText[i].BlockID >> 8) & 0xFF];
                // k now points past this block's parameters; the block's last parameter holds the
                // macro ID, the same slot Copy_Block_Settings fills with the macro ID.
                Macro[k - 1].DefaultValue = (decimal)MacroID;
            }
            // Runs after every block is placed so the guide is complete; only parameters whose SPN
            // reports ModifiedByMacroImport are remapped, and a value with no matching key is left
            // as is.
            foreach (Parm p in Macro)
            {
                //Guide check;
                if (ValueChangeGuide.Exists(guide => guide.Key == p.DefaultValue) && ((SPN)p.Spn).ModifiedByMacroImport())
                {
                    // Find returns the first entry with that key, so where two entries share a key
                    // the earlier-added one wins, such as the six input-block entries over custom
                    // blocks.
                    p.DefaultValue = ValueChangeGuide.Find(guide => guide.Key == p.DefaultValue).Value;
                }
            }
            
            // Reached only when every custom block got a free index; SetFreeBlock is passed each
            // rewritten BlockID.
            foreach (CusTxt C in CustomText)
            {
                SetFreeBlock((ushort)C.BlockID);
            }
            return true;
        }

        /// <summary>
        /// Parameters and custom texts are matched to ProjectData by Spn and BlockID; items without
        /// a match are ignored, not added. Macro is changed in place and must hold at least six
        /// entries, since its first six are removed.
        /// </summary>
        void LoadMacro(ObservableCollection<Parm> Macro, ObservableCollection<CusTxt> CustomText, int MacroID)
        {
            
            foreach (Parm p in Macro)
            {
                Parm param = ProjectData.Control.FirstOrDefault(parm => parm.Spn == p.Spn);
                if (param != null)
                {
                    param.DefaultValue = p.DefaultValue;
                }
            }

            // Drops the six leading input-block parameters after their values were copied;
            // RemoveAt(0) six times removes indexes 0 to 5.
            for (int i = 0; i < 6; i++)
            {
                Macro.RemoveAt(0);
            }

            foreach (CusTxt c in CustomText)
            {
                //We only need controller inputs once
                CusTxt ct = ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == c.BlockID);
                // Only default value and position are copied; the drawing loop below still visits
                // every CustomText item, matched or not.
                if (ct!=null)
                {
                    ct.DefaultValue = c.DefaultValue;
                    ct.X = c.X;
                    ct.Y = c.Y;
                }
            }
            // Stays true while loadBlock places shapes and is cleared at the end of the method.
            DrawingDiagram = true;
            CustomGalleryShape MacroShape = null;
            int MaximumBlocks = 0;
            int num = 0;
            // 19 is the block type byte of the 0x1300 input-block IDs, the same value tested in
            // the CustomText loop.
            int Macro1 = 19;
            // Column 0 holds primary blocks at X 20; columns 1 to MaxBlocks[19]/12 hold macro
            // blocks at X 160, each starting at Y 16 with no shift.
            X[0] = 20;
            Xshift[0] = 0;
            YMax[0] = 16;
            for (int j = 1; j <= ToolboxGallery.MaxBlocks[Macro1] / 12; j++)
            {
                X[j] = 160;
                Xshift[j] = 0;
                YMax[j] = 16;
            }

            Parm Numconnectorblocks = GetAndMonitorParameter(SPN.NumConnectorBlocks, "LoadMacro");
            if (Numconnectorblocks != null)
            {
                // Each macro owns 12 input blocks starting at (MacroID-1)*12; only offsets 6 to 11
                // are drawn here, so MacroID 2 runs k from 18 to 23.
                MaximumBlocks = (ushort)((MacroID - 1) * 12 + 12);
                //Inputs
                for (int k = (MacroID - 1) * 12 + 6; k < MaximumBlocks; k++)
                {
                    // k always starts at offset 6 in its group of 12, so in this loop num is k/12
                    // + 1, which equals MacroID; for k = 18, num is 2.
                    if (k % 12 < 6)
                    {
                        //0,1,2,3,4,5 Primary blocks
                        num = 0;
                    }
                    else
                    {
                        //6,7,8,9,10,11 Macro Mode blocks
                        num = k / 12 + 1;
                    }

                    X[num] = (num == 0) ? 20 : 160;
                    MacroShape = null;
                    Y[num] = YMax[num];
                    // SPN 18001 + k and ID 0x1300 + k address input block k; for MacroID 1 this
                    // gives SPNs 18007-18012, the ones MacroFindFreeBlocks assigned.
                    double y_shift = loadBlock((SPN)(18001 + k), (InputBlockSelect)(0x1300 + (ushort)k), ref MacroShape);
                    // A positive y_shift means a shape took space: the next block goes below it,
                    // and Xshift cycles 0, 10, 20, 30 and back to 0 to stagger the column.
                    if (y_shift > 0)
                    {
                        YMax[num] = YMax[num] + y_shift;
                        Xshift[num] = (Xshift[num] + 10) % 40;
                    }
                }
            }

            foreach (CusTxt CT in CustomText)
            {
                uint block_type = (CT.BlockID >> 8) & 0xFF;
                uint block_id = CT.BlockID & 0xFF;
                // Type 19 input blocks go to the primary column 0; other types go to the column
                // GetMacroID returns for their ID.
                num = (block_type == 19) ? 0 : GetMacroID((InputBlockSelect)CT.BlockID);
                X[num] = (num == 0) ? 20 : 160;
                MacroShape = null;
                Y[num] = YMax[num];
                // The block's first SPN is BlockInSelSPN[type] + index*BlockNumParams[type], the
                // same per-type layout used when the SPNs were rewritten.
                double y_shift = loadBlock((SPN)((uint)ToolboxGallery.BlockInSelSPN[block_type] + block_id * ToolboxGallery.BlockNumParams[block_type]), (InputBlockSelect)CT.BlockID, ref MacroShape);
                if (y_shift > 0)
                {
                    YMax[num] = YMax[num] + y_shift;
                    Xshift[num] = (Xshift[num] + 10) % 40;
                }
            }

            DrawingDiagram = false;
        }

        /// <summary>
        /// MacroIDs outside 1-10 select no diagram and the method does nothing.
        /// </summary>
        public void UpdatePinText(int MacroID)
        {
            ShapeCollection diagram = null;

            switch (MacroID)
            {
                case 1:
                    diagram = M1DiagramContent.diagram.Shapes; break;
                case 2:
                    diagram = M2DiagramContent.diagram.Shapes; break;
                case 3:
                    diagram = M3DiagramContent.diagram.Shapes; break;
                case 4:
                    diagram = M4DiagramContent.diagram.Shapes; break;
                case 5:
                    diagram = M5DiagramContent.diagram.Shapes; break;
                case 6:
                    diagram = M6DiagramContent.diagram.Shapes; break;
                case 7:
                    diagram = M7DiagramContent.diagram.Shapes; break;
                case 8:
                    diagram = M8DiagramContent.diagram.Shapes; break;
                case 9:
                    diagram = M9DiagramContent.diagram.Shapes; break;
                case 10:
                    diagram = M10DiagramContent.diagram.Shapes; break;
            }

            if (diagram != null)
            {
                foreach (IShape shape in diagram)
                {
                    if (shape is MacroConnShape)
                    {
                        MacroConnShape s = shape as MacroConnShape;

                        // Only connector shapes get their pin text refreshed; other shapes are
                        // skipped.
                        GetPinText(ref s);
                    }
                }
            }
            
        }

        /// <summary>
        /// Checks the main diagram first and then macro diagrams 1 to 10, returning true on the
        /// first BlockShape whose BlockID equals ibs; ibs must match the full 16-bit ID including
        /// the type byte.
        /// </summary>
        public bool IsShapeInDiagram(ushort ibs)
        {
            IShape shape;
            foreach (IShape is0 in DiagramContent.diagram.Shapes)
            {
                shape = is0;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
                {
                    return true;
                }
            }
            foreach (IShape is1 in M1DiagramContent.diagram.Shapes)
            {
                shape = is1;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is2 in M2DiagramContent.diagram.Shapes)
            {
                shape = is2;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is3 in M3DiagramContent.diagram.Shapes)
            {
                shape = is3;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is4 in M4DiagramContent.diagram.Shapes)
            {
                shape = is4;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is5 in M5DiagramContent.diagram.Shapes)
            {
                shape = is5;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is6 in M6DiagramContent.diagram.Shapes)
            {
                shape = is6;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
                {
                    return true;
                }
            }
            foreach (IShape is7 in M7DiagramContent.diagram.Shapes)
            {
                shape = is7;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is8 in M8DiagramContent.diagram.Shapes)
            {
                shape = is8;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is9 in M9DiagramContent.diagram.Shapes)
            {
                shape = is9;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
				{
					return true;
				}
            }
            foreach (IShape is10 in M10DiagramContent.diagram.Shapes)
            {
                shape = is10;
                if (shape is BlockShape && ibs == (shape as BlockShape).BlockID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The block type is read from Old_ID only; the high byte of New_ID is not used, so both
        /// IDs are treated as the same type.
        /// </summary>
        public void Copy_Block_Settings(ushort Old_ID, ushort New_ID, int lMacroID) 
        {
            int block_type = Old_ID >> 8;
            // Types up to 10 start at type*1000; from 11 on one thousand is skipped, so type 12
            // starts at 11000.
            int block_spn = (block_type < 11 ? block_type : block_type - 1) * 1000;
            // Type 1 starts at offset 0 and every other type at offset 1, so type 2 starts at SPN
            // 2001.
            int zone = (block_type == 1) ? 0 : 1;
            int A = block_spn + zone;
            uint block_params = ToolboxGallery.BlockNumParams[block_type];

            // With P parameters per block, index i starts at A + i*P; Old_ID 0x0203 with P = 5
            // gives 2001 + 15 = 2016.
            long spn_old = A + ((Old_ID & 0xff) * block_params);
            long spn_new = A + ((New_ID & 0xff) * block_params);
            for (int n = 0; n < block_params; n++)
            {
                // Parameters whose SPN reports ModifiedByMacroImport are left alone, as are SPNs
                // for which GetAndMonitorParameter returns null.
                if (!((SPN)(uint)spn_old).ModifiedByMacroImport())
                {
                    Parm p_old = GetAndMonitorParameter((SPN)(uint)spn_old, "Copy_Block_Settings");
                    Parm p_new = GetAndMonitorParameter((SPN)(uint)spn_new, "Copy_Block_Settings");

                    if (p_old != null && p_new != null)
                    {
                        // All but the last parameter copy default and limits; the last receives
                        // lMacroID, matching the slot MacroFindFreeBlocks fills with the macro ID.
                        if (n != block_params - 1)
                        {
                            p_new.DefaultValue = p_old.DefaultValue;
                            p_new.HighLimit = p_old.HighLimit;
                            p_new.LowLimit = p_old.LowLimit;
                        }
                        else
                        {
                            p_new.DefaultValue = lMacroID;
                        }

                    }
                }
                // Both SPNs advance on every pass, skipped or not, so old and new stay aligned
                // parameter by parameter.
                spn_new++;
                spn_old++;
            }
        }
    }
}
