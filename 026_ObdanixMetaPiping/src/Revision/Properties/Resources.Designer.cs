namespace Obdanix.MetaPiping.Revision.Properties
{
    using Obdanix.MetaPiping.Revision.Listeners;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed resource class for looking up images.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Obdanix.MetaPiping.Revision.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap ancrage32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1112), resourceCulture); }
        }

        internal static Bitmap end32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1116), resourceCulture); }
        }

        internal static Bitmap hea32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1120), resourceCulture); }
        }

        internal static Bitmap load_12_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1124), resourceCulture); }
        }

        internal static Bitmap local32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1128), resourceCulture); }
        }

        internal static Bitmap mass32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1132), resourceCulture); }
        }

        internal static Bitmap material32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1136), resourceCulture); }
        }

        internal static Bitmap measure_32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1140), resourceCulture); }
        }

        internal static Bitmap nodeCoord32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1144), resourceCulture); }
        }

        internal static Bitmap pipe32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1148), resourceCulture); }
        }

        internal static Bitmap pipeLink32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1152), resourceCulture); }
        }

        internal static Bitmap pipingSIF32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1156), resourceCulture); }
        }

        internal static Bitmap result32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1160), resourceCulture); }
        }

        internal static Bitmap section32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1164), resourceCulture); }
        }

        internal static Bitmap soil32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1168), resourceCulture); }
        }

        internal static Bitmap spec32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1172), resourceCulture); }
        }

        internal static Bitmap stressonoff32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1176), resourceCulture); }
        }

        internal static Bitmap structure32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1180), resourceCulture); }
        }

        internal static Bitmap support32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1184), resourceCulture); }
        }

        internal static Bitmap table32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1188), resourceCulture); }
        }

        internal static Bitmap tee32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1192), resourceCulture); }
        }

        internal static Bitmap temperature32x32
        {
            get { return (Bitmap)ResourceManager.GetObject(ProccesorPolicyListener.HiddenString(1196), resourceCulture); }
        }
    }
}
