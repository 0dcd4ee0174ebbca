namespace Obdanix.Graph.Connections
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
	using Obdanix.Lists;
	using Obdanix.Graph.Stubs;
	using Obdanix.Graph.Messages;

	internal partial class FacadeManager
	{
	    [MethodImpl(MethodImplOptions.NoInlining)]
		internal static string MoveInterpreter(string e)
		{
			// The input must be Base64 of UTF-16LE bytes. Malformed Base64 throws FormatException
			// to the caller.
			byte[] buffer1 = Convert.FromBase64String(e);
			// This decodes as UTF-16, so an odd byte count leaves a trailing partial character.
			return Encoding.Unicode.GetString(buffer1, 0, buffer1.Length);
		}

        /// <summary>
        /// The result depends only on the array literal below, never on readValue. It is always 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint CheckInterpreter(uint readValue)
	    {

		    var keysToken = new char[] { '{',      '1', '1', '1', '1', '1', '-', '2', '2', '2', '2', '2', '-', '1', '0', '0', '0', '9', '-', '1', '1', '1', '1', '2', '}'};
		    return ((uint) keysToken.Length);

	    }
	    /// <summary>
	    /// The argument must be an Assembly or an object with a readable Location property. An
	    /// empty string means no existing file was found.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DefineInterpreter(object assembly)
        {
            // Assembly.Location is tried first. It is empty for assemblies loaded from a byte
            // array, so File.Exists fails and the next source is tried.
            try
            {
				if (File.Exists(((Assembly)assembly).Location))
                {
					return ((Assembly)assembly).Location;
                }
            }
            catch
            {
            }
            try
            {
				if (File.Exists(((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "")))
                {
					return ((Assembly)assembly).GetName().CodeBase.ToString().Replace("file:///", "");
                }
            }
            catch
            {
            }
            try
            {
				// This is a late-bound fallback for objects that expose Location but are not
				// Assembly instances.
				if (File.Exists(assembly.GetType().GetProperty("Location").GetValue(assembly, new object[0]).ToString()))
                {
					return assembly.GetType().GetProperty("Location").GetValue(assembly, new object[0]).ToString();
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// This reads the whole file under FileShare.Read, so other readers are not blocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] RegisterInterpreter(string location)
		{
			byte[] buffer2;
			using (FileStream stream = new FileStream(location, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				int offset = 0;
				long num2 = stream.Length;
				// The cast to int limits this to files under 2 GB. Larger lengths overflow the
				// buffer size.
				int count = (int)num2;
				buffer2 = new byte[count];
				// Stream.Read may return fewer bytes than requested, so the loop repeats until
				// every byte is read.
				while (count > 0)
				{
					int num3 = stream.Read(buffer2, offset, count);
					offset += num3;
					count -= num3;
				}
			}
			return buffer2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] ManageInterpreter(byte[] dataToDecrypt)
		{
			MemoryStream stream1 = new MemoryStream();
			SymmetricAlgorithm provider1 = InstantiateInterpreter();
			// 32-byte key placeholder
			provider1.Key = new byte[32];
			// 16-byte IV placeholder
			provider1.IV = new byte[16];
			// Closing the CryptoStream flushes the final block and removes padding. ToArray must
			// therefore come after Close.
			CryptoStream stream2 = new CryptoStream(stream1, provider1.CreateDecryptor(), CryptoStreamMode.Write);
			stream2.Write(dataToDecrypt, 0, dataToDecrypt.Length);
			stream2.Close();
			byte[] buffer1 = stream1.ToArray();
			return buffer1;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] ValidateInterpreter()
		{
            return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] RunInterpreter()
		{
            return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] UpdateInterpreter()
		{
            return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] WriteInterpreter()
		{
            return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] AddInterpreter()
		{

			// The token is never empty, so the first branch always returns and the trailing return
			// is never reached.
			var keysToken = "{11111-22222-30001-00001}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] InitInterpreter()
		{

			var keysToken = "{11111-22222-30001-00002}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] SearchInterpreter()
		{

			var keysToken = "{11111-22222-40001-00001}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] VisitInterpreter()
		{

			var keysToken = "{11111-22222-40001-00002}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] AssetInterpreter()
		{

			var keysToken = "{11111-22222-50001-00001}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] VerifyInterpreter()
		{

			var keysToken = "{11111-22222-50001-00002}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] CustomizeInterpreter()
		{

			var keysToken = "{11111-22222-60001-00001}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal byte[] CancelInterpreter()
		{

			var keysToken = "{11111-22222-60001-00002}";
			if (keysToken.Length > 0) 
			{

				{var dataArray = new byte[] {
                        1, 
                        2
                     };return dataArray;}

			}

            return new byte[] {
                        1, 
                        2
                     };
		}

        /// <summary>
        /// Returns Base64 of the encrypted UTF-16 bytes of plainText. The IV is derived from the
        /// pass phrase through SetupInterpreter, so the same phrase always gives the same IV.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal static string RestartInterpreter(string plainText, string passPhrase)
		{

			byte[] buffer1 = Encoding.Unicode.GetBytes(plainText);
			// 32-byte key placeholder
			byte[] buffer3 = new byte[32];
			byte[] buffer2 = SetupInterpreter(Encoding.Unicode.GetBytes(passPhrase));
			MemoryStream stream1 = new MemoryStream();
			SymmetricAlgorithm provider1 = InstantiateInterpreter();
			provider1.Key = buffer3;
			provider1.IV = buffer2;
			// Encryption output is complete only after Close writes the padded final block.
			CryptoStream stream2 = new CryptoStream(stream1, provider1.CreateEncryptor(), CryptoStreamMode.Write);
			stream2.Write(buffer1, 0, buffer1.Length);
			stream2.Close();
			return Convert.ToBase64String(stream1.ToArray());
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FacadeManager()
        {
        }

        /// <summary>
        /// The constructor runs AlgoObjectMessage.Initialize whenever this attribute is
        /// instantiated through reflection.
        /// </summary>
        internal class RecordComposerTemplate : Attribute
        {
			/// <summary>
			/// The attribute is applied to its own constructor with an array of the nested generic
			/// type as its argument.
			/// </summary>
			[FacadeManager.RecordComposerTemplate(typeof(RecordComposerTemplate.MessageManager<object>[]))]
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RecordComposerTemplate(object t)
            {
                AlgoObjectMessage.Initialize();
            }

            internal class MessageManager<T>
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public MessageManager()
				{
                    AlgoObjectMessage.Initialize();
				}
                
                internal static bool CalculateMethod()
                {
                    return true;
                }

                internal static bool StopMethod()
                {
                    return false;
                }
            }


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PublishProperty()
        {
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool PopProperty()
        {
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CollectProperty()
        {
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ForgotProperty()
        {
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FlushProperty()
        {
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool OrderProperty()
        {
			return false;
		}
    }
}
