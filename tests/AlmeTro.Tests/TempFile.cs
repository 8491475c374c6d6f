using System;
using System.IO;

namespace AlmeTro.Tests
{
    /// <summary>
    /// A file name of the test's own in the temp folder (other runs on the machine use the folder at
    /// the same time), written with the content given, and deleted when disposed.
    /// </summary>
    public sealed class TempFile : IDisposable
    {
        public readonly string Name;

        public TempFile(string extension, string content = null)
        {
            Name = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            if (content != null) File.WriteAllText(Name, content);
        }

        public static implicit operator string(TempFile file) => file.Name;

        public override string ToString() => Name;

        public void Dispose() => File.Delete(Name);
    }
}
