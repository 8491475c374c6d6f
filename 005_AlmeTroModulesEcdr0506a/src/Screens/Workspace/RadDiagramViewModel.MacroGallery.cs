/*
 * Empties one of ten macro sub-diagrams, chosen by number, and seeds it with a new pair of macro
 * In and Out connector shapes placed from the front of a caller's text list. Before the clear,
 * each block shape on that diagram is released with SetFreeBlock and recounted through
 * MemoryBarUpdate. Its matching Retain or Monitor entry is also dropped from ServiceToolData. The
 * memory total is captured after that loop and written back at the end, so changes to MemoryUsage
 * made while clearing or adding connectors do not last. The bound memory properties are refreshed
 * last, so views show the final total.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.Diagrams;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        /// <summary>
        /// MacroID selects which of M1DiagramContent to M10DiagramContent is reset. Any other value
        /// matches no case, so no diagram or list changes, and MemoryUsage is put back to the value
        /// it had on entry. When the chosen diagram ends up empty, CustomText must hold at least
        /// two entries, or the indexer throws. Their X and Y set the In and Out connector
        /// positions, and both entries are then removed from the caller's own collection, so later
        /// readers see it start at its third original item.
        /// </summary>
        private void RestoreMacroGallery(ObservableCollection<CusTxt> CustomText, Int32 MacroID)
        {

            // Snapshot taken on entry. Each numbered case overwrites it after its release loop, so
            // this value only survives to the end when MacroID is outside 1 to 10.
            Double _MemoryUsage = MemoryUsage;
            // All ten cases run the same steps, each against its own diagram and with its own
            // connector names. A change to one branch has to be repeated in the other nine to keep
            // them matching.
            switch (MacroID)
            {
                case 1:
                    // Walks the live shapes before Clear, so every block still present can be
                    // released and recounted. Only BlockShape items are handled; connectors and
                    // other shape kinds are passed over.
                    foreach (var _CustomShape in M1DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            // MemoryBarUpdate compares a fresh count for this block's type with
                            // its cached count, then moves MemoryUsage by the block size times the
                            // difference. That is why it runs once per released block.
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                // The high byte of BlockID picks the block kind and the low byte
                                // picks the instance. Example: BlockID 0x1405 masks to 0x1400, so
                                // the Retain entry with Index 5 + 1 = 6 is removed.
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    // Example: BlockID 0x0402 masks to 0x0400 and has low byte 2,
                                    // so the Monitor entry whose Spn is 520337 + 2 = 520339 is
                                    // removed. Block IDs of any other kind touch neither list.
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                // First throws when no entry matches. Catching here leaves that
                                // list unchanged and lets the loop continue with the next shape
                                // instead of ending the reset early. Any exception from Remove is
                                // absorbed the same way.
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    // Captured after the loop, so the total already reflects the released blocks.
                    // Whatever Clear and the connector adds do to MemoryUsage is overwritten by
                    // the assignment at the end of the method.
                    _MemoryUsage = MemoryUsage;
                    // Clear must come after the release loop, because that loop needs the shapes
                    // still on the diagram to read their BlockID values.
                    M1DiagramContent.diagram.Clear();
                    // Connectors are only seeded when Clear really left the diagram empty. If any
                    // shape remained, no connectors are added and CustomText keeps its first two
                    // entries.
                    if (M1DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 1 In"
                        };
                        // The X and Y of entry 0 are cast to Double for the WPF Point and always
                        // position the In connector.
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M1DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // The same local is reused for the Out connector. Reassigning it leaves
                        // the In shape that was just added where it is.
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 1 Out"
                        };
                        // The position of entry 1 always goes to the Out connector.
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M1DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // Two RemoveAt(0) calls drop the two entries just used. After the first
                        // call, the original entry 1 shifts to index 0, so the second call removes
                        // it as well. Example: a list of five keeps its original items 2, 3 and 4.
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset as case 1, but against M2DiagramContent and the connectors named
                // Macro 2 In and Macro 2 Out.
                case 2:
                    foreach (var _CustomShape in M2DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                // Example: BlockID 0x140A has low byte 10, so Retain Index 11 is
                                // looked up and removed.
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    // Example: BlockID 0x0400 has low byte 0, so the entry with
                                    // Spn 520337 itself is removed.
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    // Post-loop snapshot, written back to MemoryUsage at the end of the method.
                    _MemoryUsage = MemoryUsage;
                    M2DiagramContent.diagram.Clear();
                    // If shapes survive the clear, the connectors are skipped and the caller's
                    // list is left alone.
                    if (M2DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 2 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M2DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 2 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M2DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // Uses up the two positions read above, shifting the caller's list by two.
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M3DiagramContent with the Macro 3 connectors.
                case 3:
                    foreach (var _CustomShape in M3DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                // Example: BlockID 0x1400 has low byte 0 and maps to Retain Index
                                // 1; the +1 makes the lookup start at one.
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    // Snapshot after recounting; later MemoryUsage changes in this case are
                    // discarded.
                    _MemoryUsage = MemoryUsage;
                    M3DiagramContent.diagram.Clear();
                    if (M3DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 3 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M3DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 3 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M3DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // Removing index 0 twice drops the original first and second entries.
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M4DiagramContent with the Macro 4 connectors.
                case 4:
                    foreach (var _CustomShape in M4DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    // Example: the largest low byte, 0xFF, looks up Spn 520337 +
                                    // 255 = 520592.
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    _MemoryUsage = MemoryUsage;
                    M4DiagramContent.diagram.Clear();
                    // Seeds connectors only on an empty diagram; otherwise CustomText is left
                    // unchanged.
                    if (M4DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 4 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M4DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 4 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M4DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // Consumes the In and Out positions just placed.
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M5DiagramContent with the Macro 5 connectors.
                case 5:
                    foreach (var _CustomShape in M5DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                // Example: BlockID 0x1410 has low byte 16, so Retain Index 17 is
                                // removed.
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    // Snapshot after recounting, restored at the end.
                    _MemoryUsage = MemoryUsage;
                    M5DiagramContent.diagram.Clear();
                    if (M5DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 5 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M5DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 5 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M5DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M6DiagramContent with the Macro 6 connectors.
                case 6:
                    foreach (var _CustomShape in M6DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    // Example: BlockID 0x0420 has low byte 32, so Spn 520369 is
                                    // removed.
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    _MemoryUsage = MemoryUsage;
                    M6DiagramContent.diagram.Clear();
                    // Connectors go in only when nothing is left after Clear.
                    if (M6DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 6 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M6DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 6 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M6DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M7DiagramContent with the Macro 7 connectors.
                case 7:
                    foreach (var _CustomShape in M7DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                // A BlockID whose high byte is neither 0x14 nor 0x04 is still
                                // released and recounted, but no list entry is removed for it.
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    _MemoryUsage = MemoryUsage;
                    M7DiagramContent.diagram.Clear();
                    // Connectors are added only on an emptied diagram, and CustomText needs two
                    // entries here.
                    if (M7DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 7 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M7DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 7 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M7DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M8DiagramContent with the Macro 8 connectors.
                case 8:
                    foreach (var _CustomShape in M8DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    // If no Monitor entry has the computed Spn, First throws and
                                    // the catch below moves on to the next shape.
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    _MemoryUsage = MemoryUsage;
                    M8DiagramContent.diagram.Clear();
                    if (M8DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 8 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M8DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 8 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M8DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // Shifts the caller's list past the two consumed positions.
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M9DiagramContent with the Macro 9 connectors.
                case 9:
                    foreach (var _CustomShape in M9DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                // The masked comparison ignores the low byte, so every instance of
                                // a kind takes the same branch.
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    _MemoryUsage = MemoryUsage;
                    M9DiagramContent.diagram.Clear();
                    // Connectors are seeded only after a complete clear.
                    if (M9DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 9 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M9DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 9 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M9DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
                // Same reset for M10DiagramContent with the Macro 10 connectors.
                case 10:
                    foreach (var _CustomShape in M10DiagramContent.diagram.Shapes)
                    {
                        if (_CustomShape is BlockShape)
                        {
                            SetFreeBlock(((BlockShape)_CustomShape).BlockID);
                            MemoryBarUpdate(((BlockShape)_CustomShape).BlockID);
                            try
                            {
                                if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x1400)
                                {
                                    ServiceToolData.Retain.Remove(ServiceToolData.Retain.First(q => q.Index == (((BlockShape)_CustomShape).BlockID & 0xFF) + 1));
                                }
                                else if ((((BlockShape)_CustomShape).BlockID & 0xFF00) == 0x0400)
                                {
                                    // Monitor lookup as in the other cases: Spn is 520337 plus the
                                    // low byte.
                                    ServiceToolData.Monitor.Remove(ServiceToolData.Monitor.First(q => q.Spn == 520337 + (((BlockShape)_CustomShape).BlockID & 0xFF)));
                                }
                            }
                            catch (Exception Exc)
                            {
                                Type E = Exc.GetType();
                            }
                        }
                    }
                    _MemoryUsage = MemoryUsage;
                    M10DiagramContent.diagram.Clear();
                    if (M10DiagramContent.diagram.Shapes.Count == 0)
                    {
                        MacroConnShape _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 10 In"
                        };
                        Point loc = new Point
                        {
                            X = (Double)CustomText[0].X,
                            Y = (Double)CustomText[0].Y
                        };
                        M10DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        _MacroShape = new MacroConnShape
                        {
                            BlockName = "Macro 10 Out"
                        };
                        loc = new Point
                        {
                            X = (Double)CustomText[1].X,
                            Y = (Double)CustomText[1].Y
                        };
                        M10DiagramContent.diagram.AddShape(_MacroShape, loc, false);
                        // Consumes the two positions, as every case does.
                        CustomText.RemoveAt(0);
                        CustomText.RemoveAt(0);
                    }
                    break;
            }
            // Writes back the post-loop snapshot, or the entry value when no case matched, and
            // replaces any changes made while clearing or adding connectors.
            MemoryUsage = _MemoryUsage;
            // Raised after the write-back so bound views read the final total and not the
            // intermediate values set during the loop.
            FirePropertyChanged("MemUsage");
            FirePropertyChanged("MemBarColor");
        }
    }
}
