namespace AlmeTro.Modules.MITEZA.Resources.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MITEZAText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MITEZAText() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlmeTro.Modules.MITEZA.Resources.Strings.MITEZAText", typeof(MITEZAText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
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
        
        public static string CommScreen_CommunicationDevice {
            get {
                return ResourceManager.GetString("CommScreen_CommunicationDevice", resourceCulture);
            }
        }
        
        public static string CommScreen_DemoMode {
            get {
                return ResourceManager.GetString("CommScreen_DemoMode", resourceCulture);
            }
        }
        
        public static string CommScreen_I_Adapter {
            get {
                return ResourceManager.GetString("CommScreen_I_Adapter", resourceCulture);
            }
        }
        
        public static string CommScreen_I_DemoMode {
            get {
                return ResourceManager.GetString("CommScreen_I_DemoMode", resourceCulture);
            }
        }
        
        public static string CommScreen_I_Messages {
            get {
                return ResourceManager.GetString("CommScreen_I_Messages", resourceCulture);
            }
        }
        
        public static string CommScreen_Messages {
            get {
                return ResourceManager.GetString("CommScreen_Messages", resourceCulture);
            }
        }
        
        public static string CommScreen_SetToDemoMode {
            get {
                return ResourceManager.GetString("CommScreen_SetToDemoMode", resourceCulture);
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
        
        public static string MITEZADisplayText {
            get {
                return ResourceManager.GetString("MITEZADisplayText", resourceCulture);
            }
        }
        
        public static string ECDR0101_Firmware_File_Dialog_Filter {
            get {
                return ResourceManager.GetString("ECDR0101_Firmware_File_Dialog_Filter", resourceCulture);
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
        
        public static string InfoScreen_I_NumberSwitches {
            get {
                return ResourceManager.GetString("InfoScreen_I_NumberSwitches", resourceCulture);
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
        
        public static string InfoScreen_NumberOfSwitches {
            get {
                return ResourceManager.GetString("InfoScreen_NumberOfSwitches", resourceCulture);
            }
        }
        
        public static string InfoScreen_ProjectName {
            get {
                return ResourceManager.GetString("InfoScreen_ProjectName", resourceCulture);
            }
        }
        
        public static string LightScreen_Blue {
            get {
                return ResourceManager.GetString("LightScreen_Blue", resourceCulture);
            }
        }
        
        public static string LightScreen_Button1BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button1BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button1TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button1TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button2BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button2BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button2TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button2TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button3BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button3BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button3TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button3TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button4BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button4BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button4TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button4TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button5BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button5BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button5TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button5TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button6BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button6BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button6TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button6TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button7BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button7BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button7TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button7TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button8BottomMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button8BottomMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Button8TopMessage {
            get {
                return ResourceManager.GetString("LightScreen_Button8TopMessage", resourceCulture);
            }
        }
        
        public static string LightScreen_Bytes {
            get {
                return ResourceManager.GetString("LightScreen_Bytes", resourceCulture);
            }
        }
        
        public static string LightScreen_Color {
            get {
                return ResourceManager.GetString("LightScreen_Color", resourceCulture);
            }
        }
        
        public static string LightScreen_CustomColor {
            get {
                return ResourceManager.GetString("LightScreen_CustomColor", resourceCulture);
            }
        }
        
        public static string LightScreen_CycleTest {
            get {
                return ResourceManager.GetString("LightScreen_CycleTest", resourceCulture);
            }
        }
        
        public static string LightScreen_Green {
            get {
                return ResourceManager.GetString("LightScreen_Green", resourceCulture);
            }
        }
        
        public static string LightScreen_I_Bytes {
            get {
                return ResourceManager.GetString("LightScreen_I_Bytes", resourceCulture);
            }
        }
        
        public static string LightScreen_I_CycleTest {
            get {
                return ResourceManager.GetString("LightScreen_I_CycleTest", resourceCulture);
            }
        }
        
        public static string LightScreen_I_ID {
            get {
                return ResourceManager.GetString("LightScreen_I_ID", resourceCulture);
            }
        }
        
        public static string LightScreen_I_Invert {
            get {
                return ResourceManager.GetString("LightScreen_I_Invert", resourceCulture);
            }
        }
        
        public static string LightScreen_I_LEDOn {
            get {
                return ResourceManager.GetString("LightScreen_I_LEDOn", resourceCulture);
            }
        }
        
        public static string LightScreen_I_Length {
            get {
                return ResourceManager.GetString("LightScreen_I_Length", resourceCulture);
            }
        }
        
        public static string LightScreen_I_Mask {
            get {
                return ResourceManager.GetString("LightScreen_I_Mask", resourceCulture);
            }
        }
        
        public static string LightScreen_I_PGN {
            get {
                return ResourceManager.GetString("LightScreen_I_PGN", resourceCulture);
            }
        }
        
        public static string LightScreen_I_SA {
            get {
                return ResourceManager.GetString("LightScreen_I_SA", resourceCulture);
            }
        }
        
        public static string LightScreen_I_StartBit {
            get {
                return ResourceManager.GetString("LightScreen_I_StartBit", resourceCulture);
            }
        }
        
        public static string LightScreen_ID {
            get {
                return ResourceManager.GetString("LightScreen_ID", resourceCulture);
            }
        }
        
        public static string LightScreen_Invert {
            get {
                return ResourceManager.GetString("LightScreen_Invert", resourceCulture);
            }
        }
        
        public static string LightScreen_LEDOff {
            get {
                return ResourceManager.GetString("LightScreen_LEDOff", resourceCulture);
            }
        }
        
        public static string LightScreen_LEDOn {
            get {
                return ResourceManager.GetString("LightScreen_LEDOn", resourceCulture);
            }
        }
        
        public static string LightScreen_Length {
            get {
                return ResourceManager.GetString("LightScreen_Length", resourceCulture);
            }
        }
        
        public static string LightScreen_Mask {
            get {
                return ResourceManager.GetString("LightScreen_Mask", resourceCulture);
            }
        }
        
        public static string LightScreen_MessageLength {
            get {
                return ResourceManager.GetString("LightScreen_MessageLength", resourceCulture);
            }
        }
        
        public static string LightScreen_MessageSettings {
            get {
                return ResourceManager.GetString("LightScreen_MessageSettings", resourceCulture);
            }
        }
        
        public static string LightScreen_PGN {
            get {
                return ResourceManager.GetString("LightScreen_PGN", resourceCulture);
            }
        }
        
        public static string LightScreen_ReceiveMessageData {
            get {
                return ResourceManager.GetString("LightScreen_ReceiveMessageData", resourceCulture);
            }
        }
        
        public static string LightScreen_Red {
            get {
                return ResourceManager.GetString("LightScreen_Red", resourceCulture);
            }
        }
        
        public static string LightScreen_SA {
            get {
                return ResourceManager.GetString("LightScreen_SA", resourceCulture);
            }
        }
        
        public static string LightScreen_Select {
            get {
                return ResourceManager.GetString("LightScreen_Select", resourceCulture);
            }
        }
        
        public static string LightScreen_StartBit {
            get {
                return ResourceManager.GetString("LightScreen_StartBit", resourceCulture);
            }
        }
        
        public static string LightScreen_TestMessage {
            get {
                return ResourceManager.GetString("LightScreen_TestMessage", resourceCulture);
            }
        }
        
        public static string NavPane_Communication {
            get {
                return ResourceManager.GetString("NavPane_Communication", resourceCulture);
            }
        }
        
        public static string NavPane_Information {
            get {
                return ResourceManager.GetString("NavPane_Information", resourceCulture);
            }
        }
        
        public static string NavPane_LightSettings {
            get {
                return ResourceManager.GetString("NavPane_LightSettings", resourceCulture);
            }
        }
        
        public static string NavPane_PowerUpSettings {
            get {
                return ResourceManager.GetString("NavPane_PowerUpSettings", resourceCulture);
            }
        }
        
        public static string NavPane_SwitchSettings {
            get {
                return ResourceManager.GetString("NavPane_SwitchSettings", resourceCulture);
            }
        }
        
        public static string NavPane_TransmitSettings {
            get {
                return ResourceManager.GetString("NavPane_TransmitSettings", resourceCulture);
            }
        }
        
        public static string NewScreen_EightButtonPanel {
            get {
                return ResourceManager.GetString("NewScreen_EightButtonPanel", resourceCulture);
            }
        }
        
        public static string NewScreen_FiveButtonPanel {
            get {
                return ResourceManager.GetString("NewScreen_FiveButtonPanel", resourceCulture);
            }
        }
        
        public static string NewScreen_FourButtonPanel {
            get {
                return ResourceManager.GetString("NewScreen_FourButtonPanel", resourceCulture);
            }
        }
        
        public static string NewScreen_SelectProjectType {
            get {
                return ResourceManager.GetString("NewScreen_SelectProjectType", resourceCulture);
            }
        }
        
        public static string NewScreen_SevenButtonPanel {
            get {
                return ResourceManager.GetString("NewScreen_SevenButtonPanel", resourceCulture);
            }
        }
        
        public static string NewScreen_SixButtonPanel {
            get {
                return ResourceManager.GetString("NewScreen_SixButtonPanel", resourceCulture);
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
        
        public static string SwitchScreen_Button1BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button1BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button1TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button1TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button2BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button2BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button2TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button2TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button3BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button3BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button3TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button3TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button4BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button4BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button4TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button4TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button5BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button5BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button5TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button5TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button6BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button6BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button6TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button6TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button7BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button7BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button7TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button7TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button8BottomMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button8BottomMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Button8TopMessage {
            get {
                return ResourceManager.GetString("SwitchScreen_Button8TopMessage", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Bytes {
            get {
                return ResourceManager.GetString("SwitchScreen_Bytes", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_Bytes {
            get {
                return ResourceManager.GetString("SwitchScreen_I_Bytes", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_ID {
            get {
                return ResourceManager.GetString("SwitchScreen_I_ID", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_Invert {
            get {
                return ResourceManager.GetString("SwitchScreen_I_Invert", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_MessageLength {
            get {
                return ResourceManager.GetString("SwitchScreen_I_MessageLength", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_Min {
            get {
                return ResourceManager.GetString("SwitchScreen_I_Min", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_Period {
            get {
                return ResourceManager.GetString("SwitchScreen_I_Period", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_PGN {
            get {
                return ResourceManager.GetString("SwitchScreen_I_PGN", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_SA {
            get {
                return ResourceManager.GetString("SwitchScreen_I_SA", resourceCulture);
            }
        }
        
        public static string SwitchScreen_I_StartBit {
            get {
                return ResourceManager.GetString("SwitchScreen_I_StartBit", resourceCulture);
            }
        }
        
        public static string SwitchScreen_ID {
            get {
                return ResourceManager.GetString("SwitchScreen_ID", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Invert {
            get {
                return ResourceManager.GetString("SwitchScreen_Invert", resourceCulture);
            }
        }
        
        public static string SwitchScreen_MessageLength {
            get {
                return ResourceManager.GetString("SwitchScreen_MessageLength", resourceCulture);
            }
        }
        
        public static string SwitchScreen_MessageSettings {
            get {
                return ResourceManager.GetString("SwitchScreen_MessageSettings", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Minimum {
            get {
                return ResourceManager.GetString("SwitchScreen_Minimum", resourceCulture);
            }
        }
        
        public static string SwitchScreen_Period {
            get {
                return ResourceManager.GetString("SwitchScreen_Period", resourceCulture);
            }
        }
        
        public static string SwitchScreen_PGN {
            get {
                return ResourceManager.GetString("SwitchScreen_PGN", resourceCulture);
            }
        }
        
        public static string SwitchScreen_SA {
            get {
                return ResourceManager.GetString("SwitchScreen_SA", resourceCulture);
            }
        }
        
        public static string SwitchScreen_StartBit {
            get {
                return ResourceManager.GetString("SwitchScreen_StartBit", resourceCulture);
            }
        }
        
        public static string SwitchScreen_TransmitMessageData {
            get {
                return ResourceManager.GetString("SwitchScreen_TransmitMessageData", resourceCulture);
            }
        }
        
        public static string ToolsRibbon_Communications {
            get {
                return ResourceManager.GetString("ToolsRibbon_Communications", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte1 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte1", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte2 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte2", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte3 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte3", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte4 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte4", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte5 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte5", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte6 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte6", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte7 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte7", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Byte8 {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Byte8", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Bytes {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Bytes", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_DM1StatusMessage {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_DM1StatusMessage", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_DynamicAddressing {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_DynamicAddressing", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Enabled {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Enabled", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_ID {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_ID", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_MessageSettings {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_MessageSettings", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Minimum {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Minimum", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_Period {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_Period", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_PGN {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_PGN", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_PowerUpMessageSettings {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_PowerUpMessageSettings", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_SA {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_SA", resourceCulture);
            }
        }
        
        public static string TransmitSettingsScreen_VersionStatusMessage {
            get {
                return ResourceManager.GetString("TransmitSettingsScreen_VersionStatusMessage", resourceCulture);
            }
        }
    }
}
