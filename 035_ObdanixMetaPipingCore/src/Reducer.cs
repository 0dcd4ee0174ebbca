/*
 * Models a pipe reducer between the first Section and a second section, Section2. Mass, diameter
 * and thickness come only from the first Section. Section2 is saved as its index in
 * aModel.Sections and resolved back through that list on load. Angle, L12, R12 and FF are
 * optional: each is saved only when nonzero and read back as 0.0 when absent.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class Reducer : Piping, IDuplicatable
    {
        private PipeSection m_Section2;

        /// <summary>
        /// Besides save and load, only the Properties text reads it, for the second diameter shown.
        /// </summary>
        public PipeSection Section2
        {
            get { return m_Section2; }
            set { m_Section2 = value; }
        }

        /// <summary>
        /// Section2 plays no part here or in the other size properties, so both ends use the first
        /// section's values.
        /// </summary>
        public override double Mass
        {
            get { return this.Section.LinearMass; }
        }

        public override MassModel MassModel
        {
            get { return MassModel.Linear; }
        }

        public override double ThicknessFactor
        {
            get { return 1.0; }
        }

        public override double EffectiveDiameter
        {
            get { return this.Section.Diameter; }
        }

        public override double EffectiveThickness
        {
            get { return this.Section.Thickness; }
        }

        public double Angle { get; set; }

        public double L12 { get; set; }

        public double R12 { get; set; }

        public double FF { get; set; }

        public override string Description
        {
            get { return AnnotationInterpreter.HiddenString(1160); }
        }

        public override string Properties
        {
            // The length shown is DL.Length, the straight distance between the nodes given by the
            // base vector.
            get { return String.Format(AnnotationInterpreter.HiddenString(1004), Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1012), Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1016), DL.Length) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1164), this.Section.Diameter) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1168), Section2.Diameter); }
        }

        public Reducer()
        {
        }

        public object ShallowClone() => this.MemberwiseClone();
        public void ShallowCopy(object other)
        {
            Reducer src = (Reducer)other;
            // Base fields are copied first; Section2 is copied as a reference, so both reducers
            // share one section object.
            base.ShallowCopy(other);
            Section2 = src.Section2;
            Angle = src.Angle;
            L12 = src.L12;
            R12 = src.R12;
            FF = src.FF;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var properties = base.GetProperties(aModel);
            // Section2 must be an entry of aModel.Sections so that the stored index resolves when
            // SetProperties looks it up.
            properties.Add(AnnotationInterpreter.HiddenString(1172), aModel.Sections.IndexOf(Section2));
            if (Angle != 0.0)
                properties.Add(AnnotationInterpreter.HiddenString(1144), Angle);
            if (L12 != 0.0)
                properties.Add(AnnotationInterpreter.HiddenString(1176), L12);
            if (R12 != 0.0)
                properties.Add(AnnotationInterpreter.HiddenString(1180), R12);
            if (FF != 0.0)
                properties.Add(AnnotationInterpreter.HiddenString(1184), FF);
            return properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // The entry at the stored index is cast to PipeSection, so it must be a PipeSection
            // when the model is loaded.
            Section2 = (PipeSection)aModel.Sections[(int)aProperties[AnnotationInterpreter.HiddenString(1172)]];
            object value;
            // An absent key reloads as 0.0, the value GetProperties leaves out, so a zero survives
            // a save and reload.
            Angle = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1144), out value) ? (double)value : 0.0;
            L12 = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1176), out value) ? (double)value : 0.0;
            R12 = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1180), out value) ? (double)value : 0.0;
            FF = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1184), out value) ? (double)value : 0.0;
        }
    }
}
