using Obdanix.MetaPiping.Project.Mappers;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections;
using System.Text;
using System.Threading;
using Window = System.Windows.Window;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using RowDefinition = System.Windows.Controls.RowDefinition;

#pragma warning disable

namespace Obdanix.MetaPiping.Project.Filters
{
    /// <summary>
    /// Resolves assemblies from encrypted resources embedded in this assembly and caches each one
    /// by its requested full name.
    /// </summary>
    internal class SetterDescriptorFilter
    {
        private static System.Collections.Hashtable m_FilterSerializer;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterAssemblyResolver()
        {
            // The flag keeps the handler from being attached twice. It is not synchronized, so two
            // threads calling this at the same time could both attach it.
            if (m_RuleSerializer)
            {
                return;
            }
            m_RuleSerializer = true;
            AppDomain domain = AppDomain.CurrentDomain;
            domain.AssemblyResolve += new ResolveEventHandler(InsertWrapper);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SetterDescriptorFilter()
        {

            Obdanix.MetaPiping.Project.Properties.AdvisorStatusProperty.EnsureInitialized();
        }
        /// <summary>
        /// AssemblyResolve handler. It returns the cached assembly, loads an embedded one, or
        /// returns null so the runtime reports the failure. Every exception is swallowed and also
        /// ends in null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly InsertWrapper(object sender, ResolveEventArgs args)
        {
            System.Collections.Hashtable cache = null;
            bool lockTaken = false;
            try
            {
                // The lock is held for the whole lookup, including loading. A nested resolve on
                // the same thread can enter again, because Monitor is reentrant.
                Monitor.Enter(cache = m_FilterSerializer, ref lockTaken);

                string name;

                object cached;

                name = args.Name.Trim();
                // The key is the full trimmed name. Requests for the same assembly with different
                // version or culture text are therefore cached separately.
                cached = m_FilterSerializer[name];
                if (cached == null)
                {
                    try
                    {
                        System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;

                        string shortName;

                        byte[] nameBytes;

                        string resourceName;
                        shortName = FindWrapper(name);
                        nameBytes = System.Text.Encoding.Unicode.GetBytes(shortName);
                        // The resource name is a prefix from HiddenString followed by Base64 of
                        // a transform of the simple name's UTF-16 bytes. Renaming an assembly
                        // changes its resource name.
                        resourceName = Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1164) + Convert.ToBase64String(Obdanix.States.DescriptorSerializer.ChangeWrapper(nameBytes));

                        Stream resource = typeof(Obdanix.Common.EventDescriptor).Assembly.GetManifestResourceStream(resourceName);
                        if (resource != null)
                        {
                            try
                            {
                                var reader = new BinaryReader(resource);

                                reader.BaseStream.Position = 0;
                                byte[] data = new byte[resource.Length];
                                // A single Read is assumed to fill the buffer, which holds for a
                                // seekable resource stream of known length.
                                reader.Read(data, 0, data.Length);
                                reader.Close();

                                bool loadFailed = false;

                                System.Reflection.Assembly assembly = null;

                                try
                                {
                                    assembly = System.Reflection.Assembly.Load(data);
                                }
                                catch (System.IO.FileLoadException)
                                {
                                    loadFailed = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    loadFailed = true;
                                }
                                // If loading from bytes fails, the bytes are written under the
                                // temp folder and loaded from that path instead. An existing file
                                // is reused only when its content matches the embedded bytes;
                                // otherwise it is rewritten.
                                if (loadFailed)
                                {
                                    var directory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), resourceName);
                                    var filePath = System.IO.Path.Combine(directory, shortName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1168));

                                    if (!System.IO.File.Exists(filePath) || !System.Linq.Enumerable.SequenceEqual(System.IO.File.ReadAllBytes(filePath), data))
                                    {
                                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
                                        System.IO.FileStream file = new System.IO.FileStream(filePath, FileMode.Create, FileAccess.Write);
                                        file.Write(data, 0, data.Length);
                                        file.Close();
                                    }
                                    assembly = Assembly.LoadFile(filePath);
                                    // Hashtable.Add throws on a duplicate key. The outer catch
                                    // would then swallow it and return null.
                                    m_FilterSerializer.Add(name, assembly);
                                }
                                else
                                {
                                    m_FilterSerializer.Add(name, assembly);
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
                }

                else
                {
                    return (System.Reflection.Assembly)cached;
                }
                return null;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(cache);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FindWrapper(string assemblyName)
        {
            string name = assemblyName.Trim();
            int comma = name.IndexOf(',');
            if (comma >= 0)
            {
                name = name.Substring(0, comma);
            }
            return name;
        }
        private static bool m_RuleSerializer;
        internal static bool RemoveError()
        {
            return true;
        }
        internal static bool LoginError()
        {
            return false;
        }
        /// <summary>
        /// Creates the cache before the handler can be registered, so the lock object in
        /// InsertWrapper is never null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SetterDescriptorFilter()
        {
            Obdanix.MetaPiping.Project.Properties.AdvisorStatusProperty.EnsureInitialized();
            m_FilterSerializer = new System.Collections.Hashtable();
            m_RuleSerializer = false;
        }
    }
}
