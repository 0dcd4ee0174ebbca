using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Assigns one soil to a fixed set of pipes and restores each pipe's earlier soil on undo,
    /// rebuilding the model's soil list after either step.
    /// </summary>
    public class SetSoilCommand : BaseCommand
    {
        private List<Piping> m_FieldConfig;
        private List<Soil> _AttrConfig;
        private Soil _CallbackConfig;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SetSoilCommand(Model aConceptionModel, Soil aSoil, List<Piping> aPipings)
            : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            // The pipe list is copied so later changes to the caller's list do not change what is
            // redone or undone.
            m_FieldConfig = new List<Piping>(aPipings);
            _CallbackConfig = aSoil;
            // Holds the earlier soils in the same order as the pipes, so Undo can pair them by
            // index.
            _AttrConfig = new List<Soil>();
            foreach (Piping piping in aPipings)
            {
                _AttrConfig.Add(piping.Soil);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            foreach (var item in m_FieldConfig)
            {
                item.Soil = _CallbackConfig;
            }
            MapStub();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            for (int i = 0; i < m_FieldConfig.Count; i++)
            {
                m_FieldConfig[i].Soil = _AttrConfig[i];
            }
            MapStub();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MapStub()
        {
            // Rebuilds the soil list from scratch so a soil no pipe still uses drops out of it.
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
