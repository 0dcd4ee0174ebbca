/*
 * Defines a toolbar entry shown as a separator. The parameterless constructor supplies the default
 * tooltip, the separator style and the base-class visibility and enabled defaults, while the
 * static constructor sets the same defaults in this type's dependency-property metadata.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using devDept.Eyeshot.Converters;
using System.ComponentModel;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Tool bar separator.
    /// </summary>
    [TypeConverter(typeof(DefaultToolBarButtonConverter<ToolBarSeparator>))]
    public sealed class ToolBarSeparator : DefaultToolBarButton
    {
        #region Constructors

        public ToolBarSeparator():
            this( defaultToolTipText, DefaultStyle, DefaultVisibility, DefaultEnabledStatus)
        {
        }

        static ToolBarSeparator()
        {
            // Runs once for the type, so StyleMode, Name and ToolTipText read as separator
            // defaults even before any value is set.
            StyleModeProperty.OverrideMetadata(typeof(ToolBarSeparator), new FrameworkPropertyMetadata(DefaultStyle));
            NameProperty.OverrideMetadata(typeof(ToolBarSeparator), new FrameworkPropertyMetadata(defaultName));
            ToolTipTextProperty.OverrideMetadata(typeof(ToolBarSeparator), new FrameworkPropertyMetadata(defaultToolTipText));
        }

        private static string defaultName => "ToolBarSeparator";
        private static string defaultToolTipText => "ToolBarSeparator";
        private static styleType DefaultStyle => styleType.Separator;

        /// <summary>
        /// Always passes the fixed default name, whatever tooltip or style the caller gives.
        /// </summary>
        public ToolBarSeparator(string toolTipText, styleType style, bool visible, bool enabled):
            base(null, defaultName, toolTipText, style, visible, enabled)
        {

        }

        #endregion //Constructors
    }
}
