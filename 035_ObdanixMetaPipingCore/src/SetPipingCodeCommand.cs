/*
 * Assigns one piping code to a set of pipings and then rebuilds the model's PipingCodes list from
 * the codes the Piping elements hold. Previous codes are stored in a list parallel to the copied
 * pipings, so Undo puts each piping's own code back.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class SetPipingCodeCommand : BaseCommand
    {
        private List<Piping> pipings;
        private List<PipingCode> oldPipingCodes;
        private PipingCode pipingCode;

        public SetPipingCodeCommand(Model aConceptionModel, PipingCode aPipingCode, List<Piping> aPipings) : base(
            aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            
            pipingCode = FindPipingCode(aPipingCode);
            pipings = new List<Piping>(aPipings);
            oldPipingCodes = new List<PipingCode>();

            foreach (var aPiping in pipings)
            {
                oldPipingCodes.Add(aPiping.PipingCode);
            }
        }

        public override void Redo()
        {
            foreach (var aPiping in pipings)
            {
                aPiping.PipingCode = pipingCode;
            }

            UpdatePipingCodes();
        }

        public override void Undo()
        {
            for (int aIndex = 0; aIndex < pipings.Count; aIndex++)
            {
                pipings[aIndex].PipingCode = oldPipingCodes[aIndex];
            }
            UpdatePipingCodes();
        }

        private void UpdatePipingCodes()
        {
            // The list is cleared and refilled in element order with distinct non-null codes, so a
            // code that no piping uses any more disappears.
            conceptionModel.PipingCodes.Clear();
            foreach (var element in conceptionModel.Elements)
            {
                if (element is Piping aPiping)
                {
                    if (aPiping.PipingCode == null || conceptionModel.PipingCodes.Contains(aPiping.PipingCode)) continue;
                    conceptionModel.PipingCodes.Add(aPiping.PipingCode);
                }
            }
        }

        private PipingCode FindPipingCode(PipingCode aPipingCode)
        {
            // Matching compares Code and Edition. A code already listed in the model is reused,
            // and one equal to CalculationCode becomes null. Otherwise, including null input, the
            // argument is returned unchanged. The model list is searched before CalculationCode,
            // so a listed match takes precedence.
            if (aPipingCode != null)
            {
                foreach (PipingCode op in conceptionModel.PipingCodes)
                {
                    if (op.Code == aPipingCode.Code)
                    {
                        if (op.Edition == aPipingCode.Edition)
                        {
                            return op;
                        }
                    }
                }
                if (conceptionModel.CalculationCode.Code == aPipingCode.Code)
                {
                    if (conceptionModel.CalculationCode.Edition == aPipingCode.Edition)
                    {
                        return null;
                    }
                }
            }
            return aPipingCode;
        }
    }
}
