namespace Obdanix.Graph.Messages
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Text;
	using System.Threading;
	using Obdanix.Graph.Connections;

    internal class ComparatorObjectMessage
    {
        private static Hashtable _EventManager;
        private static bool _ParameterManager;

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AttachResolver()
        {
			// This flag makes repeated calls subscribe the handler only once. The check is not
			// locked, so concurrent first calls could each subscribe it.
			if (!ComparatorObjectMessage._ParameterManager)
			{
				ComparatorObjectMessage._ParameterManager = true;
				AppDomain currentDomain = AppDomain.CurrentDomain;
				currentDomain.AssemblyResolve += new ResolveEventHandler(PushInterpreter);
			}
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly PushInterpreter(object sender, ResolveEventArgs name)
        {
			// Resolution is serialized on the cache table, so concurrent lookups cannot add the
			// same name twice.
			Hashtable eventManager = ComparatorObjectMessage._EventManager;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(eventManager, ref lockTaken);
				string text = name.Name.Trim();
				// A cache hit returns the assembly already loaded for this exact full name.
				object obj = ComparatorObjectMessage._EventManager[text];
				if (obj != null)
				{
					return (Assembly)obj;
				}
				try
				{
					RSACryptoServiceProvider.UseMachineKeyStore = true;
					// Only the simple name before the first comma feeds the resource-name hash.
					// Different versions of one library therefore map to the same resource.
					string text2 = StopInterpreter(text);
					byte[] key = Encoding.Unicode.GetBytes(text2);
					string name2 = FacadeManager.HiddenString(68) + Convert.ToBase64String(FacadeManager.SetupInterpreter(key));
					Stream manifestResourceStream = typeof(ComparatorObjectMessage).Assembly.GetManifestResourceStream(name2);
					if (manifestResourceStream != null)
					{
						try
						{
							BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
							binaryReader.BaseStream.Position = 0L;
							byte[] array = new byte[manifestResourceStream.Length];
							binaryReader.Read(array, 0, array.Length);
							binaryReader.Close();
							bool flag = false;
							Assembly assembly = null;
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
							// Images that Assembly.Load rejects from memory are written to a
							// per-resource temp folder and loaded from disk. An existing file is
							// reused only when its bytes match the resource; otherwise it is rewritten.
							if (flag)
							{
								string path = Path.Combine(Path.GetTempPath(), name2);
								string text3 = Path.Combine(path, text2 + FacadeManager.HiddenString(72));
								if (!File.Exists(text3) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(text3), array))
								{
									Directory.CreateDirectory(Path.GetDirectoryName(text3));
									FileStream fileStream = new FileStream(text3, FileMode.Create, FileAccess.Write);
									fileStream.Write(array, 0, array.Length);
									fileStream.Close();
								}
								assembly = Assembly.LoadFile(text3);
								ComparatorObjectMessage._EventManager.Add(text, assembly);
							}
							else
							{
								// Successful loads are cached, but misses are not. A name without
								// a resource is searched again on every request.
								ComparatorObjectMessage._EventManager.Add(text, assembly);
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
				// Returning null lets the runtime try other resolve handlers or fail with its
				// normal load error.
				return null;
			}
			finally
			{
				if (lockTaken) 
				{
					Monitor.Exit(eventManager);
				}
			}
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static string StopInterpreter(string aname)
        {
			string text = aname.Trim();
			int num = text.IndexOf(',');
			if (num >= 0)
			{
				text = text.Substring(0, num);
			}
			return text;
        }
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComparatorObjectMessage()
        {
            AlgoObjectMessage.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ComparatorObjectMessage()
        {
            AlgoObjectMessage.Initialize();
            ComparatorObjectMessage._EventManager = new Hashtable();
            ComparatorObjectMessage._ParameterManager = false;
        }

        internal static bool InterruptMethod()
        {
            return true;
        }
        
		internal static bool MapMethod()
        {
            return false;
        }
    }
}
