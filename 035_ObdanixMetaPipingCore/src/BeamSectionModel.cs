/*
 * Keeps one beam section together with a format version and a user unit system, and moves all
 * three to and from a file through ObdanixSerializer. Loading takes the version and units out of
 * the property dictionary and hands that dictionary to the section. Saving asks the section for
 * its properties and adds the two extra entries before writing.
 */
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.SDK.Services.File;

namespace Obdanix.MetaPiping.Core
{
    public class BeamSectionModel
    {
        public BeamSectionModel(string aName)
        {
            // The section exists from construction on, so LoadFromFile fills it in place. Version
            // and userUnits stay at 0 until a load or a setter changes them.
            beamSection = new BeamSection(-1, aName);
        }

        private int m_Version;
        public int version { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Version; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Version = value; }

        private UNITSYSTEM m_UserUnits;
        public UNITSYSTEM userUnits { [MethodImpl(MethodImplOptions.NoInlining)] get => m_UserUnits; [MethodImpl(MethodImplOptions.NoInlining)] set => m_UserUnits = value; }

        private BeamSection m_BeamSection;
        public BeamSection beamSection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_BeamSection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_BeamSection = value;
            }
        }

        #region File Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFromFile(string aFilename)
        {
            Model lModel;
            Dictionary<string, object> lProperties;

            lModel = new Model();

            lProperties = new ObdanixSerializer(aFilename).Deserialize();

            // The version entry is required: a file without it makes the dictionary indexer throw
            // KeyNotFoundException. The stored value must also unbox as an int.
            version = (int)lProperties[AnnotationInterpreter.HiddenString(3792)];
            // The unit entry is optional and falls back to 0. This matches SaveToFile, which
            // leaves the entry out when the units are 0, so a round trip keeps 0.
            userUnits = (UNITSYSTEM)(lProperties.ContainsKey(AnnotationInterpreter.HiddenString(6712)) ? (UNITSYSTEM)lProperties[AnnotationInterpreter.HiddenString(6712)] : 0);
            // Version is set first because SetProperties receives it along with a new Model that
            // is not shared with anything else.
            beamSection.SetProperties(lProperties, lModel, version);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            Model lModel;
            Dictionary<string, object> lProperties;

            lModel = new Model();

            lProperties = beamSection.GetProperties(lModel);

            // Dictionary.Add throws ArgumentException, before anything is written, if the
            // section's properties already hold this key.
            lProperties.Add(AnnotationInterpreter.HiddenString(3792), version);
            if (userUnits != 0)
            {
                lProperties.Add(AnnotationInterpreter.HiddenString(6712), userUnits);
            }

            var serializer = new ObdanixSerializer(aFilename);

            // A failing write is caught and shown in a message, so the user knows that the file
            // was not saved.
            try
            {
                serializer.Serialize(lProperties);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        #endregion
    }
}
