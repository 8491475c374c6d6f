/*
 * Prepares a block shape that has just been given a free instance index: it turns the shape's
 * type-only ID into an instance ID, names it, ties it to a macro and rebuilds its connectors from
 * scratch. Connectors named "a" plus a block ID mark outputs the block drives, and connectors
 * named "A" plus a parameter number mark inputs. The two ends of a link therefore give the
 * parameter and the block ID that selectInput takes. Parameter numbers of an instance are its
 * type's base number plus the index times the type's parameter count. For several kinds the method
 * also presets a mode or operator parameter from words in the block name, so the palette entry
 * chosen decides the default.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using XmlSerializer = AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
  public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
  {
    /// <summary>
    /// This method is used to configure a new BlockShape.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="newShape">The newShape to configure.</param>
    public void ConfigureNewBlockShape(int index, BlockShape newShape, decimal macroID)
    {
      // The index is zero-based, as FindFreeBlock hands it out, while names and type keys show it
      // one-based, so index 0 appears as block 1. Only the high byte of the incoming BlockID is
      // read; whatever its low byte held is replaced by the index below.
      int displayIndex = index + 1;
      // The type byte indexes the per-type tables of ToolboxGallery: names, parameter counts and
      // input-select bases. For example, a BlockID of 0x0A00 gives category 10.
      int category = (newShape.BlockID & 0xFF00) >> 8;
      // The mask 0x00FF00 keeps the same bits as 0xFF00, so blockSelect is the type value with a
      // zero low byte, which is what the switch below compares against. The next line adds the
      // index, so 0x0A00 at index 3 becomes instance ID 0x0A03. That has to happen before the
      // connectors are built, because output connector names read BlockID.
      InputBlockSelect blockSelect = (InputBlockSelect)(newShape.BlockID & 0x00FF00);

      // Setup abblock definition for schematic
      newShape.BlockID = (ushort)((int)blockSelect + index);
      // The type key is the category name with its spaces removed plus the one-based index, so a
      // category named "My Block" at index 2 gives "MyBlock3".
      newShape.TypeKey = ToolboxGallery.BlockNames[category].Replace(" ", string.Empty) + displayIndex;

      // Any custom text the incoming shape carried is discarded for the new instance.
      newShape.CustomText = "";
      
      // Every type except the unused kind, input blocks and feedback blocks is recorded with the
      // macro it was placed in. The decimal macroID is cast to int, which truncates toward zero,
      // so 2.0 gives 2.
      if ((blockSelect != InputBlockSelect.NotUsed) &&
         (blockSelect != InputBlockSelect.InputBlock1) &&
         (blockSelect != InputBlockSelect.FeedbackBlock1))
      {
        // The call receives the full instance ID with the index already added, not the type base.
        SetMacroID(((InputBlockSelect)newShape.BlockID), (int)macroID);
      }

      int i;
      // Existing connectors are removed from the last index down, so each RemoveAt leaves the
      // indices still to visit unchanged. Each case below then adds a fresh set, and a type
      // matching no case ends up with no connectors at all.
      if (newShape.Connectors.Count > 0)
      {
        for (i = newShape.Connectors.Count - 1; i > -1; i--)
          newShape.Connectors.RemoveAt(i);
      }

        // Process Message Blocks
        XmlSerializer.Parm parm;
        // parm and parm1 hold the parameters a case presets. Only the CAN and PID cases test them
        // for null before writing.
        XmlSerializer.Parm parm1;

            // Each case sets InBlockSelect_SPN where the type has an input-select parameter and
            // adds connectors at offsets relative to the shape: x 0.0 is the left edge and 1.0 the
            // right, and y is a fraction of the height. A case may also rename the block or preset
            // parameters.
            switch (blockSelect)
            {
                case InputBlockSelect.CAN_RxBlock1:
                    // Per-instance parameters lie back to back, so this instance's input-select
                    // parameter is the type's base plus index times the type's parameter count.
                    // With 8 parameters per block, for example, index 2 lands 16 above the base.
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector1 = new RadDiagramConnector();
                    connector1.Offset = new Point(1.0, 0.625);
                    // A receive block only drives a value: its one connector is an output on the
                    // right edge at 62.5% of the height, with no input connector even though
                    // InBlockSelect_SPN is set.
                    connector1.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector1);
                    // The enable and ID parameters of this instance are offset by the same stride
                    // as the input-select parameter.
                    parm = GetAndMonitorParameter(SPN.CANRx1Enable + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    parm1 = GetAndMonitorParameter(SPN.CANRx1ID + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    // The palette name decides the protocol. A name containing "J1939 Rx" presets
                    // enable to 1 and the ID to 0xF000, and one containing "CANopen Rx" presets 2
                    // and 0x0181. Either way the name becomes the protocol plus the one-based
                    // index, such as "J1939 Rx 4" for index 3. Any other name leaves both
                    // parameters and the name untouched.
                    if (newShape.BlockName.IndexOf("J1939 Rx") != -1)
                    {
                      newShape.BlockName = "J1939 Rx " + displayIndex;
                      if (parm != null)
                        parm.DefaultValue = 1;
                      if (parm1 != null)
                        parm1.DefaultValue = 0xF000;
                    }
                    else if (newShape.BlockName.IndexOf("CANopen Rx") != -1)
                    {
                      newShape.BlockName = "CANopen Rx " + displayIndex;
                      if (parm != null)
                        parm.DefaultValue = 2;
                      if (parm1 != null)
                        parm1.DefaultValue = 0x0181;
                    }
                    break;
                // Scale, sequence and timer blocks share one layout: an output on the right and
                // one input on the left, both at 62.5% of the height.
                case InputBlockSelect.ScaleBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector = new RadDiagramConnector();
                    connector.Offset = new Point(1.0, 0.625);
                    connector.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector);
                    RadDiagramConnector connector2 = new RadDiagramConnector();
                    connector2.Offset = new Point(0.0, 0.625);
                    // The input connector is named after the input-select parameter itself, so a
                    // link into it targets exactly that parameter.
                    connector2.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector2);
                  break;
                // Same single-input layout as the scale block, with its own input-select
                // parameter.
                case InputBlockSelect.SequenceBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector3 = new RadDiagramConnector();
                    connector3.Offset = new Point(1.0, 0.625);
                    connector3.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector3);
                    RadDiagramConnector connector4 = new RadDiagramConnector();
                    connector4.Offset = new Point(0.0, 0.625);
                    connector4.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector4);
                  break;
                // A ramp block has two inputs and an output on the right at 75% of the height. The
                // upper input at half height takes the higher parameter number.
                case InputBlockSelect.RampBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector5 = new RadDiagramConnector();
                    connector5.Offset = new Point(1.0, 0.75);
                    connector5.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector5);
                    RadDiagramConnector connector6 = new RadDiagramConnector();
                    connector6.Offset = new Point(0.0, 0.5);
                    // For index 1 with, say, 10 parameters per block, the upper input is A6012 and
                    // the lower one, built next from 6001, is A6011.
                    connector6.Name = "A" + Convert.ToString(6002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector6);
                    RadDiagramConnector connector7 = new RadDiagramConnector();
                    connector7.Offset = new Point(0.0, 0.75);
                    connector7.Name = "A" + Convert.ToString(6001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector7);
                    break;
                // A write block has two inputs and no output connector, so no link can start from
                // it. Its inputs follow the ramp pattern, with 7002 plus the offset at half height
                // and 7001 plus the offset at 75%.
                case InputBlockSelect.WriteBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector8 = new RadDiagramConnector();
                    connector8.Offset = new Point(0.0, 0.5);
                    connector8.Name = "A" + Convert.ToString(7002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector8);
                    RadDiagramConnector connector9 = new RadDiagramConnector();
                    connector9.Offset = new Point(0.0, 0.75);
                    connector9.Name = "A" + Convert.ToString(7001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector9);
                  break;
                // Variable and retain blocks only provide a value. They get one output and a name
                // with the one-based index, and InBlockSelect_SPN is left as the shape had it.
                case InputBlockSelect.VariableBlock1:
                case InputBlockSelect.RetainBlock1:
                    newShape.BlockName = ToolboxGallery.BlockNames[category] + " " + displayIndex;
                    RadDiagramConnector connector10 = new RadDiagramConnector();
                    connector10.Offset = new Point(1.0, 0.625);
                    connector10.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector10);
                  break;
                // A PID block has its output at 70% of the height and three inputs on the left
                // whose on-screen order does not follow parameter order.
                case InputBlockSelect.PIDBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector11 = new RadDiagramConnector();
                    connector11.Offset = new Point(1.0, 0.7);
                    connector11.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector11);
                    RadDiagramConnector connector12 = new RadDiagramConnector();
                    connector12.Offset = new Point(0.0, 0.3);
                    // Top to bottom the inputs are 9003, 9001 and 9002 plus the instance offset,
                    // at 30%, 70% and 90% of the height.
                    connector12.Name = "A" + Convert.ToString(9003 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector12);
                    RadDiagramConnector connector13 = new RadDiagramConnector();
                    connector13.Offset = new Point(0.0, 0.7);
                    connector13.Name = "A" + Convert.ToString(9001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector13);
                    RadDiagramConnector connector14 = new RadDiagramConnector();
                    connector14.Offset = new Point(0.0, 0.9);
                    connector14.Name = "A" + Convert.ToString(9002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector14);
                    // Check for General or Custom PID Selected         
                    parm = GetAndMonitorParameter(SPN.PIDBlock1_Mode + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    // A name containing "General PID" sets the mode parameter to 2, and one
                    // containing "Custom PID" sets 0. Either way the name is replaced by that
                    // phrase alone, without an index, so several PID blocks can show the same
                    // name.
                    if (newShape.BlockName.IndexOf("General PID") != -1)
                    {
                      newShape.BlockName = "General PID";
                      if (parm != null)
                        parm.DefaultValue = 2;
                    }
                    else if (newShape.BlockName.IndexOf("Custom PID") != -1)
                    {
                      newShape.BlockName = "Custom PID";
                      if (parm != null)
                        parm.DefaultValue = 0;                  
                    }                    
                    break;
                // A transmit block only consumes a value: one input and no output.
                case InputBlockSelect.CAN_TxBlock1:
                    // Its input-select number comes from SPN.CAN_TxBlock1InSelect rather than from
                    // the ToolboxGallery table the other cases use.
                    newShape.InBlockSelect_SPN = SPN.CAN_TxBlock1InSelect + (uint)(index * ToolboxGallery.BlockNumParams[category]);          
                    RadDiagramConnector connector15 = new RadDiagramConnector();
                    connector15.Offset = new Point(0.0, 0.625);
                    connector15.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector15);
                    // Check for J1939 or CANopen Selected         
                    parm = GetAndMonitorParameter(SPN.CAN_TxBlock1Enable + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    parm1 = GetAndMonitorParameter(SPN.CAN_TxBlock1ID + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    // The protocol presets match the receive block's: enable 1 with ID 0xF000 for
                    // "J1939 Tx", and 2 with 0x0181 for "CANopen Tx". Unlike the receive case, the
                    // block name is kept.
                    if (newShape.BlockName.IndexOf("J1939 Tx") != -1)
                    {
                      if (parm != null)
                        parm.DefaultValue = 1;
                      if (parm1 != null)
                        parm1.DefaultValue = 0xF000;
                    }
                    else if (newShape.BlockName.IndexOf("CANopen Tx") != -1)
                    {
                      if (parm != null)
                        parm.DefaultValue = 2;
                      if (parm1 != null)
                        parm1.DefaultValue = 0x0181;
                    }
                    break;
                // A latch block uses the ramp layout: output at 75% on the right, 11002 plus the
                // offset at half height and 11001 plus the offset at 75%.
                case InputBlockSelect.LatchBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector16 = new RadDiagramConnector();
                    connector16.Offset = new Point(1.0, 0.75);
                    connector16.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector16);
                    RadDiagramConnector connector17 = new RadDiagramConnector();
                    connector17.Offset = new Point(0.0, 0.5);
                    connector17.Name = "A" + Convert.ToString(11002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector17);
                    RadDiagramConnector connector18 = new RadDiagramConnector();
                    connector18.Offset = new Point(0.0, 0.75);
                    connector18.Name = "A" + Convert.ToString(11001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector18);
                    break;
                // A loopback block is drawn the other way round from the rest, with its input on
                // the right edge and its output on the left, both at 62.5% of the height.
                case InputBlockSelect.LoopbackBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector19 = new RadDiagramConnector();
                    connector19.Offset = new Point(1.0, 0.625);
                    // The right-hand connector carries the "A" prefix and the input-select number,
                    // so links into the block attach on its right side.
                    connector19.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector19);
                    RadDiagramConnector connector20 = new RadDiagramConnector();
                    connector20.Offset = new Point(0.0, 0.625);
                    connector20.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector20);
                  break;
                // A compare block has its output at 75% on the right and two inputs on the left.
                case InputBlockSelect.CompareBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector21 = new RadDiagramConnector();
                    connector21.Offset = new Point(1.0, 0.75);
                    connector21.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector21);
                    RadDiagramConnector connector22 = new RadDiagramConnector();
                    connector22.Offset = new Point(0.0, 0.5);
                    connector22.Name = "A" + Convert.ToString(13001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector22);
                    RadDiagramConnector connector23 = new RadDiagramConnector();
                    connector23.Offset = new Point(0.0, 0.75);
                    connector23.Name = "A" + Convert.ToString(13002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector23);

                    // Its inputs run in parameter order, 13001 plus the offset at half height and
                    // 13002 at 75%, the reverse of the ramp and latch layout.
                    parm = GetAndMonitorParameter(SPN.CompareBlock1Operator + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    // The operator comes from the first of NE, EQ, GE, LE, GT and LT found
                    // anywhere in the name, case-sensitively. A name containing "GE" gives 4, and
                    // one containing "LT" gives 3. If none is found, the operator parameter keeps
                    // its previous default.
                    if (newShape.BlockName.IndexOf("NE") != -1)
                    {
                      parm.DefaultValue = 0;
                    }
                    else if (newShape.BlockName.IndexOf("EQ") != -1)
                    {
                      parm.DefaultValue = 1;
                    }
                    else if (newShape.BlockName.IndexOf("GE") != -1)
                    {
                      parm.DefaultValue = 4;
                    }
                    else if (newShape.BlockName.IndexOf("LE") != -1)
                    {
                      parm.DefaultValue = 5;
                    }
                    else if (newShape.BlockName.IndexOf("GT") != -1)
                    {
                      parm.DefaultValue = 2;
                    }
                    else if (newShape.BlockName.IndexOf("LT") != -1)
                    {
                      parm.DefaultValue = 3;
                    }
                  break;
                case InputBlockSelect.BooleanBlock1:
                    // The connector set depends on whether the name contains "NOT". Without it,
                    // the block has inputs 14001 and 14002 plus the offset and its output at 75%.
                    // With it, as in "NOT" and "Bit NOT", there is one input, 14001, and the
                    // output moves to 62.5%.
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    // "NOR" and "XNOR" do not contain "NOT", so those blocks keep two inputs.
                    if (newShape.BlockName.IndexOf("NOT") == -1)
                    {
                      RadDiagramConnector connector24 = new RadDiagramConnector();
                      connector24.Offset = new Point(1.0, 0.75);
                      connector24.Name = "a" + Convert.ToString(newShape.BlockID);
                      newShape.Connectors.Add(connector24);
                      RadDiagramConnector connector25 = new RadDiagramConnector();
                      connector25.Offset = new Point(0.0, 0.5);
                      connector25.Name = "A" + Convert.ToString(14001 + index * ToolboxGallery.BlockNumParams[category]);
                      newShape.Connectors.Add(connector25);
                      RadDiagramConnector connector26 = new RadDiagramConnector();
                      connector26.Offset = new Point(0.0, 0.75);
                      connector26.Name = "A" + Convert.ToString(14002 + index * ToolboxGallery.BlockNumParams[category]);
                      newShape.Connectors.Add(connector26);
                    }
                    else
                    {
                      RadDiagramConnector connector27 = new RadDiagramConnector();
                      connector27.Offset = new Point(1.0, 0.625);
                      connector27.Name = "a" + Convert.ToString(newShape.BlockID);
                      newShape.Connectors.Add(connector27);
                      RadDiagramConnector connector28 = new RadDiagramConnector();
                      connector28.Offset = new Point(0.0, 0.625);
                      connector28.Name = "A" + Convert.ToString(14001 + index * ToolboxGallery.BlockNumParams[category]);
                      newShape.Connectors.Add(connector28);
                    }

                    // The operator parameter is offset per instance like the input-select
                    // parameter.
                    parm = GetAndMonitorParameter(SPN.BooleanBlock1Operator + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    // Operators are matched by substring, so the order matters where one word
                    // contains another. XNOR is tested before NOR, NOR before OR, and NAND before
                    // AND, since "XNOR" holds "NOR" and "OR" and "NAND" holds "AND". The plain
                    // forms also require "Bit" to be absent, so "Bit AND" gives 12 and never 6. A
                    // name matching nothing keeps the default.
                    if (newShape.BlockName.IndexOf("Bit XOR") != -1)
                    {
                      parm.DefaultValue = 14;
                    }
                    else if (newShape.BlockName.IndexOf("Bit XNOR") != -1)
                    {
                      parm.DefaultValue = 17;
                    }
                    else if (newShape.BlockName.IndexOf("Bit NAND") != -1)
                    {
                      parm.DefaultValue = 15;
                    }
                    else if (newShape.BlockName.IndexOf("Bit NOR") != -1)
                    {
                      parm.DefaultValue = 16;
                    }
                    else if (newShape.BlockName.IndexOf("Bit AND") != -1)
                    {
                      parm.DefaultValue = 12;
                    }
                    else if (newShape.BlockName.IndexOf("Bit OR") != -1)
                    {
                      parm.DefaultValue = 13;
                    }
                    else if (newShape.BlockName.IndexOf("Bit NOT") != -1)
                    {
                      parm.DefaultValue = 19;
                    }
                    else if ((newShape.BlockName.IndexOf("XOR") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 8;
                    }
                    else if ((newShape.BlockName.IndexOf("XNOR") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 11;
                    }
                    else if ((newShape.BlockName.IndexOf("NAND") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 9;
                    }
                    else if ((newShape.BlockName.IndexOf("NOR") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 10;
                    }
                    else if ((newShape.BlockName.IndexOf("AND") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 6;
                    }
                    else if ((newShape.BlockName.IndexOf("OR") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 7;
                    }
                    else if ((newShape.BlockName.IndexOf("NOT") != -1) && (newShape.BlockName.IndexOf("Bit") == -1))
                    {
                      parm.DefaultValue = 18;
                    }
                  break;
                // A select block has its output at 70% of the height and three inputs in parameter
                // order top to bottom: 15001, 15002 and 15003 plus the offset, at 30%, 70% and
                // 90%.
                case InputBlockSelect.SelectBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector29 = new RadDiagramConnector();
                    connector29.Offset = new Point(1.0, 0.7);
                    connector29.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector29);
                    RadDiagramConnector connector30 = new RadDiagramConnector();
                    connector30.Offset = new Point(0.0, 0.3);
                    connector30.Name = "A" + Convert.ToString(15001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector30);
                    RadDiagramConnector connector31 = new RadDiagramConnector();
                    connector31.Offset = new Point(0.0, 0.7);
                    connector31.Name = "A" + Convert.ToString(15002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector31);
                    RadDiagramConnector connector32 = new RadDiagramConnector();
                    connector32.Offset = new Point(0.0, 0.9);
                    connector32.Name = "A" + Convert.ToString(15003 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector32);
                    break;
                // Timer blocks use the single-input layout of the scale block.
                case InputBlockSelect.TimerBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector33 = new RadDiagramConnector();
                    connector33.Offset = new Point(1.0, 0.625);
                    connector33.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector33);
                    RadDiagramConnector connector34 = new RadDiagramConnector();
                    connector34.Offset = new Point(0.0, 0.625);
                    connector34.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector34);
                    // The function comes from the first of TON, TOF, TP and Clock found in the
                    // name, giving 0, 1, 2 or 3. A name with none of them keeps the default.
                    parm = GetAndMonitorParameter(SPN.TimerBlock1Function + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    if (newShape.BlockName.IndexOf("TON") != -1)
                    {
                      parm.DefaultValue = 0;
                    }
                    else if (newShape.BlockName.IndexOf("TOF") != -1)
                    {
                      parm.DefaultValue = 1;
                    }
                    else if (newShape.BlockName.IndexOf("TP") != -1)
                    {
                      parm.DefaultValue = 2;
                    }
                    else if (newShape.BlockName.IndexOf("Clock") != -1)
                    {
                      parm.DefaultValue = 3;
                    }
                    break;
                // A math block has its output at 75% on the right and inputs 17001 and 17002 plus
                // the offset at half and three-quarter height.
                case InputBlockSelect.MathBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector35 = new RadDiagramConnector();
                    connector35.Offset = new Point(1.0, 0.75);
                    connector35.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector35);
                    RadDiagramConnector connector36 = new RadDiagramConnector();
                    connector36.Offset = new Point(0.0, 0.5);
                    connector36.Name = "A" + Convert.ToString(17001 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector36);
                    RadDiagramConnector connector37 = new RadDiagramConnector();
                    connector37.Offset = new Point(0.0, 0.75);
                    connector37.Name = "A" + Convert.ToString(17002 + index * ToolboxGallery.BlockNumParams[category]);
                    newShape.Connectors.Add(connector37);
                    // The limit-output parameter is preset to 0 for every math block, before and
                    // regardless of the operation chosen below.
                    parm = GetAndMonitorParameter(SPN.MathBlock1LimitOutput + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    parm.DefaultValue = 0;
                    // Each operation word is tested in turn and the first one found wins, so a
                    // name holding two words would be decided by the earlier test. Matching is
                    // case-sensitive, which is why MIN and MAX must appear in capitals.
                    parm = GetAndMonitorParameter(SPN.MathBlock1Operation + (uint)(index * ToolboxGallery.BlockNumParams[category]), "ConfigureNewBlockShape");
                    if (newShape.BlockName.IndexOf("Add") != -1)
                    {
                      parm.DefaultValue = 0;
                    }
                    else if (newShape.BlockName.IndexOf("Multiply") != -1)
                    {
                      parm.DefaultValue = 1;
                    }
                    else if (newShape.BlockName.IndexOf("Subtract") != -1)
                    {
                      parm.DefaultValue = 2;
                    }
                    else if (newShape.BlockName.IndexOf("Divide") != -1)
                    {
                      parm.DefaultValue = 3;
                    }
                    else if (newShape.BlockName.IndexOf("Modulo") != -1)
                    {
                      parm.DefaultValue = 4;
                    }
                    else if (newShape.BlockName.IndexOf("MIN") != -1)
                    {
                      parm.DefaultValue = 5;
                    }
                    else if (newShape.BlockName.IndexOf("MAX") != -1)
                    {
                      parm.DefaultValue = 6;
                    }
                    else if (newShape.BlockName.IndexOf("Shift Left") != -1)
                    {
                      parm.DefaultValue = 7;
                    }
                    else if (newShape.BlockName.IndexOf("Shift Right") != -1)
                    {
                      parm.DefaultValue = 8;
                    }
                    else if (newShape.BlockName.IndexOf("Rotate Left") != -1)
                    {
                      parm.DefaultValue = 9;
                    }
                    else if (newShape.BlockName.IndexOf("Rotate Right") != -1)
                    {
                      parm.DefaultValue = 10;
                    }
                    else if (newShape.BlockName.IndexOf("Power") != -1)
                    {
                      parm.DefaultValue = 11;
                    }
                    break;
                // A connector block occupies twelve IDs per instance instead of one, so the stride
                // 12 replaces the type's parameter count in the numbers below.
                case InputBlockSelect.ConnectorBlock1:
                    newShape.BlockName = ToolboxGallery.BlockNames[category] + " " + displayIndex;
                    // The six inputs are parameters 18001 plus index times 12, plus 0 to 5. For
                    // index 1 they are A18013 to A18018.
                    newShape.InBlockSelect_SPN = (SPN)(18001 + index * 12);

                    // Outputs on the right and inputs on the left share the same six heights, 0.2
                    // to 0.95 in steps of 0.15, so the k-th input lines up with the k-th output.
                    RadDiagramConnector connector38 = new RadDiagramConnector();
                    connector38.Offset = new Point(1.0, 0.2);
                    // Outputs are block IDs 76*64, which is 4864 or 0x1300, plus index times 12,
                    // plus 6 to 11. Index 1 gives a4882 to a4887. The low byte index*12+11 stays
                    // within one byte up to index 20, where it is 251.
                    connector38.Name = "a" + Convert.ToString(76 * 64 + index * 12 + 6);
                    newShape.Connectors.Add(connector38);

                    RadDiagramConnector connector39 = new RadDiagramConnector();
                    connector39.Offset = new Point(1.0, 0.35);
                    connector39.Name = "a" + Convert.ToString(76 * 64 + index * 12 + 7);
                    newShape.Connectors.Add(connector39);

                    RadDiagramConnector connector40 = new RadDiagramConnector();
                    connector40.Offset = new Point(1.0, 0.50);
                    connector40.Name = "a" + Convert.ToString(76 * 64 + index * 12 + 8);
                    newShape.Connectors.Add(connector40);

                    RadDiagramConnector connector41 = new RadDiagramConnector();
                    connector41.Offset = new Point(1.0, 0.65);
                    connector41.Name = "a" + Convert.ToString(76 * 64 + index * 12 + 9);
                    newShape.Connectors.Add(connector41);

                    RadDiagramConnector connector42 = new RadDiagramConnector();
                    connector42.Offset = new Point(1.0, 0.80);
                    connector42.Name = "a" + Convert.ToString(76 * 64 + index * 12 + 10);
                    newShape.Connectors.Add(connector42);

                    RadDiagramConnector connector43 = new RadDiagramConnector();
                    connector43.Offset = new Point(1.0, 0.95);
                    connector43.Name = "a" + Convert.ToString(76 * 64 + index * 12 + 11);
                    newShape.Connectors.Add(connector43);

                    RadDiagramConnector connector44 = new RadDiagramConnector();
                    connector44.Offset = new Point(0.0, 0.2);
                    connector44.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector44);

                    RadDiagramConnector connector45 = new RadDiagramConnector();
                    connector45.Offset = new Point(0.0, 0.35);
                    connector45.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN + 1);
                    newShape.Connectors.Add(connector45);

                    RadDiagramConnector connector46 = new RadDiagramConnector();
                    connector46.Offset = new Point(0.0, 0.50);
                    connector46.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN + 2);
                    newShape.Connectors.Add(connector46);

                    RadDiagramConnector connector47 = new RadDiagramConnector();
                    connector47.Offset = new Point(0.0, 0.65);
                    connector47.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN + 3);
                    newShape.Connectors.Add(connector47);

                    RadDiagramConnector connector48 = new RadDiagramConnector();
                    connector48.Offset = new Point(0.0, 0.80);
                    connector48.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN + 4);
                    newShape.Connectors.Add(connector48);

                    RadDiagramConnector connector49 = new RadDiagramConnector();
                    connector49.Offset = new Point(0.0, 0.95);
                    connector49.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN + 5);
                    newShape.Connectors.Add(connector49);
                  break;
                // The unused kind only takes a value: one input named after its input-select
                // parameter and a name with the one-based index. No macro ID is recorded for it.
                case InputBlockSelect.NotUsed:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    newShape.BlockName = ToolboxGallery.BlockNames[category] + " " + displayIndex;
                    RadDiagramConnector connector50 = new RadDiagramConnector();
                    connector50.Offset = new Point(0.0, 0.625);
                    connector50.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector50);
                  break;
                // Input blocks only drive a value: one output on the right and a name with the
                // one-based index. InBlockSelect_SPN is not set and no macro ID is recorded.
                case InputBlockSelect.InputBlock1:
                    newShape.BlockName = ToolboxGallery.BlockNames[category] + " " + displayIndex;
                    RadDiagramConnector connector51 = new RadDiagramConnector();
                    connector51.Offset = new Point(1.0, 0.625);
                    connector51.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector51);
                    break;
                // Monitor blocks, like the unused kind, take one input at 62.5% on the left and
                // are renamed with the one-based index.
                case InputBlockSelect.MonitorBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    newShape.BlockName = ToolboxGallery.BlockNames[category] + " " + displayIndex;
                    RadDiagramConnector connector52 = new RadDiagramConnector();
                    connector52.Offset = new Point(0.0, 0.625);
                    connector52.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector52);
                    break;
                // Feedback blocks at indexes 4 to 8 get fixed names, so index 4 shows "Power
                // Supply" rather than a numbered name. Other indexes get the category name and the
                // one-based index.
                case InputBlockSelect.FeedbackBlock1:
                    // Every feedback block gets only an output connector, and none is recorded
                    // with a macro.
                    if (index == 4)
                    {
                      newShape.BlockName = "Power Supply";
                    }
                    else if (index == 5)
                    {
                      newShape.BlockName = "Ambient Temp";
                    }
                    else if (index == 6)
                    {
                      newShape.BlockName = "J1939 Timeout";
                    }
                    else if (index == 7)
                    {
                      newShape.BlockName = "CANopen Timeout";
                    }
                    else if (index == 8)
                    {
                      newShape.BlockName = "System Faults";
                    }
                    else
                    {
                      newShape.BlockName = ToolboxGallery.BlockNames[category] + " " + displayIndex;
                    }
                           
                    RadDiagramConnector connector53 = new RadDiagramConnector();
                    connector53.Offset = new Point(1.0, 0.625);
                    connector53.Name = "a" + Convert.ToString(newShape.BlockID);
                    newShape.Connectors.Add(connector53);
                    break;
                // A fault block has one input named after its input-select parameter and no
                // output, and its name is left unchanged.
                case InputBlockSelect.FaultBlock1:
                    newShape.InBlockSelect_SPN = ToolboxGallery.BlockInSelSPN[category] + (uint)(index * ToolboxGallery.BlockNumParams[category]);
                    RadDiagramConnector connector54 = new RadDiagramConnector();
                    connector54.Offset = new Point(0.0, 0.625);
                    connector54.Name = "A" + Convert.ToString((int)newShape.InBlockSelect_SPN);
                    newShape.Connectors.Add(connector54);
                    break;
            }
    }

  }
}
