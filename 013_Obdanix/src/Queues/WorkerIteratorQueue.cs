/*
 * Resolves assemblies the runtime cannot find by loading them from this assembly's embedded
 * resources. RegisterResolver hooks AddRecord to AppDomain.AssemblyResolve. For each request the
 * handler maps the name to a resource name and loads the resource bytes in memory; when loading
 * from bytes throws, it writes them to a temp file and loads that instead. Loaded assemblies are
 * kept in m_TokenizerInfo, keyed by the trimmed requested name and guarded by a lock on that same
 * table, so the static constructor must create the table before the handler can run.
 */
using System;
using System.Security;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Collections;
using System.Runtime.CompilerServices;
using Obdanix.Shared;
using Obdanix.Filters;
using Obdanix.SDK.Managers;

namespace Obdanix.Queues
{
    internal class WorkerIteratorQueue
    {
        /// <summary>
        /// Maps the trimmed full requested name to its loaded Assembly and also serves as the lock
        /// object. Failed lookups are not stored, so a later request for the same name tries the
        /// resource again.
        /// </summary>
        private static Hashtable m_TokenizerInfo;

        private static bool _DefinitionInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterResolver()
        {
            // Subscribes only once per flag value, so repeated calls do not add the handler twice.
            if (!_DefinitionInfo)
            {
                _DefinitionInfo = true;
                AppDomain domain = AppDomain.CurrentDomain;
                domain.AssemblyResolve += AddRecord;
            }
        }

        /// <summary>
        /// Returns the cached or newly loaded assembly, or null when no matching resource exists or
        /// any step throws, so the runtime carries on with its normal failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly AddRecord(object aSender, ResolveEventArgs aInfo)
        {
            bool lockTaken = false;
            Assembly result;
            try
            {
                // The lock is held for the whole load, so concurrent resolves for different names
                // wait on each other; lockTaken lets the finally release the lock only if it was
                // acquired.
                Monitor.Enter(m_TokenizerInfo, ref lockTaken);
                string text = aInfo.Name.Trim();
                object obj = m_TokenizerInfo[text];
                if (obj == null)
                {
                    try
                    {
                        // This is a process-wide setting and stays on after the handler returns.
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                        string s = ReflectRecord(text);
                        byte[] bytes = Encoding.Unicode.GetBytes(s);
                        // Resource name = prefix from HiddenString(252) + Base64 of
                        // InstantiateRecord applied to the UTF-16 bytes of the simple name.
                        string name = ImporterResolverManager.HiddenString(252) + Convert.ToBase64String(ImporterResolverManager.InstantiateRecord(bytes));
                        Stream manifestResourceStream = typeof(WorkerIteratorQueue).Assembly.GetManifestResourceStream(name);
                        if (manifestResourceStream != null)
                        {
                            BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
                            binaryReader.BaseStream.Position = 0L;
                            byte[] array = new byte[manifestResourceStream.Length];
                            binaryReader.Read(array, 0, array.Length);
                            binaryReader.Close();
                            bool flag = false;
                            Assembly assembly2 = null;
                            try
                            {
                                assembly2 = Assembly.Load(array);
                            }
                            catch (FileLoadException)
                            {
                                flag = true;
                            }
                            catch (BadImageFormatException)
                            {
                                flag = true;
                            }
                            if (flag)
                            {
                                string path = Path.Combine(Path.GetTempPath(), name);
                                string text2 = Path.Combine(path, s + ImporterResolverManager.HiddenString(256));
                                // An existing file is reused only when its content matches the
                                // embedded bytes; otherwise it is rewritten.
                                if (!File.Exists(text2) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(text2), array))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(text2));
                                    FileStream fileStream = new FileStream(text2, FileMode.Create, FileAccess.Write);
                                    fileStream.Write(array, 0, array.Length);
                                    fileStream.Close();
                                }
                                assembly2 = Assembly.LoadFile(text2);
                                // Hashtable.Add throws on a duplicate key, but this point is
                                // reached only after a cache miss while the lock is held.
                                m_TokenizerInfo.Add(text, assembly2);
                            }
                            else
                            {
                                m_TokenizerInfo.Add(text, assembly2);
                            }
                            result = assembly2;
                            return result;
                        }
                    }
                    catch
                    {
                    }
                    // Reached when the resource is missing or any step above threw; null is
                    // returned and nothing is cached.
                    result = null;
                    return result;
                }
                result = (Assembly)obj;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_TokenizerInfo);
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReflectRecord(string aName)
        {
            string text = aName.Trim();
            int num = text.IndexOf(',');
            if (num >= 0)
            {
                text = text.Substring(0, num);
            }
            return text;
        }

        /// <summary>
        /// Touching RulePolicyFilter makes its static constructor run before the instance exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkerIteratorQueue()
        {
            RulePolicyFilter.EnsureInitialized();
        }

        /// <summary>
        /// ForgotRecord and the RulePolicyFilter static constructor run before the cache is
        /// created, and the cache must be created here because AddRecord locks on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WorkerIteratorQueue()
        {
            ImporterResolverManager.ForgotRecord();
            RulePolicyFilter.EnsureInitialized();
            m_TokenizerInfo = new Hashtable();
            _DefinitionInfo = false;
        }

        internal static bool AddTest()
        {
            return true;
        }

        internal static bool CollectTest()
        {
            return false;
        }
    }
}
