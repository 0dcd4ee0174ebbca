/*
 * Holds a thumbnail's title, image and an untyped data object as plain read-write properties; the
 * image and data start as null.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Obdanix.FEA
{
    public class Thumbnail
    {
        string m_Title;
        System.Windows.Media.ImageSource m_ImageData = null;
        /// <summary>
        /// Data is typed as object, so callers must cast it back to whatever type they stored.
        /// </summary>
        object m_Data = null;
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Title; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Title = value; }
        }
        public System.Windows.Media.ImageSource ImageData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_ImageData; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_ImageData = value; }
        }
        public object Data
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Data; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Data = value; }
        }
    }
}
