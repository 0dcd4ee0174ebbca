using MetaPiping.Mappers;
using System;
using System.Runtime.InteropServices;

namespace MetaPiping.Collections
{
    /// <summary>
    /// Attribute that can be applied many times to almost any target, but derived types do not
    /// inherit it.
    /// </summary>
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    sealed class DicDatabaseCollection : Attribute
    {
        private bool visitorToken;
        private bool _TokenToken;
        private bool facadeToken;
        private string composerToken;

        /// <summary>
        /// Always returns true and reads none of the fields.
        /// </summary>
        public bool ChangeToken()
        {
            return true;
        }

        public void CreateToken(bool e)
        {
        }

        public bool DestroyToken()
        {
            return true;
        }

        public void LogoutToken(bool e)
        {
        }

        /// <summary>
        /// Always returns null, so callers must handle a null string.
        /// </summary>
        public string InstantiateToken()
        {
            return null;
        }

        public void DeleteToken(string e)
        {
        }

        public bool RunToken()
        {
            return true;
        }

        public void PrintToken(bool e)
        {
        }

    /// <summary>
    /// Always returns true and takes no input.
    /// </summary>
    internal static bool PatchMapping()
    {
      return true;
    }

    internal static bool AddMapping()
    {
      return true;
    }

    /// <summary>
    /// Runs once, before first use of the type, and calls ConfigurationParamsMapper.PrintMapper.
    /// </summary>
    static DicDatabaseCollection()
    {
            ConfigurationParamsMapper.PrintMapper();
    }

  }

}
