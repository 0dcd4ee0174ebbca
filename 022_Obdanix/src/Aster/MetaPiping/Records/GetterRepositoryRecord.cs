using System;

using System.Runtime.InteropServices;
using Obdanix.Schemes;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Reflection;


namespace Obdanix.Aster.MetaPiping.Records
{
    /// <summary>
    /// Can be applied to almost any target, more than once, and is not inherited. It stores three
    /// flags and one string through paired get and set methods.
    /// </summary>
    [
     AttributeUsage(
         AttributeTargets.Assembly |
         AttributeTargets.Class |
         AttributeTargets.Struct |
         AttributeTargets.Enum |
         AttributeTargets.Method |
         AttributeTargets.Property |
         AttributeTargets.Field |
         AttributeTargets.Event |
         AttributeTargets.Interface |
         AttributeTargets.Parameter |
         AttributeTargets.Delegate,
         AllowMultiple = true,
         Inherited = false
     ),
     ComVisible(true),
    ]
    internal sealed class GetterRepositoryRecord : Attribute
    {

        private bool interpreterIdentifier;

        private bool mockIdentifier;

        private string m_SpecificationIdentifier;

        /// <summary>
        /// Returns the flag stored by CalcAnnotation. It defaults to false when the attribute is
        /// built without setting it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool ChangeAnnotation()
        {
            return this.m_MerchantIdentifier;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void CalcAnnotation(bool m)
        {
            this.m_MerchantIdentifier = m;
        }

        /// <summary>
        /// Backing field shared by ChangeAnnotation and CalcAnnotation.
        /// </summary>
        private bool m_MerchantIdentifier;

        /// <summary>
        /// Pairs with SetAnnotation on interpreterIdentifier. The default is false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool ExcludeAnnotation()
        {
            return this.interpreterIdentifier;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetAnnotation(bool m)
        {
            this.interpreterIdentifier = m;
        }

        /// <summary>
        /// Pairs with PostAnnotation. Returns null unless a value was set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public string RestartAnnotation()
        {
            return this.m_SpecificationIdentifier;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void PostAnnotation(string m)
        {
            this.m_SpecificationIdentifier = m;
        }

        /// <summary>
        /// Pairs with AssetAnnotation on mockIdentifier. The default is false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool FlushAnnotation()
        {
            return this.mockIdentifier;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void AssetAnnotation(bool m)
        {
            this.mockIdentifier = m;
        }

        internal static bool AssetMethod()
        {
            return true;
        }

        internal static bool OrderMethod()
        {
            return false;
        }
    }
}
