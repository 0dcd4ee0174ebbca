using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Undoable command to modify model options
    /// </summary>
    public class ModelOptionsCommand : BaseCommand
    {
        /// <summary>
        /// Holds the option set not currently applied; every Redo swaps it with the model's, so the
        /// same call serves as Undo.
        /// </summary>
        private Model _otherOptions;

        /// <summary>
        /// aOtherOptions holds the new options (a copy of the model with them set); Redo and Undo
        /// swap them with the model's.
        /// </summary>
        public ModelOptionsCommand(Model aConceptionModel, Model aOtherOptions)
            : base(aConceptionModel)
        {
            _otherOptions = aOtherOptions;
        }


        ///<inheritdoc/>
        public override void Redo()
        {
            // Cards are kept out of the swap: saved here and put back after the shallow copy, and
            // cleared in the stored options.
            List<FreCard> cards = conceptionModel.Cards;
            Model previous = conceptionModel.ShallowClone();
            conceptionModel.ShallowCopy(_otherOptions);
            conceptionModel.Cards = cards;
            _otherOptions.ShallowCopy(previous);
            _otherOptions.Cards = null;

            PipingCode code = conceptionModel.CalculationCode as PipingCode;
            if (code == null)
            {
                return;
            }
            // After the swap _otherOptions holds the previous values; codes are refreshed only
            // when pressure stiffening or branch modeling changed.
            if (conceptionModel.PressureStiffening == _otherOptions.PressureStiffening
                && conceptionModel.BranchModeling == _otherOptions.BranchModeling)
            {
                return;
            }
            code.SetGeneralOptions(conceptionModel.PressureStiffening, conceptionModel.BranchModeling);
            foreach (PipingCode pipingCode in conceptionModel.PipingCodes)
            {
                pipingCode.SetGeneralOptions(conceptionModel.PressureStiffening, conceptionModel.BranchModeling);
            }
        }

        ///<inheritdoc/>
        public override void Undo()
        {
            // Swapping twice gives back the original options, so Undo is just another swap.
            Redo();
        }
    }
}
