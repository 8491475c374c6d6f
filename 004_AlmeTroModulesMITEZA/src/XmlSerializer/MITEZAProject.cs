/*
 * Holds a panel project's settings (panel size, transmit and receive message settings, custom LED
 * colours and per-bit transmit and receive parameters) and moves them to and from an encrypted XML
 * file whose root element is Impulse. CreateNewProject fills every section with defaults.
 * DeserializeFromFile reads a whole new instance from the decrypted stream and copies its sections
 * onto this one, so existing references to this object see the loaded data. Both detach the change
 * handler, assign everything, clear ProjectChanged and only then call AddChangeListeners, so setup
 * never counts as an edit. After that, a PropertyChanged from this object or any subscribed part
 * sets ProjectChanged, and SerializeToFile clears it after writing.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using AlmeTro.Infrastructure.XmlSerializer;
using DmcLib.Logging;

namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    /// <summary>
    /// Store all information of the panel as contained in a project file.
    /// </summary>
    [Export]
    [Serializable]
    public class MITEZAProject : ProjectData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MITEZAProject"/> class.
        /// </summary>
        public MITEZAProject() { }

        #region Properties
        /// <summary>
        /// Gets the project security.
        /// </summary>
        private string _Security;
        /// <summary>
        /// Like the other properties here, the setter goes through the inherited SetProperty. While
        /// listeners are attached, any PropertyChanged this object raises sets ProjectChanged,
        /// except for notifications named ProjectChanged or ProjectFile.
        /// </summary>
        public string Security
        {
            get { return _Security; }
            set { SetProperty(ref _Security, value); }
        }

        /// <summary>
        /// Gets the buttons.
        /// </summary>
        private Button _Buttons;
        /// <summary>
        /// New projects get Number = 8, which matches the eight switches given entries in
        /// CustomLED. AddChangeListeners subscribes to this object's own PropertyChanged, so edits
        /// made on it also mark the project changed.
        /// </summary>
        public Button Buttons
        {
            get { return _Buttons; }
            set { SetProperty(ref _Buttons, value); }
        }

        /// <summary>
        /// Holds message-level transmit settings, separate from the per-bit Transmit array. Its
        /// fields are edited on this object, so AddChangeListeners subscribes to it directly.
        /// </summary>
        private TransmitMessage _TransmitMessage;
        public TransmitMessage TransmitMessage
        {
            get { return _TransmitMessage; }
            set { SetProperty(ref _TransmitMessage, value); }
        }

        /// <summary>
        /// Holds message-level receive settings, separate from the per-bit Receive array.
        /// AddChangeListeners subscribes to it like TransmitMessage.
        /// </summary>
        private ReceiveMessage _ReceiveMessage;
        public ReceiveMessage ReceiveMessage
        {
            get { return _ReceiveMessage; }
            set { SetProperty(ref _ReceiveMessage, value); }
        }


        /// <summary>
        /// Gets the LEDs.
        /// </summary>
        private LEDPalette[] _CustomLED;
        /// <summary>
        /// Serialized as a Custom element holding one LED element per entry. If that element is
        /// absent when a file is read, this property stays null, and AddChangeListeners treats null
        /// as an empty array.
        /// </summary>
        [XmlArray("Custom")]
        [XmlArrayItem("LED")]
        public LEDPalette[] CustomLED
        {
            get { return _CustomLED; }
            set { SetProperty(ref _CustomLED, value); }
        }

        /// <summary>
        /// Get the Transmit Parameters.
        /// </summary>
        private Parm[] _Transmit;
        /// <summary>
        /// Serialized as a Transmit element with one Parm child per entry. The name matches the
        /// Receive array's item name, so only the wrapper element tells the two arrays apart.
        /// </summary>
        [XmlArray("Transmit")]
        [XmlArrayItem("Parm")]
        public Parm[] Transmit
        {
            get { return _Transmit; }
            set { SetProperty(ref _Transmit, value); }
        }

        /// <summary>
        /// Gets the Receive Parameters.
        /// </summary>
        private Parm[] _Receive;
        /// <summary>
        /// Serialized as a Receive element with one Parm child per entry. In new projects these
        /// entries also carry CustomColor, which the Transmit entries leave unset.
        /// </summary>
        [XmlArray("Receive")]
        [XmlArrayItem("Parm")]
        public Parm[] Receive
        {
            get { return _Receive; }
            set { SetProperty(ref _Receive, value); }
        }

        #endregion

        /// <summary>
        /// Path of the last file read or written. It is set only after a load or save succeeds.
        /// </summary>
        private string _ProjectFile;

        /// <summary>
        /// XmlIgnore keeps the path out of the saved file, so DeserializeFromFile takes it from its
        /// fileLocation argument instead.
        /// </summary>
        [XmlIgnore]
        public string ProjectFile
        {
            get { return _ProjectFile; }
            set { SetProperty(ref _ProjectFile, value); }
        }

        ///<summary>
        /// Project refreshed event.
        ///</summary>
        public event ProjectRefreshHandler ProjectRefreshed = delegate { };

        /// <summary>
        /// Creates a new project.
        /// </summary>
        public void CreateNewProject()
        {
            // Detaching first means the assignments below raise no change marks. It also means the
            // += in AddChangeListeners leaves one subscription on this object rather than adding
            // another on every call.
            PropertyChanged -= OnProjectPropertyChanged;
            this.General = new GeneralInfo()
            {
                Info = new Info()
                {
                    ModuleType = "MITEZA-x",
                    ProjectName = "New Project",
                }
            };
            // New projects start at version number 3.0 with an empty description.
            this.Version = new VersionInfo() { Description = "", Number = "3.0" };
            this.Security = string.Empty;
            this.Description = new Description() { File = string.Empty, Info = string.Empty };
            // Eight buttons, matching the sixteen CustomLED entries below, which give two
            // positions to each of switches 1 to 8.
            this.Buttons = new Button() { Number = 8 };
            // Fresh message objects are created here rather than reused, so AddChangeListeners
            // later subscribes to these new instances.
            this.TransmitMessage = new TransmitMessage()
            {
                ID = 413466751,
                Bytes = 8,
                Period = 1000,
                Minimum = 100,
                PowerUpEnabled = false,
                PowerUpID = 0,
                PowerUpBytes = 8,
                PowerUpMessage = 0,
                DM1StatusMessageEnabled = false,
                DynamicAddressingEnabled = false,
                VersionStatusMessageEnabled = false
            };
            this.ReceiveMessage = new ReceiveMessage()
            {
                ID = 413532194,
                Mask = 536870911,
                Bytes = 8
            };
            // Sixteen entries, ordered by switch 1 to 8 and then by position 0 and 1, all with
            // Color 7. For example, entry index 5 is Switch 3, Position 1.
            this.CustomLED = new LEDPalette[] 
            {
                new LEDPalette() { Switch = 1, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 1, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 2, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 2, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 3, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 3, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 4, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 4, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 5, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 5, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 6, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 6, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 7, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 7, Position = 1, Color = 7 },
                new LEDPalette() { Switch = 8, Position = 0, Color = 7 },
                new LEDPalette() { Switch = 8, Position = 1, Color = 7 },
            };
            // 64 entries in order, Bit 0 to 63, which is 8 × 8 for the Bytes value of 8 set above.
            // All Function, SwitchNumber and Position values are 0 and Invert is false.
            this.Transmit = new Parm[]
            {
                new Parm() { Bit = 0, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 1, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 2, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 3, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 4, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 5, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 6, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 7, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 8, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 9, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 10, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 11, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 12, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 13, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 14, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 15, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 16, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 17, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 18, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 19, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 20, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 21, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 22, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 23, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 24, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 25, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 26, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 27, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 28, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 29, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 30, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 31, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 32, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 33, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 34, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 35, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 36, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 37, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 38, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 39, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 40, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 41, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 42, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 43, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 44, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 45, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 46, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 47, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 48, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 49, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 50, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 51, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 52, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 53, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 54, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 55, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 56, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 57, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 58, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 59, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 60, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 61, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 62, Function = 0, SwitchNumber = 0, Position = 0, Invert = false },
                new Parm() { Bit = 63, Function = 0, SwitchNumber = 0, Position = 0, Invert = false }
            };
            // Same 64-entry layout as Transmit, with each entry also given CustomColor 7, the same
            // value the CustomLED defaults use.
            this.Receive = new Parm[]
            {
                new Parm() { Bit = 0, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 1, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 2, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 3, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 4, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 5, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 6, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 7, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 8, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 9, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 10, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 11, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 12, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 13, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 14, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 15, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 16, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 17, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 18, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 19, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 20, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 21, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 22, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 23, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 24, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 25, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 26, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 27, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 28, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 29, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 30, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 31, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 32, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 33, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 34, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 35, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 36, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 37, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 38, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 39, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 40, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 41, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 42, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 43, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 44, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 45, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 46, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 47, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 48, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 49, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 50, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 51, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 52, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 53, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 54, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 55, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 56, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 57, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 58, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 59, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 60, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 61, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 62, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
                new Parm() { Bit = 63, Function = 0, SwitchNumber = 0, Position = 0, Invert = false, CustomColor = 7 },
            };

            // This is cleared after all assignments and before listeners come back, so nothing in
            // the default setup can set it again.
            ProjectChanged = false;
            // From here on, edits to this object, the arrays' elements, the message objects,
            // Buttons or any LED entry set ProjectChanged.
            AddChangeListeners();
            Log.Trace("New project created");
        }

        #region (De)Serializing

        /// <summary>
        /// Loads a project by replacing this instance's sections with those read from the file,
        /// then resets change tracking. If reading or parsing throws, no section is copied, and
        /// ProjectFile and ProjectChanged keep their earlier values.
        /// </summary>
        public override void DeserializeFromFile(string fileLocation)
        {
            // Detached so the section copies below do not mark the freshly loaded project as
            // changed.
            PropertyChanged -= OnProjectPropertyChanged;
            // The decrypting stream comes from the inherited static helper. Both usings dispose
            // the reader and the stream even if deserialization throws.
            using (var cryptoStream = ProjectData.GetDecryptorStream(fileLocation))
            {
                using (StreamReader reader = new StreamReader(cryptoStream))
                {
                    // The root name Impulse must match the one SerializeToFile uses, or saved
                    // files will not parse back.
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(MITEZAProject), new XmlRootAttribute("Impulse"));
                    // XmlSerializer builds the object through the public parameterless
                    // constructor, which sets nothing. Sections absent from the file therefore
                    // arrive as null rather than as CreateNewProject defaults.
                    MITEZAProject deserializedProject = ser.Deserialize(reader) as MITEZAProject;
                    // Each section is copied by reference onto this instance, so the objects read
                    // from the file become the ones later subscribed and edited.
                    this.Version = deserializedProject.Version;
                    this.Description = deserializedProject.Description;
                    this.General = deserializedProject.General;
                    this.Security = deserializedProject.Security;
                    this.Buttons = deserializedProject.Buttons;
                    this.CustomLED = deserializedProject.CustomLED;
                    this.TransmitMessage = deserializedProject.TransmitMessage;
                    this.ReceiveMessage = deserializedProject.ReceiveMessage;
                    this.Transmit = deserializedProject.Transmit;
                    this.Receive = deserializedProject.Receive;
                }
            }
            // ProjectFile is set while the handler is still detached. It is named in the handler's
            // exclusion list as well.
            ProjectFile = fileLocation;
            ProjectChanged = false;
            // Listeners are attached to the newly copied parts. Null arrays or parts from a sparse
            // file are skipped.
            AddChangeListeners();
            // Raised last, so subscribers re-read a project that is fully loaded and already
            // marked unchanged.
            this.ProjectRefreshed();
            // The project name is read from General.Info, which comes from the loaded file.
            Log.Trace("Project {0} successfully deserialized from {1}", General.Info.ProjectName, ProjectFile);
        }

        /// <summary>
        /// Writes this whole project to an encrypting stream and marks it saved. Unlike the
        /// loaders, it leaves the change handler attached, so it depends on the handler's name
        /// filter when it sets ProjectFile and ProjectChanged.
        /// </summary>
        public override void SerializeToFile(string fileLocation)
        {
            // GetEncryptorStream is inherited and is the writing counterpart of the decryptor used
            // in DeserializeFromFile.
            using (var cryptoStream = GetEncryptorStream(fileLocation))
            {
                // The writer is disposed inside the stream's using, so its buffered text is
                // flushed into the encrypting stream before that stream is closed.
                using (StreamWriter writer = new StreamWriter(cryptoStream))
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(MITEZAProject), new XmlRootAttribute("Impulse"));
                    // Writes every public read/write member not marked XmlIgnore, which leaves
                    // ProjectFile out of the file.
                    ser.Serialize(writer, this);
                }
            }
            // Setting the path raises no change mark, because OnProjectPropertyChanged ignores
            // notifications named ProjectFile.
            ProjectFile = fileLocation;
            // Cleared after the write, so a failed save leaves the project still marked changed.
            // Its own notification is ignored by name, so it stays false.
            ProjectChanged = false;
            Log.Trace("Project successfully saved to file");
        }
        #endregion

        #region Project Change Notification Setup
        // Wrapper for manual refresh

        public void ProjectRefresh()
        {
            // Lets callers raise ProjectRefreshed without reloading. The event starts with an
            // empty delegate, so invoking it never finds it null.
            this.ProjectRefreshed();
        }

        /// <summary>
        /// Subscribes OnProjectPropertyChanged to this object and to each part edited on its own.
        /// It only adds subscriptions, so its callers first replace the parts with fresh objects
        /// and remove the handler from this object.
        /// </summary>
        private void AddChangeListeners()
        {
            PropertyChanged += OnProjectPropertyChanged;
            // Each Parm raises its own PropertyChanged, so every element needs a subscription for
            // per-bit edits to set ProjectChanged. A null array, such as one missing from a loaded
            // file, is skipped.
            if (Transmit != null)
                foreach (Parm transmitParm in Transmit)
                    transmitParm.PropertyChanged += OnProjectPropertyChanged;
            // Same per-element subscription for the receive bits, also skipped when the array is
            // null.
            if (Receive != null)
                foreach (Parm receiveParm in Receive)
                    receiveParm.PropertyChanged += OnProjectPropertyChanged;
            // Panel size, both messages and the custom LED colours are edited on their own objects.
            foreach (INotifyPropertyChanged part in new INotifyPropertyChanged[] { Buttons, TransmitMessage, ReceiveMessage }.Concat(CustomLED ?? new LEDPalette[0]))
                if (part != null)
                    part.PropertyChanged += OnProjectPropertyChanged;
        }

        /// <summary>
        /// Marks the project changed for any notification except ProjectChanged and ProjectFile,
        /// including a null or empty PropertyName. Without the exclusion, SerializeToFile setting
        /// ProjectChanged = false would raise a notification that sets it straight back to true.
        /// </summary>
        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The comparison is by exact string, so renaming either property without updating
            // these literals would make saves and loads flag the project as changed.
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" && propertyChangedEventArgs.PropertyName != "ProjectFile")
                ProjectChanged = true;
        }
        #endregion
    }
}
