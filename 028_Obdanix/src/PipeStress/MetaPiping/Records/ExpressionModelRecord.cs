using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Obdanix.PipeStress.MetaPiping.Connections;
using Obdanix.PipeStress.MetaPiping.Messages;

namespace Obdanix.PipeStress.MetaPiping.Records
{
	class ExpressionModelRecord
	{
		private static System.Collections.Hashtable tokenProduct;
		private static bool visitorProduct;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterResolver()
		{
			// Guards against attaching the handler more than once when this is called repeatedly.
			if (visitorProduct)
				return;

			visitorProduct = true;
			AppDomain domain = AppDomain.CurrentDomain;
			domain.AssemblyResolve += new ResolveEventHandler(ValidateAlgo);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Reflection.Assembly ValidateAlgo(object sender, ResolveEventArgs args)
		{
			Hashtable lockTarget = default(System.Collections.Hashtable);
			bool lockTaken = false;
			try
			{
				// Every lookup and load holds the cache lock, so a name is loaded at most once and
				// concurrent resolves wait for it.
				System.Threading.Monitor.Enter(lockTarget = tokenProduct, ref lockTaken);
				string name = args.Name.Trim();
				// The cache is keyed by the full requested name, so different versions sharing a
				// short name get separate entries.
				object cached = tokenProduct[name];
				if (cached == null)
				{
					try
					{
						System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;
						string shortName = ExpressionModelRecord.FlushAlgo(name);
						byte[] nameBytes = System.Text.Encoding.Unicode.GetBytes(shortName);
						string resourceName = (Obdanix.PipeStress.MetaPiping.Messages.ClassIssuerMessage.HiddenString(420) + System.Convert.ToBase64String(Obdanix.PipeStress.MetaPiping.Messages.ClassIssuerMessage.WriteAlgo(nameBytes)));
						// Resources are read from the assembly that defines the type with this
						// token.
						System.IO.Stream stream = Type.GetTypeFromHandle(Obdanix.Managers.GetterProductManager.GetTypeHandle(33554450)).Assembly.GetManifestResourceStream(resourceName);
						if (stream != null)
						{
							try
							{
								System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
								reader.BaseStream.Position = 0L;
								byte[] data = new System.Byte[stream.Length];
								reader.Read(data, 0, data.Length);
								reader.Close();
								bool loadFailed = false;
								System.Reflection.Assembly assembly = null;
								try
								{
									// Loads from bytes first. If the runtime refuses them, the
									// bytes are written to a temp file and loaded from disk.
									assembly = System.Reflection.Assembly.Load(data);
								}
								catch (System.IO.FileLoadException)
								{
									loadFailed = true;
								}
								catch (System.BadImageFormatException)
								{
									loadFailed = true;
								}

								if (loadFailed == true)
								{
									string tempDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), resourceName);
									string tempFile = System.IO.Path.Combine(tempDirectory, shortName + Obdanix.PipeStress.MetaPiping.Messages.ClassIssuerMessage.HiddenString(424));
									// An existing temp file is reused only when its bytes match the resource.
									if (!(System.IO.File.Exists(tempFile)) || !System.Linq.Enumerable.SequenceEqual(System.IO.File.ReadAllBytes(tempFile), data))
									{
										System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tempFile));
										System.IO.FileStream fileStream = new System.IO.FileStream(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
										fileStream.Write(data, 0, data.Length);
										fileStream.Close();
									}

									assembly = System.Reflection.Assembly.LoadFile(tempFile);
									// Hashtable.Add throws on a duplicate key. The earlier cache
									// check under the same lock makes this the first entry for the
									// name.
									tokenProduct.Add(name, assembly);
								}
								else
								{
									tokenProduct.Add(name, assembly);
								}

								return assembly;
							}
							catch
							{
							}
						}

						// Returning null tells the runtime this handler cannot supply the
						// assembly, so resolution continues elsewhere or fails normally.
						return null;
					}
					catch
					{
						return null;
					}
				}

				return (System.Reflection.Assembly)cached;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockTarget);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string FlushAlgo(string fullName)
		{
			string name = fullName.Trim();
			// Keeps the text before the first comma. A name without a comma is returned trimmed
			// but otherwise unchanged.
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				name = name.Substring(0, comma);
			}

			return name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ExpressionModelRecord() {
Obdanix.PipeStress.MetaPiping.Connections.TokenizerClassConnector.Warmup();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ExpressionModelRecord()
		{
			Obdanix.PipeStress.MetaPiping.Connections.TokenizerClassConnector.Warmup();
			// The cache must exist before RegisterResolver can attach a handler that reads it.
			tokenProduct = new System.Collections.Hashtable();
			visitorProduct = false;
		}

		internal static bool InterruptCreator()
		{
			return true;
		}

		internal static bool MapCreator()
		{
			return false;
		}
	}
}
