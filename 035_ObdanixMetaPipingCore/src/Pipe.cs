/*
 * Defines the straight pipe element, which adds a division count and a glue flag to the Piping
 * data. It reports its section's linear mass with a linear mass model and, like Branch, fixes the
 * thickness factor at 1 and reads the effective dimensions from the section. Copying runs Piping's
 * field copy first and then copies the two Pipe fields. The property dictionary round-trip works
 * the same way, with the base entries handled first. Both Pipe fields are written only when they
 * differ from their defaults, and loading restores those defaults when the entries are absent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Straight pipe element
    /// </summary>
    public class Pipe : Piping, Core.IDuplicatable
    {
        //attributes
        private int m_NbDivisions;
        /// <summary>
        /// Linear Decomposition used when a single line generates several finite elements
        /// </summary>
        public int NbDivisions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_NbDivisions;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_NbDivisions = value;
            }
        }

        /// <summary>
        /// On load this is set only by whether its key is present, and it also selects which
        /// Description string is returned.
        /// </summary>
        private bool m_Glue;
        public bool Glue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Glue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Glue = value;
            }
        }

        public override double Mass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Section.LinearMass;
            }
        }

        public override MassModel MassModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return MassModel.Linear;
            }
        }

        public override double ThicknessFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 1;
            }
        }

        public override double EffectiveDiameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Section.Diameter;
            }
        }

        public override double EffectiveThickness
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Section.Thickness;
            }
        }

        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The glued description uses the same HiddenString(1108) text that serves as the
                // glue key in GetProperties and SetProperties.
                if (!Glue)
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1104);
                else 
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1108);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pipe()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pipe(Int32 line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, PipeSection section)
            :base(line, node1, node2, dl, material, x, section)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            // MemberwiseClone copies every field, so Section and the other reference fields stay
            // shared with the original rather than being cloned.
            return this.MemberwiseClone();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShallowCopy(Object other)
        {
            base.ShallowCopy(other);
            // Throws InvalidCastException when other is not a Pipe, and by then the base call has
            // already copied the Piping fields.
            Pipe pipeOther = (Pipe)other;
            NbDivisions = pipeOther.NbDivisions;
            Glue = pipeOther.Glue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<String,Object> GetProperties(Model aModel)
        {
            var pipeProperties = base.GetProperties(aModel);
            // A count of 0 or 1 is left out; since loading falls back to 1, a saved count of 0
            // comes back as 1.
            if(NbDivisions>1)
                pipeProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1112), NbDivisions);
            if(Glue)
                pipeProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1108), Glue);
            return pipeProperties;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<String,Object> aProperties, Model aModel, Int32 aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            Object value;
            // The stored value must be a boxed int for the unboxing cast to succeed.
            NbDivisions = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1112), out value) ? (int)value : 1;
            // Only the key's presence matters here; the stored value is never read.
            Glue = aProperties.ContainsKey(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1108));
        }
    }
}
