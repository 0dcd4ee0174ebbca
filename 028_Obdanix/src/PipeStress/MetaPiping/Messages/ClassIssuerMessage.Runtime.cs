using Obdanix.PipeStress.MetaPiping.Connections;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;

namespace Obdanix.PipeStress.MetaPiping.Messages
{
internal partial class ClassIssuerMessage
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ReflectAlgo(string m)
	{
		// Decodes Base64 and reads the bytes as UTF-16 little-endian text. Malformed Base64 throws
		// FormatException.
		return Encoding.Unicode.GetString(Convert.FromBase64String(m));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static uint PushAlgo(uint m)
	{
		// Ignores m and always returns the length of the literal, which is 25.
		return (uint)"{11111-22222-10009-11112}".Length;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object StartAlgo(object m)
	{
		// Tries three ways in turn to find a file path for the assembly. Each failure is swallowed
		// so the next way is tried, and an empty string is returned when none names an existing
		// file.
		try
		{
			if (File.Exists(((Assembly)m).Location))
			{
				return ((Assembly)m).Location;
			}
		}
		catch
		{
		}

		try
		{
			if (File.Exists(((Assembly)m).GetName().CodeBase.ToString().Replace("file:///", "")))
			{
				return ((Assembly)m).GetName().CodeBase.ToString().Replace("file:///", "");
			}
		}
		catch
		{
		}

		try
		{
			// Reads a Location property by reflection, so any object exposing one is accepted, not
			// only an Assembly.
			if (File.Exists(m.GetType().GetProperty("Location").GetValue(m, new Object[] { }).ToString()))
			{
				return m.GetType().GetProperty("Location").GetValue(m, new Object[] { }).ToString();
			}
		}
		catch
		{
		}

		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static byte[] FillAlgo(string m)
	{
		byte[] s;
		using (var n = new FileStream(m, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			var o = 0;
			long q = n.Length;
			// The cast to int limits this to files shorter than 2 GB.
			int r = (int)q;
			s = new Byte[r];
			// Read may return fewer bytes than asked for, so the loop continues until the whole
			// length is filled.
			while (r > 0)
			{
				var u = n.Read(s, o, r);
				o += u;
				r -= u;
			}
		}

		return s;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static byte[] ViewAlgo(byte[] m)
	{
		MemoryStream n = new MemoryStream();
		SymmetricAlgorithm o = PostAlgo();

		o.Key = new byte[32];
		o.IV = new byte[16];
		// The decryptor runs in write mode. Close flushes the final block and strips padding, so
		// it must come before ToArray.
		var p = new CryptoStream(n, o.CreateDecryptor(), CryptoStreamMode.Write);
		p.Write(m, 0, m.Length);
		p.Close();

		var q = n.ToArray();

		return q;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	byte[] ChangeAlgo()
	{
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	byte[] PrepareAlgo()
	{
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	byte[] RateAlgo()
	{
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	byte[] InterruptAlgo()
	{
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	byte[] InvokeAlgo()
	{
		string v = "{11111-22222-30001-00001}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	byte[] PublishAlgo()
	{
		string v = "{11111-22222-30001-00002}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal byte[] UpdateAlgo()
	{
		string v = "{11111-22222-40001-00001}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal byte[] CancelAlgo()
	{
		string v = "{11111-22222-40001-00002}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal byte[] SetupAlgo()
	{
		string v = "{11111-22222-50001-00001}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal byte[] VerifyAlgo()
	{
		string v = "{11111-22222-50001-00002}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal byte[] ReadAlgo()
	{
		string v = "{11111-22222-60001-00001}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal byte[] CompareAlgo()
	{
		string v = "{11111-22222-60001-00002}";

		if (v.Length > 0)
		{
			return new Byte[]{
				1, 2,

										};
		}

		return new Byte[]{
				1, 2,

										};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string LoginAlgo(string m, string n)
	{
		byte[] o = Encoding.Unicode.GetBytes(m);
		byte[] p = o;
		byte[] q = new byte[32];
		// The IV is derived from n through WriteAlgo, so the same m and n always give the same
		// Base64 output.
		byte[] r = WriteAlgo(Encoding.Unicode.GetBytes(n));
		MemoryStream s = new MemoryStream();
		SymmetricAlgorithm t = PostAlgo();
		t.Key = q;
		t.IV = r;
		var u = new CryptoStream(s, t.CreateEncryptor(), CryptoStreamMode.Write);
		u.Write(p, 0, p.Length);
		// Close must run before ToArray, or the last padded block is missing from the result.
		u.Close();
		return Convert.ToBase64String(s.ToArray());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ClassIssuerMessage()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool RateCreator()
	{
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool InstantiateCreator()
	{
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool RunCreator()
	{
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool RestartCreator()
	{
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool StartCreator()
	{
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static bool ResolveCreator()
	{
		return false;
	}

	/// <summary>
	/// Constructing this attribute, or the nested wrapper, only calls Warmup.
	/// </summary>
	internal class ClassFacadeResolver : System.Attribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[ClassFacadeResolver(typeof(ObserverWorkerWrapper<object>[]))]
		public ClassFacadeResolver(object m)
		{
			Obdanix.PipeStress.MetaPiping.Connections.TokenizerClassConnector.Warmup();
		}

		internal class ObserverWorkerWrapper<T>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ObserverWorkerWrapper()
			{
				Obdanix.PipeStress.MetaPiping.Connections.TokenizerClassConnector.Warmup();
			}

			internal static bool CalculateCreator()
			{
				return true;
			}

			internal static bool StopCreator()
			{
				return false;
			}
		}
	}
}
}
