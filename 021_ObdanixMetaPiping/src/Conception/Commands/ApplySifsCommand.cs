using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Applies the SIFs of every element tab of the SIF page as one step: a SIF that is not in the
    /// model yet (no values given with it) is added, an existing one takes the given values.
    /// </summary>
    public class ApplySifsCommand : BaseCommand
    {
        public ApplySifsCommand(Model aConceptionModel, List<SifParameters> aSifParameters)
            : base(aConceptionModel)
        {
            foreach (SifParameters parameters in aSifParameters)
            {
                if (parameters.sifValues == null)
                    AddChild(new AddSifCommand(aConceptionModel, parameters.userSIF));
                else
                    AddChild(new ModifySifCommand(aConceptionModel, parameters.userSIF, parameters.sifValues));
            }
        }
    }
}
