/*
 * Assigns one design condition to a set of pipings and keeps the model's DesignConditions list in
 * step with what the pipings use. The constructor resolves the requested condition against the
 * model, then records each piping's previous condition in a list parallel to the pipings. Redo and
 * Undo write to the pipings and then rebuild the model list from all Piping elements.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Core
{
    public class SetDesignConditionCommand : BaseCommand
    {
        private List<Piping> pipings;
        private List<OperatingCondition> oldDesignConditions;
        private OperatingCondition designCondition;

        public SetDesignConditionCommand(Model aConceptionModel, OperatingCondition aDesignCondition,
            List<Piping> aPipings) : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;

            designCondition = FindDesignCondition(aDesignCondition);
            // The caller's list is copied, so later changes to it don't alter what Undo restores;
            // oldDesignConditions uses the same indexes.
            pipings = new List<Piping>(aPipings);
            oldDesignConditions = new List<OperatingCondition>();

            foreach (var aPiping in pipings)
            {
                oldDesignConditions.Add(aPiping.DesignCondition);
            }
        }

        public override void Redo()
        {
            foreach (var aPiping in pipings)
            {
                aPiping.DesignCondition = designCondition;
            }
            UpdateDesignConditions();
        }

        public override void Undo()
        {
            for (int aIndex = 0; aIndex < pipings.Count; aIndex++)
            {
                pipings[aIndex].DesignCondition = oldDesignConditions[aIndex];
            }
            UpdateDesignConditions();
        }

        private void UpdateDesignConditions()
        {
            // The list is rebuilt from scratch with distinct non-null conditions in element order,
            // so a condition that no piping still uses drops out. For example, pipings holding A,
            // A and null leave [A].
            conceptionModel.DesignConditions.Clear();
            foreach (var element in conceptionModel.Elements)
            {
                if (element is Piping aPiping)
                {
                    if (aPiping.DesignCondition == null || conceptionModel.DesignConditions.Contains(aPiping.DesignCondition)) continue;
                    conceptionModel.DesignConditions.Add(aPiping.DesignCondition);

                }
            }
        }

        private OperatingCondition FindDesignCondition(OperatingCondition aDesignCondition)
        {
            // Matching uses exact equality on temperature and pressure. A condition already in the
            // model wins first, so the pipings share that instance. A match with
            // DefaultDesignCondition gives null. Anything else, including null input, is returned
            // as given.
            if (aDesignCondition != null)
            {
                foreach (OperatingCondition op in conceptionModel.DesignConditions)
                {
                    if (op.Temperature == aDesignCondition.Temperature)
                    {
                        if (op.Pressure == aDesignCondition.Pressure)
                        {
                            return op;
                        }
                    }
                }
                if (conceptionModel.DefaultDesignCondition.Temperature == aDesignCondition.Temperature)
                {
                    if (conceptionModel.DefaultDesignCondition.Pressure == aDesignCondition.Pressure)
                    {
                        return null;
                    }
                }
            }
            return aDesignCondition;
        }
    }
}
