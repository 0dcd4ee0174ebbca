using System.Drawing;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Section, material, description and display colour for one beam specification.
    /// </summary>
    public class BeamSpecificationModel
    {
        private string _ManagerSpecification;
        public string SectionName { [MethodImpl(MethodImplOptions.NoInlining)] get => _ManagerSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => _ManagerSpecification = value; }

        private string templateSpecification;
        public string MaterialName { [MethodImpl(MethodImplOptions.NoInlining)] get => templateSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => templateSpecification = value; }

        private string m_AdapterSpecification;
        public string Description { [MethodImpl(MethodImplOptions.NoInlining)] get => m_AdapterSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => m_AdapterSpecification = value; }

        private Color tokenizerSpecification;
        public Color Color { [MethodImpl(MethodImplOptions.NoInlining)] get => tokenizerSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => tokenizerSpecification = value; }

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]

        public void Clone(BeamSpecificationModel aSource)
        {
            SectionName = aSource.SectionName;
            MaterialName = aSource.MaterialName;
            Description = aSource.Description;
            Color = aSource.Color;
        }

        /// <summary>
        /// Color is not compared, so two specifications differing only in colour count as equal.
        /// Throws if aOther is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(BeamSpecificationModel aOther)
        {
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
