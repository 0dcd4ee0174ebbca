/*
 * Edits a valve in place. The constructor shallow-clones the valve and writes the new direction,
 * type, BL vector, stem fill, mass and thickness factor onto the clone. When the piping values
 * carry a section or material spec, it takes the section or material from ElementCommandHelper.
 * Redo calls the base first, exchanges contents between the valve and the clone, then moves the
 * valve between the PB and PC objects' Elements lists. Undo does the same in the reverse order.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyValveCommand : BaseCommand
    {
        private Valve m_NewValve;

        private Valve m_Valve;

        public ModifyValveCommand(Model aConceptionModel, Valve aValve, double aXX, double aXY, double aXZ, int aType, double aBX, double aBY, double aBZ, bool aFluid, double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            m_Valve = aValve;
            // The clone keeps every property that is not set below, so the later exchange changes
            // only these fields.
            m_NewValve = (Valve)m_Valve.ShallowClone();
            m_NewValve.XDir = new Vector3D(aXX, aXY, aXZ);
            m_NewValve.Type = (ValveType)aType;
            m_NewValve.BL = new Vector3D(aBX, aBY, aBZ);
            // aFluid true means the stem holds fluid, so IsStemEmpty is its negation.
            m_NewValve.IsStemEmpty = !aFluid;
            m_NewValve.Mass = aMass;
            m_NewValve.ThicknessFactor = aThicknessFactor;
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecSection != null)
            {
                // Both helpers receive this command and the current valve. Their outputs go only
                // into the clone, so the live valve is unchanged until Redo.
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aValve.Section, aValve, aCurrentPipingValues, out PipeSection section);
                m_NewValve.Section = section;
            }
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aValve, aCurrentPipingValues, out Material material);
                m_NewValve.Material = material;
            }
        }

        public override void Redo()
        {
            // The base runs before the exchange here and after it in Undo, so the two orders
            // mirror each other.
            base.Redo();
            ModelHelper.SwapContents<Valve>(m_Valve, m_NewValve);
            // After the exchange, m_NewValve holds the old PB and m_Valve holds the new one. When
            // they differ, m_Valve (never the clone) leaves the old PB's Elements and joins the
            // new one's. For example, moving from PB X to PB Y removes the valve from X and adds
            // it to Y.
            if (m_NewValve.PB != m_Valve.PB)
            {
                if (m_NewValve.PB != null)
                {
                    m_NewValve.PB.Elements.Remove(m_Valve);
                }
                if (m_Valve.PB != null)
                {
                    m_Valve.PB.Elements.Add(m_Valve);
                }
            }
            if (m_NewValve.PC != m_Valve.PC)
            {
                if (m_NewValve.PC != null)
                {
                    m_NewValve.PC.Elements.Remove(m_Valve);
                }
                if (m_Valve.PC != null)
                {
                    m_Valve.PC.Elements.Add(m_Valve);
                }
            }
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<Valve>(m_Valve, m_NewValve);
            // This is the same fix-up as in Redo. After the second exchange the roles reverse, so
            // the valve moves back from the new PB to the old one.
            if (m_NewValve.PB != m_Valve.PB)
            {
                if (m_NewValve.PB != null)
                {
                    m_NewValve.PB.Elements.Remove(m_Valve);
                }
                if (m_Valve.PB != null)
                {
                    m_Valve.PB.Elements.Add(m_Valve);
                }
            }
            if (m_NewValve.PC != m_Valve.PC)
            {
                if (m_NewValve.PC != null)
                {
                    m_NewValve.PC.Elements.Remove(m_Valve);
                }
                if (m_Valve.PC != null)
                {
                    m_Valve.PC.Elements.Add(m_Valve);
                }
            }
            base.Undo();
        }

        internal static bool DisableValue()
        {
            return true;
        }

        internal static bool SortValue()
        {
            return false;
        }
    }
}
