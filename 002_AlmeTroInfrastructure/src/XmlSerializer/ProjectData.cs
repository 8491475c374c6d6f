/*
 * Base for XML-serialized project files: it holds the version, description and general sections
 * and leaves loading and saving to subclasses. Its static helpers wrap a file in a Rijndael
 * stream, and both build their transform from the same key and vector, so only matching settings
 * read back what GetEncryptorStream wrote.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using DmcLib.Events;
using AlmeTro.Infrastructure.ProjectManagement;

// Every time ProjectData->Description changes, whether only changes in configuration or new attributes or elements, 
// remember to update the "projectDataSchema.xsd" "msxml3" xml file and 
// update the localization strings stored in "Common/Localization/AlmeTro.resx"

namespace AlmeTro.Infrastructure.XmlSerializer
{
    [Serializable]
    public abstract class ProjectData : NotifyPropertyChanged, IProjectData
    {
        public abstract void DeserializeFromFile(string fileLocation);
        public abstract void SerializeToFile(string fileLocation);

        private VersionInfo _Version;
        public VersionInfo Version
        {
            get { return _Version; }
            set { SetProperty(ref _Version, value); }
        }

        private Description _Description;
        public Description Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

        private GeneralInfo _General;
        public GeneralInfo General
        {
            get { return _General; }
            set { SetProperty(ref _General, value); }
        }

        public string ModuleType
        {
            get
            {
                // Returns null when the general section or its info is missing, for example after
                // deserializing a file without them.
                return (General != null && General.Info != null) ? General.Info.ModuleType : null;
            }
        }

        private bool _ProjectChanged;
        /// <summary>
        /// Not written to XML, and only subclasses can set it.
        /// </summary>
        [XmlIgnore]
        public bool ProjectChanged
        {
            get { return _ProjectChanged; }
            protected set { SetProperty(ref _ProjectChanged, value); }
        }

        /// <summary>
        /// Sixteen bytes, matching Rijndael's default 128-bit block size.
        /// </summary>
        private static readonly byte[] ENCRYPT_VECTOR = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// The key string is encoded as UTF-16 at two bytes per character, so it must be 8, 12 or
        /// 16 characters long to give a valid 16, 24 or 32 byte key.
        /// </summary>
        private static readonly string ENCRYPT_KEY = ConfigurationManager.AppSettings["ProjectFileKey"] ?? "<ENCRYPT_KEY>";

        public static CryptoStream GetDecryptorStream(string fileLocation)
        {
            // The caller must dispose the returned stream, which also closes this file.
            FileStream fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read);
            ICryptoTransform transform = new RijndaelManaged().CreateDecryptor((new UnicodeEncoding()).GetBytes(ENCRYPT_KEY), ENCRYPT_VECTOR);
            return new CryptoStream(fileStream, transform, CryptoStreamMode.Read);
        }

        public static CryptoStream GetEncryptorStream(string fileLocation)
        {
            // Create overwrites any existing file. The final padded block is only written when the
            // caller disposes or flushes the returned stream.
            FileStream fileStream = new FileStream(fileLocation, FileMode.Create);
            ICryptoTransform transform = new RijndaelManaged().CreateEncryptor((new UnicodeEncoding()).GetBytes(ENCRYPT_KEY), ENCRYPT_VECTOR);
            return new CryptoStream(fileStream, transform, CryptoStreamMode.Write);
        }
    }

}
