using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Obdanix.Services;
using Obdanix.MetaPiping.Me101.Collections;
using Obdanix.MetaPiping.Me101.Strategies;

namespace Obdanix.Workers
{
    internal class ServerManagerWorker
    {
        private static bool queueManager;

        private static Hashtable processManager;

        /// <summary>
        /// Hooks the resolver onto the current AppDomain at most once. Because CheckTests always
        /// returns false, a second call returns early and does not attach a duplicate handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterResolver()
        {
            bool flag = InstantiateTests();
            if (!CheckTests() && queueManager)
            {
                return;
            }

            queueManager = true;
            AppDomain value = AppDomain.CurrentDomain;
            value.AssemblyResolve += new ResolveEventHandler(InstantiateInterpreter);
        }

        /// <summary>
        /// Runs whenever the runtime cannot find an assembly. The lookup is keyed by the full
        /// requested name. A hit in processManager returns the cached assembly, so every later
        /// request gets the same instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Assembly InstantiateInterpreter(object sender, ResolveEventArgs args)
        {
            Hashtable hashtable = default(Hashtable);
            bool lockTaken = false;
            try
            {
                // Locks the cache for the whole resolve. A nested resolve on the same thread
                // re-enters the lock, because Monitor is reentrant.
                Monitor.Enter(hashtable = processManager, ref lockTaken);
                string text = args.Name.Trim();
                object obj = processManager[text];
                if (obj != null)
                {
                    return (Assembly)obj;
                }

                try
                {
                    // Set before any key container might be used, so that keys come from the
                    // machine store and not the user profile.
                    RSACryptoServiceProvider.UseMachineKeyStore = true;
                    // Builds the resource name from the simple name only, with version and culture
                    // removed. Differing versions of one library therefore map to the same
                    // resource.
                    string text2 = RestartInterpreter(text);
                    byte[] array = Encoding.Unicode.GetBytes(text2);
                    string text3 = AuthenticationManager.MapInterpreter(64) + Convert.ToBase64String(AuthenticationManager.ResolveInterpreter(array));
                    Stream stream = typeof(DispatcherWrapperStrategy).Assembly.GetManifestResourceStream(text3);
                    // A missing resource yields null, and the runtime goes on reporting the load
                    // failure.
                    if (stream != null)
                    {
                        try
                        {
                            BinaryReader binaryReader = new BinaryReader(stream);
                            binaryReader.BaseStream.Position = 0L;
                            byte[] array2 = new byte[stream.Length];
                            binaryReader.Read(array2, 0, array2.Length);
                            binaryReader.Close();
                            bool flag = false;
                            Assembly assembly = null;
                            try
                            {
                                // Loading from bytes gives an assembly with no file location.
                                // Mixed-mode or native images fail here and fall back to the
                                // temporary file.
                                assembly = Assembly.Load(array2);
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
                                // The folder name is the resource name, so each resource has its
                                // own folder. An existing file is reused only when its content
                                // matches the resource; otherwise it is rewritten.
                                string path = Path.Combine(Path.GetTempPath(), text3);
                                string text4 = Path.Combine(path, text2 + AuthenticationManager.MapInterpreter(68));
                                if (!File.Exists(text4) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(text4), array2))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(text4));
                                    FileStream fileStream = new FileStream(text4, FileMode.Create, FileAccess.Write);
                                    fileStream.Write(array2, 0, array2.Length);
                                    fileStream.Close();
                                }
                                assembly = Assembly.LoadFile(text4);
                                // Add throws on a duplicate key. The lock and the cache check
                                // above prevent that for a given name.
                                processManager.Add(text, assembly);
                            }
                            else
                            {
                                processManager.Add(text, assembly);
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

                return null;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(hashtable);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string RestartInterpreter(string value)
        {
            string text = value.Trim();
            int num = text.IndexOf(',');
            if (num >= 0)
            {
                text = text.Substring(0, num);
            }
            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerManagerWorker()
        {
            PublisherExpressionService.Initialize();
        }

        /// <summary>
        /// Creates the cache before any handler can be registered, so InstantiateInterpreter never
        /// sees a null table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ServerManagerWorker()
        {
            if (!CheckTests())
            {
                PublisherExpressionService.Initialize();
            }
            processManager = new Hashtable();
            queueManager = false;
        }

        internal static bool InstantiateTests()
        {
            return true;
        }

        internal static bool CheckTests()
        {
            return false;
        }
    }
}
