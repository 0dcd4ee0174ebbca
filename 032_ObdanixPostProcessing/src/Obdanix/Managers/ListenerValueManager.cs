using System;
using System.Reflection;
using System.Collections;
using System.IO;
using Obdanix.Managers;

using Obdanix.PostProcessing.Instances;

using Obdanix.PostProcessing.Database;
using System.Runtime.CompilerServices;



namespace Obdanix.Managers
{
	/// <summary>
	/// Resolves assemblies the runtime cannot find by loading encrypted copies embedded as manifest
	/// resources, and caches them by requested full name.
	/// </summary>
	internal class ListenerValueManager
	{
		private static Hashtable m_TemplateInterpreter;

		private static bool _AdvisorInterpreter;


		[MethodImpl(MethodImplOptions.NoInlining)]
		static ListenerValueManager()
		{
			PropertyClassEntry.Initialize();
			m_TemplateInterpreter = new Hashtable();
			_AdvisorInterpreter = false;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public ListenerValueManager()
		{
			PropertyClassEntry.Initialize();
		}


		internal static bool SetupPredicate()
		{
			return true;
		}

		internal static bool SearchPredicate()
		{
			return false;
		}

		/// <summary>
		/// The flag makes registration idempotent so the handler is attached only once; repeated
		/// calls would otherwise attach it several times.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterResolver()
		{
			if (_AdvisorInterpreter)
			{
				return;
			}

			_AdvisorInterpreter = true;
			AppDomain domain = AppDomain.CurrentDomain;
			domain.AssemblyResolve += new ResolveEventHandler(LoginReg);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Assembly LoginReg(object sender, ResolveEventArgs args)
		{
			// AssemblyResolve can fire on several threads at once; the lock keeps the Hashtable
			// consistent and stops the same name from being loaded twice.
			lock (m_TemplateInterpreter)
			{
				String name = args.Name.Trim();
				Object cached = m_TemplateInterpreter[name];

				if (cached != null)
				{
					return ((Assembly)cached);
				}
				else
				{
					try
					{
						System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = true;
						// The resource name is built from the simple name only, so every version
						// and culture of one assembly maps to the same resource.
						String shortName = RestartReg(name);
						byte[] nameBytes = System.Text.Encoding.Unicode.GetBytes(shortName);
						string resourceName = AuthenticationPolicyInstance.InterruptReg(1684) + System.Convert.ToBase64String(AuthenticationPolicyInstance.PatchReg(nameBytes));

						Stream stream = System.Type.GetTypeFromHandle(ReaderPolicyInstance.GetTypeHandle(33554431 + 63)).Assembly.GetManifestResourceStream(resourceName);

						// A null stream means this assembly is not embedded; the method then
						// returns null so other handlers or the default failure can take over.
						if (stream != null)
						{
							BinaryReader reader = new BinaryReader(stream);
							reader.BaseStream.Position = 0;
							// The whole resource is read in one call; this assumes the stream
							// length fits in an int.
							byte[] data = new byte[stream.Length];
							reader.Read(data, 0, data.Length);
							reader.Close();

							bool loadFailed = false;
							Assembly assembly = null;

							try
							{
								assembly = Assembly.Load(data);
							}

							catch (FileLoadException)
							{
								loadFailed = true;

							}

							catch (BadImageFormatException)
							{
								loadFailed = true;
							}

							// If loading from bytes fails, the data is written to a per-resource
							// folder under the temp path and loaded from there; an existing file
							// is reused only when its content matches the resource.
							if (loadFailed == true)
							{
								String directory = Path.Combine(Path.GetTempPath(), resourceName);
								String filePath = Path.Combine(directory, shortName + AuthenticationPolicyInstance.InterruptReg(1688));

								if (!File.Exists(filePath) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(filePath), data))
								{
									Directory.CreateDirectory(Path.GetDirectoryName(filePath));
									FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.Write);
									file.Write(data, 0, data.Length);
									file.Close();
								}

								assembly = Assembly.LoadFile(filePath);

								// Hashtable.Add throws on a duplicate key; the cache check under
								// the lock above prevents that for the same name.
								m_TemplateInterpreter.Add(name, assembly);
							}

							else
							{
								m_TemplateInterpreter.Add(name, assembly);
							}

							return assembly;
						}
					}

					catch
					{
					}
				}

				return null;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static String RestartReg(String fullName)
		{

			string name;
			int comma;

			name = fullName.Trim();
			comma = name.IndexOf(',');

			if (comma >= 0)
			{
				name = name.Substring(0, comma);
			}

			return name;
		}
	}
}
