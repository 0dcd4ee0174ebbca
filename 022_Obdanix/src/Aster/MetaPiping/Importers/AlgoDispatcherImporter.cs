using Obdanix.Aster.MetaPiping.Database;
using Obdanix.Aster.MetaPiping.Polices;
using System;
using System.IO;
using System.Reflection;

using System.Threading;
using Obdanix.Schemes;
using System.Collections;
using System.Runtime.CompilerServices;


namespace Obdanix.Aster.MetaPiping.Importers
{
    /// <summary>
    /// Resolves assemblies the runtime cannot find by loading copies stored as manifest resources,
    /// and caches each result by requested name.
    /// </summary>
    internal class AlgoDispatcherImporter
    {
        static AlgoDispatcherImporter() {
            if (LogoutMethod())
                ObjectExporterSchema.EnsureInitialized();
            // The cache and the once-only flag are set before RegisterResolver can run, because a
            // static constructor finishes before any static member is used.
            proxyIdentifier = new Hashtable();
            setterIdentifier = false;
        }

        public AlgoDispatcherImporter() {
            ObjectExporterSchema.EnsureInitialized();
        }

        /// <summary>
        /// Adds the resolver to the current AppDomain once. LogoutMethod always returns true, so
        /// the setterIdentifier guard always applies. The flag is not locked, so two threads
        /// calling at the same time could both register.
        /// </summary>
        internal static void RegisterResolver()
        {
            System.AppDomain targetIdentifier = default;
            if (LogoutMethod() || ConnectMethod()) {
                if (setterIdentifier)
                    return;
                setterIdentifier = true;
            }
            targetIdentifier = AppDomain.CurrentDomain;
            targetIdentifier.AssemblyResolve += new ResolveEventHandler(CalculateAnnotation);
        }

        /// <summary>
        /// Every lookup holds the cache lock. Nested resolves on the same thread still work because
        /// Monitor locks can be re-entered.
        /// </summary>
        private static Assembly CalculateAnnotation(object m, ResolveEventArgs n) {
            Hashtable ad = null;
            bool ab = false;

            try {
                Monitor.Enter(ad = proxyIdentifier, ref ab);

                // The cache key is the full trimmed display name, so the same simple name with a
                // different version or culture gets its own entry.
                string o = n.Name.Trim();
                object p = proxyIdentifier[o];
                if (p == null) {
                    try {
                        // Uses the machine key store for RSA keys, which avoids depending on a
                        // loaded user profile during the load that follows.
                        System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;
                        string q = FillAnnotation(o);



                        byte[] r = System.Text.Encoding.Unicode.GetBytes(q);
                        // The resource name is a fixed prefix followed by the Base64 of
                        // RateAnnotation applied to the simple name's UTF-16 bytes. The same
                        // transform must have been used when the resource was embedded.
                        string s = CandidateIdentifier.PublishAnnotation(184) + System.Convert.ToBase64String(CandidateIdentifier.RateAnnotation(r));
                        Stream t = Type.GetTypeFromHandle(FieldIteratorEntry.GetTypeHandle(33554445)).Assembly.GetManifestResourceStream(s);
                        if (t != null) {
                            try {
                                BinaryReader u = new BinaryReader(t);
                                u.BaseStream.Position = 0;
                                byte[] v = new byte[t.Length];
                                // A single Read is expected to fill the whole buffer. A resource
                                // stream that returned fewer bytes would leave the tail of v as
                                // zeros.
                                u.Read(v, 0, v.Length);
                                u.Close();

                                bool w = false;
                                Assembly x = null;

                                try {
                                    // Loading from bytes is tried first. It fails for images that
                                    // need a file on disk, such as mixed-mode assemblies.
                                    x = System.Reflection.Assembly.Load(v);

                                } catch (FileLoadException) {
                                    w = true;
                                } catch (BadImageFormatException) {
                                    w = true;
                                }

                                if (w) {
                                    // The temp folder is named after the resource. Each assembly
                                    // gets its own folder, and runs reuse earlier files.
                                    string y = Path.Combine(Path.GetTempPath(), s);
                                    string z = Path.Combine(y, q + CandidateIdentifier.PublishAnnotation(188));

                                    // An existing file is reused only when its contents match the
                                    // resource; otherwise it is written again.
                                    if (File.Exists(z) == false || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(z), v)) {
                                        Directory.CreateDirectory(Path.GetDirectoryName(z));
                                        FileStream aa = new FileStream(z, FileMode.Create, FileAccess.Write);
                                        aa.Write(v, 0, v.Length);
                                        aa.Close();
                                    }

                                    x = Assembly.LoadFile(z);
                                    // Hashtable.Add throws on a duplicate key. The outer lock and
                                    // the earlier cache check keep a name from being added twice.
                                    proxyIdentifier.Add(o, x);
                                } else {
                                    proxyIdentifier.Add(o, x);
                                }

                                // Any exception is swallowed and the method returns null, so the
                                // runtime keeps asking other resolvers or reports the load
                                // failure.
                                return x;

                            } catch {
                            }

                        }
                    } catch {
                    }
                }
                else {
                    return (Assembly)p;
                }

                return null;


            }
            finally { if (ab) Monitor.Exit(ad); }

        }

        private static string FillAnnotation(string m) {
            string n;
            int o;

            n = m.Trim();
            o = n.IndexOf(',');
            if (o < 0)
                return n;
            // Only the leading whitespace is gone at this point. A space right before the comma
            // stays in the result.
            n = n.Substring(0, o);

            return n;
        }

        internal static bool LogoutMethod()
        {
            return true;
        }
        internal static bool ConnectMethod()
        {
            return false;
        }

        private static Hashtable proxyIdentifier;
        private static bool setterIdentifier;
    }
}
