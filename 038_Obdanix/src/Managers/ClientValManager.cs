/*
 * Answers assembly loads that the runtime cannot satisfy by finding a matching manifest resource
 * in this assembly and loading its bytes. RegisterResolver attaches ForgotItem to
 * AppDomain.AssemblyResolve. ForgotItem then serves repeat requests from a Hashtable keyed by the
 * trimmed requested name. If loading from bytes fails, the bytes are written to a temp file and
 * loaded from disk instead. GetterItem separately turns metadata tokens into runtime type and
 * field handles from this assembly's first module.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Obdanix.Exporters;
using Obdanix.Home.Script.Dictionaries;

namespace Obdanix.Managers
{
  internal class GetterItem
  {
    /// <summary>
    /// Taken once when the type initializes, so tokens passed to the two lookups must belong to
    /// this first module.
    /// </summary>
    internal static ModuleHandle _SpecificationItem = typeof(GetterItem).Assembly.GetModules()[0].ModuleHandle;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static RuntimeTypeHandle GetTypeHandle(int token)
    {
      return _SpecificationItem.GetRuntimeTypeHandleFromMetadataToken(token);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static RuntimeFieldHandle GetFieldHandle(int token)
    {
      return _SpecificationItem.GetRuntimeFieldHandleFromMetadataToken(token);
    }

    internal static bool LoginPolicy()
    {
      return true;
    }

    internal static bool RestartPolicy()
    {
      return false;
    }
  }

  internal class ClientValManager
  {
    /// <summary>
    /// Maps the trimmed full requested name to its loaded Assembly and is also the lock object, so
    /// cache reads and adds in ForgotItem happen one request at a time.
    /// </summary>
    private static Hashtable m_ClassItem;

    private static bool resolverItem;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ClientValManager()
    {
      RepositoryAuthenticationDic.Initialize();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static ClientValManager()
    {
      RepositoryAuthenticationDic.Initialize();
      m_ClassItem = new Hashtable();
      resolverItem = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void RegisterResolver()
    {
      // Keeps the handler from being attached twice when RegisterResolver is called again.
      if (resolverItem)
      {
        return;
      }
      resolverItem = true;
      AppDomain appDomain = AppDomain.CurrentDomain;
      appDomain.AssemblyResolve += ForgotItem;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static Assembly ForgotItem(object sender, ResolveEventArgs args)
    {
      lock (m_ClassItem)
      {
        string text = args.Name.Trim();
        // The Hashtable indexer yields null for a missing key, so a miss falls through to the
        // resource lookup.
        object obj = m_ClassItem[text];
        if (obj != null)
        {
          return (Assembly)obj;
        }
        try
        {
          RSACryptoServiceProvider.UseMachineKeyStore = true;
          string text2 = CalculateItem(text);
          byte[] bytes = Encoding.Unicode.GetBytes(text2);
          // The resource name is a fixed prefix plus the Base64 of CountUtils applied to the
          // UTF-16 bytes of the simple name.
          string text3 = RecordReponseExporter.HiddenString(1004) + Convert.ToBase64String(RecordReponseExporter.CountUtils(bytes));
          Stream manifestResourceStream = typeof(ClientValManager).Assembly.GetManifestResourceStream(text3);
          if (manifestResourceStream != null)
          {
            try
            {
              BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
              binaryReader.BaseStream.Position = 0L;
              // The buffer is sized to the whole stream and filled by a single Read call.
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
                // A failed in-memory load switches to the temp-file path below rather than giving
                // up.
                flag = true;
              }
              catch (BadImageFormatException)
              {
                flag = true;
              }
              if (flag)
              {
                // The directory under the temp path is named after the resource, and the file is
                // the simple name plus a suffix from HiddenString.
                string path = Path.Combine(Path.GetTempPath(), text3);
                string text4 = Path.Combine(path, text2 + RecordReponseExporter.HiddenString(1008));
                // An existing file is reused only when its content matches the resource.
                if (!File.Exists(text4) || !System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(text4), array))
                {
                  Directory.CreateDirectory(Path.GetDirectoryName(text4));
                  FileStream fileStream = new FileStream(text4, FileMode.Create, FileAccess.Write);
                  fileStream.Write(array, 0, array.Length);
                  fileStream.Close();
                }
                assembly = Assembly.LoadFile(text4);
                // Hashtable.Add throws on a duplicate key. Under the lock, the cache miss checked
                // above means the key is new here.
                m_ClassItem.Add(text, assembly);
              }
              else
              {
                m_ClassItem.Add(text, assembly);
              }
              return assembly;
            }
            catch
            {
            }
          }
          // Reached when the resource is missing or any step above throws. Failures are not
          // cached, so a later request for the same name tries again.
          return null;
        }
        catch
        {
          return null;
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static string CalculateItem(string name)
    {
      string text = name.Trim();
      int num = text.IndexOf(',');
      if (num >= 0)
      {
        text = text.Substring(0, num);
      }
      return text;
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    internal static bool WritePolicy()
    {
      return true;
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    internal static bool EnablePolicy()
    {
      return false;
    }
  }
}
