#region Using Directives
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using Obdanix.Common;
using Obdanix.Reporting.Consumers;
#endregion Using Directives

namespace Obdanix.Reporting.Properties
{
    #region Resources
    /// <summary>
    ///   Methods for looking up localized strings.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0"), DebuggerNonUserCode]
    internal class Resources
    {
        #region resourceMan
        private static ResourceManager resourceMan;
        #endregion resourceMan
        #region resourceCulture
        private static CultureInfo resourceCulture;
        #endregion resourceCulture
        #region Constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources()
        {
            ProcessFactory.Bootstrap();
        }
        #endregion Constructor
        #region ResourceManager
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {

                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Obdanix.Reporting.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        #endregion ResourceManager
        #region Culture
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resourceCulture;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resourceCulture = value;
            }
        }
        #endregion Culture
        #region docx32x32
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap docx32x32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object obj = ResourceManager.GetObject(RepositoryMockConsumer.HiddenString(900), resourceCulture);
                return (Bitmap)obj;
            }
        }
        #endregion docx32x32
        #region editFile32x32
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap editFile32x32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object obj = ResourceManager.GetObject(RepositoryMockConsumer.HiddenString(904), resourceCulture);
                return (Bitmap)obj;
            }
        }
        #endregion editFile32x32
        #region open20x20
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap open20x20
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object obj = ResourceManager.GetObject(RepositoryMockConsumer.HiddenString(908), resourceCulture);
                return (Bitmap)obj;
            }
        }
        #endregion open20x20
        #region play32x32
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap play32x32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object obj = ResourceManager.GetObject(RepositoryMockConsumer.HiddenString(912), resourceCulture);
                return (Bitmap)obj;
            }
        }
        #endregion play32x32
        #region printer32x32
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static Bitmap printer32x32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object obj = ResourceManager.GetObject(RepositoryMockConsumer.HiddenString(916), resourceCulture);
                return (Bitmap)obj;
            }
        }
        #endregion printer32x32
    }
    #endregion Resources
}
