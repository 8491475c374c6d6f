namespace AlmeTro.Modules.Evdr0201a.Resources.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Evdr0201aText {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Evdr0201aText() {
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("AlmeTro.Modules.Evdr0201a.Resources.Strings.Evdr0201aText", typeof(Evdr0201aText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string CommScreen_Adapter {
            get {
                return ResourceManager.GetString("CommScreen_Adapter", resourceCulture);
            }
        }
        public static string CommScreen_Baud {
            get {
                return ResourceManager.GetString("CommScreen_Baud", resourceCulture);
            }
        }
        public static string CommScreen_CommunicationDevice {
            get {
                return ResourceManager.GetString("CommScreen_CommunicationDevice", resourceCulture);
            }
        }
        public static string CommScreen_DownloadFirmware {
            get {
                return ResourceManager.GetString("CommScreen_DownloadFirmware", resourceCulture);
            }
        }
        public static string CommScreen_EvdrSearch {
            get {
                return ResourceManager.GetString("CommScreen_EvdrSearch", resourceCulture);
            }
        }
        public static string CommScreen_Exdr_Address {
            get {
                return ResourceManager.GetString("CommScreen_Exdr_Address", resourceCulture);
            }
        }
        public static string CommScreen_FirmwareUpdate {
            get {
                return ResourceManager.GetString("CommScreen_FirmwareUpdate", resourceCulture);
            }
        }
        public static string CommScreen_I_Address {
            get {
                return ResourceManager.GetString("CommScreen_I_Address", resourceCulture);
            }
        }
        public static string CommScreen_I_Baud {
            get {
                return ResourceManager.GetString("CommScreen_I_Baud", resourceCulture);
            }
        }
        public static string CommScreen_I_CheckConnection {
            get {
                return ResourceManager.GetString("CommScreen_I_CheckConnection", resourceCulture);
            }
        }
        public static string CommScreen_I_Download {
            get {
                return ResourceManager.GetString("CommScreen_I_Download", resourceCulture);
            }
        }
        public static string CommScreen_I_Port {
            get {
                return ResourceManager.GetString("CommScreen_I_Port", resourceCulture);
            }
        }
        public static string CommScreen_SearchComplete {
            get {
                return ResourceManager.GetString("CommScreen_SearchComplete", resourceCulture);
            }
        }
        public static string CommScreen_SearchFailed {
            get {
                return ResourceManager.GetString("CommScreen_SearchFailed", resourceCulture);
            }
        }
        public static string CommScreen_SearchProgress_0_1 {
            get {
                return ResourceManager.GetString("CommScreen_SearchProgress_0_1", resourceCulture);
            }
        }
        public static string CommScreen_SearchStopped {
            get {
                return ResourceManager.GetString("CommScreen_SearchStopped", resourceCulture);
            }
        }
        public static string CommScreen_SelectButtonText {
            get {
                return ResourceManager.GetString("CommScreen_SelectButtonText", resourceCulture);
            }
        }
        public static string CommScreen_StartButtonText {
            get {
                return ResourceManager.GetString("CommScreen_StartButtonText", resourceCulture);
            }
        }
        public static string CommScreen_StartingSearch {
            get {
                return ResourceManager.GetString("CommScreen_StartingSearch", resourceCulture);
            }
        }
        public static string CommScreen_StopButtonText {
            get {
                return ResourceManager.GetString("CommScreen_StopButtonText", resourceCulture);
            }
        }
        public static string CommScreen_StoppingSearch {
            get {
                return ResourceManager.GetString("CommScreen_StoppingSearch", resourceCulture);
            }
        }
        public static string CommunicationViewModel_Failed_to_enable_CAN_module {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Failed_to_enable_CAN_module", resourceCulture);
            }
        }
        public static string CommunicationViewModel_Failed_to_read_Firmware_file {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Failed_to_read_Firmware_file", resourceCulture);
            }
        }
        public static string ConnectionStatus_Offline {
            get {
                return ResourceManager.GetString("ConnectionStatus_Offline", resourceCulture);
            }
        }
        public static string ConnectionStatus_Online {
            get {
                return ResourceManager.GetString("ConnectionStatus_Online", resourceCulture);
            }
        }
        public static string Evdr0201a_Firmware_File_Dialog_Filter {
            get {
                return ResourceManager.GetString("Evdr0201a_Firmware_File_Dialog_Filter", resourceCulture);
            }
        }
        public static string Evdr0201a_Firmware_Logon_Error_Caption {
            get {
                return ResourceManager.GetString("Evdr0201a_Firmware_Logon_Error_Caption", resourceCulture);
            }
        }
        public static string Evdr0201a_Firmware_Download_Failed_Error_Caption {
            get {
                return ResourceManager.GetString("Evdr0201a_Firmware_Download_Failed_Error_Caption", resourceCulture);
            }
        }
        public static string Evdr0201aDisplayText {
            get {
                return ResourceManager.GetString("Evdr0201aDisplayText", resourceCulture);
            }
        }
        public static string InfoScreen_FirmwareVersion {
            get {
                return ResourceManager.GetString("InfoScreen_FirmwareVersion", resourceCulture);
            }
        }
        public static string InfoScreen_I_FirmwareVersion {
            get {
                return ResourceManager.GetString("InfoScreen_I_FirmwareVersion", resourceCulture);
            }
        }
        public static string InfoScreen_I_ProjectName {
            get {
                return ResourceManager.GetString("InfoScreen_I_ProjectName", resourceCulture);
            }
        }
        public static string InfoScreen_ModelType {
            get {
                return ResourceManager.GetString("InfoScreen_ModelType", resourceCulture);
            }
        }
        public static string InfoScreen_ProductionID {
            get {
                return ResourceManager.GetString("InfoScreen_ProductionID", resourceCulture);
            }
        }
        public static string InfoScreen_ProductionVersion {
            get {
                return ResourceManager.GetString("InfoScreen_ProductionVersion", resourceCulture);
            }
        }
        public static string InfoScreen_ProjectName {
            get {
                return ResourceManager.GetString("InfoScreen_ProjectName", resourceCulture);
            }
        }
        public static string InfoScreen_SecurityEnable {
            get {
                return ResourceManager.GetString("InfoScreen_SecurityEnable", resourceCulture);
            }
        }
        public static string InfoScreen_SecurityEntry {
            get {
                return ResourceManager.GetString("InfoScreen_SecurityEntry", resourceCulture);
            }
        }
        public static string InfoScreen_SecurityKey {
            get {
                return ResourceManager.GetString("InfoScreen_SecurityKey", resourceCulture);
            }
        }
        public static string InputScreen_ARampDown {
            get {
                return ResourceManager.GetString("InputScreen_ARampDown", resourceCulture);
            }
        }
        public static string InputScreen_ARampDownUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_ARampDownUnitsFormat", resourceCulture);
            }
        }
        public static string InputScreen_ARampUp {
            get {
                return ResourceManager.GetString("InputScreen_ARampUp", resourceCulture);
            }
        }
        public static string InputScreen_ARampUpUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_ARampUpUnitsFormat", resourceCulture);
            }
        }
        public static string InputScreen_BRampDown {
            get {
                return ResourceManager.GetString("InputScreen_BRampDown", resourceCulture);
            }
        }
        public static string InputScreen_BRampDownUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_BRampDownUnitsFormat", resourceCulture);
            }
        }
        public static string InputScreen_BRampUp {
            get {
                return ResourceManager.GetString("InputScreen_BRampUp", resourceCulture);
            }
        }
        public static string InputScreen_BRampUpUnitsFormat {
            get {
                return ResourceManager.GetString("InputScreen_BRampUpUnitsFormat", resourceCulture);
            }
        }
        public static string InputScreen_I_InputBias {
            get {
                return ResourceManager.GetString("InputScreen_I_InputBias", resourceCulture);
            }
        }
        public static string InputScreen_I_InputError {
            get {
                return ResourceManager.GetString("InputScreen_I_InputError", resourceCulture);
            }
        }
        public static string InputScreen_I_InputRamp {
            get {
                return ResourceManager.GetString("InputScreen_I_InputRamp", resourceCulture);
            }
        }
        public static string InputScreen_I_InputTypeSelection {
            get {
                return ResourceManager.GetString("InputScreen_I_InputTypeSelection", resourceCulture);
            }
        }
        public static string InputScreen_InputBias {
            get {
                return ResourceManager.GetString("InputScreen_InputBias", resourceCulture);
            }
        }
        public static string InputScreen_InputErrorMax {
            get {
                return ResourceManager.GetString("InputScreen_InputErrorMax", resourceCulture);
            }
        }
        public static string InputScreen_InputErrorMin {
            get {
                return ResourceManager.GetString("InputScreen_InputErrorMin", resourceCulture);
            }
        }
        public static string InputScreen_InputTypeSelection {
            get {
                return ResourceManager.GetString("InputScreen_InputTypeSelection", resourceCulture);
            }
        }
        public static string InputScreen_PullCenter {
            get {
                return ResourceManager.GetString("InputScreen_PullCenter", resourceCulture);
            }
        }
        public static string InputScreen_PullDown {
            get {
                return ResourceManager.GetString("InputScreen_PullDown", resourceCulture);
            }
        }
        public static string InputScreen_PullUp {
            get {
                return ResourceManager.GetString("InputScreen_PullUp", resourceCulture);
            }
        }
        public static string J1939Screen_DataLength {
            get {
                return ResourceManager.GetString("J1939Screen_DataLength", resourceCulture);
            }
        }
        public static string J1939Screen_EnableTransmit {
            get {
                return ResourceManager.GetString("J1939Screen_EnableTransmit", resourceCulture);
            }
        }
        public static string J1939Screen_I_Address {
            get {
                return ResourceManager.GetString("J1939Screen_I_Address", resourceCulture);
            }
        }
        public static string J1939Screen_I_Baud {
            get {
                return ResourceManager.GetString("J1939Screen_I_Baud", resourceCulture);
            }
        }
        public static string J1939Screen_I_RXA_Length {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_Length", resourceCulture);
            }
        }
        public static string J1939Screen_I_RXA_PGN {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_PGN", resourceCulture);
            }
        }
        public static string J1939Screen_I_RXA_Start_Bit {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_Start_Bit", resourceCulture);
            }
        }
        public static string J1939Screen_I_RXA_Time {
            get {
                return ResourceManager.GetString("J1939Screen_I_RXA_Time", resourceCulture);
            }
        }
        public static string J1939Screen_I_TXEnable {
            get {
                return ResourceManager.GetString("J1939Screen_I_TXEnable", resourceCulture);
            }
        }
        public static string J1939Screen_I_TXPGN {
            get {
                return ResourceManager.GetString("J1939Screen_I_TXPGN", resourceCulture);
            }
        }
        public static string J1939Screen_I_TXtime {
            get {
                return ResourceManager.GetString("J1939Screen_I_TXtime", resourceCulture);
            }
        }
        public static string J1939Screen_PGN {
            get {
                return ResourceManager.GetString("J1939Screen_PGN", resourceCulture);
            }
        }
        public static string J1939Screen_ReceiveACoilCommandMessage {
            get {
                return ResourceManager.GetString("J1939Screen_ReceiveACoilCommandMessage", resourceCulture);
            }
        }
        public static string J1939Screen_ReceiveBCoilCommandMessage {
            get {
                return ResourceManager.GetString("J1939Screen_ReceiveBCoilCommandMessage", resourceCulture);
            }
        }
        public static string J1939Screen_StartBit {
            get {
                return ResourceManager.GetString("J1939Screen_StartBit", resourceCulture);
            }
        }
        public static string J1939Screen_Timeout {
            get {
                return ResourceManager.GetString("J1939Screen_Timeout", resourceCulture);
            }
        }
        public static string J1939Screen_TransmitAnalogInput {
            get {
                return ResourceManager.GetString("J1939Screen_TransmitAnalogInput", resourceCulture);
            }
        }
        public static string J1939Screen_TransmitRate {
            get {
                return ResourceManager.GetString("J1939Screen_TransmitRate", resourceCulture);
            }
        }
        public static string MonitorScreen_ACoil {
            get {
                return ResourceManager.GetString("MonitorScreen_ACoil", resourceCulture);
            }
        }
        public static string MonitorScreen_ACommandOutput {
            get {
                return ResourceManager.GetString("MonitorScreen_ACommandOutput", resourceCulture);
            }
        }
        public static string MonitorScreen_BCoil {
            get {
                return ResourceManager.GetString("MonitorScreen_BCoil", resourceCulture);
            }
        }
        public static string MonitorScreen_BCommandOutput {
            get {
                return ResourceManager.GetString("MonitorScreen_BCommandOutput", resourceCulture);
            }
        }
        public static string MonitorScreen_CurrentUnits {
            get {
                return ResourceManager.GetString("MonitorScreen_CurrentUnits", resourceCulture);
            }
        }
        public static string MonitorScreen_Enable {
            get {
                return ResourceManager.GetString("MonitorScreen_Enable", resourceCulture);
            }
        }
        public static string MonitorScreen_ExportChartData {
            get {
                return ResourceManager.GetString("MonitorScreen_ExportChartData", resourceCulture);
            }
        }
        public static string MonitorScreen_I_Manual {
            get {
                return ResourceManager.GetString("MonitorScreen_I_Manual", resourceCulture);
            }
        }
        public static string MonitorScreen_ManualJ1939Control {
            get {
                return ResourceManager.GetString("MonitorScreen_ManualJ1939Control", resourceCulture);
            }
        }
        public static string NavPane_Communication {
            get {
                return ResourceManager.GetString("NavPane_Communication", resourceCulture);
            }
        }
        public static string NavPane_ExternalInput {
            get {
                return ResourceManager.GetString("NavPane_ExternalInput", resourceCulture);
            }
        }
        public static string NavPane_Information {
            get {
                return ResourceManager.GetString("NavPane_Information", resourceCulture);
            }
        }
        public static string NavPane_J1939Settings {
            get {
                return ResourceManager.GetString("NavPane_J1939Settings", resourceCulture);
            }
        }
        public static string NavPane_Monitor {
            get {
                return ResourceManager.GetString("NavPane_Monitor", resourceCulture);
            }
        }
        public static string NavPane_OutputSettings {
            get {
                return ResourceManager.GetString("NavPane_OutputSettings", resourceCulture);
            }
        }
        public static string NavPane_ScaleSettings {
            get {
                return ResourceManager.GetString("NavPane_ScaleSettings", resourceCulture);
            }
        }
        public static string NewScreen_AnalogOrFrequencyInputControl {
            get {
                return ResourceManager.GetString("NewScreen_AnalogOrFrequencyInputControl", resourceCulture);
            }
        }
        public static string NewScreen_DigitalInputControl {
            get {
                return ResourceManager.GetString("NewScreen_DigitalInputControl", resourceCulture);
            }
        }
        public static string NewScreen_DualOutputDualSlope {
            get {
                return ResourceManager.GetString("NewScreen_DualOutputDualSlope", resourceCulture);
            }
        }
        public static string NewScreen_DualOutputSingleSlope {
            get {
                return ResourceManager.GetString("NewScreen_DualOutputSingleSlope", resourceCulture);
            }
        }
        public static string NewScreen_SelectProjectType {
            get {
                return ResourceManager.GetString("NewScreen_SelectProjectType", resourceCulture);
            }
        }
        public static string NewScreen_SingleOutputDualSlope {
            get {
                return ResourceManager.GetString("NewScreen_SingleOutputDualSlope", resourceCulture);
            }
        }
        public static string NewScreen_SingleOutputSingleSlope {
            get {
                return ResourceManager.GetString("NewScreen_SingleOutputSingleSlope", resourceCulture);
            }
        }
        public static string NewScreen_ThreeStateDualOutput {
            get {
                return ResourceManager.GetString("NewScreen_ThreeStateDualOutput", resourceCulture);
            }
        }
        public static string NewScreen_ThreeStateSingleOutput {
            get {
                return ResourceManager.GetString("NewScreen_ThreeStateSingleOutput", resourceCulture);
            }
        }
        public static string NewScreen_TwoStateDualOutput {
            get {
                return ResourceManager.GetString("NewScreen_TwoStateDualOutput", resourceCulture);
            }
        }
        public static string NewScreen_TwoStateSingleOutput {
            get {
                return ResourceManager.GetString("NewScreen_TwoStateSingleOutput", resourceCulture);
            }
        }
        public static string OutputScreen_ACoilOutput {
            get {
                return ResourceManager.GetString("OutputScreen_ACoilOutput", resourceCulture);
            }
        }
        public static string OutputScreen_BCoilOutput {
            get {
                return ResourceManager.GetString("OutputScreen_BCoilOutput", resourceCulture);
            }
        }
        public static string OutputScreen_I_Frequency {
            get {
                return ResourceManager.GetString("OutputScreen_I_Frequency", resourceCulture);
            }
        }
        public static string OutputScreen_I_Ramp {
            get {
                return ResourceManager.GetString("OutputScreen_I_Ramp", resourceCulture);
            }
        }
        public static string OutputScreen_OutputFrequency {
            get {
                return ResourceManager.GetString("OutputScreen_OutputFrequency", resourceCulture);
            }
        }
        public static string OutputScreen_RampDownRate {
            get {
                return ResourceManager.GetString("OutputScreen_RampDownRate", resourceCulture);
            }
        }
        public static string OutputScreen_RampUpRate {
            get {
                return ResourceManager.GetString("OutputScreen_RampUpRate", resourceCulture);
            }
        }
        public static string Ribbon_DeviceConfiguration {
            get {
                return ResourceManager.GetString("Ribbon_DeviceConfiguration", resourceCulture);
            }
        }
        public static string Ribbon_DeviceConnection {
            get {
                return ResourceManager.GetString("Ribbon_DeviceConnection", resourceCulture);
            }
        }
        public static string Ribbon_Help {
            get {
                return ResourceManager.GetString("Ribbon_Help", resourceCulture);
            }
        }
        public static string Ribbon_LogOffCommand {
            get {
                return ResourceManager.GetString("Ribbon_LogOffCommand", resourceCulture);
            }
        }
        public static string Ribbon_LogOnCommand {
            get {
                return ResourceManager.GetString("Ribbon_LogOnCommand", resourceCulture);
            }
        }
        public static string Ribbon_ReadCommand {
            get {
                return ResourceManager.GetString("Ribbon_ReadCommand", resourceCulture);
            }
        }
        public static string Ribbon_WriteCommand {
            get {
                return ResourceManager.GetString("Ribbon_WriteCommand", resourceCulture);
            }
        }
        public static string ScaleScreen_Breakpoints {
            get {
                return ResourceManager.GetString("ScaleScreen_Breakpoints", resourceCulture);
            }
        }
        public static string ScaleScreen_CurrentUnits {
            get {
                return ResourceManager.GetString("ScaleScreen_CurrentUnits", resourceCulture);
            }
        }
        public static string ScaleScreen_DigitalBattery {
            get {
                return ResourceManager.GetString("ScaleScreen_DigitalBattery", resourceCulture);
            }
        }
        public static string ScaleScreen_DigitalGround {
            get {
                return ResourceManager.GetString("ScaleScreen_DigitalGround", resourceCulture);
            }
        }
        public static string ScaleScreen_DigitalOpen {
            get {
                return ResourceManager.GetString("ScaleScreen_DigitalOpen", resourceCulture);
            }
        }
        public static string ScaleScreen_I_Breakpoints {
            get {
                return ResourceManager.GetString("ScaleScreen_I_Breakpoints", resourceCulture);
            }
        }
        public static string ScaleScreen_I_InputType {
            get {
                return ResourceManager.GetString("ScaleScreen_I_InputType", resourceCulture);
            }
        }
        public static string ScaleScreen_InputSignal {
            get {
                return ResourceManager.GetString("ScaleScreen_InputSignal", resourceCulture);
            }
        }
        public static string ScaleScreen_OutputCurrent {
            get {
                return ResourceManager.GetString("ScaleScreen_OutputCurrent", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalBreakpoint1 {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalBreakpoint1", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalBreakpoint2 {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalBreakpoint2", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalBreakpoint3 {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalBreakpoint3", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalEnd {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalEnd", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalMax {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalMax", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalMin {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalMin", resourceCulture);
            }
        }
        public static string ScaleScreen_SignalStart {
            get {
                return ResourceManager.GetString("ScaleScreen_SignalStart", resourceCulture);
            }
        }
        public static string ToolsRibbon_Communications {
            get {
                return ResourceManager.GetString("ToolsRibbon_Communications", resourceCulture);
            }
        }
    }
}
