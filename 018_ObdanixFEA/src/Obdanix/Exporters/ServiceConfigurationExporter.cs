/*
 * Supplies dependency assemblies that are embedded as manifest resources of the executing
 * assembly, through an AssemblyResolve handler that Initialize installs. For each resolve request,
 * the handler looks up the trimmed full name in a shared cache under a lock. On a miss, it builds
 * a resource name from the simple name and loads the resource bytes in memory. If that load fails,
 * it writes the bytes to a temp file and loads that file instead. Loaded assemblies are cached,
 * and any other outcome returns null so the runtime keeps looking.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Obdanix.Composer;
using Obdanix.Wrappers;

namespace Obdanix.Exporters
{
    class ServiceConfigurationExporter
    {
        /// <summary>
        /// Maps each trimmed full assembly name to its loaded Assembly and is also the lock object.
        /// Only successful loads are added, so a name that failed is tried again on every request.
        /// </summary>
        private static Hashtable decoratorVisitor;
        private static bool _InterceptorVisitor;
        static ServiceConfigurationExporter()
        {
            StateVisitor.Initialize();
            decoratorVisitor = new Hashtable();
            _InterceptorVisitor = false;
        }
        public ServiceConfigurationExporter()
        {
            StateVisitor.Initialize();
        }
        internal static void Initialize()
        {
            // Repeated calls return here, so the handler is subscribed once and each request is
            // not resolved twice.
            if (_InterceptorVisitor)
            {
                return;
            }
            _InterceptorVisitor = true;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ReflectModel);
        }
        private static Assembly ReflectModel(object sender, ResolveEventArgs args)
        {
            lock (decoratorVisitor)
            {
                // The trimmed full name, with version and culture, is the cache key, so two
                // versions of one assembly get separate entries.
                string fullName = args.Name.Trim();
                Object cached = decoratorVisitor[fullName];
                if (cached == null)
                {
                    try
                    {
                        // This static switch makes later RSACryptoServiceProvider instances in the
                        // process use the machine key store instead of the user profile.
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                        string shortName = CancelModel(fullName);
                        byte[] nameBytes = Encoding.Unicode.GetBytes(shortName);
                        // The UTF-16 bytes of the simple name go through DestroyModel, then
                        // Base64, and are appended to a prefix, so the lookup depends on the exact
                        // casing of that name.
                        string resourceName = StrategyVisitorWrapper.LogoutModel(3316) + System.Convert.ToBase64String(StrategyVisitorWrapper.DestroyModel(nameBytes));
                        Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                        if (resourceStream != null)
                        {
                            BinaryReader reader = new BinaryReader(resourceStream);
                            reader.BaseStream.Position = 0;
                            // The whole resource is read into a buffer sized by the stream length.
                            byte[] rawAssembly = new byte[resourceStream.Length];
                            reader.Read(rawAssembly, 0, rawAssembly.Length);
                            reader.Close();
                            bool loadFailed = false;
                            Assembly assembly = null;
                            try
                            {
                                // Exceptions other than the two caught below reach the outer empty
                                // catch, and the handler then returns null.
                                assembly = Assembly.Load(rawAssembly);
                            }
                            catch (FileLoadException)
                            {
                                loadFailed = true;
                            }
                            catch (BadImageFormatException)
                            {
                                loadFailed = true;
                            }
                            if (loadFailed)
                            {
                                //  In the case of file exceptions, write to temp and load
                                //  Create temp folder
                                string tempFolder = Path.Combine(Path.GetTempPath(), resourceName);
                                // The temp path is the temp directory, then the resource name,
                                // then the simple name plus a suffix.
                                string tempFile = Path.Combine(tempFolder, shortName + StrategyVisitorWrapper.LogoutModel(3320));
                                // An existing temp file is reused only when its content matches
                                // the resource; otherwise it is rewritten.
                                if (!File.Exists(tempFile) || !File.ReadAllBytes(tempFile).SequenceEqual(rawAssembly))
                                {
                                    // Creates the file's whole directory chain, which works even
                                    // when the Base64 part of the name contains '/'.
                                    Directory.CreateDirectory(Path.GetDirectoryName(tempFile));
                                    //  Write assembly into temp location
                                    FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write);
                                    fileStream.Write(rawAssembly, 0, rawAssembly.Length);
                                    fileStream.Close();
                                }

                                //  Load from temp location
                                assembly = Assembly.LoadFile(tempFile);
                                // Caches the file-loaded assembly so later requests skip the disk
                                // check.
                                decoratorVisitor.Add(fullName, assembly);
                            }
                            else
                            {
                                decoratorVisitor.Add(fullName, assembly);
                            }
                            return assembly;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // A cache hit returns the same Assembly object as the first successful load.
                    return (Assembly)cached;
                }
                // Reached when no matching resource exists or an exception was swallowed; null
                // lets other handlers or the runtime report the failure.
                return null;
            }
        }
        private static string CancelModel(string name)
        {
            string result = name.Trim();
            // A name without a comma is returned whole, only trimmed.
            int commaIndex = result.IndexOf(',');
            if (commaIndex >= 0)
            {
                result = result.Substring(0, commaIndex);
            }
            return result;
        }
        internal static bool PrepareValue()
        {
            return true;
        }
        internal static bool InstantiateValue()
        {
            return false;
        }
    }
}
