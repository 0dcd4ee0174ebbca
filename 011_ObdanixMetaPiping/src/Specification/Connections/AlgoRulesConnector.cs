/*
 * Supplies assemblies embedded as manifest resources of the assembly that holds
 * ConfigurationMessageStub. RegisterResolver attaches ConcatMessage to AppDomain.AssemblyResolve
 * once. When the runtime cannot find an assembly, ConcatMessage cuts the requested name to its
 * simple name and derives a resource name from it. It then reads the resource bytes and loads
 * them, and if loading from bytes fails it loads a copy written under the temp path. Loaded
 * assemblies are cached by requested name in a static Hashtable, which also serves as the lock for
 * concurrent resolve events.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Obdanix.Lists;
using Obdanix.MetaPiping.Specification.Stubs;
using Obdanix.MetaPiping.Specification.Workers;

namespace Obdanix.MetaPiping.Specification.Connections
{
    internal class AlgoRulesConnector
    {
        private static Hashtable _DecoratorDispatcher;
        /// <summary>
        /// Set once the handler is attached, so later RegisterResolver calls return early instead
        /// of subscribing again.
        /// </summary>
        private static bool m_AlgoDispatcher;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlgoRulesConnector()
        {
            RefDispatcher.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AlgoRulesConnector()
        {
            RefDispatcher.Initialize();
            // Created here so that the cache and its lock object exist before any resolve event
            // can reach ConcatMessage.
            _DecoratorDispatcher = new Hashtable();
            m_AlgoDispatcher = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterResolver()
        {
            if (m_AlgoDispatcher)
                return;

            var domain = AppDomain.CurrentDomain;

            domain.AssemblyResolve += ConcatMessage;

            m_AlgoDispatcher = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly ConcatMessage(object i, ResolveEventArgs m)
        {
            lock (_DecoratorDispatcher)
            {
                // The cache key is the trimmed full request name, including any version or culture
                // parts, so requests that differ only in those parts get separate cache entries.
                var s = m.Name.Trim();
                var a = _DecoratorDispatcher[s];

                if (a == null)
                    try
                    {
                        RSACryptoServiceProvider.UseMachineKeyStore = true;

                        var w = CompareMessage(s);
                        var x = MethodDispatcher.HiddenString(3456) +
                                Convert.ToBase64String(MethodDispatcher.PrintEvent(Encoding.Unicode.GetBytes(w)));
                        var stream = typeof(ConfigurationMessageStub).Assembly.GetManifestResourceStream(x);

                        // A missing resource falls through to the final return null, which leaves
                        // the request to other handlers or to the normal load failure.
                        if (stream != null)
                            try
                            {
                                var binaryReader = new BinaryReader(stream);

                                binaryReader.BaseStream.Position = 0;
                                var buffer = new byte[stream.Length];

                                binaryReader.Read(buffer, 0, buffer.Length);
                                binaryReader.Close();

                                var fileLoadException = false;
                                Assembly rawAssembly = null;

                                try
                                {
                                    rawAssembly = Assembly.Load(buffer);
                                }
                                catch (FileLoadException)
                                {
                                    fileLoadException = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    fileLoadException = true;
                                }

                                // Loading from bytes failed. The bytes are written to a file under
                                // the temp path and loaded by path instead. An existing file is
                                // reused only when its content matches the resource.
                                if (fileLoadException)
                                {
                                    // The resource name also serves as the directory name, so each
                                    // embedded assembly gets its own folder under the temp path.
                                    var tempPath = Path.Combine(Path.GetTempPath(), x);
                                    var tempFilePath = Path.Combine(tempPath, w + MethodDispatcher.HiddenString(3460));

                                    if (!File.Exists(tempFilePath) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(tempFilePath), buffer))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(tempFilePath));

                                        var tempFileStream = new FileStream(tempFilePath, FileMode.Create,
                                            FileAccess.Write);

                                        tempFileStream.Write(buffer, 0, buffer.Length);
                                        tempFileStream.Close();
                                    }

                                    rawAssembly = Assembly.LoadFile(tempFilePath);
                                    _DecoratorDispatcher.Add(s, rawAssembly);
                                }
                                else
                                {
                                    _DecoratorDispatcher.Add(s, rawAssembly);
                                }

                                return rawAssembly;
                            }
                            catch
                            {
                                //ignored
                            }
                    }
                    catch
                    {
                        //ignored
                    }
                else return (Assembly) a;
            }

            // Reached when no resource exists or when an exception is swallowed by the empty catch
            // blocks. Nothing is cached on failure, so the next request for the same name tries
            // again.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CompareMessage(string i)
        {
            var s = i.Trim();
            var m = s.IndexOf(',');

            if (m >= 0)
                s = s.Substring(0, m);

            return s;
        }

        /// <summary>
        /// Returns a fixed true, as PrintInterceptor returns a fixed false.
        /// </summary>
        internal static bool CloneInterceptor()
        {
            return true;
        }

        internal static bool PrintInterceptor()
        {
            return false;
        }
    }
}
