
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Switches a soil between two property sets by copying one of them into the edited soil.
    /// </summary>
    public class ModifySoilCommand : BaseCommand
    {
        Soil _ExporterConfig;
        Soil m_StrategyConfig;
        Soil parserConfig;

        public ModifySoilCommand(Model aConceptionModel, Soil aSoil, Soil aModifiedSoil)
            : base(aConceptionModel)
        {
            parserConfig = aSoil;
            m_StrategyConfig = aModifiedSoil;
            _ExporterConfig = (Soil)aSoil.ShallowClone();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // The edited soil keeps its identity, so anything referring to it sees the change.
            parserConfig.ShallowCopy(m_StrategyConfig);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            parserConfig.ShallowCopy(_ExporterConfig);
        }
    }
}
