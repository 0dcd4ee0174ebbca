/*
 * Gives typed access to four bitmaps embedded in this assembly. A single ResourceManager for the
 * Obdanix.MetaPiping.Layers.Properties.Resources set is created on first use and shared by all
 * properties. Each bitmap property looks up its entry through that manager, under the key returned
 * by MerchantThread.HiddenString and with the culture held in Culture.
 */
namespace Obdanix.MetaPiping.Layers.Properties {
    using Obdanix.Factories;
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default, in which case lookups use the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created lazily without a lock, so concurrent first calls may each
                // build one; the last assignment is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obdanix.MetaPiping.Layers.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap add16x16 {
            get {
                // Each read performs a new lookup. A missing entry yields null, and an entry that
                // is not a Bitmap makes the cast throw InvalidCastException.
                object obj = ResourceManager.GetObject(MerchantThread.HiddenString(84), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap del16x16 {
            get {
                object obj = ResourceManager.GetObject(MerchantThread.HiddenString(88), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap layer16x16 {
            get {
                object obj = ResourceManager.GetObject(MerchantThread.HiddenString(92), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap layers32x32 {
            get {
                object obj = ResourceManager.GetObject(MerchantThread.HiddenString(96), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
