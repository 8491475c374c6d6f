/*
 * Loads assemblies stored as manifest resources of the executing assembly and caches them by full
 * name for lookup through Get. Each resource is first loaded straight from its bytes. If that
 * throws, the bytes go to a file of the given name in the temp folder and are loaded from there,
 * reusing an existing file whose SHA1 hash matches.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace AlmeTro.MainShell.Windows
{
    public class EmbeddedAssembly
    {

        static Dictionary<string, Assembly> dic = null;

        public static void Load(string embeddedResource, string fileName)
        {
            if (dic == null)
                dic = new Dictionary<string, Assembly>();

            byte[] ba = null;
            Assembly asm = null;
            Assembly curAsm = Assembly.GetExecutingAssembly();


            using (Stream stm = curAsm.GetManifestResourceStream(embeddedResource))
            {

                // A missing resource name stops the load with an exception instead of falling back
                // to the temp file.
                if (stm == null)
                    throw new Exception(embeddedResource + " is not found in Embedded Resources.");

                ba = new byte[(int)stm.Length];
                stm.Read(ba, 0, (int)stm.Length);
                try
                {
                    asm = Assembly.Load(ba);
                    dic.Add(asm.FullName, asm);
                    // Returning here skips the temp-file path; any exception from loading or
                    // adding is swallowed and falls through to it.
                    return;
                }
                catch
                {

                }
            }


            bool fileOk = false;
            string tempFile = "";


            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                // Hash as uppercase hex with no separators, e.g. bytes 0x0A,0x1B give "0A1B",
                // compared as text with the existing file's hash.
                string fileHash = BitConverter.ToString(sha1.ComputeHash(ba)).Replace("-", string.Empty);
                tempFile = Path.GetTempPath() + fileName;

                if (File.Exists(tempFile))
                {
                    byte[] bb = File.ReadAllBytes(tempFile);
                    string fileHash2 = BitConverter.ToString(sha1.ComputeHash(bb)).Replace("-", string.Empty);

                    if (fileHash == fileHash2)
                    {
                        fileOk = true;
                    }
                    else
                    {
                        fileOk = false;
                    }
                }
                else
                {
                    fileOk = false;
                }
            }

            if (!fileOk)
            {
                // Written only when the file is absent or its contents differ, so an identical
                // file from an earlier run is reused.
                File.WriteAllBytes(tempFile, ba);
            }

            asm = Assembly.LoadFile(tempFile);

            dic.Add(asm.FullName, asm);
        }
  

  

        public static Assembly Get(string assemblyFullName)
        {
            // Returns null both before any Load call and when the name was never cached.
            if (dic == null || dic.Count == 0)
                return null;

            if (dic.ContainsKey(assemblyFullName))
                return dic[assemblyFullName];

            return null;
        }

    }
}
