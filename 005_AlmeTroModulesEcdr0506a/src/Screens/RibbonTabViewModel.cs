/*
 * Backs a ribbon tab whose commands move a parameter configuration between the project and a
 * connected device, and also export or import one macro's blocks, save service-tool data, print,
 * and copy or paste diagram shapes. Read, write and verify each walk ProjectData.Control in list
 * order and exchange one SPN at a time through ModuleCommunication. A block-count SPN (a multiple
 * of 1000) sets spn1000 and num_params, and these decide which of the following SPNs in that range
 * are moved. When a security key other than 65535 is set, values are XORed with a 16-bit rotation
 * of the key.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.Enums;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Device;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Firmware;
using AlmeTro.Modules.Ecdr0506a.Resources.Strings;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using MessageBox = System.Windows.MessageBox;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using System.Windows.Controls;
#endregion

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    [Export]
    public class RibbonTabViewModel : RibbonTabBaseViewModel
    {
        #region Import Properties

        /// <summary>
        /// Filled through the Import attribute on its backing field _ModuleCommunication, not
        /// through an attribute on this property.
        /// </summary>
        public IModuleCommunicationInfo ModuleCommunication
        {
            get => _ModuleCommunication;
            set => SetProperty(ref _ModuleCommunication, value);
        }
        [Import]
        public Ecdr0506aDeviceInfo DeviceInfo
        {
            get => _DeviceInfo;
            set => SetProperty(ref _DeviceInfo, value);
        }
        [Import]
        public Ecdr0506aProject ProjectData
        {
            get => _ProjectData;
            set => SetProperty(ref _ProjectData, value);
        }
        [Import]
        public Ecdr0506aServiceTool ServiceToolData
        {
            get => _ServiceToolData;
            set => SetProperty(ref _ServiceToolData, value);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Computed only, with no backing field: it is Collapsed when neither the macro editor
        /// buttons nor the print button is Visible, and Visible otherwise, so Hidden counts as not
        /// visible.
        /// </summary>
        public Visibility EditorButtonsVisibility
        {
            get
            {
                bool both_buttons_collapsed = (MacroEditorButtonsVisibility != Visibility.Visible) && (PrintButtonVisibility != Visibility.Visible);
                return both_buttons_collapsed ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility MacroEditorButtonsVisibility
        {
            get => _MacroEditorButtonsVisibility;
            set
            {
                // The extra notification is needed because EditorButtonsVisibility has no setter
                // of its own and is derived from this value.
                SetProperty(ref _MacroEditorButtonsVisibility, value);
                FirePropertyChanged("EditorButtonsVisibility");
            }
        }
        public Visibility PrintButtonVisibility
        {
            get => _PrintButtonVisibility;
            set
            {
                // Raises the derived EditorButtonsVisibility notification for the same reason as
                // the macro editor setter.
                SetProperty(ref _PrintButtonVisibility, value);
                FirePropertyChanged("EditorButtonsVisibility");
            }
        }
        public Visibility ServiceToolButtonVisibility
        {
            get => _ServiceToolButtonVisibility;
            set
            {
                SetProperty(ref _ServiceToolButtonVisibility, value);
                FirePropertyChanged("ServiceToolButtonVisibility");
            }
        }
        /// <summary>
        /// PrintD prints this diagram, RTDiagram_Copy copies its selection, and RTDiagram_Paste
        /// pastes into it; it starts as an empty RadDiagram.
        /// </summary>
        public RadDiagram Display_diagram
        {
            get => _Display_diagram;
            set => SetProperty(ref _Display_diagram, value);
        }
        //get the current macro
        public int CurrentMacroIndex
        {
            // Chooses the macro that Export, Import, DrawNewMacro and Copy_Block_Settings use;
            // Export handles only the values 1 to 10.
            get => _CurrentMacroIndex;
            set => SetProperty(ref _CurrentMacroIndex, value);
        }
        //Gets current project macro
        public Ecdr0506aMacro ProjectMacro { get; set; }

        //Gets the Diagram for the Current Project
        public RadDiagramViewModel DiagramContent => ServiceLocator.Current.GetInstance<RadDiagramViewModel>();

        #endregion

        #region Commands

        public ICommand ReadFromDeviceCommand { get; private set; }
        public ICommand WriteToDeviceCommand { get; private set; }
        public ICommand VerifyDeviceCommand { get; private set; }
        public ICommand EraseDeviceSettingsCommand { get; private set; }
        public ICommand LogOnCommand { get; private set; }
        public ICommand LogOffCommand { get; private set; }
        public ICommand ImportMacroCommand { get; private set; }
        public ICommand ExportMacroCommand { get; private set; }
        public ICommand printDiagram { get; private set; }
        public ICommand ExportServiceToolCommand { get; private set; }
        public ICommand copyCommand { get; private set; }
        public ICommand pasteCommand { get; private set; }

        #endregion

        #region FIELDS

        [Import]
        private IModuleCommunicationInfo _ModuleCommunication;
        private Ecdr0506aDeviceInfo _DeviceInfo;
        private Ecdr0506aProject _ProjectData;
        private Ecdr0506aServiceTool _ServiceToolData;
        private int _CurrentMacroIndex;
        private Visibility _MacroEditorButtonsVisibility = Visibility.Collapsed;
        private Visibility _PrintButtonVisibility = Visibility.Hidden;
        private Visibility _ServiceToolButtonVisibility = Visibility.Collapsed;
        private RadDiagram _Display_diagram = new RadDiagram();
        /// <summary>
        /// Indexed by the high byte of a BlockID, which is the block type; AddBlock adds the
        /// per-instance offset to this first SPN.
        /// </summary>
        private readonly int[] blockSPN =
            {
                1, 1000, 2001, 3001, 4001, 5001, 6001, 7001, 8001, 9001, 10001, 0,
                11001, 12001, 13001, 14001, 15001, 16001, 17001, 0, 19001, 20001
            };
        /// <summary>
        /// Indexed by SPN / 1000 for a block-count SPN, and gives the parameters that one counted
        /// block owns; for example SPN 3000 gives index 3, which is 14.
        /// </summary>
        private readonly UInt32[] params_per_block =
            {
                1,2,6,14,2,14,5,4,2,11,7,3,2,4,4,4,5,5,1,2,4
            };
        /// <summary>
        /// Shared by ReadFromDevice and VerifyDeviceSettings and kept between calls; a block-count
        /// SPN sets spn1000 to itself and num_params to its count times params_per_block.
        /// </summary>
        private UInt32 spn1000 = 0;
        private UInt32 num_params = 0;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Connects each ribbon command to its handler; none of the RelayCommands is given a
        /// can-execute check here.
        /// </summary>
        public RibbonTabViewModel()
        {
            ReadFromDeviceCommand = new RelayCommand(ReadFromDevice);
            WriteToDeviceCommand = new RelayCommand(WriteToDevice);
            VerifyDeviceCommand = new RelayCommand(VerifyDevice);
            EraseDeviceSettingsCommand = new RelayCommand(EraseDeviceSettings);
            LogOnCommand = new RelayCommand(LogOn);
            LogOffCommand = new RelayCommand(LogOff);
            ImportMacroCommand = new RelayCommand(Import);
            ExportMacroCommand = new RelayCommand(Export);
            printDiagram = new RelayCommand(PrintD);
            ExportServiceToolCommand = new RelayCommand(ExportServiceTool);
            copyCommand = new RelayCommand(RTDiagram_Copy);
            pasteCommand = new RelayCommand(RTDiagram_Paste);
        }

        #endregion
        
        /// <summary>
        /// Runs on its own STA thread; Dispatcher.Run keeps that thread's message loop going so the
        /// popup stays live while the UI thread is blocked in the read loop. The loop ends only
        /// when the caller aborts the thread.
        /// </summary>
        private void ReadpopupStart()
        {
            ReadingPopup find_popup = new ReadingPopup();
            find_popup.Show();
            System.Windows.Threading.Dispatcher.Run();
        }
        /// <summary>
        /// The same pattern as ReadpopupStart, used for the download.
        /// </summary>
        private void WritepopupStart()
        {
            WritingPopup find_popup = new WritingPopup();
            find_popup.Show();
            System.Windows.Threading.Dispatcher.Run();
        }
        /// <summary>
        /// Replaces the project with a new one and fills it with values read from the device,
        /// decrypting them with the security key that was loaded before. Only a full read with the
        /// key unset (65535) or matching redraws the diagram.
        /// </summary>
        private void ReadFromDevice(object o) {
            string device = "";
            UInt16 lock_val_low, lock_val = 0xFFFF;
            int shiftRightCount, shiftLeftCount, shiftRightInverseCount;
            bool success = false;
            Parm lock_param = null;
            // The key value is taken before CreateNewProject discards the current project;
            // lock_val stays 0xFFFF when no SecurityKey parameter exists.
            if (ProjectData == null) return;
            DmcObject.Log.Trace("Read From Device");
            var warningOverWrite = MessageBox.Show("Read configuration?\nDiagram will be overwritten", "", MessageBoxButton.OKCancel,
              MessageBoxImage.Question);
            if (warningOverWrite != MessageBoxResult.OK)
            {
                DmcObject.Log.Trace("Write cancelled by user");
                return;
            }
            lock_param = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.SecurityKey);
            if (lock_param != null)
            {
                if (lock_param.Spn == (uint)SPN.SecurityKey) lock_val = (ushort)lock_param.DefaultValue;
                lock_param = null;
            }
            // All device traffic depends on this check; if it fails, success stays false and the
            // method ends with LogOff and the failure message.
            if (DeviceInfo.LogOnFirmwareCheck(false, ref device) && ModuleCommunication.IsConnected())
            {
                // Reloads the key parameter from the new project, so that the checks below compare
                // lock_val with the key value now held in the project.
                ProjectData.CreateNewProject();
                lock_param = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.SecurityKey);
                if (lock_param != null)
                {
                    if (lock_param.Spn != (uint)SPN.SecurityKey) lock_param = null;
                }
                // The popup runs on a background STA thread so it cannot keep the process alive;
                // each exit path below calls Abort on it.
                Thread thread_popup = new Thread(new ThreadStart(ReadpopupStart));
                thread_popup.SetApartmentState(ApartmentState.STA);
                thread_popup.IsBackground = true;
                thread_popup.Start();
                byte[] rxMsgData = new byte[255];
                DiagramContent.RestoreGallery();
                success = true;
                // List order matters: a block-count SPN has to come before the SPNs of its block,
                // because it sets the range that the later range check tests.
                foreach (Parm parm in ProjectData.Control)
                {
                    Array.Clear(rxMsgData, 0, 255);
                    // Handles plain SPNs outside the block area (below NumCanRxBlocks, or
                    // J1939Address and above); each is read with the same 200 and 2 arguments as
                    // the other reads.
                    if ((parm.Spn < (uint)SPN.NumCanRxBlocks) || (parm.Spn >= (uint)SPN.J1939Address))
                    {
                        int lengthRead = ModuleCommunication.J1939ProprietaryRead(parm.Spn, ref rxMsgData, 200, 2);
                        if (lengthRead > 0)
                        {
                            // Values at J1939Address and above, and every value when the key is
                            // 65535, are stored as received; when the project has no key
                            // parameter, a locked plain SPN keeps the value from the new project.
                            if (parm.Spn >= (uint)SPN.J1939Address || lock_param?.DefaultValue == (decimal)65535)
                                parm.DefaultValue = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                            else if (lock_param != null)
                            {
                                if ((ushort)lock_val == lock_param.DefaultValue)
                                {
                                    decimal readVal = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                                    // The per-SPN mask rotates the 16-bit key right by (SPN * 3) %
                                    // 16 bits. For SPN 5 the shift is 15, so key 0x8001 becomes
                                    // 0x0003; a shift of 0 leaves the key as it is, because the
                                    // left part is masked away. XOR with this mask both locks and
                                    // unlocks.
                                    shiftRightCount = (int)((parm.Spn * 3) % 16);
                                    shiftRightInverseCount = shiftRightCount % 16;
                                    shiftLeftCount = 16 - shiftRightInverseCount;
                                    lock_val_low = (ushort)((((lock_val & 0xFFFF) >> shiftRightInverseCount) | (lock_val << shiftLeftCount)) & 0xFFFF);
                                    parm.DefaultValue = (decimal)((ushort)readVal ^ lock_val_low);
                                }
                            }
                        }
                        else
                        {
                            success = false;
                            DmcObject.Log.Error("Failed to read configuration from device.");
                            break;
                        }

                    }
                    else
                    {
                        // Block-count SPN: its value, read first, sets how many following SPNs
                        // belong to the block. For example, a count of 2 at SPN 3000 gives
                        // num_params 2 * 14 = 28, so SPNs 3001 to 3028 are read.
                        if ((parm.Spn % 1000) == 0)
                        {
                            spn1000 = parm.Spn;
                            num_params = 0;
                            int lengthRead = ModuleCommunication.J1939ProprietaryRead(parm.Spn, ref rxMsgData, 200, 2);
                            if (lengthRead > 0)
                            {
                                decimal readVal = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                                if (lock_param?.DefaultValue == (decimal)65535)
                                {
                                    // A count outside the parameter limits would give a false
                                    // range, so the read stops with the value set to 0 and the
                                    // whole read marked as failed.
                                    if ((readVal > parm.HighLimit) || (readVal < parm.LowLimit))
                                    {
                                        parm.DefaultValue = 0;
                                        success = false;
                                        DmcObject.Log.Error("Failed to read configuration. SPN = " + ((int)parm.Spn).ToString() + "Value = " + readVal.ToString());
                                        break;
                                    }
                                    parm.DefaultValue = readVal;
                                    num_params = ((uint)readVal) * params_per_block[parm.Spn / 1000];
                                }
                                else if(lock_param != null)
                                {
                                    // When the key is locked and does not match lock_val, the
                                    // count is neither stored nor used, so num_params stays at the
                                    // 0 set above and no SPN in this block is read.
                                    if ((ushort)lock_val == lock_param.DefaultValue)
                                    {
                                        decimal readVal2 = readVal;
                                        //calculate inverse value to unlock on read
                                        shiftRightCount = (int)((parm.Spn * 3) % 16);
                                        shiftRightInverseCount = shiftRightCount % 16;
                                        shiftLeftCount = 16 - shiftRightInverseCount;
                                        lock_val_low = (ushort)((((lock_val & 0xFFFF) >> shiftRightInverseCount) | (lock_val << shiftLeftCount)) & 0xFFFF);
                                        //unlock the data
                                        readVal2 = (decimal)((ushort)readVal2 ^ lock_val_low);
                                        if ((readVal2 > parm.HighLimit) || (readVal2 < parm.LowLimit))
                                        {
                                            parm.DefaultValue = 0;
                                            success = false;
                                            DmcObject.Log.Error("Failed to read configuration. SPN = " + ((int)parm.Spn).ToString() + "Value = " + readVal2.ToString());
                                            break;
                                        }
                                        parm.DefaultValue = readVal2;
                                        num_params = ((uint)readVal2) * params_per_block[parm.Spn / 1000];
                                    }
                                }
                            }
                            else
                            {
                                success = false;
                                DmcObject.Log.Error("Failed to read configuration from device.");
                                break;
                            }
                        }
                        else
                        {
                            // Only SPNs in (spn1000, spn1000 + num_params] are fetched; the others
                            // in the block keep the values from the new project and are not
                            // treated as failures.
                            if ((parm.Spn <= spn1000 + num_params) && (parm.Spn > spn1000))
                            {
                                int lengthRead = ModuleCommunication.J1939ProprietaryRead(parm.Spn, ref rxMsgData, 200, 2);
                                if (lengthRead > 0)
                                {
                                    if (lock_param?.DefaultValue == (decimal)65535) parm.DefaultValue = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                                    else if (lock_param != null)
                                    {
                                        if ((ushort)lock_val == lock_param.DefaultValue)
                                        {
                                            decimal readVal = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                                            //calculate inverse value to unlock on read
                                            shiftRightCount = (int)((parm.Spn * 3) % 16);
                                            shiftRightInverseCount = shiftRightCount % 16;
                                            shiftLeftCount = 16 - shiftRightInverseCount;
                                            lock_val_low = (ushort)((((lock_val & 0xFFFF) >> shiftRightInverseCount) | (lock_val << shiftLeftCount)) & 0xFFFF);
                                            //unlock the data
                                            parm.DefaultValue = (decimal)((ushort)readVal ^ lock_val_low);
                                        }
                                    }
                                }
                                else
                                {
                                    success = false;
                                    DmcObject.Log.Error("Failed to read configuration from device.");
                                    break;
                                }
                            }
                        }
                    }
                }
                // After a full read the key is taken from the refreshed project, to decide whether
                // the data just read can be shown.
                if (success)
                {
                    lock_param = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.SecurityKey);
                    if (lock_param != null)
                    {
                        ProjectData.ProjectRefresh();
                        // Draws the diagram only when the device key is unset or matches the key
                        // loaded before; ProjectRefresh has already run in both cases.
                        if (lock_param.DefaultValue == (decimal)65535 || lock_val == (ushort)lock_param.DefaultValue)
                        {
                            DiagramContent.DrawDiagram();
                            thread_popup.Abort();
                        }
                        else
                        {
                            // Puts the earlier key back into the project, and returns without the
                            // upload message because the user has already been told why the read
                            // was refused.
                            lock_param.DefaultValue = lock_val;
                            thread_popup.Abort();
                            MessageBox.Show("Need correct password to read configuration!!!", "", MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                            DeviceInfo.LogOff();
                            return;
                        }
                    }
                    else thread_popup.Abort();
                }
                else
                {
                    thread_popup.Abort();
                }
            }
            // Reached on every path except the wrong-key return above; the device name filled in
            // by LogOnFirmwareCheck prefixes the result message.
            DeviceInfo.LogOff();
            if (success) MessageBox.Show(device+" Upload succeeded.", "", MessageBoxButton.OK,
                MessageBoxImage.Information);
            else MessageBox.Show(device + " Upload failed.", "", MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }
        /// <summary>
        /// Downloads the project to the device one SPN at a time, sends a finishing command, waits
        /// for a reply, and then verifies by reading everything back. On any failure it sends the
        /// same command that EraseDeviceSettings sends.
        /// </summary>
        private void WriteToDevice(object o)
        {
            string device = "";
            if (ProjectData == null)
            {
                return;
            }
            // MemUsage is a percentage from the diagram view model; a value above 100.0 stops the
            // download before the device is touched.
            if (DiagramContent.MemUsage > 100.0)
            {
                MessageBox.Show("Memory Usage is too high. Aborting!!!", "", MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                return;
            }
            DmcObject.Log.Trace("Write to device");
            if (MessageBox.Show("Download configuration?", "", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                DmcObject.Log.Trace("Write cancelled by user");
                return;
            }
            var currentFile = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.SecurityKey);
            if (currentFile != null)
            {
                // A locked project that still has the default name "New Project" must be saved
                // first, because its key would otherwise exist only in memory.
                if (currentFile.Spn == (uint)SPN.SecurityKey && currentFile.DefaultValue != (decimal)65535 && ProjectData.General.Info.ProjectName == "New Project")
                {
                    MessageBox.Show("Save icf file first!!!", "", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    return;
                }
            }

            // Block counts are taken from the diagram before the download, so the block-count SPNs
            // written below match what is drawn.
            DiagramContent.SetBlockCount();
            bool success = false;
            if (DeviceInfo.LogOnFirmwareCheck(false, ref device) && ModuleCommunication.IsConnected())
            {
                Thread thread_popup = new Thread(new ThreadStart(WritepopupStart));
                thread_popup.SetApartmentState(ApartmentState.STA);
                thread_popup.IsBackground = true;
                thread_popup.Start();
                // These locals hide the fields of the same names, so a download leaves the ranges
                // used by ReadFromDevice and verification unchanged.
                UInt32 devicenum;
                success = true;
                byte[] txmsgData = new byte[4];
                UInt32 spn1000 = 0;
                UInt32 num_params = 0;
                // The command bytes 0x0F, 0x01 and 0x10 all go to SPN 520336, which the loop
                // itself skips because it is above 520324.
                txmsgData[0] = 0x0F;
                ModuleCommunication.J1939ProprietaryWriteRam(520336, txmsgData, 200, 2);
                foreach (Parm parm in ProjectData.Control)
                {
                    // Name1 to Name8 and every SPN above 520324 are never written;
                    // VerifyDeviceSettings skips the same set.
                    if ((parm.Spn >= (uint)SPN.Name1 && parm.Spn <= (uint)SPN.Name8) || parm.Spn > 520324)
                        continue;
                    else if ((parm.Spn < (uint)SPN.NumCanRxBlocks) || (parm.Spn >= (uint)SPN.J1939Address)) // select data conversion based on data type and desired output type
                    {
                        if ((uint)parm.Spn == (uint)SPN.J1939Address) devicenum = (uint)parm.DefaultValue;
                        // The activation date is stamped with today's date on every download, so
                        // VerifyDeviceSettings does not compare it.
                        if((uint)parm.Spn == (uint)SPN.ActivationDate)
                        {
                            var today = DateTime.Today;
                            // Packs the date into 16 bits: day in bits 0 to 4, month in bits 5 to
                            // 8, and year modulo 100 in bits 9 to 15.
                            parm.DefaultValue = (uint)((today.Day & 31) | ((today.Month<<5) &480) | (((today.Year%100)<<9) & 0xFE00));
                        }
                        // Written in plain form: this method applies no key XOR; the lock masks
                        // appear only where values are read back.
                        txmsgData = DataConverter.ConvertToNetworkData((DataType)parm.DataType, parm.DefaultValue);
                        if (ModuleCommunication.J1939ProprietaryWriteRam(parm.Spn, txmsgData, 200, 2) <= 0)
                        {
                            success = false;
                            break;
                        }
                    }
                    else
                    {
                        if ((parm.Spn % 1000) == 0)
                        {
                            spn1000 = parm.Spn;
                            // The count comes from the project value that SetBlockCount just set,
                            // not from the device; SPN 5000 with a value of 3 gives 3 * 14 = 42
                            // block SPNs.
                            num_params = ((uint)parm.DefaultValue) * params_per_block[spn1000 / 1000];
                            txmsgData = DataConverter.ConvertToNetworkData((DataType)parm.DataType, parm.DefaultValue);
                            if (ModuleCommunication.J1939ProprietaryWriteRam(parm.Spn, txmsgData, 200, 2) <= 0)
                            {
                                success = false;
                                break;
                            }
                        }
                        else
                        {
                            // Block SPNs beyond the counted range are not written, which matches
                            // what ReadFromDevice and verification look at.
                            if ((parm.Spn <= spn1000 + num_params) && (parm.Spn > spn1000))
                            {
                                txmsgData = DataConverter.ConvertToNetworkData((DataType)parm.DataType, parm.DefaultValue);
                                if (ModuleCommunication.J1939ProprietaryWriteRam(parm.Spn, txmsgData, 200, 2) <= 0)
                                {
                                    success = false;
                                    break;
                                }
                            }
                        }

                    }
                }
                // The finishing command is sent only after every SPN was accepted; its buffer is 8
                // bytes, while the earlier command used 4.
                if (success)
                {
                    txmsgData = new byte[8];
                    txmsgData[0] = 0x01;
                    if (ModuleCommunication.J1939ProprietaryWriteRam(520336, txmsgData, 200, 2) <= 0)
                    {
                        success = false;
                    }
                    else
                    {
                        int dataReceived = 0;
                        int readResult = 0;
                        int counter = 0;
                        // Polls up to 20 times with 10 ms pauses, about 200 ms in all, for a frame
                        // on an ID built from the connection's J1939 address; a return of 1 ends
                        // the wait.
                        while (((readResult = ModuleCommunication.readExt(0x00EE00FF | (ModuleCommunication.J1939Address << 8), ref txmsgData,ref dataReceived, 0xFFFFFF)) != 1) && (counter < 20) )
                        {
                            Thread.Sleep(10);
                            counter++;
                        }
                        // Only a negative result counts as failure here; a poll that runs out with
                        // 0 still goes on to VerifyDeviceSettings.
                        if (readResult < 0) success = false;
                        else
                        {
                            success = VerifyDeviceSettings();
                        }
                    }
                }
                // Reads the activation date back from the device whether the download succeeded or
                // not, before the popup closes.
                DeviceInfo.ActiveDate = ActivationDate.ReadDate(ModuleCommunication);
                thread_popup.Abort();
            }
            if (success)
            {
                DeviceInfo.LogOff();
                MessageBox.Show(device + " Download succeeded.", "", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                // The failure path sends command 0x10 (the same write that EraseDeviceSettings
                // performs) with a 400 timeout, trying up to five times until one write returns 1.
                int counter = 5;
                byte[] txmsgData = new byte[4];
                txmsgData[0] = 0x10;
                do
                {
                    success = ModuleCommunication.J1939ProprietaryWriteRam(520336, txmsgData, 400, 2) == 1;
                    counter--;
                } while (success == false && counter > 0);
                DeviceInfo.LogOff();
                MessageBox.Show(device + " Download failed.", "", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Checks the device against a project loaded from a file; a project with the default name
        /// is refused before any connection is made.
        /// </summary>
        private void VerifyDevice(object o)
        {
            bool success = false;
            string device="";
            if (ProjectData.General.Info.ProjectName == "New Project")
            {
                MessageBox.Show("Load icf file to verify!!!", "", MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                return;
            }
            if (DeviceInfo.LogOnFirmwareCheck(false, ref device))
            {
                success = VerifyDeviceSettings();
            }
            // LogOff runs only when the device reports the online status, so a failed log-on is
            // not followed by one.
            if (DeviceInfo.ConnectionStatus == Ecdr0506aText.ConnectionStatus_Online) DeviceInfo.LogOff();
            if (success)
            {
                
                MessageBox.Show(device+" Verify succeeded.", "", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                
                MessageBox.Show(device+" Verify failed.", "", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Reads each relevant SPN back with a raw request/response exchange and compares it with
        /// the project value, stopping at the first mismatch or timeout. Returns true when all
        /// checked SPNs match.
        /// </summary>
        private bool VerifyDeviceSettings()
        {
            var currentFile = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.SecurityKey);
            if (currentFile != null)
            {
                if (currentFile.Spn == (uint)SPN.SecurityKey && currentFile.DefaultValue != (decimal)65535 && ProjectData.General.Info.ProjectName == "New Project")
                {
                    MessageBox.Show("Load icf file to verify!!!", "", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    return false;
                }
            }
            bool result = true;
            byte[] rxMsgData = new byte[8];
            uint orig_J1939Address = ModuleCommunication.J1939Address;
            int readResult = 0;
            UInt16 lock_val_low, lock_val = 0xFFFF;
            
            // Pauses 500 ms before the first request; WriteToDevice calls this right after its
            // finishing command.
            Thread.Sleep(500);
            var lock_param = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.SecurityKey);
            if (lock_param != null)
            {
                // A key of 65535 leaves lock_val at 0xFFFF, and every decryption step below is
                // skipped for that value.
                if ((decimal)lock_param.DefaultValue != (decimal)65535) lock_val = (ushort) lock_param.DefaultValue;
            }
            if (ModuleCommunication.IsConnected())
            {
                
                int shiftRightCount, shiftLeftCount, shiftRightInverseCount;
                var address_param = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)SPN.J1939Address);
                if (address_param != null)
                {
                    // Requests are sent to the address stored in the project, because a download
                    // may have just changed the device's address from the one the connection uses.
                    if (address_param.Spn == (uint)SPN.J1939Address) orig_J1939Address = (uint)address_param.DefaultValue;
                }
                foreach (Parm parm in ProjectData.Control)
                {
                    Array.Clear(rxMsgData, 0, 8);
                    if ((parm.Spn >= (uint)SPN.Name1 && parm.Spn <= (uint)SPN.Name8) || parm.Spn > 520324)
                        continue;
                    else if ((parm.Spn < (uint)SPN.NumCanRxBlocks) || (parm.Spn >= (uint)SPN.J1939Address))
                    {
                        int dataReceived = 0;
                        Array.Clear(rxMsgData, 0, 8);
                        // The SPN goes into bytes 1 to 3, least significant byte first, with only
                        // 3 bits kept in byte 3; for example SPN 3001 (0x0BB9) gives bytes 0,
                        // 0xB9, 0x0B, 0x00.
                        rxMsgData[3] = (byte)((parm.Spn >> 16) & 0x7);
                        rxMsgData[2] = (byte)((parm.Spn >> 8) & 0xff);
                        rxMsgData[1] = (byte)(parm.Spn & 0xff);
                        ModuleCommunication.writeExt((int)(0x18EF00F9 | (orig_J1939Address << 8)), ref rxMsgData, 8);
                        Array.Clear(rxMsgData, 0, 8);
                        // Each reply is awaited for up to 200 ms, polled every 10 ms; readResult
                        // holds the last poll's result.
                        DateTime start_time = DateTime.Now;
                        while (((readResult = ModuleCommunication.readExt((int)(0x18EFF900 | orig_J1939Address), ref rxMsgData, ref dataReceived, 0xFFFFFF)) != 1) && (DateTime.Now < start_time.AddMilliseconds(200))) Thread.Sleep(10);
                        // Moves reply bytes 4 and 5 to the front and clears the rest, so
                        // ConvertFromNetworkData sees only that two-byte value.
                        rxMsgData[0] = rxMsgData[4];
                        rxMsgData[1] = rxMsgData[5];
                        Array.Clear(rxMsgData, 2, 6);
                        if (readResult > 0)
                        {
                            decimal readVal = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);

                            // Only plain SPNs below NumCanRxBlocks are decrypted here; plain SPNs
                            // at J1939Address and above are compared as received.
                            if ((parm.Spn < (uint)SPN.NumCanRxBlocks) && (lock_val != 65535))
                            {
                                shiftRightCount = (int)((parm.Spn * 3) % 16);
                                shiftRightInverseCount = shiftRightCount % 16;
                                shiftLeftCount = 16 - shiftRightInverseCount;
                                lock_val_low = (ushort)((((lock_val & 0xFFFF) >> shiftRightInverseCount) | (lock_val << shiftLeftCount)) & 0xFFFF);
                                readVal = (decimal)((ushort)readVal ^ lock_val_low);
                            }
                            // ActivationDate is left out of the comparison, so result keeps its
                            // earlier value for that SPN.
                            if (parm.Spn != (uint)SPN.ActivationDate) result = (parm.DefaultValue == readVal);
                            if (!result)
                            {
                                DmcObject.Log.Error("Failed to verify configuration. SPN = " + ((int)parm.Spn).ToString());
                                break;
                            }
                        }
                        else
                        {
                            result = false;
                            DmcObject.Log.Error("Failed to read configuration from device.");
                            break;
                        }
                    }
                    else
                    {
                        if ((parm.Spn % 1000) == 0)
                        {
                            spn1000 = parm.Spn;
                            int dataReceived = 0;
                            Array.Clear(rxMsgData, 0, 8);
                            rxMsgData[3] = (byte)((parm.Spn >> 16) & 0x7);
                            rxMsgData[2] = (byte)((parm.Spn >> 8) & 0xff);
                            rxMsgData[1] = (byte)(parm.Spn & 0xff);
                            ModuleCommunication.writeExt((int)(0x18EF00F9 | (orig_J1939Address << 8)), ref rxMsgData, 8);
                            Array.Clear(rxMsgData, 0, 8);
                            DateTime start_time = DateTime.Now;
                            while (((readResult = ModuleCommunication.readExt((int)(0x18EFF900 | orig_J1939Address), ref rxMsgData, ref dataReceived, 0xFFFFFF)) != 1) && (DateTime.Now < start_time.AddMilliseconds(200))) Thread.Sleep(10);
                            rxMsgData[0] = rxMsgData[4];
                            rxMsgData[1] = rxMsgData[5];
                            Array.Clear(rxMsgData, 2, 6);
                            if (readResult > 0)
                            {
                                decimal readVal = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                                if (lock_val != 65535)
                                {
                                    shiftRightCount = (int)((parm.Spn * 3) % 16);
                                    shiftRightInverseCount = shiftRightCount % 16;
                                    shiftLeftCount = 16 - shiftRightInverseCount;
                                    lock_val_low = (ushort)((((lock_val & 0xFFFF) >> shiftRightInverseCount) | (lock_val << shiftLeftCount)) & 0xFFFF);
                                    readVal = (decimal)((ushort)readVal ^ lock_val_low);
                                }
                                // NumConnectorBlocks skips both the limit test and the comparison
                                // below; the other block counts must be within limits and equal to
                                // the project value.
                                if (((readVal > parm.HighLimit) || (readVal < parm.LowLimit)) && (parm.Spn != (uint)SPN.NumConnectorBlocks))
                                {
                                    parm.DefaultValue = 0;
                                    result = false;
                                    DmcObject.Log.Error("Failed to read configuration. SPN = " + ((int)parm.Spn).ToString() + "Value = " + readVal.ToString());
                                    break;
                                }
                                if (parm.Spn != (uint)SPN.NumConnectorBlocks) result = parm.DefaultValue == readVal;
                                if (result)
                                {
                                    // The range for the following block SPNs comes from the
                                    // project's count, which the comparison just showed is the
                                    // same as the device's.
                                    num_params = ((uint)parm.DefaultValue) * params_per_block[spn1000 / 1000];
                                }
                                else
                                {
                                    DmcObject.Log.Error("Failed to verify configuration. SPN = " + ((int)parm.Spn).ToString());
                                    break;
                                }
                            }
                            else
                            {
                                result = false;
                                DmcObject.Log.Error("Failed to read configuration from device.");
                                break;
                            }
                        }
                        else
                        {
                            // Block SPNs outside the current count are skipped and not compared.
                            if ((parm.Spn <= spn1000 + num_params) && (parm.Spn > spn1000))
                            {
                                int dataReceived = 0;
                                Array.Clear(rxMsgData, 0, 8);
                                rxMsgData[3] = (byte)((parm.Spn >> 16) & 0x7);
                                rxMsgData[2] = (byte)((parm.Spn >> 8) & 0xff);
                                rxMsgData[1] = (byte)(parm.Spn & 0xff);
                                ModuleCommunication.writeExt((int)(0x18EF00F9 | (orig_J1939Address << 8)), ref rxMsgData, 8);
                                Array.Clear(rxMsgData, 0, 8);
                                DateTime start_time = DateTime.Now;
                                while (((readResult = ModuleCommunication.readExt((int)(0x18EFF900 | orig_J1939Address), ref rxMsgData, ref dataReceived, 0xFFFFFF)) != 1) && (DateTime.Now < start_time.AddMilliseconds(200))) Thread.Sleep(10);
                                rxMsgData[0] = rxMsgData[4];
                                rxMsgData[1] = rxMsgData[5];
                                Array.Clear(rxMsgData, 2, 6);
                                if (readResult > 0)
                                {
                                    decimal readVal = DataConverter.ConvertFromNetworkData((DataType)parm.DataType, rxMsgData);
                                    // For SPNs at J1939Address and above, or when the key is
                                    // unset, the value is compared as received; only other block
                                    // SPNs are decrypted first.
                                    if (parm.Spn >= (uint)SPN.J1939Address || lock_val == 65535) ;
                                    else
                                    {
                                        shiftRightCount = (int)((parm.Spn * 3) % 16);
                                        shiftRightInverseCount = shiftRightCount % 16;
                                        shiftLeftCount = 16 - shiftRightInverseCount;
                                        lock_val_low = (ushort)((((lock_val & 0xFFFF) >> shiftRightInverseCount) | (lock_val << shiftLeftCount)) & 0xFFFF);
                                        readVal = (decimal)((ushort)readVal ^ lock_val_low);
                                    }

                                    result = (parm.DefaultValue == readVal);
                                    if (!result)
                                    {
                                        DmcObject.Log.Error("Failed to verify configuration. SPN = " + ((int)parm.Spn).ToString());
                                        break;
                                    }
                                }
                                else
                                {
                                    result = false;
                                    DmcObject.Log.Error("Failed to read configuration from device.");
                                    break;
                                }

                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends command 0x10 to SPN 520336 after asking the user; only a write result of exactly 1
        /// counts as success.
        /// </summary>
        private void EraseDeviceSettings(object o)
        {
            string device = "";
            if (ProjectData == null)
            {
                return;
            }
            DmcObject.Log.Trace("Erase Settings device");
            if (MessageBox.Show("Erase All Settings?", "", MessageBoxButton.YesNo,
                                MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                DmcObject.Log.Trace("Erase cancelled by user");
                return;
            }
            bool success = false;
            // Uses LogOn rather than LogOnFirmwareCheck; LogOff runs afterwards whether or not the
            // log-on worked.
            if (DeviceInfo.LogOn(false, ref device))
            {
                if (ModuleCommunication.IsConnected())
                {
                    byte[] txmsgData = new byte[4];
                    txmsgData[0] = 0x10;
                    success = ModuleCommunication.J1939ProprietaryWriteRam(520336, txmsgData, 400, 2) == 1;
                }
            }
            DeviceInfo.LogOff();
            if (success) MessageBox.Show(device+" Erase succeeded.", "", MessageBoxButton.OK,
                    MessageBoxImage.None);
            else MessageBox.Show(device + " Erase failed.", "", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
        }

        /// <summary>
        /// Opens a monitoring session through DeviceInfo and reports only a failure; this command
        /// does not log off.
        /// </summary>
        private void LogOn(object o)
        {
            string device = "";
            if (!DeviceInfo.LogOnMonitor(true, ref device))
            {
                MessageBox.Show(device + " Connection failed.", "", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }
        private void LogOff(object o)
        {
            DeviceInfo.LogOff();
        }
        /// <summary>
        /// Prints Display_diagram with an empty title and a margin of 30 on each side.
        /// </summary>
        private void PrintD(object o)
        {
            String strTitle = "";
            var settings = new RadDiagramPrintSettings(strTitle, new System.Windows.Thickness(30), 300);
            Display_diagram.Print(settings);
        }
        /// <summary>
        /// Writes the current macro to a .mef file: six header parameters, a copy of every block's
        /// settings, and the custom text of its shapes.
        /// </summary>
        private void Export(object o)
        {
            var ExportFileDialog = new SaveFileDialog {Filter = "GarsaLix Macro Export File(*.mef)|*.mef"};
            ExportFileDialog.ShowDialog();
            // An empty file name means the dialog was cancelled; no file is written.
            if (string.IsNullOrEmpty(ExportFileDialog.FileName))
            {
                DmcObject.Log.Trace("Save canceled, cannot save to _.mef");
                return;
            }
            if (!ExportFileDialog.FileName.EndsWith(".mef", StringComparison.CurrentCultureIgnoreCase))
            {
                DmcObject.Log.Trace("Save canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Saves the custom text and shape positions first, so the CustomTxt entries copied
            // below are current.
            DiagramContent.SaveCustomText_and_Position();
            //Create project file
            ProjectMacro = new Ecdr0506aMacro();
            // The header takes six SPNs starting at ConnectorBlock1Input1Select + 6 +
            // (CurrentMacroIndex - 1) * 12, that is the upper six of each macro's 12; for macro 3
            // these are offsets 30 to 35.
            ProjectMacro.CreateNewMacro();
            //Add Macro header: what feeds the macro's six outputs, read back into the outputs on import
            ProjectMacro.Control.Add(ProjectData.Control.FirstOrDefault(p => p.Spn == (ushort)SPN.ConnectorBlock1Input1Select + 6 + ((CurrentMacroIndex - 1) * 12)));
            ProjectMacro.Control.Add(ProjectData.Control.FirstOrDefault(p => p.Spn == (ushort)SPN.ConnectorBlock1Input1Select + 6 + 1 + ((CurrentMacroIndex - 1) * 12)));
            ProjectMacro.Control.Add(ProjectData.Control.FirstOrDefault(p => p.Spn == (ushort)SPN.ConnectorBlock1Input1Select + 6 + 2 + ((CurrentMacroIndex - 1) * 12)));
            ProjectMacro.Control.Add(ProjectData.Control.FirstOrDefault(p => p.Spn == (ushort)SPN.ConnectorBlock1Input1Select + 6 + 3 + ((CurrentMacroIndex - 1) * 12)));
            ProjectMacro.Control.Add(ProjectData.Control.FirstOrDefault(p => p.Spn == (ushort)SPN.ConnectorBlock1Input1Select + 6 + 4 + ((CurrentMacroIndex - 1) * 12)));
            ProjectMacro.Control.Add(ProjectData.Control.FirstOrDefault(p => p.Spn == (ushort)SPN.ConnectorBlock1Input1Select + 6 + 5 + ((CurrentMacroIndex - 1) * 12)));

            //Add all macro shapes/connectors
            switch (CurrentMacroIndex)
            {
                // Each case reads the shapes of its own macro diagram, M1 to M10; any other index
                // adds no shapes, and only the header is saved.
                case 1:
                    foreach(var _Shape in DiagramContent.M1DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        // Every shape that is not a BlockShape is taken to be a MacroConnShape,
                        // and its custom text entry is copied by BlockID.
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 2:
                    foreach(var _Shape in DiagramContent.M2DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 3:
                    foreach(var _Shape in DiagramContent.M3DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 4:
                    foreach(var _Shape in DiagramContent.M4DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 5:
                    foreach(var _Shape in DiagramContent.M5DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 6:
                    foreach(var _Shape in DiagramContent.M6DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 7:
                    foreach(var _Shape in DiagramContent.M7DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 8:
                    foreach(var _Shape in DiagramContent.M8DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 9:
                    foreach(var _Shape in DiagramContent.M9DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
                case 10:
                    foreach(var _Shape in DiagramContent.M10DiagramContent.diagram.Shapes)
                    {
                        if (_Shape is BlockShape)
                        {
                            AddBlock(_Shape as BlockShape);
                            continue;
                        }
                        ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == (_Shape as MacroConnShape).BlockID));
                    }
                    break;
            }

            //Serialize and save all data
            ProjectMacro.SerializeToFile(ExportFileDialog.FileName);
            DmcObject.Log.Trace("Macro saved as {0}", ExportFileDialog.FileName);
        }
        /// <summary>
        /// Loads a .mef file into a new macro and has the diagram draw its parameters and text into
        /// the current macro slot.
        /// </summary>
        private void Import(object o)
        {
            DmcObject.Log.Trace("Beginning Open process");
            var d = new OpenFileDialog {Filter = "GarsaLix Macro Export File(*.mef)|*.mef"};
            d.ShowDialog();

            if (string.IsNullOrEmpty(d.FileName))
            {
                DmcObject.Log.Trace("Open canceled, no file selected");
                return;
            }
                
            if (!d.FileName.EndsWith(".mef", StringComparison.CurrentCultureIgnoreCase))
            {
                DmcObject.Log.Trace("Open canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ProjectMacro = new Ecdr0506aMacro();
            ProjectMacro.DeserializeFromFile(d.FileName);

            // The header and block parameters and the custom text go to DrawNewMacro together with
            // the target macro number.
            DiagramContent.DrawNewMacro(ProjectMacro.Control, ProjectMacro.CustomTxt, CurrentMacroIndex);
            
        }
        /// <summary>
        /// Adds a copy of each setting of one block to ProjectMacro, then the block's custom text.
        /// </summary>
        private void AddBlock(BlockShape block)
        {
            if (block.BlockID == 0xFF00)
                return;     // a comment box: no parameters, and the macro file carries no comments
            //Add Block Settings
            int numberOfParams = (int)DiagramContent.ToolboxGallery.BlockNumParams[(block.BlockID >> 8) & 0xFF];
            // The first SPN is the type's first SPN plus instance times parameter count; for
            // BlockID 0x0302 with 14 parameters per block this is 3001 + 14 * 2 = 3029, covering
            // 3029 to 3042.
            int spn = blockSPN[(block.BlockID >> 8) & 0xFF] + (numberOfParams * (block.BlockID & 0xFF));
            for (int i = 0; i < numberOfParams; i++)
            {
                Parm blockSetting = ProjectData.Control.FirstOrDefault(p => p.Spn == spn);
                // A copy: the macro-relative link below must not change the project's own value.
                ProjectMacro.Control.Add(new Parm { Spn = blockSetting.Spn, Name = blockSetting.Name, DataType = blockSetting.DataType,
                    LowLimit = blockSetting.LowLimit, HighLimit = blockSetting.HighLimit, DefaultValue = blockSetting.DefaultValue });
                // Values with high byte 0x13 are links into the 12-entry macro range and are
                // reduced to a macro-relative slot; for example 0x1319 (slot 25) becomes 0x1301,
                // since 25 % 12 = 1.
                if ((((int)blockSetting.DefaultValue) & 0xFF00) == 0x1300)
                {
                    var value = ProjectMacro.Control.Last();
                    value.DefaultValue = ((blockSetting.DefaultValue - 0x1300) % 12) + 0x1300;
                }
                spn++;
            }
            ProjectMacro.CustomTxt.Add(ProjectData.CustomTxt.FirstOrDefault(p => p.BlockID == block.BlockID));
        }

        /// <summary>
        /// Saves ServiceToolData to an .icf file, after setting its project name to the chosen file
        /// name without the extension.
        /// </summary>
        private void ExportServiceTool(object o)
        {
            var ServiceExportFile = new SaveFileDialog {Filter = "GarsaLix Impulse Configuration File(*.icf)|*.icf"};
            ServiceExportFile.ShowDialog();
            if (String.IsNullOrEmpty(ServiceExportFile.FileName))
            {
                DmcObject.Log.Trace("Save canceled, cannot save to _.icf");
                return;
            }
            if (!ServiceExportFile.FileName.EndsWith(".icf", StringComparison.CurrentCultureIgnoreCase))
            {
                DmcObject.Log.Trace("Save canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            ServiceToolData.General.Info.ProjectName = System.IO.Path.GetFileNameWithoutExtension(ServiceExportFile.FileName);
            ServiceToolData.SerializeToFile(ServiceExportFile.FileName);
            DmcObject.Log.Trace("Project saved as {0}", ServiceExportFile.FileName);
        }

        /// <summary>
        /// Maps a connector position string to a connector name and shape; RTDiagram_Paste reads it
        /// after Display_diagram.Paste and clears it in its finally block.
        /// </summary>
        public Dictionary<string, Tuple<string, BlockShape>> connectorMappings { get; set; }
        /// <summary>
        /// Deselects selected items that do not allow copying, then copies what is still selected,
        /// so only permitted shapes reach the clipboard.
        /// </summary>
        private void RTDiagram_Copy(object o)
        {
            var selectedItems = Display_diagram.SelectedItems.ToList();
            foreach (var item in selectedItems)
            {
                if (item is BlockShape)
                    (item as BlockShape).IsSelected = (item as BlockShape).AllowCopy;

                if (item is MacroConnShape)
                    (item as MacroConnShape).IsSelected = (item as MacroConnShape).AllowCopy;
            }
            Display_diagram.Copy();
        }
        /// <summary>
        /// Pastes the clipboard diagram XML as new blocks: each pasted block gets a free ID of the
        /// same type, its connections are rebuilt from connectorMappings, and its settings are
        /// copied from the original block.
        /// </summary>
        private void RTDiagram_Paste(object o)
        {
            // The original text is kept so the finally block can restore it, because the clipboard
            // is changed below.
            string rawxml = Clipboard.GetText();
            List<Tuple<string, string>> mapping = new List<Tuple<string, string>>();
            List<Tuple<ushort, ushort>> blocks = new List<Tuple<ushort, ushort>>();
            bool parse_success = false;
            try
            {
                var xdoc = XDocument.Parse(rawxml);
                var all_shapes = xdoc.XPathSelectElements("/RadDiagram/Shapes/BlockShape");
                foreach (var blockshape in all_shapes)
                {
                    // Set on each BlockShape, so clipboard XML that has no BlockShape elements
                    // leaves parse_success false and nothing is pasted.
                    parse_success = true;
                    var mid = blockshape.Attribute("MyID");
                    if (mid == null)
                    {
                        parse_success = false;
                        break;
                    }
                    var orig = Convert.ToUInt16(mid.Value);
                    // A result of -1 means no block of that type is free, and the whole paste is
                    // dropped.
                    var new_id = DiagramContent.FindFreeBlock(orig);
                    if (new_id == -1)
                    {
                        parse_success = false;
                        MessageBox.Show(" Not enough " + DiagramContent.ToolboxGallery.BlockNames[orig >> 8] + " blocks free.", "", MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                        break;
                    }
                    // The new ID keeps the original type byte and adds FindFreeBlock's result; for
                    // example an original of 0x0502 and a result of 4 give 0x0504.
                    InputBlockSelect block_select = (InputBlockSelect)(orig & 0xFF00);
                    blocks.Add(new Tuple<ushort,ushort>(orig, (ushort)(block_select + new_id)));
                }
                if (parse_success)
                {
                    // Connections are read only after every block has been given an ID.
                    var all_connectors = xdoc.XPathSelectElements("/RadDiagram/Connections/RadDiagramConnection").ToArray();
                    if (all_connectors.Any())
                    {
                        foreach (var connector in all_connectors)
                        {
                            var source = connector.Attribute("SourceConnectorPosition").Value;
                            var target = connector.Attribute("TargetConnectorPosition").Value;
                            mapping.Add(new Tuple<string, string>(source, target));
                        }
                        // Connections are taken out of the clipboard XML so Paste creates only the
                        // shapes; they are added again below through connectorMappings.
                        xdoc.Element("RadDiagram").Element("Connections").Elements("RadDiagramConnection").Remove();
                        Clipboard.SetText(xdoc.ToString());
                    }
                }
            }
            catch (Exception)
            {
                parse_success = false;
            }
            finally
            {
                // Runs after parsing whether it worked or not, passing each chosen ID to
                // SetFreeBlock.
                foreach(var b in blocks)
                    DiagramContent.SetFreeBlock(b.Item2);
            }
            // Any exception during parsing, such as text that is not XML or a connection without a
            // position attribute, leaves parse_success false and skips the paste.
            if (parse_success)
            {
                try
                {
                    // Pasting stays true for the length of the paste and is reset in the finally
                    // block even when an exception is thrown.
                    DiagramContent.Pasting = true;
                    Display_diagram.Paste();
                    foreach (var conn_tuple in mapping)
                    {
                        // A connection is rebuilt only when both of its recorded positions appear
                        // in connectorMappings.
                        if (connectorMappings.ContainsKey(conn_tuple.Item1) && connectorMappings.ContainsKey(conn_tuple.Item2))
                        {
                            var source = connectorMappings[conn_tuple.Item1];
                            var target = connectorMappings[conn_tuple.Item2];
                            var sourceConnectorName = source.Item1;
                            var targetConnectorName = target.Item1;
                            var conn = Display_diagram.AddConnection(source.Item2, target.Item2, sourceConnectorName, targetConnectorName, false);
                            // A connector name is one letter followed by a number; the case of the
                            // source's letter decides which end's number is the SPN and which is
                            // the input selection.
                            var sD = sourceConnectorName.Substring(0, 1);
                            var tD = targetConnectorName.Substring(0, 1);
                            var sourcenum = int.Parse(sourceConnectorName.Substring(1));
                            var targetnum = int.Parse(targetConnectorName.Substring(1));
                            SPN tspn;
                            InputBlockSelect tspn2;
                            // With a lowercase source letter, the target number is the SPN and the
                            // source number the input selection; otherwise the two are swapped.
                            if (Char.IsLower(sD[0]))
                            {
                                tspn = (SPN)targetnum;
                                tspn2 = (InputBlockSelect)sourcenum;
                            }
                            else
                            {
                                tspn = (SPN)sourcenum;
                                tspn2 = (InputBlockSelect)targetnum;
                            }
                            (conn as RadDiagramConnection).StrokeThickness = 2.0;
                            DiagramContent.selectInput(tspn, tspn2);
                        }
                    }
                    // Copies each original block's settings to its new ID in the current macro,
                    // once the shapes and connections exist.
                    foreach (var block_tuple in blocks)
                        DiagramContent.Copy_Block_Settings(block_tuple.Item1, block_tuple.Item2, CurrentMacroIndex);
                }
                finally
                {
                    // Puts the user's original clipboard text back and empties connectorMappings,
                    // so the next paste starts with no stale entries.
                    Clipboard.SetText(rawxml);
                    connectorMappings.Clear();
                    DiagramContent.Pasting = false;
                }
            }
        }
    }
}
