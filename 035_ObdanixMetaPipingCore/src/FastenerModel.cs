/*
 * Pairs a fastener with a format version and a user unit system and saves or restores them as one
 * property dictionary through ObdanixSerializer. On load the version and units are read first, and
 * the version is passed to the fastener's SetProperties. On save the fastener's own properties
 * come first and the two extra entries are added to them.
 */
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.SDK.Services.File;

namespace Obdanix.MetaPiping.Core
{
    public class FastenerModel
    {
        public FastenerModel(string aName)
        {
            // The fastener is built here from the name alone, so LoadFromFile fills an existing
            // object. Version and userUnits start at 0.
            fastener = new Fastener(aName);
        }

        private int m_Version;
        public int version { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Version; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Version = value; }

        private UNITSYSTEM m_UserUnits;
        public UNITSYSTEM userUnits { [MethodImpl(MethodImplOptions.NoInlining)] get => m_UserUnits; [MethodImpl(MethodImplOptions.NoInlining)] set => m_UserUnits = value; }

        private Fastener m_Fastener;
        public Fastener fastener
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Fastener;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Fastener = value;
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

            // A missing version entry throws KeyNotFoundException. Nothing here catches read
            // failures, so they reach the caller, unlike write failures in SaveToFile.
            version = (int)lProperties[AnnotationInterpreter.HiddenString(3792)];
            // Absent units mean 0. SaveToFile writes no entry when the units are 0, so saving and
            // loading keeps that value.
            userUnits = (UNITSYSTEM)(lProperties.ContainsKey(AnnotationInterpreter.HiddenString(6712)) ? (UNITSYSTEM)lProperties[AnnotationInterpreter.HiddenString(6712)] : 0);
            fastener.SetProperties(lProperties, lModel, version);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            Model lModel;
            Dictionary<string, object> lProperties;

            lModel = new Model();
            lProperties = fastener.GetProperties(lModel);

            // Add throws ArgumentException if the fastener's dictionary already holds the version
            // key.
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
