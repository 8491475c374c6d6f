/*
 * Builds a fixed catalogue of block shapes, grouped into named galleries, and spreads it across
 * four lists: general logic and math, utility, memory, and CAN. The constructor fills all four
 * lists, and the Get methods hand out those same collection instances rather than copies.
 * SetItemVisibility takes a block selector, masks it to its high byte, picks one list from that
 * value, and shows or hides every shape whose BlockID has the same high byte. RestoreAllItems
 * undoes this by making every shape in all four lists visible again and clearing its CustomText.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    public class MacroCustomGalleryCollection
    {
        /// <summary>
        /// The four lists below are created only in the constructor. Because the Get methods return
        /// these same instances, anything a caller adds or removes through them is also seen by
        /// RestoreAllItems and SetItemVisibility.
        /// </summary>
        private ObservableCollection<CustomGallery> GalleryItems { get; set; }
        private ObservableCollection<CustomGallery> UtilItems { get; set; }
        private ObservableCollection<CustomGallery> MemItems { get; set; }
        private ObservableCollection<CustomGallery> CanItems { get; set; }

        /// <summary>
        /// Returns the live general list, which holds the Compare, Boolean, Select, Math, Timer,
        /// Latch and Loop galleries.
        /// </summary>
        public ObservableCollection<CustomGallery> GetGalleryItems()
        {
            return this.GalleryItems;
        }
        /// <summary>
        /// Returns the live utility list, which holds the Ramp, Scale, Sequence, PID and Comment
        /// galleries.
        /// </summary>
        public ObservableCollection<CustomGallery> GetUtilityItems()
        {
            return this.UtilItems;
        }
        /// <summary>
        /// Returns the live CAN list, which holds the CANopen, J1939 and Monitoring galleries.
        /// </summary>
        public ObservableCollection<CustomGallery> GetCanItems()
        {
            return this.CanItems;
        }
        /// <summary>
        /// Returns the live memory list, which holds the Variable, Retain and Write galleries.
        /// </summary>
        public ObservableCollection<CustomGallery> GetMemoryItems()
        {
            return this.MemItems;
        }
        /// <summary>
        /// Puts every shape back to its default state by making it visible and setting CustomText
        /// to an empty string. This undoes any earlier SetItemVisibility calls, whichever list they
        /// touched. Each entry must have a non-null Shape, or the loop throws; the constructor sets
        /// a Shape on every entry it builds.
        /// </summary>
        public void RestoreAllItems()
        {
            // Nested loops reach every shape in every gallery. The same reset is repeated for the
            // utility, CAN and memory lists below, so a new list would need its own loop here.
            foreach (CustomGallery gallery in this.GalleryItems)
            {
                foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                {
                    (galleryShape.Shape).Visibility = Visibility.Visible;
                    (galleryShape.Shape).CustomText = "";
                }
            }
            foreach (CustomGallery gallery in this.UtilItems)
            {
                foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                {
                    (galleryShape.Shape).Visibility = Visibility.Visible;
                    (galleryShape.Shape).CustomText = "";
                }
            }
            foreach (CustomGallery gallery in this.CanItems)
            {
                foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                {
                    (galleryShape.Shape).Visibility = Visibility.Visible;
                    (galleryShape.Shape).CustomText = "";
                }
            }
            foreach (CustomGallery gallery in this.MemItems)
            {
                foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                {
                    (galleryShape.Shape).Visibility = Visibility.Visible;
                    (galleryShape.Shape).CustomText = "";
                }
            }

        }
        /// <summary>
        /// Sets vis on each shape that belongs to the block kind in sel. Which list is searched
        /// depends on that kind; shapes in the other lists are left alone. A kind that matches no
        /// shape's BlockID changes nothing.
        /// </summary>
        public void SetItemVisibility(InputBlockSelect sel, Visibility vis)
        {
            uint table = ((uint)sel) & 0x00FF;
            // Keeps only bits 8 to 15 of the selector. For example, 0x1203 masks to 0x1200, the
            // BlockID given to all twelve Math shapes. Shapes are compared on this high byte only,
            // so their BlockIDs carry a zero low byte.
            InputBlockSelect name = ((InputBlockSelect)((uint)(sel)& 0xFF00));

            // The case labels are compared with the masked value, so a label can only match when
            // its own low byte is zero.
            switch(name) 
            {
                case InputBlockSelect.RampBlock1:
                case InputBlockSelect.ScaleBlock1:
                case InputBlockSelect.SequenceBlock1:
                case InputBlockSelect.PIDBlock1:
                    // Every utility shape whose BlockID high byte equals the kind is changed. Both
                    // PID shapes share 0x0900, so they always show or hide together.
                    foreach (CustomGallery gallery in this.UtilItems)
                    {
                        foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                        {
                            if ((uint)name == (galleryShape.Shape.BlockID & 0xFF00))
                                (galleryShape.Shape).Visibility = vis;
                        }
                    }

                    break;
                case InputBlockSelect.CAN_RxBlock1:
                case InputBlockSelect.CAN_TxBlock1:
                case InputBlockSelect.FaultBlock1:
                case InputBlockSelect.MonitorBlock1:
               
                    // Monitor is the one kind compared on the full, unmasked selector. With the
                    // Monitor shape built as 0x0400, only a selector of exactly 0x0400 changes it;
                    // a nonzero low byte leaves it untouched.
                    if (name == InputBlockSelect.MonitorBlock1)
                    {
                        foreach (CustomGallery gallery in this.CanItems)
                        {
                            foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                            {
                                if ((uint)sel == galleryShape.Shape.BlockID)
                                    (galleryShape.Shape).Visibility = vis;
                            }
                        }
                    }
                    else
                    {
                        // The other CAN kinds match on the high byte alone. The CANopen and J1939
                        // Rx shapes share 0x0200, and the two Tx shapes share 0x0A00, so one call
                        // changes the shape in both protocol groups at once.
                        foreach (CustomGallery gallery in this.CanItems)
                        {
                            foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                            {
                                if ((uint)name == (galleryShape.Shape.BlockID & 0xFF00))
                                    (galleryShape.Shape).Visibility = vis;
                            }
                        }
                    }

                    break;
                case InputBlockSelect.VariableBlock1:
                case InputBlockSelect.RetainBlock1:
                case InputBlockSelect.WriteBlock1:
                    // Memory kinds search only the memory list. Each of its three shapes has its
                    // own high byte, so one call changes a single shape.
                    foreach (CustomGallery gallery in this.MemItems)
                    {
                        foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                        {
                            if ((uint)name == (galleryShape.Shape.BlockID & 0xFF00))
                                (galleryShape.Shape).Visibility = vis;
                        }
                    }

                    break;


                // Any kind without a case of its own falls back to the general list. Whole groups
                // there share one ID; for example, all six Compare shapes use 0x0E00 and change
                // together.
                default:
                    foreach (CustomGallery gallery in this.GalleryItems)
                    {
                        foreach (CustomGalleryShape galleryShape in gallery.Shapes)
                        {
                            if ((uint)name == (galleryShape.Shape.BlockID & 0xFF00))
                                (galleryShape.Shape).Visibility = vis;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Builds the whole catalogue once. Each gallery gets its BlockID and display names here,
        /// and SetItemVisibility later depends on those IDs to find shapes.
        /// </summary>
        public MacroCustomGalleryCollection()
        {
            this.GalleryItems = new ObservableCollection<CustomGallery>();
            this.UtilItems = new ObservableCollection<CustomGallery>();
            this.MemItems = new ObservableCollection<CustomGallery>();
            this.CanItems = new ObservableCollection<CustomGallery>();

            ObservableCollection<CustomGalleryShape> shapes = new System.Collections.ObjectModel.ObservableCollection<CustomGalleryShape>();
            shapes = new ObservableCollection<CustomGalleryShape>();

            // Every Compare shape carries the same BlockID, so SetItemVisibility treats the group
            // as one unit.
            shapes.Add(new CustomGalleryShape() { Header = "NE", Shape = new BlockShape() { BlockName = "NE", BlockID = 0x0E00 } });
            shapes.Add(new CustomGalleryShape() { Header = "EQ", Shape = new BlockShape() { BlockName = "EQ", BlockID = 0x0E00 } });
            shapes.Add(new CustomGalleryShape() { Header = "GT", Shape = new BlockShape() { BlockName = "GT", BlockID = 0x0E00 } });
            shapes.Add(new CustomGalleryShape() { Header = "LT ", Shape = new BlockShape() { BlockName = "LT", BlockID = 0x0E00 } });
            shapes.Add(new CustomGalleryShape() { Header = "GE", Shape = new BlockShape() { BlockName = "GE", BlockID = 0x0E00 } });
            shapes.Add(new CustomGalleryShape() { Header = "LE", Shape = new BlockShape() { BlockName = "LE", BlockID = 0x0E00 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Compare", Shapes = shapes });

            // A new collection is created before each gallery is filled. The gallery keeps a
            // reference to the collection it was given, so reusing the old one would also add
            // these shapes to the Compare gallery.
            shapes = new ObservableCollection<CustomGalleryShape>();
            // All Boolean and bitwise shapes share 0x0F00, so they are shown or hidden as one
            // group.
            shapes.Add(new CustomGalleryShape() { Header = "AND", Shape = new BlockShape() { BlockName = "AND", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "OR", Shape = new BlockShape() { BlockName = "OR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "XOR", Shape = new BlockShape() { BlockName = "XOR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "NAND", Shape = new BlockShape() { BlockName = "NAND", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "NOR", Shape = new BlockShape() { BlockName = "NOR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "XNOR", Shape = new BlockShape() { BlockName = "XNOR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "NOT", Shape = new BlockShape() { BlockName = "NOT", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit AND", Shape = new BlockShape() { BlockName = "Bit AND", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit OR", Shape = new BlockShape() { BlockName = "Bit OR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit XOR", Shape = new BlockShape() { BlockName = "Bit XOR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit NAND", Shape = new BlockShape() { BlockName = "Bit NAND", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit NOR", Shape = new BlockShape() { BlockName = "Bit NOR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit XNOR", Shape = new BlockShape() { BlockName = "Bit XNOR", BlockID = 0x0F00 } });
            shapes.Add(new CustomGalleryShape() { Header = "Bit NOT", Shape = new BlockShape() { BlockName = "Bit NOT", BlockID = 0x0F00 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Boolean", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            // Select is a single shape in its own gallery, with 0x1000.
            shapes.Add(new CustomGalleryShape() { Header = "Select", Shape = new BlockShape() { BlockName = "Select", BlockID = 0x1000 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Select", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            // All Math shapes share 0x1200. The Timer group below uses the lower value 0x1100, so
            // the IDs do not follow the order in which galleries are added.
            shapes.Add(new CustomGalleryShape() { Header = "Add", Shape = new BlockShape() { BlockName = "Add", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Multiply", Shape = new BlockShape() { BlockName = "Multiply", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Subtract", Shape = new BlockShape() { BlockName = "Subtract", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Divide", Shape = new BlockShape() { BlockName = "Divide", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Modulo", Shape = new BlockShape() { BlockName = "Modulo", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "MIN", Shape = new BlockShape() { BlockName = "MIN", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "MAX", Shape = new BlockShape() { BlockName = "MAX", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Shift Left", Shape = new BlockShape() { BlockName = "Shift Left", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Shift Right", Shape = new BlockShape() { BlockName = "Shift Right", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Rotate Left", Shape = new BlockShape() { BlockName = "Rotate Left", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Rotate Right", Shape = new BlockShape() { BlockName = "Rotate Right", BlockID = 0x1200 } });
            shapes.Add(new CustomGalleryShape() { Header = "Power", Shape = new BlockShape() { BlockName = "Power", BlockID = 0x1200 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Math", Shapes = shapes });


             shapes = new ObservableCollection<CustomGalleryShape>();
            // The four Timer shapes share 0x1100.
            shapes.Add(new CustomGalleryShape() { Header = "TON", Shape = new BlockShape() { BlockName = "TON", BlockID = 0x1100 } });
            shapes.Add(new CustomGalleryShape() { Header = "TOF", Shape = new BlockShape() { BlockName = "TOF", BlockID = 0x1100 } });
            shapes.Add(new CustomGalleryShape() { Header = "TP", Shape = new BlockShape() { BlockName = "TP", BlockID = 0x1100 } });
            shapes.Add(new CustomGalleryShape() { Header = "Clock", Shape = new BlockShape() { BlockName = "Clock", BlockID = 0x1100 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Timer", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            // Latch (0x0C00) and Loop (0x0D00) each get a one-shape gallery of their own.
            shapes.Add(new CustomGalleryShape() { Header = "Latch", Shape = new BlockShape() { BlockName = "Latch", BlockID = 0x0C00 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Latch", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            shapes.Add(new CustomGalleryShape() { Header = "Loop", Shape = new BlockShape() { BlockName = "Loop", BlockID = 0x0D00 } });
            this.GalleryItems.Add(new CustomGallery() { Header = "Loop", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            // The utility galleries start here. Each block kind has its own high byte: Ramp
            // 0x0600, Scale 0x0300, Sequence 0x0500 and PID 0x0900.
            shapes.Add(new CustomGalleryShape() { Header = "Ramp", Shape = new BlockShape() { BlockName = "Ramp", BlockID = 0x0600 } });
            this.UtilItems.Add(new CustomGallery() { Header = "Ramp", Shapes = shapes });



            shapes = new ObservableCollection<CustomGalleryShape>();
            shapes.Add(new CustomGalleryShape() { Header = "Scale", Shape = new BlockShape() { BlockName = "Scale", BlockID = 0x0300 } });
            this.UtilItems.Add(new CustomGallery() { Header = "Scale", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            shapes.Add(new CustomGalleryShape() { Header = "Sequence", Shape = new BlockShape() { BlockName = "Sequence", BlockID = 0x0500 } });
            this.UtilItems.Add(new CustomGallery() { Header = "Sequence", Shapes = shapes }); 

            shapes = new ObservableCollection<CustomGalleryShape>();
            // The two PID variants share 0x0900 and sit in one gallery.
            shapes.Add(new CustomGalleryShape() { Header = "General PID", Shape = new BlockShape() { BlockName = "General PID", BlockID = 0x0900 } });
            shapes.Add(new CustomGalleryShape() { Header = "Custom PID", Shape = new BlockShape() { BlockName = "Custom PID", BlockID = 0x0900 } });
            this.UtilItems.Add(new CustomGallery() { Header = "PID", Shapes = shapes });            


            shapes = new ObservableCollection<CustomGalleryShape>();
            // Only this shape sets TypeKey. Its BlockID is 0xFF00, a value that no
            // SetItemVisibility case searches the utility list for.
            shapes.Add(new CustomGalleryShape() { Header = "Comment", Shape = new BlockShape() { BlockName = "Comment ", BlockID = 0xFF00, TypeKey = "Comment" } });
            this.UtilItems.Add(new CustomGallery() { Header = "Comment", Shapes = shapes });


            shapes = new ObservableCollection<CustomGalleryShape>();
            // The memory galleries are Variable 0x0800, Retain 0x1400 and Write 0x0700, one shape
            // each.
            shapes.Add(new CustomGalleryShape() { Header = "Variable", Shape = new BlockShape() { BlockName = "Variable ", BlockID = 0x0800 } });
            this.MemItems.Add(new CustomGallery() { Header = "Variable", Shapes = shapes });

            shapes = new ObservableCollection<CustomGalleryShape>();
            shapes.Add(new CustomGalleryShape() { Header = "Retain", Shape = new BlockShape() { BlockName = "Retain ", BlockID = 0x1400 } });
            this.MemItems.Add(new CustomGallery() { Header = "Retain", Shapes = shapes });

            shapes = new ObservableCollection<CustomGalleryShape>();
            shapes.Add(new CustomGalleryShape() { Header = "Write", Shape = new BlockShape() { BlockName = "Write", BlockID = 0x0700 } });
            this.MemItems.Add(new CustomGallery() { Header = "Write", Shapes = shapes });

            shapes = new ObservableCollection<CustomGalleryShape>();
            // The CANopen Rx and Tx shapes reuse the same IDs as the J1939 pair below, 0x0200 and
            // 0x0A00.
            shapes.Add(new CustomGalleryShape() { Header = "CANopen Rx", Shape = new BlockShape() { BlockName = "CANopen Rx", BlockID = 0x0200 } });
            shapes.Add(new CustomGalleryShape() { Header = "CANopen Tx", Shape = new BlockShape() { BlockName = "CANopen Tx", BlockID = 0x0A00 } });
            this.CanItems.Add(new CustomGallery() { Header = "CANopen", Shapes = shapes });

            shapes = new ObservableCollection<CustomGalleryShape>();
            shapes.Add(new CustomGalleryShape() { Header = "J1939 Rx", Shape = new BlockShape() { BlockName = "J1939 Rx", BlockID = 0x0200 } });
            shapes.Add(new CustomGalleryShape() { Header = "J1939 Tx", Shape = new BlockShape() { BlockName = "J1939 Tx", BlockID = 0x0A00 } });
            // Fault (0x1500) sits in the J1939 gallery, but it shares its switch case with the CAN
            // Rx and Tx kinds, which search this same CAN list.
            shapes.Add(new CustomGalleryShape() { Header = "Fault", Shape = new BlockShape() { BlockName = "Fault", BlockID = 0x1500 } });
            this.CanItems.Add(new CustomGallery() { Header = "J1939", Shapes = shapes });

          

            shapes = new ObservableCollection<CustomGalleryShape>();
            // Monitor (0x0400) gets its own gallery, and SetItemVisibility matches it by its exact
            // BlockID.
            shapes.Add(new CustomGalleryShape() { Header = "Monitor", Shape = new BlockShape() { BlockName = "Monitor", BlockID = 0x0400 } });
            this.CanItems.Add(new CustomGallery() { Header = "Monitoring", Shapes = shapes });
        }
        
    }
}
