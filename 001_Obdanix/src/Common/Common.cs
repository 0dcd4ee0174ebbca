/*
 * Hooks an AssemblyResolve handler that answers failed assembly loads from manifest resources,
 * caching each loaded Assembly by requested name and falling back to a temp file when loading from
 * memory fails. The resource is read from the assembly of a type found by metadata token in this
 * program's first module. Install must run before the handler can act; the static constructor
 * creates the cache first. The remaining types are reporting contracts: an observer that receives
 * a report controller and a property-keyed settings dictionary, plus enums for display modes,
 * properties, review and view types, orientations and report sections.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using Obdanix.Pages;
using Obdanix.Reporting.Consumers;

namespace Obdanix.Common
{
	/// <summary>
	/// Both methods have empty bodies, so calls to Bootstrap and MoveTokenizer return at once with
	/// no effect.
	/// </summary>
	internal class ProcessFactory
	{
		private static bool _MappingAlgo;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Bootstrap()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void MoveTokenizer(string p)
		{
		}
	}
	internal class AccountAlgo
	{
		/// <summary>
		/// Maps the trimmed requested assembly name to the Assembly loaded for it; PostTokenizer
		/// locks on this table for every lookup and insert.
		/// </summary>
		private static Hashtable procAlgo;

		/// <summary>
		/// Set once Install has subscribed the handler, so later Install calls add no second
		/// subscription.
		/// </summary>
		private static bool m_InterpreterTokenizer;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Install()
		{
			if (!m_InterpreterTokenizer)
			{
				m_InterpreterTokenizer = true;
				AppDomain currentDomain = AppDomain.CurrentDomain;
				currentDomain.AssemblyResolve += PostTokenizer;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Assembly PostTokenizer(object p, ResolveEventArgs s)
		{
			Hashtable obj = procAlgo;
			bool lockTaken = false;
			Assembly result;
			try
			{
				// Holding the lock across lookup and load keeps two threads from loading the same
				// name and both calling Add, which would throw on the duplicate key.
				Monitor.Enter(obj, ref lockTaken);
				string text = s.Name.Trim();
				object obj2 = procAlgo[text];
				if (obj2 == null)
				{
					try
					{
						RSACryptoServiceProvider.UseMachineKeyStore = true;
						// Only the simple name is used, so version, culture and key parts of the
						// request do not change which resource is found.
						string text2 = TestTokenizer(text);
						byte[] bytes = Encoding.Unicode.GetBytes(text2);
						// The resource name is a fixed prefix plus Base64 of a transform of the
						// UTF-16 bytes of the simple name; both prefix and transform come from
						// RepositoryMockConsumer.
						string name = RepositoryMockConsumer.HiddenString(1100) + Convert.ToBase64String(RepositoryMockConsumer.DestroyTokenizer(bytes));
						Stream manifestResourceStream = Type.GetTypeFromHandle(WrapperItemPage.GetTypeHandle(33554489)).Assembly.GetManifestResourceStream(name);
						if (manifestResourceStream != null)
						{
							try
							{
								BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
								binaryReader.BaseStream.Position = 0L;
								byte[] array = new byte[manifestResourceStream.Length];
								binaryReader.Read(array, 0, array.Length);
								binaryReader.Close();
								// flag records that loading from bytes threw FileLoadException or
								// BadImageFormatException; any other exception reaches the catch
								// below and gives null.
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
								if (flag)
								{
									// Each resource gets its own folder under the temp path; an
									// existing file is reused only when its content matches the resource.
									string text3 = Path.Combine(Path.GetTempPath(), name);
									string path = Path.Combine(text3, text2 + RepositoryMockConsumer.HiddenString(1104));
									// If the file already holds exactly these bytes it is loaded
									// as it is; if it is absent or differs, it is rewritten from
									// the resource first.
									if (!File.Exists(path) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(path), array))
									{
										Directory.CreateDirectory(Path.GetDirectoryName(path));
										FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
										fileStream.Write(array, 0, array.Length);
										fileStream.Close();
									}
									assembly = Assembly.LoadFile(path);
									procAlgo.Add(text, assembly);
								}
								else
								{
									procAlgo.Add(text, assembly);
								}
								result = assembly;
							}
							catch
							{
								result = null;
							}
						}
						else
						{
							result = null;
						}
					}
					catch
					{
						result = null;
					}
				}
				else
				{
					result = (Assembly)obj2;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string TestTokenizer(string p)
		{
			string text = p.Trim();
			int num = text.IndexOf(',');
			if (num >= 0)
			{
				text = text.Substring(0, num);
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AccountAlgo()
		{
			ProcessFactory.Bootstrap();
		}

		/// <summary>
		/// Creates the cache before any resolve can happen and leaves the handler unhooked until
		/// Install is called.
		/// </summary>
		static AccountAlgo()
		{
			ProcessFactory.Bootstrap();
			procAlgo = new Hashtable();
			m_InterpreterTokenizer = false;
		}

		/// <summary>
		/// StartSetter and VerifySetter take no input and return the constants true and false.
		/// </summary>
		internal static bool StartSetter()
		{
			return true;
		}

		internal static bool VerifySetter()
		{
			return false;
		}
	}
}
namespace Obdanix.Common
{
	/// <summary>
	/// Attribute holding three boolean flags and one string, each with its own getter and setter
	/// method; it may be applied several times to almost any target and is not inherited.
	/// </summary>
	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	internal sealed class AlgoTokenizer : Attribute
	{
		private bool itemTokenizer;

		private bool m_ModelTokenizer;

		private bool tokenizerTokenizer;

		private string broadcasterTokenizer;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool VisitTokenizer()
		{
			return itemTokenizer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnableTokenizer(bool p)
		{
			itemTokenizer = p;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ValidateTokenizer()
		{
			return m_ModelTokenizer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CheckTokenizer(bool p)
		{
			m_ModelTokenizer = p;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string RunTokenizer()
		{
			return broadcasterTokenizer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ViewTokenizer(string p)
		{
			broadcasterTokenizer = p;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetTokenizer()
		{
			return tokenizerTokenizer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CloneTokenizer(bool p)
		{
			tokenizerTokenizer = p;
		}

		/// <summary>
		/// PrintSetter and LoginSetter return the constants true and false.
		/// </summary>
		internal static bool PrintSetter()
		{
			return true;
		}

		internal static bool LoginSetter()
		{
			return false;
		}
	}
}
namespace Obdanix.Pages
{
	internal class WrapperItemPage
	{
		/// <summary>
		/// Taken from the first module of this assembly when the class is first used; GetTypeHandle
		/// and GetFieldHandle resolve tokens against that module only, and a token it does not
		/// define makes the runtime throw.
		/// </summary>
		internal static ModuleHandle containerAlgo = typeof(WrapperItemPage).Assembly.GetModules()[0].ModuleHandle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle GetTypeHandle(int token)
		{
			return WrapperItemPage.containerAlgo.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeFieldHandle GetFieldHandle(int token)
		{
			return WrapperItemPage.containerAlgo.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		internal static bool ValidateSetter()
		{
			return true;
		}

		internal static bool CompareSetter()
		{
			return false;
		}
	}
}
namespace Obdanix.Reporting
{
	/// <summary>
	/// Implementers are given a ReportController and a map from ReportingProperty to values; the
	/// interface does not fix the value type for any key.
	/// </summary>
	public interface IObdanixReportingObserver
	{
		void SetReportController(ReportController aReportController);

		void SetReportingView(Dictionary<ReportingProperty, object> aReportingPropertyList);
	}
	public enum ReportingDisplayMode
	{
		Shaded,
		Hiddenlines,
		Iso
	}
	/// <summary>
	/// Values have gaps: ViewType to ShowLabels are 0 to 5, LoadCase 10, ReviewType 20, ResultType
	/// 30, then Factor 31 up through ExpandJointDirection 38.
	/// </summary>
	public enum ReportingProperty
	{
		ViewType,
		VisibleLayers,
		ShowNodes,
		ShowOrigin,
		ShowAxis,
		ShowLabels,
		LoadCase = 10,
		ReviewType = 20,
		ResultType = 30,
		Factor,
		StressType,
		StressMax,
		// Settings the analysis view receives and leaves as they are.
		InputList,
		BallJointScale,
		VaneFactor,
		GussetScale,
		ExpandJointDirection
	}
	/// <summary>
	/// Values rise in steps of 10, from Sections at 0 to EndConditions at 80.
	/// </summary>
	public enum ReportingReviewType
	{
		Sections,
		Materials = 10,
		Specifications = 20,
		StressOff = 30,
		Soils = 40,
		Codes = 50,
		RoomTemperatures = 60,
		DesignConditions = 70,
		EndConditions = 80
	}
	/// <summary>
	/// Members carry implicit values from Front at 0 to BackFaceTopRight at 40.
	/// </summary>
	public enum ReportingViewOrientation
	{
		Front,
		Right,
		Rear,
		Left,
		Top,
		Bottom,
		Isometric,
		Dimetric,
		Trimetric,
		FrontFaceBottom,
		FrontFaceRight,
		FrontFaceTop,
		FrontFaceLeft,
		RightFaceBottom,
		RightFaceRight,
		RightFaceTop,
		RightFaceLeft,
		BackFaceBottom,
		BackFaceRight,
		BackFaceTop,
		BackFaceLeft,
		LeftFaceBottom,
		LeftFaceRight,
		LeftFaceTop,
		LeftFaceLeft,
		BottomFaceBottom,
		BottomFaceRight,
		BottomFaceTop,
		BottomFaceLeft,
		TopFaceBottom,
		TopFaceRight,
		TopFaceTop,
		TopFaceLeft,
		FrontFaceBottomLeft,
		FrontFaceBottomRight,
		FrontFaceTopLeft,
		FrontFaceTopRight,
		BackFaceBottomLeft,
		BackFaceBottomRight,
		BackFaceTopLeft,
		BackFaceTopRight
	}
	/// <summary>
	/// Values are spaced by 10: Conception 0, Loads 10, Review 20, Analysis 30.
	/// </summary>
	public enum ReportingViewType
	{
		Conception,
		Loads = 10,
		Review = 20,
		Analysis = 30
	}
	public enum ReportSection
	{
		Header,
		Content,
		Footer
	}
	public enum HierarchyVisiblePage
	{
		Template,
		Table,
		All
	}
}
