/*
 * Keeps macro pin names and the memory gauge in step with the diagram's blocks. Three helpers copy
 * pin names between block shapes and PinText entries fetched through GetAndMonitorPinText, finding
 * a macro's names as consecutive InputBlockSelect values that start at ConnectorBlock1, twelve per
 * macro. MemoryBarUpdate keeps a running MemoryUsage total by caching a count per block type in
 * CurrBlockCount and applying only the change in count. MemUsage and MemBarColor derive a
 * percentage and a colour from that total and are refreshed through property notifications. The
 * remaining members hand work to GetAndMonitorParameter or STViewModel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.Windows.Controls.Diagrams;
using System.Windows.Media;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Telerik.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        #region fields
        #region creation
        #endregion //creation
        #region event handlers
        #endregion //event handlers
        #region file IO handlers
        #endregion  // file IO handlers
        #region methods
        #region DiagramHelpers
        /// <summary>
        /// Get and monitor name of macro connections block pins for someone else
        /// uses block data.
        /// </summary>
        /// <param name="BShape"></param>
        private void SetPinText(BlockShape BShape)
        {
            // Only macro blocks carry pin names. Any other high byte returns without touching the
            // PinText entries.
            if ((BShape.BlockID & 0xff00) == (int)InputBlockType.Macro)
            {
                // Each macro owns a run of twelve name slots. Example: low byte 2 gives offset 24,
                // so PinName0 to PinName11 are written to ConnectorBlock1 + 24 through
                // ConnectorBlock1 + 35.
                int macId = (BShape.BlockID & 0xff) * 12;
                var macTxt = (InputBlockSelect)((int)InputBlockSelect.ConnectorBlock1 + macId);
                // First macro connection name
                PinText PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                // The post-increment passes the current slot and then steps to the next one, so
                // the twelve calls walk the run in order. A missing entry only skips its own pin,
                // and later pins still land in their own slots.
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName0;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName1;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName2;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName3;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName4;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName5;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName6;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName7;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName8;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName9;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName10;
                }
                PText = GetAndMonitorPinText(macTxt++, "SetPinText");
                if (PText != null)
                {
                    PText.DefaultValue = BShape.PinName11;
                }
            }
        }
        /// <summary>
        /// Reverse of SetPinText: reads the same twelve slots into the gallery shape's PinName0 to
        /// PinName11. A name is left unchanged where no PinText is found.
        /// </summary>
        private void GetPinText(ref CustomGalleryShape BShape)
        {
            if ((BShape.Shape.BlockID & 0xff00) == (int)InputBlockType.Macro)
            {
                int macId = (BShape.Shape.BlockID & 0xff) * 12;
                var macTxt = (InputBlockSelect)((int)InputBlockSelect.ConnectorBlock1 + macId);
                // First macro connection name
                PinText PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName0 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName1 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName2 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName3 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName4 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName5 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName6 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName7 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName8 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName9 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName10 = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Shape.PinName11 = PText.DefaultValue;
                }
            }
        }
        /// <summary>
        /// Fills the six pin names of one macro connector from half of a macro's twelve-slot run.
        /// </summary>
        private void GetPinText(ref MacroConnShape BShape)
        {
            if ((BShape.BlockID & 0xff00) == (int)InputBlockType.Macro)
            {
                // Low bytes from 21 to 41 select the first half of a run and 42 to 62 the second
                // half. Anything below 21, or at 63 and above, returns with no names changed.
                var cntPerBlock = 21;
                var i = BShape.BlockID & 0xff;
                if (i < cntPerBlock
                   || i >= cntPerBlock * 3)
                {
                    return;
                }
                // Example: i = 23 gives (23 - 21) * 12 = 24, slots 0 to 5 of macro 2. For i = 44
                // the result is (44 - 42) * 12 + 6 = 30, slots 6 to 11 of the same macro.
                if (i < (2 * cntPerBlock))
                {
                    i = (i - cntPerBlock) * 12;
                }
                else
                {
                    i = (i - 2*cntPerBlock) * 12 + 6;
                }
                var macTxt = (InputBlockSelect)((int)InputBlockSelect.ConnectorBlock1 + i);
                // First macro connection name
                PinText PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Pin1Name = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Pin2Name = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Pin3Name = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Pin4Name = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Pin5Name = PText.DefaultValue;
                }
                PText = GetAndMonitorPinText(macTxt++, "GetPinText");
                if (PText != null)
                {
                    BShape.Pin6Name = PText.DefaultValue;
                }
            }
        }
        #endregion DiagramHelpers
        #region MonitorHelpers
        /// <summary>
        /// Returns the parameter's DefaultValue, or 0 when GetAndMonitorParameter finds none, so
        /// callers cannot tell a real zero from a missing parameter.
        /// </summary>
        public decimal GetValueFromSPN(SPN spn)
        {
            var retrieved_param = GetAndMonitorParameter(spn, "GetValueFromSPN");
            if (retrieved_param != null)
                return retrieved_param.DefaultValue;
            return 0;
        }
        public void MemoryBarUpdate(UInt16 blockID)
        {
            // The lower bound is inclusive and the upper bound exclusive. IDs outside the range
            // skip the recount but still raise both notifications.
            if (blockID >= (int) InputBlockType.InputBlockType_First &&
                blockID < (int) InputBlockType.InputBlockType_Last)
            {
                int Mem = 0;
                int oldcnt = 0;
                int cnt = 0;
                // The high byte indexes both BlockSize and CurrBlockCount, so both arrays need an
                // element for each type in range. The count itself is taken for the type with the
                // low byte cleared.
                int index = (blockID >> 8) & 0xff;
                Mem = BlockSize[index];
                cnt = GetBlockCount((UInt16)(blockID & 0xff00));
                oldcnt = CurrBlockCount[index];
                CurrBlockCount[index] = cnt;
                // Only the change since the last call for this type is applied. Example: size 40,
                // cached count 3 and new count 2 give 40 * (2 - 3) = -40. Calling again with no
                // change adds 0.
                MemoryUsage = MemoryUsage + (Mem * (cnt - oldcnt));
            }
            FirePropertyChanged("MemUsage");
            FirePropertyChanged("MemBarColor");
        }
        public double MemUsage
        {
            // Share of MemoryAvailable in use, as a percentage. Example: 300 of 400 gives 75.
            get { return (MemoryUsage/MemoryAvailable * 100); }
        }
        public System.Windows.Media.Brush MemBarColor
        {
            get
            {
                double MBarUsage = MemUsage;
                System.Windows.Media.Brush barClr = System.Windows.Media.Brushes.Green;

                // Above 90, including 100 and over, the bar is red; above 75 up to 90 it is
                // yellow; 75 and below it is green. Example: 75 is green, 75.5 is yellow, 90 is
                // yellow and 90.1 is red.
                if (MBarUsage >= 100)
                {
                    barClr = System.Windows.Media.Brushes.Red;
                }
                else if (MBarUsage > 90)
                {
                    barClr = System.Windows.Media.Brushes.Red;
                }
                else if (MBarUsage > 75)
                {
                    barClr = System.Windows.Media.Brushes.Yellow;
                }
                else
                {
                    barClr = System.Windows.Media.Brushes.Green;
                }
                return barClr;
            }
        }
        /// <summary>
        /// Passes the block ID and text straight to STViewModel.
        /// </summary>
        public void AddSTBlock(UInt32 blockID, string customText)
        {
            STViewModel.AddSTBlock(blockID, customText);
        }
        /// <summary>
        /// Passes the block ID straight to STViewModel for removal.
        /// </summary>
        public void RemoveSTBlock(UInt32 blockID)
        {
            STViewModel.RemoveSTBlock(blockID);
        }

        #endregion monitorhelpers
        #endregion //methods
        #endregion //fields
    }
}
