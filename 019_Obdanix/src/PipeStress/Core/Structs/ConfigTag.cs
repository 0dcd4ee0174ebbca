using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Obdanix.Services;
using DNA = Obdanix.Pools.SerializerTag;
using obdanixResources = Obdanix.Messages.RuleReponseMessage;

namespace Obdanix.PipeStress.Core.Structs
{
    /// <summary>
    /// Supplies assemblies the runtime cannot find, reading them from resources embedded in this
    /// assembly and caching each result under its requested name.
    /// </summary>
    internal class ConfigTag
    {
        public ConfigTag() => ExporterClassService.Initialize();

        static ConfigTag()
        {
            ExporterClassService.Initialize();
            _IteratorTag = new Hashtable();
            merchantTag = false;
        }

        internal static void RegisterResolver()
        {
            // Without this guard, a second call would attach the handler twice.
            if (merchantTag)
                return;

            merchantTag = true;
            AppDomain domain = AppDomain.CurrentDomain;
            domain.AssemblyResolve += ConfigTag.RunEvent;
        }

        private static Assembly RunEvent(object sender, ResolveEventArgs args)
        {
            // The lock serializes concurrent requests, so a name is added only once; a duplicate
            // key would make Hashtable.Add throw.
            lock (_IteratorTag)
            {
                // The full name is the cache key, so requests for two versions of one library get
                // separate entries that load the same resource.
                string fullName = args.Name.Trim();
                object obj = _IteratorTag[fullName];

                if (obj == null)
                {
                    try
                    {
                        // This is a process-wide static, so every later RSACryptoServiceProvider
                        // in the process uses the machine key store.
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                        // Only the text before the first comma feeds the resource name.
                        string shortName = ConfigTag.RevertEvent(fullName);
                        byte[] bytes = Encoding.Unicode.GetBytes(shortName);
                        string resourceName = DNA.HiddenString(160) + Convert.ToBase64String(DNA.FindEvent(bytes));
                        Stream manifestResourceStream = typeof(obdanixResources).Assembly.GetManifestResourceStream(resourceName);

                        if (manifestResourceStream != null)
                        {
                            try
                            {
                                BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
                                binaryReader.BaseStream.Position = 0L;
                                byte[] buffer = new byte[manifestResourceStream.Length];
                                binaryReader.Read(buffer, 0, buffer.Length);
                                binaryReader.Close();

                                bool flagFile = false;
                                Assembly assembly = null;
                                try
                                {
                                    // Other exceptions reach the outer catch, which returns null.
                                    assembly = Assembly.Load(buffer);
                                }
                                catch (FileLoadException)
                                {
                                    flagFile = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    flagFile = true;
                                }

                                if (flagFile)
                                {
                                    // Each resource gets its own temp subfolder, so libraries with
                                    // the same short name cannot overwrite one another.
                                    var path2 = Path.Combine(Path.GetTempPath(), resourceName);
                                    var path = Path.Combine(path2, shortName + DNA.HiddenString(164));
                                    // The file is rewritten only when it is missing or its bytes
                                    // differ.
                                    if (!File.Exists(path) || !ConfigTag.MatchEvent(path, buffer))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                                        var output = new FileStream(path, FileMode.Create, FileAccess.Write);
                                        output.Write(buffer, 0, buffer.Length);
                                        output.Close();
                                    }
                                    assembly = Assembly.LoadFile(path);

                                    _IteratorTag.Add(fullName, assembly);
                                }
                                else
                                {
                                    _IteratorTag.Add(fullName, assembly);
                                }
                                return assembly;
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Failures are not cached, so every later request for the name tries again.
                    return null;
                }
                return (Assembly)obj;
            }
        }

        /// <summary>
        /// This is true only when lengths and every byte match.
        /// </summary>
        private static bool MatchEvent(string path, byte[] buffer)
        {
            byte[] existing = File.ReadAllBytes(path);
            if (existing.Length != buffer.Length)
                return false;
            for (int i = 0; i < buffer.Length; i++)
            {
                if (existing[i] != buffer[i])
                    return false;
            }
            return true;
        }

        private static string RevertEvent(string name)
        {
            string result = name.Trim();
            int index = result.IndexOf(',');
            if (index >= 0)
            {
                result = result.Substring(0, index);
            }
            return result;
        }

        internal static bool UpdateAlgo() => true;

        internal static bool DefineAlgo() => false;

        private static Hashtable _IteratorTag;

        private static bool merchantTag;
    }
}
