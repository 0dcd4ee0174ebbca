using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using Obdanix.Services;
using Obdanix.MetaPiping.Core.Annotations;
using Obdanix.MetaPiping.Core.Templates;

namespace Obdanix.Definitions
{
    internal class VisitorRepositoryDef
    {
        /// <summary>
        /// Subscribes the resolver only once per AppDomain. The flag is not locked, so a first call
        /// racing from two threads could subscribe twice.
        /// </summary>
        internal static void Initialize()
        {
            if (producerAttr == false)
            {
                if (VisitorRepositoryDef.ListResolver())
                {
                    producerAttr = true;
                    AppDomain currentDomain = AppDomain.CurrentDomain;
                    currentDomain.AssemblyResolve += new ResolveEventHandler(RemoveCollection);
                }
            }
        }

        /// <summary>
        /// Runs when the runtime cannot find an assembly. Results are cached by full requested name
        /// under a lock, so concurrent requests for the same name load it only once.
        /// </summary>
        static Assembly RemoveCollection(Object sender, ResolveEventArgs args)
        {
            lock (VisitorRepositoryDef._TestAttr)
            {
                String htmlAttr = args.Name.Trim();
                // A Hashtable returns null for a missing key. A cached null is never stored,
                // because only loaded assemblies are added.
                Object targetAttr = VisitorRepositoryDef._TestAttr[htmlAttr];

                if (targetAttr == null)
                {
                    try
                    {
                        System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = VisitorRepositoryDef.ListResolver();
                        // Only the simple name, the part before the first comma, is used to build
                        // the resource name. All versions and cultures of one name therefore map
                        // to the same resource.
                        String scopeAttr = ManageCollection(htmlAttr);
                        Byte[] dyn = Encoding.Unicode.GetBytes(scopeAttr);

                        String valueAttr = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8764) + Convert.ToBase64String(PublisherDefinitionAnnotation.PrintCollection(dyn));
                        // The resource is looked up in the assembly that defines the type behind
                        // this metadata token. A missing resource gives null, and the method then
                        // returns null so other handlers can try.
                        Stream schemeAttr = Type.GetTypeFromHandle(StructRepositoryService.GetTypeHandle(33554963)).Assembly.GetManifestResourceStream(valueAttr);
                        if (schemeAttr != null)
                        {
                            try
                            {
                                BinaryReader regAttr = new System.IO.BinaryReader(schemeAttr);
                                regAttr.BaseStream.Position = 0;
                                Byte[] eventAttr = new Byte[schemeAttr.Length];
                                // A single Read is assumed to fill the whole buffer, which holds
                                // for in-memory resource streams.
                                regAttr.Read(eventAttr, 0, eventAttr.Length);
                                regAttr.Close();

                                Boolean codeAttr = false;
                                Assembly objectAttr = null;
                                try
                                {
                                    // Loading from bytes leaves the assembly with no Location. A
                                    // FileLoadException or BadImageFormatException here switches
                                    // to loading from a temporary file instead.
                                    objectAttr = Assembly.Load(eventAttr);
                                }
                                catch (FileLoadException)
                                {
                                    codeAttr = VisitorRepositoryDef.ListResolver();
                                }
                                catch (BadImageFormatException)
                                {   // The file is not an assembly.
                                    codeAttr = VisitorRepositoryDef.ListResolver();
                                }

                                if (codeAttr == true)
                                {
                                    String stubAttr = System.IO.Path.Combine(System.IO.Path.GetTempPath(), valueAttr);
                                    // The file path is the temp directory, then the resource name,
                                    // then the simple name plus a suffix. An existing file is
                                    // reused only when its content matches the resource.
                                    String _ObserverAttr = System.IO.Path.Combine(stubAttr, scopeAttr + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8768));
                                    if (File.Exists(_ObserverAttr) == false || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(_ObserverAttr), eventAttr))
                                    {
                                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_ObserverAttr));
                                        FileStream ifStatAttacked = new FileStream(_ObserverAttr, FileMode.Create, FileAccess.Write);
                                        ifStatAttacked.Write(eventAttr, 0, eventAttr.Length);
                                        ifStatAttacked.Close();
                                    }
                                    objectAttr = Assembly.LoadFile(_ObserverAttr);
                                    // Hashtable.Add throws on a duplicate key. The lock and the
                                    // cache check above keep a name from being added twice.
                                    VisitorRepositoryDef._TestAttr.Add(htmlAttr, objectAttr);
                                }
                                else
                                {
                                    VisitorRepositoryDef._TestAttr.Add(htmlAttr, objectAttr);
                                }

                                // A failure after the stream is opened is swallowed, and the
                                // method falls through to return null, leaving nothing in the
                                // cache, so a later request retries.
                                return objectAttr;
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
                    return (Assembly)targetAttr;

                }
            }
        }

        /// <summary>
        /// Returns null only if ListResolver is false. Otherwise it returns the trimmed text up to
        /// the first comma.
        /// </summary>
        private static String ManageCollection(String name)
        {
            String dyn = null;
            if (VisitorRepositoryDef.ListResolver())
            {
                dyn = name.Trim();
                int commaIndex = dyn.IndexOf(',');
                if (commaIndex >= 0)
                {
                    dyn = dyn.Substring(0, commaIndex);
                }
            }
            return dyn;
        }

        public VisitorRepositoryDef()
        {
            PoolAttr.Noop();
        }

        /// <summary>
        /// Creates the cache before any resolve event can fire, because Initialize subscribes only
        /// after this static constructor has run.
        /// </summary>
        static VisitorRepositoryDef()
        {
            if (VisitorRepositoryDef.ListResolver())
            {
                PoolAttr.Noop();
                producerAttr = false;
                _TestAttr = new Hashtable();
            }
        }

        internal static bool ListResolver()
        {
            return true;
        }

        internal static bool RegisterResolver()
        {
            return false;
        }

        private static System.Collections.Hashtable _TestAttr;
        private static bool producerAttr;
    }
}
