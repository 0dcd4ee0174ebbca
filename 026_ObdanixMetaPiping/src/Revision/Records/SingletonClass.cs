/*
 * Supplies assemblies the runtime cannot find itself, reading them from resources embedded in
 * another assembly and caching each result by requested name. HookAssemblyResolve subscribes
 * OnAssemblyResolve to the current domain's AssemblyResolve event; the static constructor creates
 * the cache that the handler locks on. A request is reduced to its simple name, turned into a
 * resource name, and the resource bytes are loaded in memory, with a fallback to a file under the
 * temp folder when that load fails. Any failure yields null, which lets the runtime report its
 * usual load error.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using Obdanix.Managers;
using Obdanix.MetaPiping.Revision.Connections;

namespace Obdanix.MetaPiping.Revision.Records
{
    internal class SingletonClass
    {
        /// <summary>
        /// Maps the trimmed requested full name to its loaded Assembly, and also serves as the lock
        /// that keeps one resolution running at a time.
        /// </summary>
        private static Hashtable m_LoadedAssemblies;

        private static bool m_IsHooked;

        internal static void HookAssemblyResolve()
        {
            // Without this guard a second call would attach the handler again, so it would run
            // twice per request.
            if (m_IsHooked)
            {
                return;
            }
            m_IsHooked = true;
            AppDomain domain = AppDomain.CurrentDomain;
            domain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            lock (m_LoadedAssemblies)
            {
                var assebm = args.Name.Trim();
                // The Hashtable indexer returns null for a missing key, so a miss takes the load
                // path and a hit goes straight to the cast at the end.
                var bytesObj = m_LoadedAssemblies[assebm];
                if (bytesObj == null)
                {
                    try
                    {
                        System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;
                        var txt = GetShortName(assebm);
                        byte[] bytes = System.Text.Encoding.Unicode.GetBytes(txt);
                        // Builds the resource name from a HiddenString prefix followed by the
                        // Base64 text of CustomizeTest applied to the UTF-16 bytes of the simple
                        // name.
                        var concatenationResource = Listeners.ProccesorPolicyListener.HiddenString(1200) + Convert.ToBase64String(Listeners.ProccesorPolicyListener.CustomizeTest(bytes));
                        // The resource is looked up in the assembly that defines the type with
                        // this token, not in the requesting assembly.
                        var tagToResource = Type.GetTypeFromHandle(TagInstanceConnector.GetTypeHandle(0x0200002A));
                        Stream stream = tagToResource.Assembly.GetManifestResourceStream(concatenationResource);
                        if (stream != null)
                        {
                            try
                            {
                                BinaryReader br = new BinaryReader(stream);
                                // Rewinds and reads the whole stream into a buffer sized from its
                                // Length in a single Read call.
                                br.BaseStream.Position = 0;
                                byte[] data = new byte[stream.Length];
                                br.Read(data, 0, data.Length);
                                br.Close();
                                var load = false;
                                Assembly assembly = null;
                                try
                                {
                                    assembly = Assembly.Load(data);
                                }
                                catch (System.IO.FileLoadException)
                                {
                                    // Only these two load failures switch to the file fallback;
                                    // any other exception reaches the empty catch below and the
                                    // method returns null.
                                    load = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    load = true;
                                }
                                if (load)
                                {
                                    // Load from temporary folder
                                    var tempUploadedPath = Path.Combine(Path.GetTempPath(), concatenationResource);
                                    // The resource name also serves as a folder name under the
                                    // temp path, and the file is named from the simple name plus a
                                    // HiddenString suffix.
                                    var filePath = Path.Combine(tempUploadedPath, txt + Listeners.ProccesorPolicyListener.HiddenString(1204));

                                    // An existing file is reused only when its bytes match the resource.
                                    if (!File.Exists(filePath) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(filePath), data))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                                        FileStream fs = new FileStream(filePath, System.IO.FileMode.Create, FileAccess.Write);
                                        fs.Write(data, 0, data.Length);
                                        fs.Close();
                                    }

                                    assembly = Assembly.LoadFile(filePath);
                                    // Add cannot meet a duplicate key here, because this path runs
                                    // only after the lookup missed and while the lock is held.
                                    m_LoadedAssemblies.Add(assebm, assembly);
                                }
                                else
                                {
                                    m_LoadedAssemblies.Add(assebm, assembly);
                                }
                                return assembly;
                            }
                            catch
                            {
                            }
                        }
                        // A missing resource returns null without caching, so a later request for
                        // the same name searches again.
                        return null;
                    }
                    catch
                    {
                        return null;
                    }
                }
                return (Assembly)bytesObj;
            }
        }

        private static string GetShortName(string e)
        {
            e = e.Trim();
            var i = e.IndexOf(',');
            if (i >= 0)
            {
                e = e.Substring(0, i);
            }
            return e;
        }

        public SingletonClass()
        {
            TokenClassManager.WarmUp();
        }

        static SingletonClass()
        {
            TokenClassManager.WarmUp();
            // The cache must exist before any handler call, because lock on a null reference
            // throws.
            m_LoadedAssemblies = new Hashtable();
            m_IsHooked = false;
        }
    }
}
