/*
 * Turns SPN numbers into display text and flags some of them, all by one layout. Each block kind
 * owns a range of 1000 numbers. From 2000 up, each range has a NumXBlocks count member, and the
 * numbers after the round thousand repeat one fixed-size group of fields per block.
 * ToDescriptionString folds an SPN back onto the matching field of the first block, reads that
 * member's Description and writes the block number into it. ModifiedByMacroImport uses the same
 * group arithmetic to pick given field offsets within a limited number of blocks. Neither method
 * keeps state.
 */
using System;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public static class SPNExtensions
    {
        /// <summary>
        /// Works in two steps: pick a template member and a block index, then rewrite the
        /// template's Description. The index is 1-based for blocks and 0 for count members.
        /// </summary>
        public static string ToDescriptionString(this SPN value)
        {
            // These defaults keep the value itself with index 1. An SPN of 21000 or more is
            // therefore described as it stands, with no number substituted.
            SPN elementVal = value;
            Int32 elementIndex = 1;
            // Below 1000, each number is its own block. The template is OutputBlock1InputSelect
            // and the index is the value, so 7 gives that text with its first 1 turned into 7.
            if ((UInt32)value < 1000)
            {
                elementVal = SPN.OutputBlock1InputSelect;
                elementIndex = (Int32)value;
            }
            else if ((UInt32)value < 2000)
            {
                // Groups of two start at 1000. Because 1000 is even, value % 2 + 1000 picks field
                // 1000 or 1001. Example: 1005 gives template 1001 and index (1005 - 1000) / 2 + 1
                // = 3.
                elementVal = (SPN)((Int32)value % 2 + 1000);
                elementIndex = (Int32)(((Int32)value - 1000) / 2) + 1;
            }
            else if ((UInt32)value < 3000)
            {
                // The count member maps to 2000 with index 0, and other values fold onto 2001 to
                // 2006 in groups of six. Example: 2014 gives (13 % 6) + 2001 = 2002 and index 13 /
                // 6 + 1 = 3. The ranges from 3000 to 17999 repeat this pattern with group sizes
                // 14, 2, 14, 5, 4, 2, 11, 7, 3, 2, 4, 4, 4, 5 and 5.
                elementVal = (value == SPN.NumCanRxBlocks) ? (SPN)2000 : (SPN)(((((Int32)value) - 2001) % 6) + 2001);
                elementIndex = value == SPN.NumCanRxBlocks ? 0 : (Int32)(((Int32)value - 2001) / 6) + 1;
            }
            else if ((UInt32)value < 4000)
            {
                // For groups of 14, 3030 gives (29 % 14) + 3001 = 3002 and index 29 / 14 + 1 = 3.
                elementVal = (value == SPN.NumScaleBlocks) ? (SPN)3000 : (SPN)((((Int32)value - 3001) % 14) + 3001);
                elementIndex = value == SPN.NumScaleBlocks ? 0 : (Int32)(((Int32)value - 3001) / 14) + 1;
            }
            else if ((UInt32)value < 5000)
            {
                elementVal = (value == SPN.NumMonitorBlocks) ? (SPN)4000 : (SPN)((((Int32)value - 4001) % 2) + 4001);
                elementIndex = value == SPN.NumMonitorBlocks ? 0 : (Int32)(((Int32)value - 4001) / 2) + 1;
            }
            else if ((UInt32)value < 6000)
            {
                elementVal = (value == SPN.NumSequenceBlocks) ? (SPN)5000 : (SPN)((((Int32)value - 5001) % 14) + 5001);
                elementIndex = value == SPN.NumSequenceBlocks ? 0 : (Int32)(((Int32)value - 5001) / 14) + 1;
            }
            else if ((UInt32)value < 7000)
            {
                elementVal = (value == SPN.NumRampBlocks) ? (SPN)6000 : (SPN)((((Int32)value - 6001) % 5) + 6001);
                elementIndex = value == SPN.NumRampBlocks ? 0 : (Int32)(((Int32)value - 6001) / 5) + 1;
            }
            else if ((UInt32)value < 8000)
            {
                elementVal = (value == SPN.NumWriteBlocks) ? (SPN)7000 : (SPN)((((Int32)value - 7001) % 4) + 7001);
                elementIndex = value == SPN.NumWriteBlocks ? 0 : (Int32)(((Int32)value - 7001) / 4) + 1;
            }
            else if ((UInt32)value < 9000)
            {
                elementVal = (value == SPN.NumVariableBlocks) ? (SPN)8000 : (SPN)((((Int32)value - 8001) % 2) + 8001);
                elementIndex = value == SPN.NumVariableBlocks ? 0 : (Int32)(((Int32)value - 8001) / 2) + 1;
            }
            else if ((UInt32)value < 10000)
            {
                // For groups of eleven, 9025 gives (24 % 11) + 9001 = 9003 and index 24 / 11 + 1 =
                // 3.
                elementVal = (value == SPN.NumPIDBlocks) ? (SPN)9000 : (SPN)((((Int32)value - 9001) % 11) + 9001);
                elementIndex = value == SPN.NumPIDBlocks ? 0 : (Int32)(((Int32)value - 9001) / 11) + 1;
            }
            else if ((UInt32)value < 11000)
            {
                elementVal = (value == SPN.NumCanTxBlocks) ? (SPN)10000 : (SPN)((((Int32)value - 10001) % 7) + 10001);
                elementIndex = value == SPN.NumCanTxBlocks ? 0 : (Int32)(((Int32)value - 10001) / 7) + 1;
            }
            else if ((UInt32)value < 12000)
            {
                elementVal = (value == SPN.NumLatchBlocks) ? (SPN)11000 : (SPN)((((Int32)value - 11001) % 3) + 11001);
                elementIndex = value == SPN.NumLatchBlocks ? 0 : (Int32)(((Int32)value - 11001) / 3) + 1;
            }
            else if ((UInt32)value < 13000)
            {
                elementVal = (value == SPN.NumLoopbackBlocks) ? (SPN)12000 : (SPN)((((Int32)value - 12001) % 2) + 12001);
                elementIndex = value == SPN.NumLoopbackBlocks ? 0 : (Int32)(((Int32)value - 12001) / 2) + 1;
            }
            else if ((UInt32)value < 14000)
            {
                elementVal = (value == SPN.NumCompareBlocks) ? (SPN)13000 : (SPN)((((Int32)value - 13001) % 4) + 13001);
                elementIndex = value == SPN.NumCompareBlocks ? 0 : (Int32)(((Int32)value - 13001) / 4) + 1;
            }
            else if ((UInt32)value < 15000)
            {
                elementVal = (value == SPN.NumBooleanBlocks) ? (SPN)14000 : (SPN)((((Int32)value - 14001) % 4) + 14001);
                elementIndex = value == SPN.NumBooleanBlocks ? 0 : (Int32)(((Int32)value - 14001) / 4) + 1;
            }
            else if ((UInt32)value < 16000)
            {
                elementVal = (value == SPN.NumSelectBlocks) ? (SPN)15000 : (SPN)((((Int32)value - 15001) % 4) + 15001);
                elementIndex = value == SPN.NumSelectBlocks ? 0 : (Int32)(((Int32)value - 15001) / 4) + 1;
            }
            else if ((UInt32)value < 17000)
            {
                elementVal = (value == SPN.NumTimerBlocks) ? (SPN)16000 : (SPN)((((Int32)value - 16001) % 5) + 16001);
                elementIndex = value == SPN.NumTimerBlocks ? 0 : (Int32)(((Int32)value - 16001) / 5) + 1;
            }
            else if ((UInt32)value < 18000)
            {
                elementVal = (value == SPN.NumMathBlocks) ? (SPN)17000 : (SPN)((((Int32)value - 17001) % 5) + 17001);
                elementIndex = value == SPN.NumMathBlocks ? 0 : (Int32)(((Int32)value - 17001) / 5) + 1;
            }
            else if ((UInt32)value < 19000)
            {
                // Connector SPNs have one field per block. Every non-count value maps to 18001
                // with index value - 18000, so 18005 is block 5.
                elementVal = (value == SPN.NumConnectorBlocks) ? (SPN)18000 : (SPN)18001;
                elementIndex = (Int32)value - 18000;
            }
            else if ((UInt32)value < 20000)
            {
                // The retain and fault ranges return to the usual pattern, with groups of two and
                // four.
                elementVal = (value == SPN.NumRetainBlocks) ? (SPN)19000 : (SPN)((((Int32)value - 19001) % 2) + 19001);
                elementIndex = value == SPN.NumRetainBlocks ? 0 : (Int32)(((Int32)value - 19001) / 2) + 1;
            }
            else if ((UInt32)value < 21000)
            {
                elementVal = (value == SPN.NumFaultBlocks) ? (SPN)20000 : (SPN)((((Int32)value - 20001) % 4) + 20001);
                elementIndex = value == SPN.NumFaultBlocks ? 0 : (Int32)(((Int32)value - 20001) / 4) + 1;
            }

            // Reads the DescriptionAttribute by reflection from the enum field named after the
            // template, so every computed template must be a named SPN member.
            System.ComponentModel.DescriptionAttribute[] fi = (System.ComponentModel.DescriptionAttribute[])elementVal.GetType().GetField(elementVal.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // A template member without a Description falls back to its member name.
            string unindexedDescription = fi.Length > 0 ? fi[0].Description : elementVal.ToString();
            // Index 0, used by count members, and index 1 leave the text as written.
            if (elementIndex > 1)
            {
                // Replaces only the first "1" in the text, wherever it stands. With index 12, a
                // text like "Block 1 Gain" becomes "Block 12 Gain".
                Regex fdRegEx = new Regex(Regex.Escape("1"));
                unindexedDescription = fdRegEx.Replace(unindexedDescription, elementIndex.ToString(), 1);
            }
            return unindexedDescription;
        }

        /// <summary>
        /// Returns true only when the SPN's field offset within its group is in a per-range set and
        /// its group lies within a per-range limit. Every other value returns false: each round
        /// thousand, everything up to 3000, 8000 to 9000, the 19000s and anything from 21000 up.
        /// </summary>
        public static Boolean ModifiedByMacroImport(this SPN value)
        {
            Boolean modified = false;
            // In the scale range only offset 0 of each 14-field group counts, in the first 18
            // groups. So 3001 and 3015 are true, 3016 is false, and 3253 = 3001 + 14 × 18 is past
            // the limit.
            if ((UInt32)value > 3000 && (UInt32)value < 4000)
            {
                if ((((Int32)value - 3001) % 14) == 0)
                {
                    if ((((Int32)value - 3001) / 14) < 18) modified = true;
                }
            }
            else if ((UInt32)value > 4000 && (UInt32)value < 5000)
            {
                // In the monitor range, offset 0 of each pair counts in the first 20 blocks, which
                // gives the odd values 4001 to 4039.
                if ((((Int32)value - 4001) % 2) == 0)
                {
                    if ((((Int32)value - 4001) / 2) < 20) modified = true;
                }
            }
            else if ((UInt32)value > 5000 && (UInt32)value < 6000)
            {
                if ((((Int32)value - 5001) % 14) == 0)
                {
                    if ((((Int32)value - 5001) / 14) < 18) modified = true;
                }
            }
            else if ((UInt32)value > 6000 && (UInt32)value < 7000)
            {
                // Testing value - 6002 for a multiple of 5 selects offset 1, so ramp offsets 0 and
                // 1 both qualify. The group limit still counts from 6001, so 6002 falls in group
                // 0.
                if (((((Int32)value - 6001) % 5) == 0 || (((Int32)value - 6002) % 5) == 0))
                {
                    if ((((Int32)value - 6001) / 5) < 51) modified = true;
                }
            }
            else if ((UInt32)value > 7000 && (UInt32)value < 8000)
            {
                // In the write range, offsets 0, 1 and 2 of each group of four count, in the first
                // 63 groups. 7004 is at offset 3 and is false.
                if (((((Int32)value - 7001) % 4) == 0 || (((Int32)value - 7002) % 4) == 0 || (((Int32)value - 7003) % 4) == 0))
                {
                    if ((((Int32)value - 7001) / 4) < 63) modified = true;
                }
            }
            else if ((UInt32)value > 9000 && (UInt32)value < 10000)
            {
                // In the PID range, the first three of eleven fields count, in each of the first
                // 23 groups.
                if (((((Int32)value - 9001) % 11) == 0 || (((Int32)value - 9002) % 11) == 0 || (((Int32)value - 9003) % 11) == 0))
                {
                    if ((((Int32)value - 9001) / 11) < 23) modified = true;
                }
            }
            else if ((UInt32)value > 10000 && (UInt32)value < 11000)
            {
                if ((((Int32)value - 10001) % 7) == 0)
                {
                    if ((((Int32)value - 10001) / 7) < 36) modified = true;
                }
            }
            else if ((UInt32)value > 11000 && (UInt32)value < 12000)
            {
                // In the latch range, offsets 0 and 1 of each group of three count, up to 85
                // groups.
                if ((((Int32)value - 11001) % 3) == 0 ||(((Int32)value - 11002) % 3) == 0)
                {
                    if ((((Int32)value - 11001) / 3) < 85) modified = true;
                }
            }
            else if ((UInt32)value > 12000 && (UInt32)value < 13000)
            {
                if ((((Int32)value - 12001) % 2) == 0)
                {
                    if ((((Int32)value - 12001) / 2) < 127) modified = true;
                }
            }
            else if ((UInt32)value > 13000 && (UInt32)value < 14000)
            {
                if (((((Int32)value - 13001) % 4) == 0 || (((Int32)value - 13002) % 4) == 0))
                {
                    if ((((Int32)value - 13001) / 4) < 63) modified = true;
                }
            }
            else if ((UInt32)value > 14000 && (UInt32)value < 15000)
            {
                if (((((Int32)value - 14001) % 4) == 0 || (((Int32)value - 14002) % 4) == 0))
                {
                    if ((((Int32)value - 14001) / 4) < 63) modified = true;
                }
            }
            else if ((UInt32)value > 15000 && (UInt32)value < 16000)
            {
                if (((((Int32)value - 15001) % 4) == 0 || (((Int32)value - 15002) % 4) == 0 || (((Int32)value - 15003) % 4) == 0))
                {
                    if ((((Int32)value - 15001) / 4) < 63) modified = true;
                }
            }
            else if ((UInt32)value > 16000 && (UInt32)value < 17000)
            {
                if ((((Int32)value - 16001) % 5) == 0)
                {
                    if ((((Int32)value - 16001) / 5) < 51) modified = true;
                }
            }
            else if ((UInt32)value > 17000 && (UInt32)value < 18000)
            {
                if (((((Int32)value - 17001) % 5) == 0 || (((Int32)value - 17002) % 5) == 0))
                {
                    if ((((Int32)value - 17001) / 5) < 51) modified = true;
                }
            }
            else if ((UInt32)value > 18000 && (UInt32)value < 20000)
            {
                // This branch spans 18001 to 19999, but only 18001 to 18252 pass, so the retain
                // numbers in the 19000s stay false.
                if (((((Int32)value - 18001) < 252) && ((Int32)value - 18000) != 0)) modified = true;
            }
            else if ((UInt32)value > 20000 && (UInt32)value < 21000)
            {
                // In the fault range only offset 2 of each group of four counts, tested against
                // 20003, with the group limit counted from 20001. So 20003 and 20007 are true, and
                // 20001 is false.
                if ((((Int32)value - 20003) % 4) == 0)
                {
                    if ((((Int32)value - 20001) / 4) < 63) modified = true;
                }
            }
            return modified;
        }
    }
}
