using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Holds one load of the cold-spring grid (LoadingViewModel.Stratifications); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class ClientInterpreter
        {
            public ColdSpring coldspring;

            internal bool RestartInterpreter(ModelParameter<Element, ColdSpring> x)
            {
                return x.m_Value == this.coldspring;
            }
        }

        /// <summary>
        /// Holds one load of the operating-condition grid (LoadingViewModel.OperatingConditions); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class ReponseWrapperService
        {
            public OperatingCondition oper;

            internal bool CountInterpreter(ModelParameter<Element, OperatingCondition> x)
            {
                return x.m_Value == this.oper;
            }
        }

        /// <summary>
        /// Holds one load of the density grid (LoadingViewModel.OperatingConditions); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class IteratorGlobalConsumer
        {
            public ContentDensity density;

            internal bool CustomizeInterpreter(ModelParameter<Element, ContentDensity> x)
            {
                return x.m_Value == this.density;
            }
        }

        /// <summary>
        /// Holds one load of the transient grid (LoadingViewModel.TransientsAndGrossDiscs); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class ErrorWrapperAuth
        {
            public Transient trans;

            internal bool NewInterpreter(ModelParameter<Element, Transient> x)
            {
                return x.m_Value == this.trans;
            }
        }

        /// <summary>
        /// Holds one load of the gross-discontinuity grid (LoadingViewModel.TransientsAndGrossDiscs); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class AttributeTokenStrategy
        {
            public GrossDisc grossDisc;

            internal bool MapInterpreter(ModelParameter<Node, GrossDisc> x)
            {
                return x.m_Value == this.grossDisc;
            }
        }

        /// <summary>
        /// Holds one load of the movement grid (LoadingViewModel.DensitiesAndMovements); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class ListDicSpec
        {
            public RestraintMovement movement;

            internal bool LogoutInterpreter(ModelParameter<Restraint, RestraintMovement> x)
            {
                return x.m_Value == this.movement;
            }
        }

        /// <summary>
        /// Holds one load of the dynamic-force grid (LoadingViewModel.DynamicForces); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class ReaderInterpreter
        {
            public DynamicNodeLoad force;

            internal bool CompareInterpreter(ModelParameter<Node, DynamicNodeLoad> x)
            {
                return x.m_Value == this.force;
            }
        }
    }
}
