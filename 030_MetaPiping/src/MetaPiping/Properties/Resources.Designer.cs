namespace MetaPiping.Properties
{
    /// <summary>
    /// Resources
    /// </summary>

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="Resources"/> class.
        /// </summary>
        internal Resources()
        {
        }

        /// <summary>
        /// Gets the ResourceManager
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return default;
            }
        }

        /// <summary>
        /// Gets or sets the Culture
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return default;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets the Help48x48
        /// </summary>
        internal static global::System.Drawing.Bitmap Help48x48
        {
            get
            {
                return default;
            }
        }

        /// <summary>
        /// Gets the MetaPiping_Logo_1
        /// </summary>
        internal static global::System.Drawing.Icon MetaPiping_Logo_1
        {
            get
            {
                return default;
            }
        }

        /// <summary>
        /// Gets the MetaPiping_Logo_256x256
        /// </summary>
        internal static global::System.Drawing.Bitmap MetaPiping_Logo_256x256
        {
            get
            {
                return default;
            }
        }
    }
}
