/*
 * Builds and holds the palette of block templates offered beside the diagram canvas, split into
 * five ObservableCollection groups of CustomGallery headers: hardware, logic, utility, memory and
 * CAN. The constructor fills all five once, and the Get methods hand out those same collection
 * instances. SetItemVisibility and RestoreAllItems later change the Visibility and CustomText of
 * the BlockShape objects inside them in place. GetShape and FindSPN work from an InputBlockSelect
 * value alone: its high byte picks a row in the parallel lookup arrays at the end of the class,
 * and its low byte is the zero-based instance number. GetShape returns a new numbered BlockShape
 * wired with named RadDiagramConnector points, whose lower-case a names are built from block-ID
 * values and whose upper-case A names are built from SPN numbers.
 */
using AlmeTro.Modules.Ecdr0506a.Enums;
using Telerik.Windows.Controls.Diagrams;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    /// <summary>
    /// This object maintains the block types available for user selection on the diagram canvas
    /// </summary>
    public class CustomGalleryCollection
    {
        /// <summary>
        /// Logic group: the Compare, Boolean, Select, Math, Timer, Latch and Loop galleries. Like
        /// the other four group properties it has no access modifier, so it is private; it is set
        /// once in the constructor and reached from outside only through its Get method.
        /// SetItemVisibility's final else branch searches it by block type.
        /// </summary>
        ObservableCollection<CustomGallery> GalleryItems
        {
            get {return m_GalleryItems;} 
            // The setter is only used by the constructor; replacing the collection afterwards
            // would detach any caller still holding the instance returned earlier by the Get
            // method.
            set {m_GalleryItems = value;}
        }
        ObservableCollection<CustomGallery> m_GalleryItems;

        /// <summary>
        /// Hardware group: the Input, Feedback, Internal, Output and LEDs galleries. Each of its
        /// shapes holds a distinct full 16-bit block ID and a ready-made connector, and
        /// SetItemVisibility matches these by exact ID, so items can be hidden one at a time.
        /// </summary>
        ObservableCollection<CustomGallery> HWItems
        {
            get {return m_HWItems;}
            set {m_HWItems = value;}
        }
        ObservableCollection<CustomGallery> m_HWItems;

        /// <summary>
        /// Utility group: Ramp, Scale, Sequence, PID (General and Custom), Macro and Comment. Apart
        /// from Comment, the shapes carry only their type's first-block ID, and SetItemVisibility
        /// matches them on the high byte alone.
        /// </summary>
        ObservableCollection<CustomGallery> UtilItems
        {
            get { return m_UtilItems; }
            set { m_UtilItems = value; }
        }
        ObservableCollection<CustomGallery> m_UtilItems;

        /// <summary>
        /// Memory group: one Variable, one Retain and one Write shape, each matched by type in
        /// SetItemVisibility.
        /// </summary>
        ObservableCollection<CustomGallery> MemItems
        {
            get { return m_MemItems; }
            set { m_MemItems = value; }
        }
        ObservableCollection<CustomGallery> m_MemItems;

        /// <summary>
        /// CAN group: CANopen (Rx, Tx), J1939 (Rx, Tx, Fault) and Monitoring (Monitor). The two
        /// receive shapes share CAN_RxBlock1 and the two transmit shapes share CAN_TxBlock1, so
        /// hiding one of those types hides it under both headers.
        /// </summary>
        ObservableCollection<CustomGallery> CanItems
        {
            get { return m_CanItems; }
            set { m_CanItems = value; }
        }
        ObservableCollection<CustomGallery> m_CanItems;

        public ObservableCollection<CustomGallery> GetGalleryItems()
        {
            // Returns the live collection, not a copy: the caller sees later visibility changes
            // made by this object, and anything the caller adds or removes changes this object's
            // state.
            return GalleryItems;
        }

        public ObservableCollection<CustomGallery> GetHWItems()
        {
            // Same live reference as above. The hardware shapes are the only gallery shapes built
            // with connectors already attached.
            return HWItems;
        }

        public ObservableCollection<CustomGallery> GetUtilityItems()
        {
            // Utility shapes carry no connectors here; within this class their connectors are
            // produced only by GetShape.
            return UtilItems;
        }

        public ObservableCollection<CustomGallery> GetCanItems()
        {
            // Live reference to the CAN group; its shapes also have no connectors until GetShape
            // builds them.
            return CanItems;
        }

        public ObservableCollection<CustomGallery> GetMemoryItems()
        {
            // Live reference to the memory group.
            return MemItems;
        }

        /// <summary>
        /// This function makes all blocks visible again and clears their custom text after a New Document operation
        /// </summary>
        public void RestoreAllItems()
        {
            // Each of the five groups gets the same reset: every shape becomes Visible and its
            // CustomText becomes the empty string. Block IDs, names and connectors are left as
            // they are, so hidden hardware items reappear with the connectors the constructor
            // built.
            foreach (CustomGallery blockCollection in GalleryItems)
            {
                foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                {
                    blockType.Shape.Visibility = Visibility.Visible;
                    blockType.Shape.CustomText = "";
                }
            }

            // Hardware items are the ones SetItemVisibility hides one by one by exact ID, so this
            // loop is what brings each of them back.
            foreach (CustomGallery blockCollection in HWItems)
            {
                foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                {
                    blockType.Shape.Visibility = Visibility.Visible;
                    blockType.Shape.CustomText = "";
                }
            }

            // Utility shapes hidden by type come back together here, e.g. both PID entries.
            foreach (CustomGallery blockCollection in UtilItems)
            {
                foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                {
                    blockType.Shape.Visibility = Visibility.Visible;
                    blockType.Shape.CustomText = "";
                }
            }

            // The order of the group loops has no effect, since no loop reads anything another one
            // writes.
            foreach (CustomGallery blockCollection in CanItems)
            {
                foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                {
                    blockType.Shape.Visibility = Visibility.Visible;
                    blockType.Shape.CustomText = "";
                }
            }

            foreach (CustomGallery blockCollection in MemItems)
            {
                foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                {
                    blockType.Shape.Visibility = Visibility.Visible;
                    blockType.Shape.CustomText = "";
                }
            }
        }

        /// <summary>
        /// This constructor builds the hardware, logic, utility, memory and CAN block galleries
        /// </summary>
        public CustomGalleryCollection()
        {
            // All five collections must exist before any Add below. MaxBlocks and the other arrays
            // are field initializers, which C# runs before this constructor body, so indexing them
            // here is valid.
            HWItems = new ObservableCollection<CustomGallery>();
            GalleryItems = new ObservableCollection<CustomGallery>();
            UtilItems = new ObservableCollection<CustomGallery>();
            MemItems = new ObservableCollection<CustomGallery>();
            CanItems = new ObservableCollection<CustomGallery>();

            // One working variable is reused for every gallery: after a gallery takes the list as
            // its Shapes, the variable is pointed at a new collection, so each gallery keeps its
            // own list. Skipping that reassignment would make later Adds land in the previous
            // gallery.
            ObservableCollection<CustomGalleryShape> shapes = new ObservableCollection<CustomGalleryShape>();

            //Generate the Input Block
            int index = 1;
            // Index 1 is the Input row of the lookup arrays, so MaxBlocks[1] = 6 gives Input 1 to
            // Input 6 with IDs InputBlock1 | 0 through InputBlock1 | 5. The display number n is
            // always one higher than the low byte i.
            for (int i = 0; i < MaxBlocks[index]; i++)
            {
                int n = i + 1;
                // TypeKey drops the space that BlockName has (Input3 against Input 3), the same
                // form GetShape builds by stripping spaces from BlockNames.
                shapes.Add(new CustomGalleryShape()
                {
                    Header = "Input " + n.ToString(),
                    Shape = new BlockShape()
                    {
                        BlockName = "Input " + n.ToString(),
                        TypeKey = "Input" + n.ToString(),
                        BlockID = (ushort)((ushort)InputBlockSelect.InputBlock1 | i),
                    },
                });
            }
            // Add the output connector for the Input to the main gallery
            for (int i = 0; i < MaxBlocks[index]; i++)
            {
                // The connector sits at relative offset (1.0, 0.625) on the right edge and is
                // named a plus the decimal block ID. GetShape gives an Input block the same name
                // and position, so gallery shapes and generated Input shapes agree.
                RadDiagramConnector newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.InputBlock1 | i)) };
                // ElementAt(i) relies on the list holding exactly the shapes from the loop above,
                // in the same order; adding another shape first would shift which shape gets which
                // connector.
                shapes.ElementAt(i).Shape.Connectors.Add(newLink_Output);
            }

            HWItems.Add(new CustomGallery()
            {
                Header = "Input",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            //Generate the Feedback Block
            index = 11;
            // Only the first four feedback IDs, low bytes 0 to 3, become numbered Feedback shapes.
            // Low bytes 4 to 8 are the named Internal items built next, which together give the
            // nine IDs that MaxBlocks allows for the Feedback row.
            for (int i = 0; i < 4; i++)
            {
                int n = i + 1;
                shapes.Add(new CustomGalleryShape()
                {
                    Header = "Feedback " + n.ToString(),
                    Shape = new BlockShape()
                    {
                        BlockName = "Feedback " + n.ToString(),
                        TypeKey = "Feedback" + n.ToString(),
                        BlockID = (ushort)((ushort)InputBlockSelect.FeedbackBlock1 | i),
                    },
                });
            }
            // Add the output connector for the Feedback to the main gallery
            for (int i = 0; i < 4; i++)
            {
                // Same right-edge, a-prefixed naming as the Input connectors, built from the
                // FeedbackBlock1 ID.
                RadDiagramConnector newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.FeedbackBlock1 | i)) };
                shapes.ElementAt(i).Shape.Connectors.Add(newLink_Output);
            }

            // Feedback is added after Input, so HWItems lists Input, Feedback, Internal, Output,
            // LEDs in that order.
            HWItems.Add(new CustomGallery()
            {
                Header = "Feedback",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();
            // The Internal items use FeedbackBlock1 low bytes 4 to 8 in the order 4, 5, 8, 6, 7,
            // so the list shows System Faults before the two timeouts. Each TypeKey number is the
            // low byte plus one, which matches GetShape's i and its fixed names for i of 5 to 9.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Power Supply",
                Shape = new BlockShape()
                {
                    BlockName = "Power Supply",
                    TypeKey = "Feedback5",
                    BlockID = (ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 4),
                },
            });
            RadDiagramConnector newLink = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 4)) };
            // Last() picks the shape that was just added, so each connector must be attached right
            // after its own Add and before the next one.
            shapes.Last().Shape.Connectors.Add(newLink);

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Ambient Temp",
                Shape = new BlockShape()
                {
                    BlockName = "Ambient Temp",
                    TypeKey = "Feedback6",
                    BlockID = (ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 5),
                },
            });
            newLink = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 5)) };
            shapes.Last().Shape.Connectors.Add(newLink);

            shapes.Add(new CustomGalleryShape()
            {
                Header = "System Faults",
                Shape = new BlockShape()
                {
                    BlockName = "System Faults",
                    TypeKey = "Feedback9",
                    BlockID = (ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 8),
                },
            });
            newLink = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 8)) };
            shapes.Last().Shape.Connectors.Add(newLink);

            shapes.Add(new CustomGalleryShape()
            {
                Header = "J1939 Timeout",
                Shape = new BlockShape()
                {
                    BlockName = "J1939 Timeout",
                    TypeKey = "Feedback7",
                    BlockID = (ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 6),
                },
            });
            newLink = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 6)) };
            shapes.Last().Shape.Connectors.Add(newLink);

            shapes.Add(new CustomGalleryShape()
            {
                Header = "CANopen Timeout",
                Shape = new BlockShape()
                {
                    BlockName = "CANopen Timeout",
                    TypeKey = "Feedback8",
                    BlockID = (ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 7),
                },
            });
            newLink = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((ushort)((ushort)InputBlockSelect.FeedbackBlock1 | 7)) };
            shapes.Last().Shape.Connectors.Add(newLink);

            // The Internal header groups feedback IDs that have their own names rather than a
            // Feedback number.
            HWItems.Add(new CustomGallery()
            {
                Header = "Internal",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            //Generate the Output Block
            index = 0;
            // Index 0 is the Output row: MaxBlocks[0] is 7, but the loop stops at 7 - 2 = 5,
            // making Output 1 to Output 5 with IDs 0 to 4. IDs 5 and 6 are kept for the two LEDs
            // added below, so all seven IDs allowed by MaxBlocks are used.
            for (int i = 0; i < (MaxBlocks[index] - 2); i++)
            {
                int n = i + 1;

                // Output IDs carry no type bits, only the raw index, and the input-select SPN is
                // the literal 1 + i rather than a value looked up in BlockInSelSPN.
                shapes.Add(new CustomGalleryShape()
                {
                    Header = "Output " + n.ToString(),
                    Shape = new BlockShape()
                    {
                        BlockName = "Output " + n.ToString(),
                        TypeKey = "Output" + n.ToString(),
                        BlockID = (ushort)((uint)i),
                        InBlockSelect_SPN = (Enums.SPN)(1 + i),
                    },
                });
            }
            // Add the output connector for the Output to the main gallery
            for (int i = 0; i < (MaxBlocks[index] - 2); i++)
            {
                // Outputs take their connector on the left edge (x 0.0), named with upper-case A
                // plus the SPN number; Output 3 (i 2) gets A3.
                RadDiagramConnector newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)(1 + i)) };
                shapes.ElementAt(i).Shape.Connectors.Add(newLink_Output);
            }
            
            // The Output gallery ends up holding five shapes, with IDs 0 to 4.
            HWItems.Add(new CustomGallery()
            {
                Header = "Output",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // The LEDs continue the Output numbering, with IDs 0x05 and 0x06, SPNs 6 and 7, and
            // TypeKeys Output6 and Output7. This lines up with GetShape, which names i of 6 and 7
            // Red LED and Green LED. The header and block name strings here end with a space.
            shapes.Add(new CustomGalleryShape()
                {
                    Header = "Red LED ",
                    Shape = new BlockShape()
                    {
                        BlockName = "Red LED ",
                        TypeKey = "Output6",
                        BlockID = (ushort)(0x05),
                        InBlockSelect_SPN = (Enums.SPN)(6),
                    },
                });
            // 6u makes the connector name A6, matching the SPN set on the shape just above.
            newLink = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString(6u) };
            shapes.Last().Shape.Connectors.Add(newLink);

            shapes.Add(new CustomGalleryShape()
                {
                    Header = "Green LED ",
                    Shape = new BlockShape()
                    {
                        BlockName = "Green LED ",
                        TypeKey = "Output7",
                        BlockID = (ushort)(0x06),
                        InBlockSelect_SPN = (Enums.SPN)(7),
                    },
                });
            newLink = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString(7u) };
            shapes.Last().Shape.Connectors.Add(newLink);

            // The LEDs gallery closes the hardware group; every shape after this point is built
            // without connectors.
            HWItems.Add(new CustomGallery()
            {
                Header = "LEDs",
                Shapes = shapes,
            });
        
            shapes = new ObservableCollection<CustomGalleryShape>();

            // Logic shapes are templates only: each holds its type's first-block ID, no TypeKey
            // and no connectors. All six Compare shapes share one ID, so within the gallery the
            // operators differ only by BlockName and Header.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "NE",
                Shape = new BlockShape()
                {
                    BlockName = "NE",
                    BlockID = (ushort)(InputBlockSelect.CompareBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "EQ",
                Shape = new BlockShape()
                {
                    BlockName = "EQ",
                    BlockID = (ushort)(InputBlockSelect.CompareBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "GT",
                Shape = new BlockShape()
                {
                    BlockName = "GT",
                    BlockID = (ushort)(InputBlockSelect.CompareBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "LT ",
                Shape = new BlockShape()
                {
                    BlockName = "LT",
                    BlockID = (ushort)(InputBlockSelect.CompareBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "GE",
                Shape = new BlockShape()
                {
                    BlockName = "GE",
                    BlockID = (ushort)(InputBlockSelect.CompareBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "LE",
                Shape = new BlockShape()
                {
                    BlockName = "LE",
                    BlockID = (ushort)(InputBlockSelect.CompareBlock1),
                },
            });

            // Logic galleries go into GalleryItems, which SetItemVisibility reaches through its
            // final else branch.
            GalleryItems.Add(new CustomGallery()
            {
                Header = "Compare",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // All fourteen Boolean operators, logical and bitwise, share BooleanBlock1, so
            // SetItemVisibility shows or hides the whole set together.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "AND",
                Shape = new BlockShape()
                {
                    BlockName = "AND",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "OR",
                Shape = new BlockShape()
                {
                    BlockName = "OR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "XOR",
                Shape = new BlockShape()
                {
                    BlockName = "XOR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "NAND",
                Shape = new BlockShape()
                {
                    BlockName = "NAND",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "NOR",
                Shape = new BlockShape()
                {
                    BlockName = "NOR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "XNOR",
                Shape = new BlockShape()
                {
                    BlockName = "XNOR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "NOT",
                Shape = new BlockShape()
                {
                    BlockName = "NOT",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit AND",
                Shape = new BlockShape()
                {
                    BlockName = "Bit AND",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit OR",
                Shape = new BlockShape()
                {
                    BlockName = "Bit OR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit XOR",
                Shape = new BlockShape()
                {
                    BlockName = "Bit XOR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit NAND",
                Shape = new BlockShape()
                {
                    BlockName = "Bit NAND",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit NOR",
                Shape = new BlockShape()
                {
                    BlockName = "Bit NOR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit XNOR",
                Shape = new BlockShape()
                {
                    BlockName = "Bit XNOR",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Bit NOT",
                Shape = new BlockShape()
                {
                    BlockName = "Bit NOT",
                    BlockID = (ushort)(InputBlockSelect.BooleanBlock1),
                },
            });

            GalleryItems.Add(new CustomGallery()
            {
                Header = "Boolean",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // Select is a single shape; its three input connectors exist only on shapes built by
            // GetShape.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Select",
                Shape = new BlockShape()
                {
                    BlockName = "Select",
                    BlockID = (ushort)(InputBlockSelect.SelectBlock1),
                },
            });
            // The gallery header repeats the block name because there is only one Select variant.
            GalleryItems.Add(new CustomGallery()
            {
                Header = "Select",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // The twelve Math operators share MathBlock1, so hiding that type hides all twelve at
            // once.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Add",
                Shape = new BlockShape()
                {
                    BlockName = "Add",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Multiply",
                Shape = new BlockShape()
                {
                    BlockName = "Multiply",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Subtract",
                Shape = new BlockShape()
                {
                    BlockName = "Subtract",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Divide",
                Shape = new BlockShape()
                {
                    BlockName = "Divide",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Modulo",
                Shape = new BlockShape()
                {
                    BlockName = "Modulo",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "MIN",
                Shape = new BlockShape()
                {
                    BlockName = "MIN",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "MAX",
                Shape = new BlockShape()
                {
                    BlockName = "MAX",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Shift Left",
                Shape = new BlockShape()
                {
                    BlockName = "Shift Left",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Shift Right",
                Shape = new BlockShape()
                {
                    BlockName = "Shift Right",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Rotate Left",
                Shape = new BlockShape()
                {
                    BlockName = "Rotate Left",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Rotate Right",
                Shape = new BlockShape()
                {
                    BlockName = "Rotate Right",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Power",
                Shape = new BlockShape()
                {
                    BlockName = "Power",
                    BlockID = (ushort)(InputBlockSelect.MathBlock1),
                },
            });

            // Math is added after Select, before Timer; gallery order is the order of these Add
            // calls.
            GalleryItems.Add(new CustomGallery()
            {
                Header = "Math",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // Timer modes TON, TOF, TP and Clock share TimerBlock1 and are matched together by
            // type.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "TON",
                Shape = new BlockShape()
                {
                    BlockName = "TON",
                    BlockID = (ushort)(InputBlockSelect.TimerBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "TOF",
                Shape = new BlockShape()
                {
                    BlockName = "TOF",
                    BlockID = (ushort)(InputBlockSelect.TimerBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "TP",
                Shape = new BlockShape()
                {
                    BlockName = "TP",
                    BlockID = (ushort)(InputBlockSelect.TimerBlock1),
                },
            });
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Clock",
                Shape = new BlockShape()
                {
                    BlockName = "Clock",
                    BlockID = (ushort)(InputBlockSelect.TimerBlock1),
                },
            });

            GalleryItems.Add(new CustomGallery()
            {
                Header = "Timer",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // Latch and Loop each have a single shape under a header of the same name.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Latch",
                Shape = new BlockShape()
                {
                    BlockName = "Latch",
                    BlockID = (ushort)(InputBlockSelect.LatchBlock1),
                },
            });

            GalleryItems.Add(new CustomGallery()
            {
                Header = "Latch",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Loop",
                Shape = new BlockShape()
                {
                    BlockName = "Loop",
                    BlockID = (ushort)(InputBlockSelect.LoopbackBlock1),
                },
            });

            GalleryItems.Add(new CustomGallery()
            {
                Header = "Loop",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // From here on the shapes go into UtilItems. SetItemVisibility hides Ramp, Scale,
            // Sequence, PID and Macro by type within this group.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Ramp",
                Shape = new BlockShape()
                {
                    BlockName = "Ramp",
                    BlockID = (ushort)(InputBlockSelect.RampBlock1),
                },
            });

            UtilItems.Add(new CustomGallery()
            {
                Header = "Ramp",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Scale",
                Shape = new BlockShape()
                {
                    BlockName = "Scale",
                    BlockID = (ushort)(InputBlockSelect.ScaleBlock1),
                },
            });

            UtilItems.Add(new CustomGallery()
            {
                Header = "Scale",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Sequence",
                Shape = new BlockShape()
                {
                    BlockName = "Sequence",
                    BlockID = (ushort)(InputBlockSelect.SequenceBlock1),
                },
            });

            UtilItems.Add(new CustomGallery()
            {
                Header = "Sequence",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // General PID and Custom PID share PIDBlock1, so they are always shown or hidden
            // together.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "General PID",
                Shape = new BlockShape()
                {
                    BlockName = "General PID",
                    BlockID = (ushort)(InputBlockSelect.PIDBlock1),
                },
            });

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Custom PID",
                Shape = new BlockShape()
                {
                    BlockName = "Custom PID",
                    BlockID = (ushort)(InputBlockSelect.PIDBlock1),
                },
            });

            UtilItems.Add(new CustomGallery()
            {
                Header = "PID",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();
            
            // The Macro gallery entry uses ConnectorBlock1. GetShape builds numbered Macro names
            // for this type from BlockNames, where the Macro name sits in the Connector row.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Macro",
                Shape = new BlockShape()
                {
                    BlockName = "Macro ",
                    BlockID = (ushort)(InputBlockSelect.ConnectorBlock1),
                },
            });

            UtilItems.Add(new CustomGallery()
            {
                Header = "Macro",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // Comment has the fixed ID 0xFF00 and a TypeKey, unlike the other utility shapes. Its
            // high byte 0xFF is past the 0x16 limit that GetShape and FindSPN check, so they
            // return null and 0 for it.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Comment",
                Shape = new BlockShape()
                {
                    BlockName = "Comment ",
                    BlockID = (ushort)(0xFF00),
                    TypeKey = "Comment",
                },
            });

            UtilItems.Add(new CustomGallery()
            {
                Header = "Comment",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // Variable, Retain and Write go into MemItems, one shape each, and are matched by type
            // in SetItemVisibility.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Variable",
                Shape = new BlockShape()
                {
                    BlockName = "Variable ",
                    BlockID = (ushort)(InputBlockSelect.VariableBlock1),
                },
            });

            MemItems.Add(new CustomGallery()
            {
                Header = "Variable",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Retain",
                Shape = new BlockShape()
                {
                    BlockName = "Retain ",
                    BlockID = (ushort)(InputBlockSelect.RetainBlock1),
                },
            });

            MemItems.Add(new CustomGallery()
            {
                Header = "Retain",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            shapes.Add(new CustomGalleryShape()
            {
                Header = "Write",
                Shape = new BlockShape()
                {
                    BlockName = "Write",
                    BlockID = (ushort)(InputBlockSelect.WriteBlock1),
                },
            });

            MemItems.Add(new CustomGallery()
            {
                Header = "Write",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // CAN shapes go into CanItems. CANopen Rx here and J1939 Rx below both use
            // CAN_RxBlock1, and both Tx shapes use CAN_TxBlock1, so the protocols are told apart
            // only by headers and names.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "CANopen Rx",
                Shape = new BlockShape()
                {
                    BlockName = "CANopen Rx",
                    BlockID = (ushort)(InputBlockSelect.CAN_RxBlock1),
                },
            });

            shapes.Add(new CustomGalleryShape()
            {
                Header = "CANopen Tx",
                Shape = new BlockShape()
                {
                    BlockName = "CANopen Tx",
                    BlockID = (ushort)(InputBlockSelect.CAN_TxBlock1),
                },
            });

            CanItems.Add(new CustomGallery()
            {
                Header = "CANopen",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            shapes.Add(new CustomGalleryShape()
            {
                Header = "J1939 Rx",
                Shape = new BlockShape()
                {
                    BlockName = "J1939 Rx",
                    BlockID = (ushort)(InputBlockSelect.CAN_RxBlock1),
                },
            });

            shapes.Add(new CustomGalleryShape()
            {
                Header = "J1939 Tx",
                Shape = new BlockShape()
                {
                    BlockName = "J1939 Tx",
                    BlockID = (ushort)(InputBlockSelect.CAN_TxBlock1),
                },
            });

            // Fault is listed under J1939 in the gallery but uses its own FaultBlock1 row in the
            // lookup arrays.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Fault",
                Shape = new BlockShape()
                {
                    BlockName = "Fault",
                    BlockID = (ushort)(InputBlockSelect.FaultBlock1),
                },
            });

            CanItems.Add(new CustomGallery()
            {
                Header = "J1939",
                Shapes = shapes,
            });

            shapes = new ObservableCollection<CustomGalleryShape>();

            // Monitor is the only CAN shape that SetItemVisibility matches by full ID. Only a call
            // carrying this shape's exact ID reaches it; calls for other Monitor instances leave
            // it as it is.
            shapes.Add(new CustomGalleryShape()
            {
                Header = "Monitor",
                Shape = new BlockShape()
                {
                    BlockName = "Monitor",
                    BlockID = (ushort)(InputBlockSelect.MonitorBlock1),
                },
            });

            CanItems.Add(new CustomGallery()
            {
                Header = "Monitoring",
                Shapes = shapes,
            });
        }

        /// <summary>
        /// Builds a single gallery shape, with its connectors, for the block defined by the sel parameter
        /// </summary>
        /// <param name="sel"></param>
        public CustomGalleryShape GetShape(Enums.InputBlockSelect sel)
        {
            // The result is null whenever the decoded type index or instance number is out of
            // range, so callers must check it before use.
            CustomGalleryShape retVal = null;

            // Decoding: Blocktype keeps the high byte and clears the low byte, BlockIndex is the
            // high byte used as a row into the lookup arrays, and BlockID is the low byte, the
            // zero-based instance. For example 0x0E03 gives Blocktype 0x0E00, BlockIndex 14 (the
            // Compare row) and BlockID 3.
            InputBlockSelect Blocktype = sel & (InputBlockSelect)0xFF00;
            int BlockIndex = (ushort)((ushort)sel >> 8) & 0xFF;
            int BlockID = (ushort)((ushort)sel & 0xFF);
            BlockShape bs = null;
            // i is the one-based number shown to the user, so low byte 3 becomes 4.
            int i = BlockID + 1;

            // 0x1600 keeps the high byte below 22, the number of entries in each lookup array, so
            // BlockIndex can index them. For example 0x1503 (index 21, Fault) passes, while any
            // value from 0x1600 up returns null.
            if ((ushort)((ushort)sel & 0xFF00) < 0x1600)
            {
                // The low byte must be below the row's MaxBlocks entry. For Compare (63), low
                // bytes 0 to 62 are accepted and 63 or more give null.
                if (BlockID < MaxBlocks[BlockIndex])
                {
                    switch(Blocktype)
                    {
                        case (InputBlockSelect.ConnectorBlock1):
                            // A macro owns twelve consecutive low-byte slots, so the slot is
                            // divided by 12 to get the macro number. Low byte 24 gives BlockID 2,
                            // i 3, BlockName Macro 3 and TypeKey Macro3; the 120 in MaxBlocks for
                            // this row allows macros 0 to 9. The shape's ID is rebuilt from
                            // Blocktype and this macro number, not from the raw slot.
                            BlockID = BlockID / 12;
                            i = BlockID + 1;
                            // The SPN assigned here is replaced in the second switch by 18001 +
                            // BlockID * 12.
                            bs = new BlockShape()
                            {
                                BlockID = (ushort)((ushort)Blocktype | BlockID),
                                TypeKey = BlockNames[BlockIndex].Replace(" ", string.Empty) + i.ToString(),
                                BlockName = BlockNames[BlockIndex] + " " + i.ToString(),
                                InBlockSelect_SPN = (Enums.SPN)(18001 + BlockID),
                            };
                            // The header has no space before the number (Macro3), unlike
                            // BlockName.
                            retVal = new CustomGalleryShape()
                            {
                                Header = BlockNames[BlockIndex] + i.ToString(),
                                Shape = bs,
                            };
                            break;

                        default:
                            // For every other type, sel already holds BlockID in its low byte, so
                            // sel | BlockID equals sel and the shape keeps the caller's exact ID.
                            // BlockName starts as the bare type name, and TypeKey adds i with
                            // spaces removed, e.g. CAN Rx low byte 2 gives CANRx3; the second
                            // switch then adds numbers and connectors per type.
                            bs = new BlockShape()
                            {
                                BlockID = (ushort)((ushort)sel | BlockID),
                                TypeKey = BlockNames[BlockIndex].Replace(" ", string.Empty) + i.ToString(),
                                BlockName = BlockNames[BlockIndex],
                            };
                            retVal = new CustomGalleryShape()
                            {
                                Header = BlockNames[BlockIndex],
                                Shape = bs,
                            };
                            break;
                    }
                }   
            }
            
            // Second pass: adds per-type names, the input-select SPN and connectors. Most SPNs
            // follow base + BlockID * stride, taken from the BlockInSelSPN and BlockNumParams
            // entries for the same row; connectors on the right edge (x 1.0) mostly carry a names
            // and those on the left (x 0.0) mostly carry A names.
            if (retVal != null)
            {
                switch (Blocktype)
                {
                    case InputBlockSelect.NotUsed:
                        // Output row: i of 6 and 7 are named Red LED and Green LED, matching IDs
                        // 0x05 and 0x06 in the constructor's LEDs gallery. Every other output
                        // becomes Output i.
                        if (i == 6)
                        {
                            retVal.Shape.BlockName = "Red LED";
                        }
                        else if (i == 7)
                        {
                            retVal.Shape.BlockName = "Green LED";
                        }
                        else
                        {
                            retVal.Shape.BlockName = BlockNames[BlockIndex] + " " + i.ToString();
                        }
                        // The stride for this row is 1, so output BlockID 4 gets
                        // OutputBlock1InputSelect + 4, and its single left connector is named from
                        // that SPN.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        RadDiagramConnector newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.FaultBlock1:
                        // Fault keeps the bare name Fault. With stride 4, Fault BlockID 2 gets
                        // FaultBlock1ENSelect + 8; it has one left connector named from that SPN
                        // and no a-named connector.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.InputBlock1:
                        // Input gets a numbered name and one a-named right connector, identical to
                        // the constructor's Input shapes. No SPN is set, matching the 0 in
                        // BlockInSelSPN for this row.
                        retVal.Shape.BlockName = BlockNames[BlockIndex] + " " + i.ToString();
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.CAN_RxBlock1:
                        // CAN Rx keeps the bare name CAN Rx and gets only an output connector; its
                        // BlockInSelSPN entry is 0, so no SPN is set.
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.ScaleBlock1:
                        // Scale uses stride 14, so BlockID 1 gets ScaleBlock1Select + 14. It has
                        // one output on the right and one input on the left named from that SPN,
                        // the two connectors listed for Scale in BlockNumConnectors.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.MonitorBlock1:
                        // Monitor has no output connector. Its one left input uses stride 2, so
                        // Monitor 3 (BlockID 2) gets Monitor1InputSelect + 4.
                        retVal.Shape.BlockName = BlockNames[BlockIndex] + " " + i.ToString();
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.SequenceBlock1:
                        // Sequence repeats the Scale layout with its own base SPN and stride 14.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.RampBlock1:
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        // Ramp's output sits lower on the right (y 0.75). Its two inputs are named
                        // from fixed bases with stride 5, not from the SPN set just above: BlockID
                        // 3 gives A6017 at y 0.5 and A6016 at y 0.75.
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.75), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.50), Name = "A" + Convert.ToString((uint)(6002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.75), Name = "A" + Convert.ToString((uint)(6001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.WriteBlock1:
                        // Write has no output connector. With stride 4, BlockID 2 gives A7010 at y
                        // 0.5 and A7009 at y 0.75.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.50), Name = "A" + Convert.ToString((uint)(7002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.75), Name = "A" + Convert.ToString((uint)(7001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.VariableBlock1:
                    case InputBlockSelect.RetainBlock1:
                        // Variable and Retain share one layout: a numbered name, one output, and
                        // no SPN, since both rows hold 0 in BlockInSelSPN.
                        retVal.Shape.BlockName = BlockNames[BlockIndex] + " " + i.ToString();
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.PIDBlock1:
                        // PID has one output at y 0.70 and three inputs with stride 11. BlockID 1
                        // gives A9014 at y 0.3, A9012 at y 0.7 and A9013 at y 0.9, so top to
                        // bottom the left names are not in numeric order.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.70), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.3), Name = "A" + Convert.ToString((uint)(9003 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.7), Name = "A" + Convert.ToString((uint)(9001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.9), Name = "A" + Convert.ToString((uint)(9002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.CAN_TxBlock1:
                        // CAN Tx has only one left input, with stride 7, so BlockID 5 gets
                        // CAN_TxBlock1InSelect + 35.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.FeedbackBlock1:
                        // Feedback i of 5 to 9 (low bytes 4 to 8) get the same fixed names as the
                        // constructor's Internal gallery, and i of 1 to 4 become Feedback i. There
                        // is one output on the right and no SPN; both the SPN entry and the stride
                        // for Feedback are 0.
                        if (i == 5)
                        {
                            retVal.Shape.BlockName = "Power Supply";
                        }
                        else if (i == 6)
                        {
                            retVal.Shape.BlockName = "Ambient Temp";
                        }
                        else if (i == 7)
                        {
                            retVal.Shape.BlockName = "J1939 Timeout";
                        }
                        else if (i == 8)
                        {
                            retVal.Shape.BlockName = "CANopen Timeout";
                        }
                        else if (i == 9)
                        {
                            retVal.Shape.BlockName = "System Faults";
                        }
                        else
                        {
                            retVal.Shape.BlockName = BlockNames[BlockIndex] + " " + i.ToString();
                        }
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.LatchBlock1:
                        // Latch uses stride 3: BlockID 4 gives A11014 at y 0.5 and A11013 at y
                        // 0.75, with the output on the right at y 0.75.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.75), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.5), Name = "A" + Convert.ToString((uint)(11002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.75), Name = "A" + Convert.ToString((uint)(11001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.LoopbackBlock1:
                        // Loop reverses the usual sides: the A connector named from its SPN is on
                        // the right edge, and the a connector named from its ID is on the left.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.CompareBlock1:
                        // Compare uses stride 4: BlockID 3 gives A13013 at y 0.5 and A13014 at y
                        // 0.75, plus the output on the right at y 0.75.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.75), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.5), Name = "A" + Convert.ToString((uint)(13001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.75), Name = "A" + Convert.ToString((uint)(13002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.BooleanBlock1:
                        // Boolean uses the Compare layout with bases 14001 and 14002; BlockID 0
                        // gives A14001 and A14002.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.75), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.5), Name = "A" + Convert.ToString((uint)(14001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.75), Name = "A" + Convert.ToString((uint)(14002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.SelectBlock1:
                        // Select uses stride 4 and three inputs: BlockID 2 gives A15009, A15010
                        // and A15011 from top to bottom, with the output at y 0.70.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.70), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.3), Name = "A" + Convert.ToString((uint)(15001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.7), Name = "A" + Convert.ToString((uint)(15002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.9), Name = "A" + Convert.ToString((uint)(15003 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.TimerBlock1:
                        // Timer has an output on the right and one input on the left named from
                        // its SPN, with stride 5.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.625), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.625), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.MathBlock1:
                        // Math uses stride 5: BlockID 2 gives A17011 at y 0.5 and A17012 at y
                        // 0.75.
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + (uint)(BlockID * BlockNumParams[BlockIndex]));
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.75), Name = "a" + Convert.ToString((uint)retVal.Shape.BlockID) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.5), Name = "A" + Convert.ToString((uint)(17001 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.75), Name = "A" + Convert.ToString((uint)(17002 + BlockID * BlockNumParams[BlockIndex])) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        break;

                    case InputBlockSelect.ConnectorBlock1:
                        //Reuseing the InBlockSelect_SPN member here for the base output select SPN
                        retVal.Shape.InBlockSelect_SPN = (Enums.SPN)(18001 + BlockID * 12);

                        // Six outputs run down the right edge from y 0.2 to 0.95 in steps of 0.15,
                        // named a plus 4864 (0x1300) + BlockID * 12 + 6 through 11. Macro BlockID
                        // 2 gives a4894 to a4899.
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.2), Name = "a" + Convert.ToString(4864 + BlockID * 12 + 6) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.35), Name = "a" + Convert.ToString(4864 + BlockID * 12 + 7) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.5), Name = "a" + Convert.ToString(4864 + BlockID * 12 + 8) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.65), Name = "a" + Convert.ToString(4864 + BlockID * 12 + 9) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.8), Name = "a" + Convert.ToString(4864 + BlockID * 12 + 10) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(1.0, 0.95), Name = "a" + Convert.ToString(4864 + BlockID * 12 + 11) };
                        retVal.Shape.Connectors.Add(newLink_Output);

                        // Six inputs sit on the left at the same heights, named from the base SPN
                        // set above plus 0 to 5; BlockID 2 gives A18025 to A18030. Inputs take
                        // offsets 0 to 5 and outputs offsets 6 to 11 of each macro's twelve.
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.2), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.35), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN + 1) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.5), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN + 2) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.65), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN + 3) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.8), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN + 4) };
                        retVal.Shape.Connectors.Add(newLink_Output);
                        newLink_Output = new RadDiagramConnector() { Offset = new Point(0.0, 0.95), Name = "A" + Convert.ToString((uint)retVal.Shape.InBlockSelect_SPN + 5) };
                        retVal.Shape.Connectors.Add(newLink_Output);

                        break;
                }

            }

            // Either a fully built shape with its connectors, or null when the range checks
            // failed.
            return retVal;
        } //End GetShape()


        /// <summary>
        /// Find the correct Block to CAN Rx down-select SPN needed to make connection on a drop
        /// </summary>
        /// <param name="sel"></param>
        /// <returns></returns>
        public Enums.SPN FindSPN(Enums.InputBlockSelect sel)
        {
            // 0 is the not-found result. It is returned for a high byte of 0x16 or more, a low
            // byte at or past MaxBlocks, or a row whose BlockInSelSPN entry is 0 (Input, CAN Rx,
            // Variable, Feedback, Retain).
            Enums.SPN retVal = 0;
            // Same high-byte and low-byte decoding as GetShape, with the same two range checks.
            int BlockIndex = (ushort)((ushort)sel >> 8) & 0xFF;
            int BlockID = (ushort)((ushort)sel & 0xFF);

            if (((ushort)((ushort)sel & 0xFF00) < 0x1600))
            {
                if (BlockID < MaxBlocks[BlockIndex])
                {
                    if (BlockInSelSPN[BlockIndex] != 0)
                    {
                        // The result is base + low byte * stride, the formula GetShape's second
                        // switch uses for most types: Sequence low byte 2 with stride 14 gives
                        // SequenceBlock1InputSelect + 28. For the macro row the raw low byte is
                        // used with stride 1, without the division by 12 that GetShape applies.
                        retVal = (Enums.SPN)((uint)BlockInSelSPN[BlockIndex] + BlockID * BlockNumParams[BlockIndex]);
                    }
                }
            }

            // Always returns, never throws for an out-of-range value; callers must treat 0 as no
            // SPN.
            return retVal;
        }//End FindSPN()


        /// <summary>
        /// This function sets the visibility of the block item defined by the sel parameter to the setting defined by the vis parameter
        /// </summary>
        /// <param name="sel"></param>
        /// <param name="vis"></param>
        public void SetItemVisibility(Enums.InputBlockSelect sel, Visibility vis)
        {
            int BlockID = (ushort)((ushort)sel & 0xFF);
            // Blocktype is the high byte with a zero low byte. No range check is needed here,
            // because values are only compared with shape IDs and never used as array indexes.
            Enums.InputBlockSelect Blocktype = (Enums.InputBlockSelect)((ushort)((ushort)sel & 0xFF00));

            // Hardware types are matched against the full 16-bit ID, so only the one shape with
            // that exact instance changes; InputBlock1 | 2 hides Input 3 and leaves the other
            // inputs alone.
            if ((Blocktype == Enums.InputBlockSelect.InputBlock1) || (Blocktype == Enums.InputBlockSelect.NotUsed) || (Blocktype == Enums.InputBlockSelect.FeedbackBlock1))
            {
                foreach (CustomGallery blockCollection in HWItems)
                {
                    foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                    {
                        if ((ushort)(sel) == blockType.Shape.BlockID)
                        {
                            blockType.Shape.Visibility = vis;
                        }
                    }
                }
            }

            // Utility types are matched on the high byte only (shape ID & 0xFF00), so any instance
            // number changes every shape of that type; a PID value hides both General PID and
            // Custom PID.
            if ((Blocktype == Enums.InputBlockSelect.RampBlock1) || (Blocktype == Enums.InputBlockSelect.ScaleBlock1) || (Blocktype == Enums.InputBlockSelect.PIDBlock1) || (Blocktype == Enums.InputBlockSelect.SequenceBlock1) || (Blocktype == Enums.InputBlockSelect.ConnectorBlock1))
            {
                foreach (CustomGallery blockCollection in UtilItems)
                {
                    foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                    {
                        if (((ushort)(Blocktype)) == (blockType.Shape.BlockID & 0xFF00))
                        {
                            blockType.Shape.Visibility = vis;
                        }
                    }
                }
            }
            else if ((Blocktype == Enums.InputBlockSelect.CAN_RxBlock1) || (Blocktype == Enums.InputBlockSelect.CAN_TxBlock1) || (Blocktype == Enums.InputBlockSelect.FaultBlock1) || (Blocktype == Enums.InputBlockSelect.MonitorBlock1))
            {
                // Monitor is matched by full ID, like hardware, while CAN Rx, CAN Tx and Fault are
                // matched by type, which reaches the CANopen and J1939 copies of Rx and Tx
                // together.
                if (Blocktype == Enums.InputBlockSelect.MonitorBlock1)
                {
                    foreach (CustomGallery blockCollection in CanItems)
                    {
                        foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                        {
                            if ((ushort)(sel) == blockType.Shape.BlockID)
                            {
                                blockType.Shape.Visibility = vis;
                            }
                        }
                    }
                }
                else
                {
                    foreach (CustomGallery blockCollection in CanItems)
                    {
                        foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                        {
                            if (((ushort)(Blocktype)) == (blockType.Shape.BlockID & 0xFF00))
                            {
                                blockType.Shape.Visibility = vis;
                            }
                        }
                    }
                }
            }
            else if ((Blocktype == Enums.InputBlockSelect.RetainBlock1) || (Blocktype == Enums.InputBlockSelect.WriteBlock1) || (Blocktype == Enums.InputBlockSelect.VariableBlock1))
            {
                // Memory types are matched by type within MemItems.
                foreach (CustomGallery blockCollection in MemItems)
                {
                    foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                    {
                        if (((ushort)(Blocktype)) == (blockType.Shape.BlockID & 0xFF00))
                        {
                            blockType.Shape.Visibility = vis;
                        }
                    }
                }
            }
            else
            {
                // Every other type lands here, including the Input, output and Feedback types
                // already handled by the separate if at the top, because that if is not part of
                // this else-if chain. Shapes in GalleryItems are matched by high byte, so one call
                // affects every operator of a logic type.
                foreach (CustomGallery blockCollection in GalleryItems)
                {
                    foreach (CustomGalleryShape blockType in blockCollection.Shapes)
                    {
                        if (((ushort)(Blocktype)) == (blockType.Shape.BlockID & 0xFF00))
                        {
                            blockType.Shape.Visibility = vis;
                        }
                    }
                }
            }
        }


        #region
        /// <summary>
        /// This array is used to identify which members of the InputBlockSelect enum are available as block types, and the number of blocks supported for each
        /// The array is populated in order of appearance in the enum
        /// </summary>
        public readonly uint[] MaxBlocks = new uint[]{ 7,  //Output
                                      6,                        //Input
                                      10,                        //CAN_Rx
                                      18,                        //Scale
                                      20,                        //Monitor
                                      18,                        //Sequence
                                      51,                        //Ramp
                                      63,                        //Write
                                      127,                        //Variable
                                      23,                        //PID
                                      36,                        //CanTx
                                      9,                        //Feedback
                                      85,                       //Latch
                                      127,                       //Loop
                                      63,                       //Compare
                                      63,                       //Boolean
                                      63,                       //Select
                                      51,                       //Timer
                                      51,                       //Math
                                      120,                      //Connector
                                      127,                      //Retain
                                      63 };                     //Fault

        /// <summary>
        /// This array, ordered the same as the one above, supplies how many exportable / memory-consuming parameters each instantiation of the block has.  This is used to calculate the memory usage of the
        /// entire block.
        /// </summary>
        public readonly uint[] BlockNumParams = new uint[]{  1,     //Output
                                                            2,      //Input
                                                            6,      //CAN_Rx
                                                            14,     //Scale
                                                            2,      //Monitor
                                                            14,     //Sequence
                                                            5,      //Ramp
                                                            4,      //Write
                                                            2,      //Variable
                                                            11,     //PID
                                                            7,      //CanTx
                                                            0,      //Feedback
                                                            3,      //Latch
                                                            2,      //Loop
                                                            4,      //Compare
                                                            4,      //Boolean
                                                            4,      //Select
                                                            5,      //Timer
                                                            5,      //Math
                                                            1,      //Connector
                                                            2,      //Retain
                                                            4 };    //Fault

        /// <summary>
        /// This array, ordered the same as the one above, supplies how many connector input points each instantiation of the block supports.  This is used to calculate the screen real estate the block
        /// consumes within its block shape.
        /// </summary>
        public readonly uint[] BlockNumConnectors = new uint[]{  1,     //Output
                                                            1,      //Input
                                                            1,      //CAN_Rx
                                                            2,      //Scale
                                                            1,      //Monitor
                                                            2,      //Sequence
                                                            3,      //Ramp
                                                            2,      //Write
                                                            1,      //Variable
                                                            4,      //PID
                                                            1,      //CanTx
                                                            1,      //Feedback
                                                            3,      //Latch
                                                            2,      //Loop
                                                            3,      //Compare
                                                            3,      //Boolean
                                                            4,      //Select
                                                            2,      //Timer
                                                            3,      //Math
                                                            2,      //Connector
                                                            2,      //Retain
                                                            1 };    //Fault

        /// <summary>
        /// This array serves as an index to match the BlockIndex used by the UI to active inputSelect SPNs
        /// </summary>
        public readonly Enums.SPN[] BlockInSelSPN = new Enums.SPN[]{
            Enums.SPN.OutputBlock1InputSelect,          //Output
            0,                                          //Input - No Input SPNs
            0,                                          //CAN_Rx - No Input SPNs
            Enums.SPN.ScaleBlock1Select,                //Scale
            Enums.SPN.Monitor1InputSelect,              //Monitor
            Enums.SPN.SequenceBlock1InputSelect,        //Sequence
            Enums.SPN.RampBlock1InputSelect,            //Ramp
            Enums.SPN.WriteBlock1_InputSelect,          //Write
            0,                                          //Variable - No Input SPNs
            Enums.SPN.PIDBlock1_SetPoint_In,            //PID
            Enums.SPN.CAN_TxBlock1InSelect,             //CanTx
            0,                                          //Feedback - No Input SPNs
            Enums.SPN.Latch1InSelect,                   //Latch
            Enums.SPN.LoopbackBlock1InSelect,           //Loop
            Enums.SPN.CompareBlock1In1Select,           //Compare
            Enums.SPN.BooleanBlock1In1Select,           //Boolean
            Enums.SPN.SelectBlock1BoolInSelect,         //Select
            Enums.SPN.TimerBlock1InSelect,              //Timer
            Enums.SPN.MathBlock1Input1Select,           //Math
            Enums.SPN.ConnectorBlock1Input1Select,      //Connector
            0,                                          //Retain - No Input SPNs
            Enums.SPN.FaultBlock1ENSelect };            //Fault

        /// <summary>
        /// This array matches the displayed Block type name
        /// </summary>
        public readonly string[] BlockNames = new string[]{
            "Output",                                   //Output     
            "Input",                                    //Input       
            "CAN Rx",                                   //CAN_Rx     
            "Scale",                                    //Scale       
            "Monitor",                                  //Monitor     
            "Sequence",                                 //Sequence     
            "Ramp",                                     //Ramp          
            "Write",                                    //Write     
            "Variable",                                 //Variable         
            "PID",                                      //PID
            "CAN Tx",                                   //CanTx           
            "Feedback",                                 //Feedback             
            "Latch",                                    //Latch     
            "Loop",                                     //Loop
            "Compare",                                  //Compare       
            "Boolean",                                  //Boolean             
            "Select",                                   //Select           
            "Timer",                                    //Timer           
            "Math",                                     //Math              
            "Macro",                                    //Macro             
            "Retain",                                   //Retain           
            "Fault" };                                  //Fault

        #endregion
    }
}
