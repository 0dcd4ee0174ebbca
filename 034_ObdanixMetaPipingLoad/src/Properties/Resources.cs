/*
 * Gives typed access to bitmap images stored in the assembly's embedded resources. A single
 * ResourceManager is created on first use and cached. Each bitmap property looks up its image by a
 * fixed name, using the culture held in Culture, and casts the result to Bitmap.
 */
namespace Obdanix.MetaPiping.Load.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        /// <summary>
        /// Cached manager, left null until the ResourceManager getter first runs.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Culture override for all lookups. While it is null, ResourceManager falls back to the
        /// current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static, so callers never need an instance.
        /// </summary>
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Only the first call builds the manager, and every later call reuses the cached
                // one.
                if (resourceMan == null)
                {
                    // The base name must match the embedded resources name, and lookups search the
                    // assembly that contains this class.
                    resourceMan = new global::System.Resources.ResourceManager("Obdanix.MetaPiping.Load.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            // The field is static, so a new value changes the culture that every bitmap property
            // uses from then on.
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap add16x16
        {
            get
            {
                // GetObject returns null for a name it cannot find. Casting null gives null, so a
                // missing image yields null rather than an exception.
                object obj = ResourceManager.GetObject("add16x16", resourceCulture);
                // A stored object that is not a Bitmap makes this cast throw InvalidCastException.
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap database32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("database32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap del16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("del16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap externalCase32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("externalCase32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap load32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("load32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap loadTree32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("loadTree32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap lset32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("lset32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap remove32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("remove32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap save32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("save32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap temperature32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("temperature32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap thermalCase32x32
        {
            get
            {
                // This follows the same lookup-and-cast pattern as the other bitmap properties,
                // with only the resource name changed.
                object obj = ResourceManager.GetObject("thermalCase32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
