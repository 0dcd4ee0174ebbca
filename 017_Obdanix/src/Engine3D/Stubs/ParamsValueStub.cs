using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Obdanix.Engine3D.Stubs
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using Obdanix.Engine3D.Polices;
    using Obdanix.Serialization;
    using Obdanix.Templates;

    /// <summary>
    /// Answers assembly requests the runtime cannot satisfy by loading resources embedded in
    /// MockParameterSerializer's assembly. Each result is cached by the requested name.
    /// </summary>
    internal class ParamsValueStub
    {
        private static Hashtable _ObjectWrapper;
        private static bool _StrategyWrapper;
        internal static bool CreateProccesor()
        {
            return true;
        }
        internal static bool ViewProccesor()
        {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RegisterResolver()
        {
            // Only the first call subscribes, so repeated calls never attach a second handler.
            if (!_StrategyWrapper)
            {
                _StrategyWrapper = true;
                AppDomain e = AppDomain.CurrentDomain;
                e.AssemblyResolve += new ResolveEventHandler(LogoutField);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Assembly LogoutField(object e, ResolveEventArgs p)
        {
            // Locked so concurrent resolve events cannot both load one name and then clash on Add,
            // which throws on a duplicate key.
            lock (_ObjectWrapper)
            {
                // The cache key is the full requested name. Requests that differ only in version
                // or culture are cached separately but map to the same resource.
                string text = p.Name.Trim();
                object obj = _ObjectWrapper[text];
                if (obj != null)
                {
                    return (Assembly)obj;
                }
                try
                {
                    RSACryptoServiceProvider.UseMachineKeyStore = true;
                    string text2 = PopField(text);
                    byte[] bytes = Encoding.Unicode.GetBytes(text2);
                    // The resource name is the HiddenString(12) prefix plus the Base64 of ComputeField
                    // over the simple name's UTF-16 bytes. For example, "Foo" gives 6 input bytes.
                    string text3 = TestFactoryTemplate.HiddenString(12) + Convert.ToBase64String(TestFactoryTemplate.ComputeField(bytes));
                    Stream manifestResourceStream = typeof(Obdanix.Serialization.MockParameterSerializer).Assembly.GetManifestResourceStream(text3);
                    // If there is no such resource, null lets the request fail or pass to other
                    // handlers.
                    if (manifestResourceStream == null)
                    {
                        return null;
                    }
                    BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
                    binaryReader.BaseStream.Position = 0L;
                    byte[] array = new byte[manifestResourceStream.Length];
                    binaryReader.Read(array, 0, array.Length);
                    binaryReader.Close();
                    bool flag = false;
                    Assembly assembly = null;
                    // An image that cannot be loaded from bytes is written to disk and loaded from
                    // that file.
                    try
                    {
                        assembly = Assembly.Load(array);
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
                        // The folder under the temp path is named after the resource. The file is
                        // the simple name plus the HiddenString(16) suffix.
                        string text4 = Path.Combine(Path.GetTempPath(), text3);
                        string text5 = Path.Combine(text4, text2 + TestFactoryTemplate.HiddenString(16));
                        // An existing file is reused only when its content matches the resource.
                        if (!File.Exists(text5) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(text5), array))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(text5));
                            Stream stream = new FileStream(text5, FileMode.Create, FileAccess.Write);
                            stream.Write(array, 0, array.Length);
                            stream.Close();
                        }
                        assembly = Assembly.LoadFile(text5);
                        _ObjectWrapper.Add(text, assembly);
                    }
                    else
                    {
                        _ObjectWrapper.Add(text, assembly);
                    }
                    return assembly;
                }
                catch
                {
                    return null;
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string PopField(string e)
        {
            string text = e.Trim();
            int index = text.IndexOf(',');
            if (index >= 0)
            {
                text = text.Substring(0, index);
            }
            return text;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ParamsValueStub()
        {
            SchemaWrapper.EnsureInitialized();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ParamsValueStub()
        {
            SchemaWrapper.EnsureInitialized();
            // The cache must exist before any resolve event, because LogoutField locks on it.
            _ObjectWrapper = new Hashtable();
            _StrategyWrapper = false;
        }
    }
}
