/*
 * Gives a newly placed gallery block shape a display name, based on its block ID and on the
 * default value of one configuration parameter; it also starts drawing a macro.
 * ConfigureNewBlockShape splits BlockID into a type byte and an instance number and computes a
 * parameter SPN from them. It reads that parameter through GetAndMonitorParameter and maps its
 * default value to a name. For the two NOT operations it also rebuilds the shape's connectors.
 * DrawNewMacro calls RestoreMacroGallery first, then loads the macro only if MacroFindFreeBlocks
 * reports room, and otherwise shows a stop message.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.ComponentModel.Composition;

using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        /// <summary>
        /// Changes only members of newShape.Shape: BlockName, and for NOT or Bit NOT the Connectors
        /// collection. The shape keeps its existing name when the parameter lookup returns null or
        /// when no case matches the block type or the default value.
        /// </summary>
        private void ConfigureNewBlockShape(ref CustomGalleryShape newShape)
        {
            // Bits 8 to 15 of BlockID give the block type, which indexes
            // ToolboxGallery.BlockNumParams. For example, BlockID 0x0302 gives blocktype 3.
            int blocktype = (newShape.Shape.BlockID & 0x00FF00) >> 8;
            // The low byte is the zero-based instance number. BlockID 0x0302 gives blocknum 2,
            // which is shown to users as block 3 where blk_num is used.
            int blocknum = (newShape.Shape.BlockID & 0xFF);
            Parm curParm;

            // The switch tests the unshifted high byte, so the InputBlockSelect values must hold
            // the type in bits 8 to 15. BlockID 0x0302 is matched against 0x0300.
            switch ((InputBlockSelect)(newShape.Shape.BlockID & 0xFF00))
            {
                case InputBlockSelect.CAN_RxBlock1:
                    // blk_num is declared in this case, and the PID case assigns it again, since
                    // C# scopes it to the whole switch block.
                    int blk_num = blocknum + 1;
                    // Each Rx instance owns a run of BlockNumParams[blocktype] SPNs that starts at
                    // 2001. The long cast keeps the product from overflowing int before the SPN
                    // cast. For example, with blocknum 2 and 10 parameters per block, this reads
                    // SPN 2021.
                    curParm = GetAndMonitorParameter((SPN)(2001 + (blocknum * (long)ToolboxGallery.BlockNumParams[blocktype])), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        // The J1939 test looks only at the low byte of the default value (1 or 3).
                        // The CANopen test compares the whole value with 2, so a value such as
                        // 0x0102 matches neither test and keeps the old name.
                        if ((((int)curParm.DefaultValue & 0xFF) == 1) || (((int)curParm.DefaultValue & 0xFF) == 3))
                        {
                            newShape.Shape.BlockName = "J1939 Rx " + blk_num;
                        }
                        else if (curParm.DefaultValue == 2)
                        {
                            newShape.Shape.BlockName = "CANopen Rx " + blk_num;
                        }
                    }
                    break;
                case InputBlockSelect.CAN_TxBlock1:
                    // Tx blocks take their parameter as the one right after the shape's own
                    // InBlockSelect_SPN, not from a computed run. A default value other than 1 or
                    // 2 leaves the name unchanged.
                    curParm = GetAndMonitorParameter((SPN)(newShape.Shape.InBlockSelect_SPN + 1), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        if (curParm.DefaultValue == 1)
                        {
                            newShape.Shape.BlockName = "J1939 Tx";
                        }
                        else if (curParm.DefaultValue == 2)
                        {
                            newShape.Shape.BlockName = "CANopen Tx";
                        }
                    }
                    break;
                case InputBlockSelect.PIDBlock1:
                    blk_num = blocknum + 1;
                    // This uses the same per-instance stride as the Rx case, but starts at 9007.
                    curParm = GetAndMonitorParameter((SPN)(9007 + (blocknum * (long)ToolboxGallery.BlockNumParams[blocktype])), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        // A value of 2 gives "General PID", and anything below 2 gives "Custom
                        // PID". Values above 2 keep the existing name.
                        if ((int)curParm.DefaultValue == 2)
                        {
                            newShape.Shape.BlockName = "General PID";
                        }
                        else if (curParm.DefaultValue < 2)
                        {
                            newShape.Shape.BlockName = "Custom PID";
                        }
                    }
                    break;
                case InputBlockSelect.CompareBlock1:
                    // Compare, Boolean and Math blocks all read their operation from
                    // InBlockSelect_SPN + 2. Timer blocks use + 1.
                    curParm = GetAndMonitorParameter((SPN)(newShape.Shape.InBlockSelect_SPN + 2), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        // The value is cast to int before the enum cast, so any fractional part is
                        // dropped. Operation codes not listed below leave BlockName as it was.
                        switch ((CompareBOperation)(int)curParm.DefaultValue)
                        {
                            case CompareBOperation.not_equal_o:
                                newShape.Shape.BlockName = "NE";
                                break;
                            case CompareBOperation.equal_o:
                                newShape.Shape.BlockName = "EQ";
                                break;
                            case CompareBOperation.greater_o:
                                newShape.Shape.BlockName = "GT";
                                break;
                            case CompareBOperation.greater_or_equal_o:
                                newShape.Shape.BlockName = "GE";
                                break;
                            case CompareBOperation.less_o:
                                newShape.Shape.BlockName = "LT";
                                break;
                            case CompareBOperation.less_or_equal_o:
                                newShape.Shape.BlockName = "LE";
                                break;
                        }
                    }
                    break;

                case InputBlockSelect.BooleanBlock1:
                    // Only the two NOT operations go beyond renaming, because they replace the
                    // block's connector set.
                    curParm = GetAndMonitorParameter((SPN)(newShape.Shape.InBlockSelect_SPN + 2), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        switch ((BooleanBOperation)(int)curParm.DefaultValue)
                        {
                            case BooleanBOperation.and_o:
                                newShape.Shape.BlockName = "AND";
                                break;
                            case BooleanBOperation.or_o:
                                newShape.Shape.BlockName = "OR";
                                break;
                            case BooleanBOperation.xor_o:
                                newShape.Shape.BlockName = "XOR";
                                break;
                            case BooleanBOperation.nand_o:
                                newShape.Shape.BlockName = "NAND";
                                break;
                            case BooleanBOperation.nor_o:
                                newShape.Shape.BlockName = "NOR";
                                break;
                            case BooleanBOperation.xnor_o:
                                newShape.Shape.BlockName = "XNOR";
                                break;
                            case BooleanBOperation.bit_and_o:
                                newShape.Shape.BlockName = "Bit AND";
                                break;
                            case BooleanBOperation.bit_or_o:
                                newShape.Shape.BlockName = "Bit OR";
                                break;
                            case BooleanBOperation.bit_xor_o:
                                newShape.Shape.BlockName = "Bit XOR";
                                break;
                            case BooleanBOperation.bit_nand_o:
                                newShape.Shape.BlockName = "Bit NAND";
                                break;
                            case BooleanBOperation.bit_nor_o:
                                newShape.Shape.BlockName = "Bit NOR";
                                break;
                            case BooleanBOperation.bit_xnor_o:
                                newShape.Shape.BlockName = "Bit XNOR";
                                break;
                            case BooleanBOperation.not_o:
                                newShape.Shape.BlockName = "NOT";
                                //  remove the connectors and add a new input connector since NOT needs only one input
                                if (newShape.Shape.Connectors.Count > 0)
                                {
                                    // Removing from the highest index downwards clears the list
                                    // without skipping entries, since each RemoveAt would
                                    // otherwise shift the later items left.
                                    for (int i = newShape.Shape.Connectors.Count - 1; i > -1; i--)
                                        newShape.Shape.Connectors.RemoveAt(i);
                                }

                                // Offsets are relative to the shape, so the input sits on the
                                // right edge (x 1) and the output on the left edge (x 0), both at
                                // 0.625 of the height. Names are built from the instance number.
                                // For blocknum 2 the input is "a3842", and with 10 parameters per
                                // block the output is "A14021".
                                newShape.Shape.Connectors.Add(new RadDiagramConnector
                                {
                                    Offset = new Point(1, 0.625),
                                    Name = "a" + Convert.ToString(3840 + blocknum)
                                });

                                //  add the output connector
                                newShape.Shape.Connectors.Add(new RadDiagramConnector
                                {
                                    Offset = new Point(0, 0.625),
                                    Name = "A" + Convert.ToString(14001L + (blocknum * ToolboxGallery.BlockNumParams[blocktype]))
                                });
                                break;
                            // This case repeats the NOT connector rebuild exactly, so any change
                            // to the connector layout or naming must be made in both places.
                            case BooleanBOperation.bit_not_o:
                                newShape.Shape.BlockName = "Bit NOT";
                                //  remove the connectors and add a new input connector since NOT needs only one input
                                if (newShape.Shape.Connectors.Count > 0)
                                {
                                    for (int i = newShape.Shape.Connectors.Count - 1; i > -1; i--)
                                        newShape.Shape.Connectors.RemoveAt(i);
                                }

                                // The same names and offsets are used as for NOT, so a Bit NOT
                                // block and a NOT block with the same blocknum get identical
                                // connector names.
                                newShape.Shape.Connectors.Add(new RadDiagramConnector
                                {
                                    Offset = new Point(1, 0.625),
                                    Name = "a" + Convert.ToString(3840 + blocknum)
                                });

                                //  add the output connector
                                newShape.Shape.Connectors.Add(new RadDiagramConnector
                                {
                                    Offset = new Point(0, 0.625),
                                    Name = "A" + Convert.ToString(14001L + (blocknum * ToolboxGallery.BlockNumParams[blocktype]))
                                });
                                break;
                        } //  switch
                    }
                    break;

                case InputBlockSelect.MathBlock1:
                    // The operation code selects the label, and only the twelve listed operations
                    // are renamed.
                    curParm = GetAndMonitorParameter((SPN)(newShape.Shape.InBlockSelect_SPN + 2), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        switch ((MathOperations)(int)curParm.DefaultValue)
                        {
                            case MathOperations.Add:
                                newShape.Shape.BlockName = "Add";
                                break;

                            case MathOperations.Subtract:
                                newShape.Shape.BlockName = "Subtract";
                                break;

                            case MathOperations.Multiply:
                                newShape.Shape.BlockName = "Multiply";
                                break;

                            case MathOperations.Divide:
                                newShape.Shape.BlockName = "Divide";
                                break;

                            case MathOperations.Modulo:
                                newShape.Shape.BlockName = "Modulo";
                                break;

                            case MathOperations.Min:
                                newShape.Shape.BlockName = "MIN";
                                break;

                            case MathOperations.Max:
                                newShape.Shape.BlockName = "MAX";
                                break;

                            case MathOperations.ShiftL:
                                newShape.Shape.BlockName = "Shift Left";
                                break;

                            case MathOperations.ShiftR:
                                newShape.Shape.BlockName = "Shift Right";
                                break;

                            case MathOperations.RotateL:
                                newShape.Shape.BlockName = "Rotate Left";
                                break;

                            case MathOperations.RotateR:
                                newShape.Shape.BlockName = "Rotate Right";
                                break;

                            case MathOperations.Power:
                                newShape.Shape.BlockName = "Power";
                                break;

                        } //  switch

                    }
                    break;

                case InputBlockSelect.TimerBlock1:
                    // The timer mode comes from the parameter right after InBlockSelect_SPN. TON,
                    // TOF, TP and CLK are named, and CLK is shown as "Clock".
                    curParm = GetAndMonitorParameter((SPN)(newShape.Shape.InBlockSelect_SPN + 1), "ConfigureNewBlockShape");
                    if (curParm != null)
                    {
                        switch ((TimerOperations)(int)curParm.DefaultValue)
                        {
                            case TimerOperations.TON:
                                newShape.Shape.BlockName = "TON";
                                break;

                            case TimerOperations.TOF:
                                newShape.Shape.BlockName = "TOF";
                                break;

                            case TimerOperations.TP:
                                newShape.Shape.BlockName = "TP";
                                break;

                            case TimerOperations.CLK:
                                newShape.Shape.BlockName = "Clock";
                                break;
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Macro holds the parameters to load, CustomText holds the custom text entries, and
        /// MacroID selects the macro. Nothing is returned, so callers see failure only through the
        /// message box.
        /// </summary>
        public void DrawNewMacro(ObservableCollection<Parm> Macro, ObservableCollection<CusTxt> CustomText, int MacroID)
        {
            // This runs before the free-block check, so the gallery is restored even when the
            // macro is then refused.
            RestoreMacroGallery(CustomText, MacroID);

            // LoadMacro is reached only when MacroFindFreeBlocks returns true for the same three
            // arguments.
            if ( MacroFindFreeBlocks( Macro, CustomText, MacroID ) )
            {
                LoadMacro(Macro, CustomText, MacroID);
            }
            else
            {
                // The Stop icon with a lone OK button blocks until dismissed, and no blocks from
                // the macro are drawn on this path.
                System.Windows.MessageBox.Show(" Not enough free blocks.", "", MessageBoxButton.OK, MessageBoxImage.Stop);
            }

        }


    }
}
