/*
 * Turns a block code into an STBlock entry and keeps two ordered lists: Retain, sorted by Index,
 * and Monitor, which holds Input entries first, then Output entries, then Monitor entries, each
 * run sorted by Index. AddSTBlock and RemoveSTBlock split the code into a group selector and a
 * zero-based index, then route to one helper per group. Each Add helper inserts the new entry
 * before the first entry that must follow it, or appends it when there is none. Removal finds
 * Input and Output entries by Spn, so the Spn bases in both places must agree.
 */
using System.ComponentModel.Composition;
using AlmeTro.Modules.Ecdr0506a.Enums;
using System;
using System.Linq;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;


namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    public class ServiceToolViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        public void AddSTBlock(uint blockID, string customTxt)
        {
            // The bits under 0xff00 pick the group and the low byte is the zero-based block index.
            // For example, 0x0203 gives a selector of 0x0200 and idx 3, which becomes Index 4;
            // bits above 16 are discarded.
            InputBlockSelect sel = (InputBlockSelect)(blockID & 0xff00);
            uint idx = (blockID & 0xff);

            if (sel == InputBlockSelect.RetainBlock1)
            {
                AddRetainBlock(blockID, idx, customTxt);
            }
            else
            if (sel == InputBlockSelect.InputBlock1)
            {
                AddInputBlock(blockID, idx, customTxt);
            }
            else
            if (sel == InputBlockSelect.OutputBlock1 && idx < 4)
            {
                // Output codes are accepted only for idx 0 to 3; an out-of-range output index,
                // like an unmatched selector, leaves both lists unchanged.
                AddOutputBlock(blockID, idx, customTxt);
            }
            else
            if ((sel == InputBlockSelect.MonitorBlock1))
            {
                AddMonitorBlock(blockID, idx, customTxt);
            }
        }

        public void RemoveSTBlock(uint blockID)
        {
            InputBlockSelect sel = (InputBlockSelect)(blockID & 0xff00);
            uint idx = (blockID & 0xff);

            if (sel == InputBlockSelect.RetainBlock1)
            {
                // Retain entries are matched by Index, which the add helper sets to idx + 1. When
                // nothing matches, FirstOrDefault yields null and that null is handed to Remove.
                ServiceToolData.Retain.Remove(ServiceToolData.Retain.FirstOrDefault(p => (p.Index == (idx + 1))));
            }
            else if (sel == InputBlockSelect.InputBlock1)
            {
                // Input and Output entries share the Monitor list and are found by Spn, using the
                // same 520326 and 520332 bases that AddInputBlock and AddOutputBlock write.
                ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.FirstOrDefault(p => (p.Spn == (520326 + idx))));
            }
            else
                if ((sel == InputBlockSelect.OutputBlock1) && (idx < 4))
            {
                ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.FirstOrDefault(p => (p.Spn == (520332 + idx))));
            }
            else
            if ((sel == InputBlockSelect.MonitorBlock1))
            {
                // Monitor entries are matched by Spn, from the 520337 base AddMonitorBlock writes.
                ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.FirstOrDefault(p => (p.Spn == (520337 + idx))));
            }
        }

        private void AddRetainBlock(uint blockID, uint idx, string customTxt)
        {
            // The parameter fetched at SPN 19001 + idx * 2 (idx 3 gives 19007) supplies the new
            // entry's DefaultValue.
            Parm parm = GetAndMonitorParameter((SPN)(19001 + idx * 2), "AddRetainBlock");
            bool blockAdded = false;

            if (ServiceToolData.Retain.Count > 0)
            {
                for (int retainIdx = 0; retainIdx < ServiceToolData.Retain.Count; retainIdx++)
                {
                    // The new block goes before the first entry with a larger Index, which keeps
                    // Retain sorted. An equal Index does not count, so adding a code already
                    // present places a second copy after the first.
                    if (ServiceToolData.Retain[retainIdx].Index > (idx + 1))
                    {
                        // found Retain block with index > (idx + 1)
                        blockAdded = true;
                        ServiceToolData.Retain.Insert(retainIdx,
                                                        new STBlock()
                                                        {
                                                            Spn = 520359 + idx,
                                                            Include = true,
                                                            Name = "Retain" + (idx + 1),
                                                            Index = idx + 1,
                                                            Comment = customTxt,
                                                            DefaultValue = parm.DefaultValue,
                                                            LowLimit = 0,
                                                            HighLimit = 65535
                                                        });

                        // Stops after one insert. Without the break, the next pass would meet the
                        // same larger entry, now shifted up one slot, and insert again.
                        break;
                    }
                }
            }

            // Still false when the list is empty or every Index is at most idx + 1; in both cases
            // the block belongs at the end.
            if (!blockAdded)
            {
                ServiceToolData.Retain.Add(new STBlock()
                {
                    Spn = 520359 + idx,
                    Include = true,
                    Name = "Retain" + (idx + 1),
                    Index = idx + 1,
                    Comment = customTxt,
                    DefaultValue = parm.DefaultValue,
                    LowLimit = 0,
                    HighLimit = 65535
                });
            }
        }

        private void AddInputBlock(uint blockID, uint idx, string customTxt)
        {
            bool blockAdded = false;

            if (ServiceToolData.Monitor.Count > 0)
            {
                for (int stIdx = 0; stIdx < ServiceToolData.Monitor.Count; stIdx++)
                {
                    // Inputs sit at the front of Monitor, so the slot is the first entry that is
                    // not an Input or is an Input with a larger Index. With [Input1, Input3,
                    // Output2], adding idx 1 inserts Input2 at position 1.
                    if ((ServiceToolData.Monitor[stIdx].Index > (idx + 1)) || ServiceToolData.Monitor[stIdx].Name.IndexOf("Input") == -1)
                    {
                        // found ST block with index > (idx + 1)
                        blockAdded = true;
                        ServiceToolData.Monitor.Insert(stIdx,
                                                        new STBlock()
                                                        {
                                                            Spn = 520326 + idx,
                                                            Include = true,
                                                            Name = "Input" + (idx + 1),
                                                            Index = idx + 1,
                                                            Comment = customTxt
                                                        });

                        break;
                    }
                }
            }

            if (!blockAdded)
            {
                ServiceToolData.Monitor.Add(new STBlock()
                {
                    Spn = 520326 + idx,
                    Include = true,
                    Name = "Input" + (idx + 1),
                    Index = idx + 1,
                    Comment = customTxt
                });
            }
        }

        private void AddOutputBlock(uint blockID, uint idx, string customTxt)
        {
            bool blockAdded = false;

            if (ServiceToolData.Monitor.Count > 0)
            {
                for (int stIdx = 0; stIdx < ServiceToolData.Monitor.Count; stIdx++)
                {
                    // Inputs are passed over because every Output must come after them.
                    if (ServiceToolData.Monitor[stIdx].Name.IndexOf("Input") != -1)
                    {
                        continue;
                    }

                    // The slot is the first Output with a larger Index, or else the first
                    // non-Output entry, which ends the Output run. Adding idx 0 to [Input1,
                    // Output2, Monitor1] inserts Output1 at position 1.
                    if ((ServiceToolData.Monitor[stIdx].Index > (idx + 1)) || ServiceToolData.Monitor[stIdx].Name.IndexOf("Output") == -1)
                    {
                        // found ST block with index > (idx + 1)
                        blockAdded = true;
                        ServiceToolData.Monitor.Insert(stIdx,
                                                        new STBlock()
                                                        {
                                                            Spn = 520332 + idx,
                                                            Include = true,
                                                            Name = "Output" + (idx + 1),
                                                            Index = idx + 1,
                                                            Comment = customTxt
                                                        });

                        break;
                    }
                }
            }

            // Appending happens only when no Monitor entry exists, because any Monitor entry would
            // have stopped the scan above.
            if (!blockAdded)
            {
                ServiceToolData.Monitor.Add(new STBlock()
                {
                    Spn = 520332 + idx,
                    Include = true,
                    Name = "Output" + (idx + 1),
                    Index = idx + 1,
                    Comment = customTxt
                });
            }
        }

        private void AddMonitorBlock(uint blockID, uint idx, string customTxt)
        {
            bool blockAdded = false;

            if (ServiceToolData.Monitor.Count > 0)
            {
                for (int stIdx = 0; stIdx < ServiceToolData.Monitor.Count; stIdx++)
                {
                    // Monitor entries form the tail of the list, so Input and Output entries are
                    // skipped and only Monitor indexes are compared.
                    if ((ServiceToolData.Monitor[stIdx].Name.IndexOf("Input") != -1) || (ServiceToolData.Monitor[stIdx].Name.IndexOf("Output") != -1))
                    {
                        continue;
                    }

                    if ((ServiceToolData.Monitor[stIdx].Index > (idx + 1)))
                    {
                        // found ST block pos > (idx + 1)
                        blockAdded = true;
                        ServiceToolData.Monitor.Insert(stIdx,
                                                        new STBlock()
                                                        {
                                                            Spn = 520337 + idx,
                                                            Include = true,
                                                            Name = "Monitor" + (idx + 1),
                                                            Index = idx + 1,
                                                            Comment = customTxt
                                                        });

                        break;
                    }
                }
            }

            if (!blockAdded)
            {
                // With no larger Monitor Index found, the block goes at the very end, after all
                // Inputs and Outputs.
                ServiceToolData.Monitor.Add(new STBlock()
                {
                    Spn = 520337 + idx,
                    Include = true,
                    Name = "Monitor" + (idx + 1),
                    Index = idx + 1,
                    Comment = customTxt
                });
            }
        }
    }
}
