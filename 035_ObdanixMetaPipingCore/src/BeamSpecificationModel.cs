/*
 * Holds the four descriptive fields of a beam specification. Clone copies them into an existing
 * instance and Equal compares them.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class BeamSpecificationModel
    {
        private string m_SectionName;
        public string SectionName { [MethodImpl(MethodImplOptions.NoInlining)] get => m_SectionName; [MethodImpl(MethodImplOptions.NoInlining)] set => m_SectionName = value; }

        private string m_MaterialName;
        public string MaterialName { [MethodImpl(MethodImplOptions.NoInlining)] get => m_MaterialName; [MethodImpl(MethodImplOptions.NoInlining)] set => m_MaterialName = value; }

        private string m_Description;
        public string Description { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Description; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Description = value; }

        private Color m_Color;
        public Color Color { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Color; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Color = value; }

        #region Methods
        /// <summary>
        /// Clone overwrites this instance's values instead of making a new object. The strings are
        /// copied as references, and Color as a struct value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public void Clone(BeamSpecificationModel aSource)
        {
            SectionName = aSource.SectionName;
            MaterialName = aSource.MaterialName;
            Description = aSource.Description;
            Color = aSource.Color;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(BeamSpecificationModel aOther)
        {
            // Only section, material and description decide equality, compared with string ==,
            // which is ordinal and treats two nulls as equal. Color is not compared, so two
            // specifications that differ only in color return true.
            if (SectionName == aOther.SectionName && MaterialName == aOther.MaterialName && Description == aOther.Description)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
