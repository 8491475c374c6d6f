/*
 * Names each kind of block an input can be wired to. The kind is held in the high byte of a 16-bit
 * value, and the low byte is zero for every listed member. Each Description supplies the display
 * text.
 */
using System;
using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum InputBlockSelect
    {
        /// <summary>
        /// NotUsed and OutputBlock1 both equal 0. A stored 0 cannot tell them apart, and
        /// Enum.ToString on 0 may return either name.
        /// </summary>
        [DescriptionAttribute("Not Used")]
        NotUsed = 0,
        [DescriptionAttribute("Output Block 1")]
        OutputBlock1 = 0x0000,
        [DescriptionAttribute("Input Block 1")]
        InputBlock1 = 0x0100, 
        [DescriptionAttribute("CAN Rx 1")]
        CAN_RxBlock1 = 0x0200, 
        [DescriptionAttribute("Scale Block 1")]
        ScaleBlock1 = 0x0300,
        [DescriptionAttribute("Monitor Block 1")]
        MonitorBlock1 = 0x0400,  
        [DescriptionAttribute("Sequence Block 1")]
        SequenceBlock1 = 0x0500, 
        [DescriptionAttribute("Ramp Block 1")]
        RampBlock1 = 0x0600,
        [DescriptionAttribute("Write Block 1")]
        WriteBlock1 = 0x0700,
        [DescriptionAttribute("Variable Block 1")]
        VariableBlock1 = 0x0800, 
        [DescriptionAttribute("PID Block 1")]
        PIDBlock1 = 0x0900,  
        [DescriptionAttribute("CAN Tx Block 1")]
        CAN_TxBlock1 = 0x0A00, 
        [DescriptionAttribute("Feedback Block 1")]
        FeedbackBlock1 = 0x0B00, 
        [DescriptionAttribute("Latch Block 1")]
        LatchBlock1 = 0x0C00, 
        [DescriptionAttribute("Loopback Block 1")]
        LoopbackBlock1 = 0x0D00, 
        [DescriptionAttribute("Compare Block 1")]
        CompareBlock1 = 0x0E00,
        [DescriptionAttribute("Boolean Block 1")]
        BooleanBlock1 = 0x0F00,
        [DescriptionAttribute("Select Block 1")]
        SelectBlock1 = 0x1000,
        [DescriptionAttribute("Timer Block 1")]
        TimerBlock1 = 0x1100,  
        [DescriptionAttribute("Math Block 1")]
        MathBlock1 = 0x1200,
        [DescriptionAttribute("Connector Block 1")]
        ConnectorBlock1 = 0x1300,  
        [DescriptionAttribute("Retain Block 1")]
        RetainBlock1 = 0x1400,
        [DescriptionAttribute("Fault Block 1")]
        FaultBlock1 = 0x1500,
        [DescriptionAttribute("Invalid Block 1")]
        InvalidBlock = 0x1600,
        /// <summary>
        /// Comment and LoopbackMask both equal 0xFF00, so they compare equal as values.
        /// </summary>
        [DescriptionAttribute("Comment")]
        Comment = 0xFF00,
        /// <summary>
        /// ANDing a value with 0xFF00 keeps only its high byte. For example, 0x0E05 &amp; 0xFF00
        /// gives 0x0E00, which is CompareBlock1.
        /// </summary>
        LoopbackMask = 0xFF00,
    }
}
