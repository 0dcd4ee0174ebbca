/*
 * Loads assemblies the runtime cannot find from this program's manifest resources. AttachResolver
 * hooks StartDecorator to AppDomain.AssemblyResolve once. StartDecorator cuts the requested name
 * down to its simple name and builds a resource name from a prefix plus the Base64 form of
 * RateReponse applied to that name's UTF-16 bytes. It then reads the resource and loads it from
 * memory, falling back to a copy under the temp folder when loading from memory fails. Results are
 * cached by requested name under a lock, and the static constructor creates the cache before any
 * handler can run.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Conception.Workers;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.MetaPiping.Conception.Messages
{
    class ReponseStub
    {
        /// <summary>
        /// Maps the trimmed requested name to its loaded Assembly. Hashtable returns null for a
        /// missing key, and the cache check relies on that.
        /// </summary>
        static Hashtable m_DecoratorStub;
        /// <summary>
        /// Set on the first AttachResolver call so the handler is added only once; without it, each
        /// extra call would make every resolve run the handler again.
        /// </summary>
        static bool stubStub;

        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AttachResolver()
        {
            if (stubStub)
            {
                return;
            }
            stubStub = true;
            AppDomain domain = AppDomain.CurrentDomain;
            domain.AssemblyResolve += new ResolveEventHandler(StartDecorator);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Assembly StartDecorator(object sender, ResolveEventArgs args)
        {
            // AssemblyResolve can be raised on several threads at once, so the cache table itself
            // serves as the lock. This keeps the lookup and the Add calls from interleaving.
            lock (m_DecoratorStub)
            {
                string name = args.Name.Trim();
                object cached = m_DecoratorStub[name];
                if (cached != null)
                {
                    return (Assembly)cached;
                }
                try
                {
                    // A process-wide setting that makes RSACryptoServiceProvider keep keys in the
                    // machine store rather than the user store.
                    RSACryptoServiceProvider.UseMachineKeyStore = true;
                    string shortName = InstantiateDecorator(name);
                    byte[] nameBytes = Encoding.Unicode.GetBytes(shortName);
                    // The suffix depends only on the simple name, so every version of an assembly
                    // with the same simple name maps to the same resource.
                    string resourceName = ParamsDatabaseConfig.HiddenString(2944) + Convert.ToBase64String(ParamsDatabaseConfig.RateReponse(nameBytes));
                    // The resource is looked up in the assembly that owns the type whose handle
                    // StrategyProducerWorker resolves from this metadata token.
                    Stream stream = Type.GetTypeFromHandle(StrategyProducerWorker.GetTypeHandle(33554548)).Assembly.GetManifestResourceStream(resourceName);
                    if (stream != null)
                    {
                        try
                        {
                            BinaryReader reader = new BinaryReader(stream);
                            reader.BaseStream.Position = 0L;
                            byte[] data = new byte[stream.Length];
                            reader.Read(data, 0, data.Length);
                            reader.Close();

                            bool loadFailed = false;
                            Assembly assembly = null;
                            try
                            {
                                // Loading from the byte array needs no file. Only
                                // FileLoadException and BadImageFormatException switch to the
                                // temp-file path; any other exception reaches the outer catch,
                                // which returns null.
                                assembly = Assembly.Load(data);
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
                                // The folder is named after the resource name, so each resource
                                // gets its own folder. A '/' in the Base64 part becomes a nested
                                // folder, which CreateDirectory below creates.
                                string folder = Path.Combine(Path.GetTempPath(), resourceName);
                                string filePath = Path.Combine(folder, shortName + ParamsDatabaseConfig.HiddenString(2948));
                                // An existing file is reused only when its content matches the
                                // resource, so a second process finds the copy from the first run.
                                if (!File.Exists(filePath) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(filePath), data))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                                    FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                                    fileStream.Write(data, 0, data.Length);
                                    fileStream.Close();
                                }
                                // LoadFile loads from the path on disk, so the file has to stay in
                                // place while the assembly is in use.
                                assembly = Assembly.LoadFile(filePath);
                                // Add throws on a key that is already present, but the cache check
                                // above ran under the same lock, so the name is new at this point.
                                m_DecoratorStub.Add(name, assembly);
                            }
                            else
                            {
                                m_DecoratorStub.Add(name, assembly);
                            }
                            return assembly;
                        }
                        catch
                        {
                        }
                    }
                    // Returning null tells the runtime that this handler did not resolve the name.
                    // This happens when the resource is missing or the load failed.
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string InstantiateDecorator(string fullName)
        {
            string text = fullName.Trim();
            int index = text.IndexOf(',');
            if (index >= 0)
            {
                text = text.Substring(0, index);
            }
            return text;
        }

        internal static bool StartMock()
        {
            return true;
        }

        internal static bool ResolveMock()
        {
            return false;
        }

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReponseStub()
        {
            ValDatabaseConfig.EnsureInitialized();
        }

        /// <summary>
        /// Creates the cache table before AttachResolver can be called, so the lock in
        /// StartDecorator never gets a null object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ReponseStub()
        {
            ValDatabaseConfig.EnsureInitialized();
            m_DecoratorStub = new Hashtable();
            stubStub = false;
        }

        #endregion
    }
}
