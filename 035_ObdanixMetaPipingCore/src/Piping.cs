/*
 * Holds the data shared by piping elements: a pipe section, long weld settings, links to a design
 * condition, piping code and soil, a stress-off flag, and optional overrides for thickness factor
 * and effective dimensions. The geometry getters derive outside, inside, content and wall values
 * from the section and ThicknessFactor, which subclasses may fix. GetProperties adds entries to
 * the base Element dictionary, storing shared objects as their positions in the model's lists and
 * skipping values that are at their defaults. SetProperties reverses this, so the model's lists
 * must be in the same order when loading as when saving. ShallowCopy copies every Piping field
 * after the base fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Piping and its 2 subclasses hold the piping specific properties
    /// </summary>
    public abstract partial class Piping : Core.Element
    {
        //attributes
        #region Properties

        private PipeSection m_Section;
        /// <summary>
        /// such as 50.8 x 5.54 mm
        /// 60.3 x 3.91 mm
        /// 73 x 5.16 mm
        /// </summary>
        public PipeSection Section
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Section;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Section = value;
            }
        }

        private LongWeldType m_LongWeldType;
        /// <summary>
        /// allows to call the member from a multi-wall section it doesn't belong to (when computing stresses with casing effect)
        /// </summary>
        public LongWeldType LongWeldType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_LongWeldType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_LongWeldType = value;
            }
        }

        private double m_LongWeldMismatch;
        /// <summary>
        /// from definition of section, allows to call longWeldMismatch from a multi-wall section it doesn't belong to (when computing stresses with casing effect)
        /// </summary>
        public double LongWeldMismatch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_LongWeldMismatch;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_LongWeldMismatch = value;
            }
        }

        private OperatingCondition m_DesignCondition;
        public OperatingCondition DesignCondition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_DesignCondition;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_DesignCondition = value;
            }
        }

        private PipingCode m_PipingCode;
        public PipingCode PipingCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_PipingCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_PipingCode = value;
            }
        }

        private bool m_StressOff;
        /// <summary>
        /// used in stress analysis (in Casing configuration, the pipe in the reel with the damaged casing is not stressed)
        /// </summary>
        public bool StressOff
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_StressOff;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_StressOff = value;
            }
        }

        private Soil m_Soil;
        public Soil Soil
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Soil;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Soil = value;
            }
        }
        #endregion

        /// <summary>
        /// Zero means not set: this is written only when nonzero and reads back as 0 when absent.
        /// Unlike the effective fields, its getter does not fall back when it is 0.
        /// </summary>
        protected double thicknessFactor;
        /// <summary>
        /// Thickness factor to count the number of coating layers
        /// </summary>
        public virtual double ThicknessFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return thicknessFactor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                thicknessFactor = value;
            }
        }

        protected double effectiveDiameter;
        /// <summary>
        /// should be equivalent to section diameter. Used in success tests
        /// </summary>
        public virtual double EffectiveDiameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A zero field counts as unset and falls back to the section value, so an override
                // of exactly 0 cannot be kept.
                if (effectiveDiameter != 0)
                    return effectiveDiameter;
                return Section.Diameter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                effectiveDiameter = value;
            }
        }

        protected double effectiveThickness;
        /// <summary>
        /// should be equivalent to section thickness. Used in success tests
        /// </summary>
        public virtual double EffectiveThickness
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same zero-means-unset rule as EffectiveDiameter, falling back to the section
                // wall thickness.
                if (effectiveThickness != 0)
                    return effectiveThickness;
                return Section.Thickness;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                effectiveThickness = value;
            }
        }

        public virtual double OutsideDiameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Example with a 60.3 x 3.91 section: factor 1 gives 60.3, and factor 2 gives 60.3
                // + 3.91 = 64.21, adding one wall thickness for each unit of factor above 1.
                return Section.Diameter + (ThicknessFactor - 1) * Section.Thickness;
            }
        }

        public double InsideDiameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // With 60.3 x 3.91 and factor 1 this is 60.3 - 7.82 = 52.48; factor 2 gives 60.3 -
                // 11.73 = 48.57.
                return Section.Diameter - (ThicknessFactor + 1) * Section.Thickness;
            }
        }

        public virtual double Thickness
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Scales the section wall by the factor: 3.91 at factor 1 and 7.82 at factor 2 for
                // a 60.3 x 3.91 section.
                return Section.Thickness * ThicknessFactor;
            }
        }

        public double ContentDiameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Ignores ThicknessFactor, so for 60.3 x 3.91 it is always 52.48 whatever the
                // factor.
                return Section.Diameter - 2 * Section.Thickness;
            }
        }

        public override double Diameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads the section directly, so it ignores both ThicknessFactor and the
                // effectiveDiameter override.
                return Section.Diameter;
            }
        }

        public override string Properties
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Joins four formatted parts (node 1 name and coordinates, node 2 name and
                // coordinates, the length of DL, and the section diameter) with the
                // HiddenString(1008) text between them. Node1, Node2 and Section must all be set.
                return String.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1004), Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z)
                    + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1008) + String.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1012), Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z)
                    + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1008) + String.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1016), DL.Length)
                    + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1008) + String.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1020), Section.Diameter);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Piping()
        {
        }

        /// <summary>
        /// When section is null the base receives a diameter of 0, and Section is assigned only
        /// after the base constructor returns.
        /// </summary>
        public Piping(int line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, PipeSection section)
            : base(line, node1, node2, dl, material, x, section != null ? section.Diameter : 0)
        {
            Section = section;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShallowCopy(Object other)
        {
            base.ShallowCopy(other);
            // Throws InvalidCastException if other is not a Piping, after the base fields have
            // already been copied. Section, DesignCondition, PipingCode and Soil are shared by
            // reference, not cloned.
            Piping pipingOther = (Piping)other;
            Section = pipingOther.Section;
            LongWeldType = pipingOther.LongWeldType;
            LongWeldMismatch = pipingOther.LongWeldMismatch;
            DesignCondition = pipingOther.DesignCondition;
            PipingCode = pipingOther.PipingCode;
            StressOff = pipingOther.StressOff;
            Soil = pipingOther.Soil;
            // The backing fields are copied rather than the virtual properties, so subclass
            // overrides such as Pipe's fixed ThicknessFactor do not change the copied values.
            thicknessFactor = pipingOther.thicknessFactor;
            effectiveDiameter = pipingOther.effectiveDiameter;
            effectiveThickness = pipingOther.effectiveThickness;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string,Object> GetProperties(Model aModel)
        {
            // Entries are added with Dictionary.Add, so a key already placed there by the base
            // dictionary would throw ArgumentException.
            Dictionary<string,Object> properties = base.GetProperties(aModel);
            // The section is always written, as its position in aModel.Sections, and SetProperties
            // requires this entry to be present.
            properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1064), aModel.Sections.IndexOf(Section));
            // Each optional entry from here on is skipped at its default (None, 0, null or false),
            // which matches the fallback value SetProperties uses when the key is absent.
            if(LongWeldType!=LongWeldType.None)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1068), LongWeldType);
            if(LongWeldMismatch!=0)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1072), LongWeldMismatch);
            if(DesignCondition!=null)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1076), aModel.DesignConditions.IndexOf(DesignCondition));
            if(PipingCode!=null)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1080), aModel.PipingCodes.IndexOf(PipingCode));
            if(StressOff)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1084), StressOff);
            if(Soil!=null)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1088), aModel.Soils.IndexOf(Soil));
            if(thicknessFactor!=0)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1092), thicknessFactor);
            if(effectiveDiameter!=0)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1096), effectiveDiameter);
            if(effectiveThickness!=0)
                properties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1100), effectiveThickness);
            return properties;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string,Object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // This key is read with the indexer, so a dictionary without it throws
            // KeyNotFoundException. The stored index must be a boxed int, and the list element
            // must be a PipeSection.
            Section = (PipeSection)aModel.Sections[(int)aProperties[Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1064)]];
            Object value;
            // Each TryGetValue restores the default that GetProperties left out. The unboxing
            // casts need the exact stored types, for example a boxed double for the mismatch and a
            // boxed int for each list index.
            LongWeldType = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1068), out value) ? (LongWeldType)value : LongWeldType.None;
            LongWeldMismatch = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1072), out value) ? (double)value : 0;
            // Indexes are resolved against aModel's current lists, so they must point to the same
            // objects as when the dictionary was built.
            DesignCondition = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1076), out value) ? aModel.DesignConditions[(int)value] : null;
            PipingCode = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1080), out value) ? aModel.PipingCodes[(int)value] : null;
            // The presence of the key alone sets the flag; its stored value is not read.
            StressOff = aProperties.ContainsKey(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1084));
            Soil = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1088), out value) ? aModel.Soils[(int)value] : null;
            // Loads into the fields rather than through the virtual setters, mirroring
            // GetProperties, which also reads the fields.
            thicknessFactor = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1092), out value) ? (double)value : 0;
            effectiveDiameter = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1096), out value) ? (double)value : 0;
            effectiveThickness = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1100), out value) ? (double)value : 0;
        }
    }
}
