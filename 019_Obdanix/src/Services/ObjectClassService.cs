using System;
using System.Runtime.InteropServices;
using All = System.AttributeTargets;

namespace Obdanix.Services
{
    /// <summary>
    /// The attribute may appear more than once on almost any target, and derived types do not
    /// inherit it.
    /// </summary>
    [AttributeUsage(All.Assembly | All.Class | All.Struct | All.Enum | All.Method | All.Property | All.Field | All.Event | All.Interface | All.Parameter | All.Delegate, AllowMultiple = true, Inherited = false), ComVisible(true)]
    internal sealed class ObjectClassService : Attribute
    {
        /// <summary>
        /// The getters and setters work in pairs: DestroyTag/ConcatTag, DisableTag/UpdateTag,
        /// ManageTag/PatchTag, CalcTag/PopTag.
        /// </summary>
        public bool DestroyTag() => m_BaseTag;

        public void ConcatTag(bool value) => m_BaseTag = value;

        public bool DisableTag() => _RepositoryTag;

        public void UpdateTag(bool value) => _RepositoryTag = value;

        public string ManageTag() => singletonTag;

        public void PatchTag(string value) => singletonTag = value;

        public bool CalcTag() => _ValueTag;

        public void PopTag(bool value) => _ValueTag = value;

        internal static bool ConnectAlgo() => true;

        internal static bool InitAlgo() => false;

        private bool m_BaseTag;

        private bool _RepositoryTag;

        private bool _ValueTag;

        private string singletonTag;
    }
}
