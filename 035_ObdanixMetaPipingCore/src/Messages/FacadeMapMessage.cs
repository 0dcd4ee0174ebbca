using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Core.Exceptions;
using Obdanix.Wrappers;
using Obdanix.Resolver;

namespace Obdanix.MetaPiping.Core.Messages
{
   class FacadeMapMessage
    {
        /// <summary>
        /// Caches resolved assemblies by requested full name, so each name is loaded once and later
        /// requests return the same Assembly instance.
        /// </summary>
        private static Hashtable m_FilterInterpreter;
        private static bool codeInterpreter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FacadeMapMessage()
        {
            FacadeMapMessage.codeInterpreter = false;
            SingletonInterpreter.Initialize();
            FacadeMapMessage.m_FilterInterpreter = new Hashtable();
        }

        /// <summary>
        /// Idempotent: the flag prevents the handler from being attached twice. The flag is not
        /// synchronized, so concurrent first calls could both attach it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterResolver()
        {
            if (codeInterpreter)
                return;
            codeInterpreter = true;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AddIssuer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly AddIssuer(Object sender, ResolveEventArgs args)
        {
            // AssemblyResolve can be raised on several threads at once. The lock serializes
            // lookup, load and cache insertion.
            lock (m_FilterInterpreter)
            {
                string currentAssemblyName = args.Name.Trim();
                Object replacement = m_FilterInterpreter[currentAssemblyName];
                if (replacement == null)
                {
                    try
                    {
                        System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;
                        // Only the simple name (text before the first comma) is used to locate the
                        // resource, so version and culture do not affect which resource is loaded.
                        string assembly = DestroyIssuer(currentAssemblyName);
                        var oClearBytes = System.Text.Encoding.Unicode.GetBytes(assembly);
                        // The resource name is a fixed prefix plus the Base64 of a hash-like
                        // transform of the UTF-16 simple name. It must match how the resources
                        // were embedded.
                        var kickable = AnnotationInterpreter.HiddenString(9404) + Convert.ToBase64String(AnnotationInterpreter.CheckIssuer(oClearBytes));
                        // A null stream means no embedded resource exists for this name. The
                        // method then returns null so the runtime keeps searching elsewhere.
                        Stream stream2 = typeof(AdapterQueueException).Assembly.GetManifestResourceStream(kickable);
                        if (stream2 != null)
                        {
                            try
                            {
                                BinaryReader streamReader = new BinaryReader(stream2);
                                streamReader.BaseStream.Position = 0;
                                byte[] symbols = new byte[stream2.Length];
                                streamReader.Read(symbols, 0, symbols.Length);
                                streamReader.Close();

                                // Some images cannot be loaded from a byte array, for example
                                // mixed-mode ones. Those are written to a file and loaded from
                                // there instead.
                                bool tryLoadFile = false;
                                Assembly replacementAssembly = null;
                                try
                                {
                                    replacementAssembly = Assembly.Load(symbols);
                                }
                                catch (FileLoadException)
                                {
                                    tryLoadFile = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    tryLoadFile = true;
                                }

                                if (tryLoadFile)
                                {
                                    // Files go under a temp folder named after the resource, so
                                    // different assemblies that share a simple name do not
                                    // collide.
                                    string deploymentPath = Path.Combine(Path.GetTempPath(), kickable);
                                    string assemblyPath = Path.Combine(deploymentPath, assembly + AnnotationInterpreter.HiddenString(9408));
                                    // An existing file is reused only when its content matches
                                    // the embedded bytes; otherwise it is rewritten.
                                    if (!File.Exists(assemblyPath) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(assemblyPath), symbols))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(assemblyPath));
                                        FileStream fs = new FileStream(assemblyPath, FileMode.Create, FileAccess.Write);
                                        fs.Write(symbols, 0, symbols.Length);
                                        fs.Close();
                                    }
                                    replacementAssembly = Assembly.LoadFile(assemblyPath);
                                    m_FilterInterpreter.Add(currentAssemblyName, replacementAssembly);
                                }
                                else
                                {
                                    m_FilterInterpreter.Add(currentAssemblyName, replacementAssembly);
                                }
                                // Any exception during loading is swallowed and the method returns
                                // null. Nothing is cached in that case, so the next request for
                                // the name retries.
                                return replacementAssembly;
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {

                    }
                    return null;
                }
                else
                {
                    return replacement as Assembly;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string DestroyIssuer(string fullName)
        {
            string name = fullName.Trim();
            int comma = name.IndexOf(',');
            if (comma >= 0)
            {
                name = name.Substring(0, comma);
            }
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FacadeMapMessage()
        {
            Resolver.SingletonInterpreter.Initialize();
        }
        
        internal static bool ViewRepository()
        {
            return true;
        }

        internal static bool SearchRepository()
        {
            return false;
        }
    }// class
}    // namespace
