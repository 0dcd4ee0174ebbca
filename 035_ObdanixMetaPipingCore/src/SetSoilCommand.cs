/*
 * Assigns one soil to a set of pipings as an undoable step and keeps the model's soil list
 * matching the soils in use. The constructor records each piping's prior soil by position; Redo
 * and Undo set the soils, then rebuild the model's list from its elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class SetSoilCommand : BaseCommand
    {
        private List<Piping> m_Pipings;
        private List<Soil> m_OldSoils;
        private Soil m_Soil;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SetSoilCommand(Model aConceptionModel, Soil aSoil, List<Piping> aPipings)
            : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            // Copying the list keeps later changes to the caller's list from shifting pipings out
            // of line with m_OldSoils, whose indexes must match.
            m_Pipings = new List<Piping>(aPipings);
            m_Soil = aSoil;
            m_OldSoils = new List<Soil>();
            foreach (Piping piping in aPipings)
            {
                m_OldSoils.Add(piping.Soil);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            foreach (var item in m_Pipings)
            {
                item.Soil = m_Soil;
            }
            RebuildSoilList();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            for (int i = 0; i < m_Pipings.Count; i++)
            {
                // Each piping gets back the soil at its own index, e.g. pipings A, B with old
                // soils S1, null return to S1 and null.
                m_Pipings[i].Soil = m_OldSoils[i];
            }
            RebuildSoilList();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RebuildSoilList()
        {
            // Rebuilding from scratch drops any soil no piping uses now and lists each used soil
            // once, in order of first use.
            conceptionModel.Soils.Clear();
            foreach (Element item in conceptionModel.Elements)
            {
                Piping piping = item as Piping;
                if (piping == null)
                {
                    continue;
                }
                else if (piping.Soil == null)
                {
                    continue;
                }
                else if (conceptionModel.Soils.Contains(piping.Soil))
                {
                    continue;
                }
                else
                {
                    conceptionModel.Soils.Add(piping.Soil);
                }
            }
        }
    }
}
