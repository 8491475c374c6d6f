/*
 * The part of the diagram view model that holds its state: the block galleries the palettes show,
 * the free-block table that hands out block instances, the memory figures behind the memory bar,
 * the layout state DrawDiagram and loadBlock use, the link setter selectInput and the flags of the
 * block settings pane.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Telerik.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel
    {
        private readonly FreeBlockTable _blockTable;

        public RadDiagramViewModel()
        {
            HardwareItems = ToolboxGallery.GetHWItems();
            GalleryItems = ToolboxGallery.GetGalleryItems();
            UtilityItems = ToolboxGallery.GetUtilityItems();
            MemoryItems = ToolboxGallery.GetMemoryItems();
            CanItems = ToolboxGallery.GetCanItems();
            M1GalleryItems = M1ToolboxGallery.GetGalleryItems();
            M1UtilityItems = M1ToolboxGallery.GetUtilityItems();
            M1MemoryItems = M1ToolboxGallery.GetMemoryItems();
            M1CanItems = M1ToolboxGallery.GetCanItems();
            M2GalleryItems = M2ToolboxGallery.GetGalleryItems();
            M2UtilityItems = M2ToolboxGallery.GetUtilityItems();
            M2MemoryItems = M2ToolboxGallery.GetMemoryItems();
            M2CanItems = M2ToolboxGallery.GetCanItems();
            M3GalleryItems = M3ToolboxGallery.GetGalleryItems();
            M3UtilityItems = M3ToolboxGallery.GetUtilityItems();
            M3MemoryItems = M3ToolboxGallery.GetMemoryItems();
            M3CanItems = M3ToolboxGallery.GetCanItems();
            M4GalleryItems = M4ToolboxGallery.GetGalleryItems();
            M4UtilityItems = M4ToolboxGallery.GetUtilityItems();
            M4MemoryItems = M4ToolboxGallery.GetMemoryItems();
            M4CanItems = M4ToolboxGallery.GetCanItems();
            M5GalleryItems = M5ToolboxGallery.GetGalleryItems();
            M5UtilityItems = M5ToolboxGallery.GetUtilityItems();
            M5MemoryItems = M5ToolboxGallery.GetMemoryItems();
            M5CanItems = M5ToolboxGallery.GetCanItems();
            M6GalleryItems = M6ToolboxGallery.GetGalleryItems();
            M6UtilityItems = M6ToolboxGallery.GetUtilityItems();
            M6MemoryItems = M6ToolboxGallery.GetMemoryItems();
            M6CanItems = M6ToolboxGallery.GetCanItems();
            M7GalleryItems = M7ToolboxGallery.GetGalleryItems();
            M7UtilityItems = M7ToolboxGallery.GetUtilityItems();
            M7MemoryItems = M7ToolboxGallery.GetMemoryItems();
            M7CanItems = M7ToolboxGallery.GetCanItems();
            M8GalleryItems = M8ToolboxGallery.GetGalleryItems();
            M8UtilityItems = M8ToolboxGallery.GetUtilityItems();
            M8MemoryItems = M8ToolboxGallery.GetMemoryItems();
            M8CanItems = M8ToolboxGallery.GetCanItems();
            M9GalleryItems = M9ToolboxGallery.GetGalleryItems();
            M9UtilityItems = M9ToolboxGallery.GetUtilityItems();
            M9MemoryItems = M9ToolboxGallery.GetMemoryItems();
            M9CanItems = M9ToolboxGallery.GetCanItems();
            M10GalleryItems = M10ToolboxGallery.GetGalleryItems();
            M10UtilityItems = M10ToolboxGallery.GetUtilityItems();
            M10MemoryItems = M10ToolboxGallery.GetMemoryItems();
            M10CanItems = M10ToolboxGallery.GetCanItems();
            _blockTable = new FreeBlockTable(ToolboxGallery.MaxBlocks);
            BlockSize = ToolboxGallery.BlockNumParams.Select(p => (int)p).ToArray();
            CurrBlockCount = new int[BlockSize.Length];
            for (int type = (int)InputBlockType.InputBlockType_First >> 8; type < (int)InputBlockType.InputBlockType_Last >> 8; type++)
                MemoryAvailable += BlockSize[type] * ToolboxGallery.MaxBlocks[type];
        }

        public CustomGalleryCollection ToolboxGallery { get; } = new CustomGalleryCollection();
        public MacroCustomGalleryCollection M1ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M2ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M3ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M4ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M5ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M6ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M7ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M8ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M9ToolboxGallery { get; } = new MacroCustomGalleryCollection();
        public MacroCustomGalleryCollection M10ToolboxGallery { get; } = new MacroCustomGalleryCollection();

        /// <summary>
        /// One bit per block instance, 256 per block type, set while the instance is in use.
        /// </summary>
        public uint[,] FreeBlocks => _blockTable.Bits;

        public bool IsBlockFree(ushort blockID) => _blockTable.IsBlockFree(blockID);

        public void SetUsedBlock(ushort blockID) => _blockTable.SetUsedBlock(blockID);

        public void SetFreeBlock(ushort blockID) => _blockTable.SetFreeBlock(blockID);

        /// <summary>
        /// Reserves the lowest free instance of the block's type and returns its index, or -1. A macro
        /// (12 connector ids each, which the loader marks as it draws their links) is free while its
        /// block is on no diagram.
        /// </summary>
        public int FindFreeBlock(ushort blockID) => (blockID & 0xFF00) == (int)InputBlockSelect.ConnectorBlock1
            ? Enumerable.Range(0, Macros).Where(m => !IsShapeInDiagram((ushort)(blockID & 0xFF00 | m))).DefaultIfEmpty(-1).First()
            : _blockTable.FindFreeBlock(blockID);

        private int Macros => (int)ToolboxGallery.MaxBlocks[(int)InputBlockSelect.ConnectorBlock1 >> 8] / 12;

        /// <summary>
        /// A shape dropped or pasted while no block of its kind is free (FindFreeBlock gave -1) is
        /// taken off the diagram again, under the comment id that is never handed back.
        /// </summary>
        public bool NoFreeBlock(int index, BlockShape shape, RadDiagram diagram)
        {
            if (index != -1)
                return false;
            MessageBox.Show(" Not enough " + ToolboxGallery.BlockNames[shape.BlockID >> 8] + " blocks free.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            shape.BlockID = 0xFF00;
            shape.TypeKey = "";
            diagram.Dispatcher.BeginInvoke(new System.Action(() => diagram.Items.Remove(shape)));
            return true;
        }

        /// <summary>
        /// The number of instances of the type the device must hold: the highest used one plus one; for
        /// macros, the connector parameters up to the last one of the highest macro on the diagram.
        /// </summary>
        public int GetBlockCount(ushort typeBase) => (typeBase & 0xFF00) == (int)InputBlockSelect.ConnectorBlock1
            ? 12 * Enumerable.Range(1, Macros).Where(m => IsShapeInDiagram((ushort)(typeBase & 0xFF00 | m - 1))).DefaultIfEmpty(0).Max()
            : _blockTable.GetBlockCount(typeBase);

        /// <summary>
        /// Memory cost of one instance of each block type: its number of parameters.
        /// </summary>
        public int[] BlockSize { get; }
        public int[] CurrBlockCount { get; }
        public double MemoryUsage { get; set; }
        /// <summary>
        /// The parameters the device holds for every instance of every counted block type.
        /// </summary>
        public double MemoryAvailable { get; }

        /// <summary>
        /// The first parameter of each block type, indexed by the type byte of a block ID.
        /// </summary>
        public readonly int[] blockSPN =
            {
                1, 1000, 2001, 3001, 4001, 5001, 6001, 7001, 8001, 9001, 10001, 0,
                11001, 12001, 13001, 14001, 15001, 16001, 17001, 0, 19001, 20001
            };

        /// <summary>
        /// Links a block input to its source: the input-select parameter holds the source block ID.
        /// </summary>
        public void selectInput(SPN spn, InputBlockSelect select)
        {
            Parm parm = GetAndMonitorParameter(spn);
            if (parm != null)
                parm.DefaultValue = (ushort)select;
        }

        // Layout state of DrawDiagram and loadBlock; index 0 is the main diagram, 1 to 10 the macros.
        private readonly double[] X = new double[11], Y = new double[11], Xshift = new double[11], YMax = new double[11], XMax = new double[11];
        private readonly int[] colridx = new int[11];
        private readonly CustomGalleryShape[] OutShape = new CustomGalleryShape[7];
        private readonly SolidColorBrush[] cColor =
            { Brushes.Blue, Brushes.Red, Brushes.Green, Brushes.DarkOrange, Brushes.Purple, Brushes.Brown, Brushes.Teal, Brushes.Black };
        private SolidColorBrush myColor;
        private int nesting;

        private double OutXpos { get => op; set => op = value; }
        private int OutIdx { get => oq; set => oq = value; }

        public Visibility ColorVisibility { get => _ColorVisibility; set => SetProperty(ref _ColorVisibility, value); }
        public Visibility TextEntryVisibility { get => _TextEntryVisibility; set => SetProperty(ref _TextEntryVisibility, value); }
        public Visibility SettingsTabVisibility { get => _SettingsTabVisibility; set => SetProperty(ref _SettingsTabVisibility, value); }
        public bool ColorSelected { get => _ColorSelected; set => SetProperty(ref _ColorSelected, value); }
        public bool TextEntrySelected { get => _TextEntrySelected; set => SetProperty(ref _TextEntrySelected, value); }
        public bool SettingsSelected { get => _SettingsSelected; set => SetProperty(ref _SettingsSelected, value); }
    }
}
