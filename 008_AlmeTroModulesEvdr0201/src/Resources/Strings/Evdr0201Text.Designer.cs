namespace AlmeTro.Modules.Evdr0201.Resources.Strings {
    using System;
    
    
    /// <summary>
    ///   Een sterk getypeerde bronklasse om afhankelijk van de taal toegankelijke resources te zoeken enzovoort.
    /// </summary>
    // Deze klasse is automatisch gegenereerd door de klas StronglyTypedResourceBuilder
    // met gebruik van een hulpmiddel zoals ResGen of Visual Studio.
    // Als u leden wilt toevoegen of verwijderen, bewerkt u het .ResX-bestand, voert u ResGen
    // met de optie /str opnieuw uit of bouwt u uw VS-project opnieuw.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Evdr0201Text {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Evdr0201Text() {
        }
        
        /// <summary>
        ///   Retourneert de in de cache opgeslagen ResourceManager-exemplaar dat door deze klasse wordt gebruikt.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlmeTro.Modules.Evdr0201.Resources.Strings.Evdr0201Text", typeof(Evdr0201Text).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overschrijft de huidige thread-CurrentUICulture-eigenschap voor alle
        ///   resourcen die worden verwerkt met behulp van deze in sterke mate getypeerde klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Adapter.
        /// </summary>
        public static string CommScreen_Adapter {
            get {
                return ResourceManager.GetString("CommScreen_Adapter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Baud:.
        /// </summary>
        public static string CommScreen_Baud {
            get {
                return ResourceManager.GetString("CommScreen_Baud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Communication device.
        /// </summary>
        public static string CommScreen_CommunicationDevice {
            get {
                return ResourceManager.GetString("CommScreen_CommunicationDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam DOWNLOAD FIRMWARE.
        /// </summary>
        public static string CommScreen_DownloadFirmware {
            get {
                return ResourceManager.GetString("CommScreen_DownloadFirmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam EVDR Network Search.
        /// </summary>
        public static string CommScreen_EvdrSearch {
            get {
                return ResourceManager.GetString("CommScreen_EvdrSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Zoekt een gelokaliseerde tekenreeks met de naam EXDR Address:.
        /// </summary>
        public static string CommScreen_Exdr_Address {
            get {
                return ResourceManager.GetString("CommScreen_Exdr_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Firmware Update.
        /// </summary>
        public static string CommScreen_FirmwareUpdate {
            get {
                return ResourceManager.GetString("CommScreen_FirmwareUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam EVDR Address:.
        /// </summary>
        public static string CommScreen_I_Address {
            get {
                return ResourceManager.GetString("CommScreen_I_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Click Connect on the toolbar to check communication with the device..
        /// </summary>
        public static string CommScreen_I_Baud {
            get {
                return ResourceManager.GetString("CommScreen_I_Baud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Entry of the network search parameters..
        /// </summary>
        public static string CommScreen_I_CheckConnection {
            get {
                return ResourceManager.GetString("CommScreen_I_CheckConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Select the firmware update filename then click the download button..
        /// </summary>
        public static string CommScreen_I_Download {
            get {
                return ResourceManager.GetString("CommScreen_I_Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Click Connect on the toolbar to check communication with the device..
        /// </summary>
        public static string CommScreen_I_Port {
            get {
                return ResourceManager.GetString("CommScreen_I_Port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Found {0} device(s)..
        /// </summary>
        public static string CommScreen_SearchComplete {
            get {
                return ResourceManager.GetString("CommScreen_SearchComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Failed to open {0}..
        /// </summary>
        public static string CommScreen_SearchFailed {
            get {
                return ResourceManager.GetString("CommScreen_SearchFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Search: {0}/{1}.
        /// </summary>
        public static string CommScreen_SearchProgress_0_1 {
            get {
                return ResourceManager.GetString("CommScreen_SearchProgress_0_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Search Stopped..
        /// </summary>
        public static string CommScreen_SearchStopped {
            get {
                return ResourceManager.GetString("CommScreen_SearchStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam SELECT.
        /// </summary>
        public static string CommScreen_SelectButtonText {
            get {
                return ResourceManager.GetString("CommScreen_SelectButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam START.
        /// </summary>
        public static string CommScreen_StartButtonText {
            get {
                return ResourceManager.GetString("CommScreen_StartButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Starting search, please wait....
        /// </summary>
        public static string CommScreen_StartingSearch {
            get {
                return ResourceManager.GetString("CommScreen_StartingSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam STOP.
        /// </summary>
        public static string CommScreen_StopButtonText {
            get {
                return ResourceManager.GetString("CommScreen_StopButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Stopping search, please wait....
        /// </summary>
        public static string CommScreen_StoppingSearch {
            get {
                return ResourceManager.GetString("CommScreen_StoppingSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Failed to enable CAN module ({0}):
        ///{1}.
        /// </summary>
        public static string CommunicationViewModel_Failed_to_enable_CAN_module {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Failed_to_enable_CAN_module", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Failed to open the chosen file.
        ///Please make sure the file is valid and not in use..
        /// </summary>
        public static string CommunicationViewModel_Failed_to_read_Firmware_file {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Failed_to_read_Firmware_file", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Offline (unable to find device).
        /// </summary>
        public static string ConnectionStatus_Offline {
            get {
                return ResourceManager.GetString("ConnectionStatus_Offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Online {0}.
        /// </summary>
        public static string ConnectionStatus_Online {
            get {
                return ResourceManager.GetString("ConnectionStatus_Online", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam FW Files (*.hex, *.fwf)|*.hex;*.fwf|All Files (*.*)|*.*.
        /// </summary>
        public static string Evdr0201_Firmware_File_Dialog_Filter {
            get {
                return ResourceManager.GetString("Evdr0201_Firmware_File_Dialog_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam EVDR-0201..
        /// </summary>
        public static string Evdr0201DisplayText {
            get {
                return ResourceManager.GetString("Evdr0201DisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam FIRMWARE VERSION.
        /// </summary>
        public static string InfoScreen_FirmwareVersion {
            get {
                return ResourceManager.GetString("InfoScreen_FirmwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Firmware Version:.
        /// </summary>
        public static string InfoScreen_I_FirmwareVersion {
            get {
                return ResourceManager.GetString("InfoScreen_I_FirmwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Project Name:.
        /// </summary>
        public static string InfoScreen_I_ProjectName {
            get {
                return ResourceManager.GetString("InfoScreen_I_ProjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam MODEL TYPE.
        /// </summary>
        public static string InfoScreen_ModelType {
            get {
                return ResourceManager.GetString("InfoScreen_ModelType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam PRODUCTION VERSION.
        /// </summary>
        public static string InfoScreen_ProductionVersion {
            get {
                return ResourceManager.GetString("InfoScreen_ProductionVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam PROJECT NAME.
        /// </summary>
        public static string InfoScreen_ProjectName {
            get {
                return ResourceManager.GetString("InfoScreen_ProjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam SECURITY ENABLE.
        /// </summary>
        public static string InfoScreen_SecurityEnable {
            get {
                return ResourceManager.GetString("InfoScreen_SecurityEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam SECURITY ENTRY.
        /// </summary>
        public static string InfoScreen_SecurityEntry {
            get {
                return ResourceManager.GetString("InfoScreen_SecurityEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam SECURITY KEY (1).
        /// </summary>
        public static string InfoScreen_SecurityKey {
            get {
                return ResourceManager.GetString("InfoScreen_SecurityKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam A RAMP DOWN.
        /// </summary>
        public static string InputScreen_ARampDown {
            get {
                return ResourceManager.GetString("InputScreen_ARampDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam (msec).
        /// </summary>
        public static string InputScreen_ARampDownUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_ARampDownUnitsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam A RAMP UP.
        /// </summary>
        public static string InputScreen_ARampUp {
            get {
                return ResourceManager.GetString("InputScreen_ARampUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam (msec).
        /// </summary>
        public static string InputScreen_ARampUpUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_ARampUpUnitsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam B RAMP DOWN.
        /// </summary>
        public static string InputScreen_BRampDown {
            get {
                return ResourceManager.GetString("InputScreen_BRampDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam (msec).
        /// </summary>
        public static string InputScreen_BRampDownUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_BRampDownUnitsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam B RAMP UP.
        /// </summary>
        public static string InputScreen_BRampUp {
            get {
                return ResourceManager.GetString("InputScreen_BRampUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam (msec).
        /// </summary>
        public static string InputScreen_BRampUpUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_BRampUpUnitsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Input Bias %:.
        /// </summary>
        public static string InputScreen_I_InputBias {
            get {
                return ResourceManager.GetString("InputScreen_I_InputBias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Input Error:.
        /// </summary>
        public static string InputScreen_I_InputError {
            get {
                return ResourceManager.GetString("InputScreen_I_InputError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Input Ramp:.
        /// </summary>
        public static string InputScreen_I_InputRamp {
            get {
                return ResourceManager.GetString("InputScreen_I_InputRamp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Input Type Selection %:.
        /// </summary>
        public static string InputScreen_I_InputTypeSelection {
            get {
                return ResourceManager.GetString("InputScreen_I_InputTypeSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INPUT BIAS %.
        /// </summary>
        public static string InputScreen_InputBias {
            get {
                return ResourceManager.GetString("InputScreen_InputBias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INPUT ERROR ABOVE NORMAL RANGE.
        /// </summary>
        public static string InputScreen_InputErrorMax {
            get {
                return ResourceManager.GetString("InputScreen_InputErrorMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INPUT ERROR BELOW NORMAL RANGE.
        /// </summary>
        public static string InputScreen_InputErrorMin {
            get {
                return ResourceManager.GetString("InputScreen_InputErrorMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INPUT TYPE SELECTION %.
        /// </summary>
        public static string InputScreen_InputTypeSelection {
            get {
                return ResourceManager.GetString("InputScreen_InputTypeSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Center.
        /// </summary>
        public static string InputScreen_PullCenter {
            get {
                return ResourceManager.GetString("InputScreen_PullCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Down.
        /// </summary>
        public static string InputScreen_PullDown {
            get {
                return ResourceManager.GetString("InputScreen_PullDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Up.
        /// </summary>
        public static string InputScreen_PullUp {
            get {
                return ResourceManager.GetString("InputScreen_PullUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam J1939 Data Length.
        /// </summary>
        public static string J1939Screen_DataLength {
            get {
                return ResourceManager.GetString("J1939Screen_DataLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Enable.
        /// </summary>
        public static string J1939Screen_EnableTransmit {
            get {
                return ResourceManager.GetString("J1939Screen_EnableTransmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam J1939 Address:.
        /// </summary>
        public static string J1939Screen_I_Address {
            get {
                return ResourceManager.GetString("J1939Screen_I_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Baud Rate:.
        /// </summary>
        public static string J1939Screen_I_Baud {
            get {
                return ResourceManager.GetString("J1939Screen_I_Baud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam RXA PGN:.
        /// </summary>
        public static string J1939Screen_I_RXA_PGN {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_PGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Dither parameter values above will be used until
        ///a Dither PGN is received..
        /// </summary>
        public static string J1939Screen_I_RXA_Start_Bit {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_Start_Bit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam RXA Time-out:.
        /// </summary>
        public static string J1939Screen_I_RXA_Time {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam TX Enable:.
        /// </summary>
        public static string J1939Screen_I_TXEnable {
            get {
                return ResourceManager.GetString("J1939Screen_I_TXEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam TXA PGN:.
        /// </summary>
        public static string J1939Screen_I_TXPGN {
            get {
                return ResourceManager.GetString("J1939Screen_I_TXPGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam TXA Rate (msec):.
        /// </summary>
        public static string J1939Screen_I_TXtime {
            get {
                return ResourceManager.GetString("J1939Screen_I_TXtime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam PGN.
        /// </summary>
        public static string J1939Screen_PGN {
            get {
                return ResourceManager.GetString("J1939Screen_PGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Receive A Coil Command Message.
        /// </summary>
        public static string J1939Screen_ReceiveACoilCommandMessage {
            get {
                return ResourceManager.GetString("J1939Screen_ReceiveACoilCommandMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Receive B Coil Command Message.
        /// </summary>
        public static string J1939Screen_ReceiveBCoilCommandMessage {
            get {
                return ResourceManager.GetString("J1939Screen_ReceiveBCoilCommandMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Start Bit.
        /// </summary>
        public static string J1939Screen_StartBit {
            get {
                return ResourceManager.GetString("J1939Screen_StartBit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Timeout.
        /// </summary>
        public static string J1939Screen_Timeout {
            get {
                return ResourceManager.GetString("J1939Screen_Timeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Transmit Analog Input.
        /// </summary>
        public static string J1939Screen_TransmitAnalogInput {
            get {
                return ResourceManager.GetString("J1939Screen_TransmitAnalogInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Transmit Rate.
        /// </summary>
        public static string J1939Screen_TransmitRate {
            get {
                return ResourceManager.GetString("J1939Screen_TransmitRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam A Coil:.
        /// </summary>
        public static string MonitorScreen_ACoil {
            get {
                return ResourceManager.GetString("MonitorScreen_ACoil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam A COMMAND OUTPUT.
        /// </summary>
        public static string MonitorScreen_ACommandOutput {
            get {
                return ResourceManager.GetString("MonitorScreen_ACommandOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam B Coil:.
        /// </summary>
        public static string MonitorScreen_BCoil {
            get {
                return ResourceManager.GetString("MonitorScreen_BCoil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam B COMMAND OUTPUT.
        /// </summary>
        public static string MonitorScreen_BCommandOutput {
            get {
                return ResourceManager.GetString("MonitorScreen_BCommandOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam mA.
        /// </summary>
        public static string MonitorScreen_CurrentUnits {
            get {
                return ResourceManager.GetString("MonitorScreen_CurrentUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Enable:.
        /// </summary>
        public static string MonitorScreen_Enable {
            get {
                return ResourceManager.GetString("MonitorScreen_Enable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Export Chart Data.
        /// </summary>
        public static string MonitorScreen_ExportChartData {
            get {
                return ResourceManager.GetString("MonitorScreen_ExportChartData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Manual.
        /// </summary>
        public static string MonitorScreen_I_Manual {
            get {
                return ResourceManager.GetString("MonitorScreen_I_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam MANUAL J1939 CONTROL.
        /// </summary>
        public static string MonitorScreen_ManualJ1939Control {
            get {
                return ResourceManager.GetString("MonitorScreen_ManualJ1939Control", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam COMMUNICATION.
        /// </summary>
        public static string NavPane_Communication {
            get {
                return ResourceManager.GetString("NavPane_Communication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INPUT.
        /// </summary>
        public static string NavPane_ExternalInput {
            get {
                return ResourceManager.GetString("NavPane_ExternalInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INFORMATION.
        /// </summary>
        public static string NavPane_Information {
            get {
                return ResourceManager.GetString("NavPane_Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam J1939.
        /// </summary>
        public static string NavPane_J1939Settings {
            get {
                return ResourceManager.GetString("NavPane_J1939Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam MONITOR.
        /// </summary>
        public static string NavPane_Monitor {
            get {
                return ResourceManager.GetString("NavPane_Monitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam OUTPUT.
        /// </summary>
        public static string NavPane_OutputSettings {
            get {
                return ResourceManager.GetString("NavPane_OutputSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam SCALE.
        /// </summary>
        public static string NavPane_ScaleSettings {
            get {
                return ResourceManager.GetString("NavPane_ScaleSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Analog or Frequency Input Control.
        /// </summary>
        public static string NewScreen_AnalogOrFrequencyInputControl {
            get {
                return ResourceManager.GetString("NewScreen_AnalogOrFrequencyInputControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Digital Input Control.
        /// </summary>
        public static string NewScreen_DigitalInputControl {
            get {
                return ResourceManager.GetString("NewScreen_DigitalInputControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Dual Output Dual Slope.
        /// </summary>
        public static string NewScreen_DualOutputDualSlope {
            get {
                return ResourceManager.GetString("NewScreen_DualOutputDualSlope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Dual Output Single Slope.
        /// </summary>
        public static string NewScreen_DualOutputSingleSlope {
            get {
                return ResourceManager.GetString("NewScreen_DualOutputSingleSlope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Select Project Type:.
        /// </summary>
        public static string NewScreen_SelectProjectType {
            get {
                return ResourceManager.GetString("NewScreen_SelectProjectType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Single Output Dual Slope.
        /// </summary>
        public static string NewScreen_SingleOutputDualSlope {
            get {
                return ResourceManager.GetString("NewScreen_SingleOutputDualSlope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Single Output Single Slope.
        /// </summary>
        public static string NewScreen_SingleOutputSingleSlope {
            get {
                return ResourceManager.GetString("NewScreen_SingleOutputSingleSlope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Three State Dual Output.
        /// </summary>
        public static string NewScreen_ThreeStateDualOutput {
            get {
                return ResourceManager.GetString("NewScreen_ThreeStateDualOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Three State Single Output.
        /// </summary>
        public static string NewScreen_ThreeStateSingleOutput {
            get {
                return ResourceManager.GetString("NewScreen_ThreeStateSingleOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Two State Dual Output.
        /// </summary>
        public static string NewScreen_TwoStateDualOutput {
            get {
                return ResourceManager.GetString("NewScreen_TwoStateDualOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Two State Single Output.
        /// </summary>
        public static string NewScreen_TwoStateSingleOutput {
            get {
                return ResourceManager.GetString("NewScreen_TwoStateSingleOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam A COIL OUTPUT.
        /// </summary>
        public static string OutputScreen_ACoilOutput {
            get {
                return ResourceManager.GetString("OutputScreen_ACoilOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam B COIL OUTPUT.
        /// </summary>
        public static string OutputScreen_BCoilOutput {
            get {
                return ResourceManager.GetString("OutputScreen_BCoilOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam DITHER AMPLITUDE.
        /// </summary>
        public static string OutputScreen_DitherAmplitude {
            get {
                return ResourceManager.GetString("OutputScreen_DitherAmplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Dither Amplitude:.
        /// </summary>
        public static string OutputScreen_I_DitherAmplitude {
            get {
                return ResourceManager.GetString("OutputScreen_I_DitherAmplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Frequency:.
        /// </summary>
        public static string OutputScreen_I_Frequency {
            get {
                return ResourceManager.GetString("OutputScreen_I_Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam OUTPUT FREQUENCY.
        /// </summary>
        public static string OutputScreen_OutputFrequency {
            get {
                return ResourceManager.GetString("OutputScreen_OutputFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam CONFIGURATION.
        /// </summary>
        public static string Ribbon_DeviceConfiguration {
            get {
                return ResourceManager.GetString("Ribbon_DeviceConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam DEVICE CONNECTION.
        /// </summary>
        public static string Ribbon_DeviceConnection {
            get {
                return ResourceManager.GetString("Ribbon_DeviceConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam HELP.
        /// </summary>
        public static string Ribbon_Help {
            get {
                return ResourceManager.GetString("Ribbon_Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Log off.
        /// </summary>
        public static string Ribbon_LogOffCommand {
            get {
                return ResourceManager.GetString("Ribbon_LogOffCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Log on.
        /// </summary>
        public static string Ribbon_LogOnCommand {
            get {
                return ResourceManager.GetString("Ribbon_LogOnCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Read from Unit.
        /// </summary>
        public static string Ribbon_ReadCommand {
            get {
                return ResourceManager.GetString("Ribbon_ReadCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Write to Unit.
        /// </summary>
        public static string Ribbon_WriteCommand {
            get {
                return ResourceManager.GetString("Ribbon_WriteCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam BREAKPOINTS.
        /// </summary>
        public static string ScaleScreen_Breakpoints {
            get {
                return ResourceManager.GetString("ScaleScreen_Breakpoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam mA.
        /// </summary>
        public static string ScaleScreen_CurrentUnits {
            get {
                return ResourceManager.GetString("ScaleScreen_CurrentUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam DIGITAL BATT SIGNAL:.
        /// </summary>
        public static string ScaleScreen_DigitalBattery {
            get {
                return ResourceManager.GetString("ScaleScreen_DigitalBattery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam DIGITAL GROUND SIGNAL:.
        /// </summary>
        public static string ScaleScreen_DigitalGround {
            get {
                return ResourceManager.GetString("ScaleScreen_DigitalGround", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam DIGITAL OPEN SIGNAL:.
        /// </summary>
        public static string ScaleScreen_DigitalOpen {
            get {
                return ResourceManager.GetString("ScaleScreen_DigitalOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Breakpoint 1:.
        /// </summary>
        public static string ScaleScreen_I_Breakpoints {
            get {
                return ResourceManager.GetString("ScaleScreen_I_Breakpoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Input Type:.
        /// </summary>
        public static string ScaleScreen_I_InputType {
            get {
                return ResourceManager.GetString("ScaleScreen_I_InputType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam INPUT SIGNAL.
        /// </summary>
        public static string ScaleScreen_InputSignal {
            get {
                return ResourceManager.GetString("ScaleScreen_InputSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam OUTPUT CURRENT.
        /// </summary>
        public static string ScaleScreen_OutputCurrent {
            get {
                return ResourceManager.GetString("ScaleScreen_OutputCurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Signal Breakpoint 1:.
        /// </summary>
        public static string ScaleScreen_SignalBreakpoint1 {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalBreakpoint1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Signal End:.
        /// </summary>
        public static string ScaleScreen_SignalEnd {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Signal Max:.
        /// </summary>
        public static string ScaleScreen_SignalMax {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Signal Min:.
        /// </summary>
        public static string ScaleScreen_SignalMin {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Signal Start:.
        /// </summary>
        public static string ScaleScreen_SignalStart {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks met de naam Communications.
        /// </summary>
        public static string ToolsRibbon_Communications {
            get {
                return ResourceManager.GetString("ToolsRibbon_Communications", resourceCulture);
            }
        }
    }
}
