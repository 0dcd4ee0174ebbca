using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Holds one load of the cold-spring grid (LoadingViewModel.Stratifications); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class ColdSpringRowFinder
        {
            public ColdSpring coldspring;

            internal bool HoldsSameLoad(LoadRow<Element, ColdSpring> x)
            {
                return x.m_Value == this.coldspring;
            }
        }

        /// <summary>
        /// Holds one load of the operating-condition grid (LoadingViewModel.OperatingConditions); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class OperRowFinder
        {
            public OperatingCondition oper;

            internal bool HoldsSameLoad(LoadRow<Element, OperatingCondition> x)
            {
                return x.m_Value == this.oper;
            }
        }

        /// <summary>
        /// Holds one load of the density grid (LoadingViewModel.OperatingConditions); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class DensityRowFinder
        {
            public ContentDensity density;

            internal bool HoldsSameLoad(LoadRow<Element, ContentDensity> x)
            {
                return x.m_Value == this.density;
            }
        }

        /// <summary>
        /// Holds one load of the transient grid (LoadingViewModel.TransientsAndGrossDiscs); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class TransientRowFinder
        {
            public Transient trans;

            internal bool HoldsSameLoad(LoadRow<Element, Transient> x)
            {
                return x.m_Value == this.trans;
            }
        }

        /// <summary>
        /// Holds one load of the gross-discontinuity grid (LoadingViewModel.TransientsAndGrossDiscs); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class GrossDiscRowFinder
        {
            public GrossDisc grossDisc;

            internal bool HoldsSameLoad(LoadRow<Node, GrossDisc> x)
            {
                return x.m_Value == this.grossDisc;
            }
        }

        /// <summary>
        /// Holds one load of the movement grid (LoadingViewModel.DensitiesAndMovements); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class MovementRowFinder
        {
            public RestraintMovement movement;

            internal bool HoldsSameLoad(LoadRow<Restraint, RestraintMovement> x)
            {
                return x.m_Value == this.movement;
            }
        }

        /// <summary>
        /// Holds one load of the dynamic-force grid (LoadingViewModel.DynamicForces); its predicate finds the row that already
        /// carries that same load, as the other row closures of LoadingViewModel.DynamicForces do.
        /// </summary>
        private sealed class DynForceRowFinder
        {
            public DynamicNodeLoad force;

            internal bool HoldsSameLoad(LoadRow<Node, DynamicNodeLoad> x)
            {
                return x.m_Value == this.force;
            }
        }
    }
}
