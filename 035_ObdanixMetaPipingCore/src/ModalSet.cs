/*
 * Describes a named set of modes with an optional cut-off frequency, mode limit and reference
 * static case, and converts it to and from a property dictionary. Zero or null settings are
 * skipped on save and default back to zero or null when their keys are absent.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ModalSet : ISerializable
    {
        public string Name;

        public double CutOffFrequency;

        public int NbMaxModes;

        public StaticCase RefCase;

        public object ShallowClone()
        {
            // The copy shares the same RefCase instance.
            return MemberwiseClone();
        }

        public Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add("Name", Name);
//* begin serialization
            if (CutOffFrequency != 0.0) props.Add("CutOff", CutOffFrequency);
            if (NbMaxModes != 0) props.Add("NbModes", NbMaxModes);
            if (RefCase != null) props.Add("RefCase", RefCase.Number);
//* end serialization
            return props;
        }

        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            Name = (string)aProperties["Name"];
//* begin serialization
            object aux;
            CutOffFrequency = aProperties.TryGetValue("CutOff", out aux) ? (double)aux : 0.0;
            NbMaxModes = aProperties.TryGetValue("NbModes", out aux) ? (int)aux : 0;
            // The case is saved by its number and looked up again through the model.
            RefCase = aProperties.TryGetValue("RefCase", out aux) ? (StaticCase)aModel.FindLoadCase((int)aux) : null;
//* end serialization
        }
    }
}
