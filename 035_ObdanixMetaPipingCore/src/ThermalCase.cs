/*
 * Groups the thermal transients of one numbered, titled case: each element may have its own
 * Transient, elements without one fall back to a shared default, and nodes may carry a GrossDisc.
 * GetTransient and GetGrossDisc are the lookups, and ShallowCopy shares the maps rather than
 * duplicating them. GetProperties flattens the case, its default transient and both maps into a
 * dictionary. SetProperties rebuilds them, handing the model's Elements and Nodes to the helper so
 * stored entries can be keyed again by Element and Node.
 */
using Obdanix.Wrappers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
namespace Obdanix.MetaPiping.Core
{
    public class ThermalCase : PSObject, ISerializable, IDuplicatable
    {
        public ThermalCase() : base()
        {
            // Transients starts empty, but GrossDiscs stays null, so readers of GrossDiscs must
            // check for null as GetGrossDisc does.
            m_Transients = new Dictionary<Element, Transient>();
        }

        public ThermalCase(int line, int number, string title) : base(line)
        {
            m_Number = number;
            m_Title = title;
            m_Transients = new Dictionary<Element, Transient>();
        }

        private int m_Number;
        private string m_Title;
        /// <summary>
        /// Fallback that GetTransient returns for elements with no entry of their own; it may be
        /// null.
        /// </summary>
        private Transient m_DefaultTransient;
        private Dictionary<Element, Transient> m_Transients;
        /// <summary>
        /// Null means no gross discs are defined; SetProperties also leaves it null when the saved
        /// data has no entry for them.
        /// </summary>
        private Dictionary<Node, GrossDisc> m_GrossDiscs;
        public int Number
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Number;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Number = value;
            }
        }
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Title;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Title = value;
            }
        }
        public Transient DefaultTransient
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_DefaultTransient;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_DefaultTransient = value;
            }
        }
        public Dictionary<Element, Transient> Transients
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Transients;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Transients = value;
            }
        }
        public Dictionary<Node, GrossDisc> GrossDiscs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_GrossDiscs;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_GrossDiscs = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transient GetTransient(Element elem)
        {
            // An element's own entry wins; otherwise the default is returned, which can itself be
            // null.
            if (Transients.TryGetValue(elem, out Transient result)) return result;
            return DefaultTransient;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GrossDisc GetGrossDisc(Node node)
        {
            // The null check lets cases without any gross discs answer null, the same result as a
            // node missing from the map.
            if (GrossDiscs != null && GrossDiscs.TryGetValue(node, out GrossDisc result)) return result;
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            return MemberwiseClone();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object DeepClone()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {
            // Copies references, not contents: afterwards both cases share the same Transients and
            // GrossDiscs dictionaries and the same default Transient, so editing one case's maps
            // changes the other's.
            ThermalCase o = (ThermalCase)other;
            Line = o.Line;
            Number = o.Number;
            Title = o.Title;
            DefaultTransient = o.DefaultTransient;
            Transients = o.Transients;
            GrossDiscs = o.GrossDiscs;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> info = default;
            if (AnnotationInterpreter.PrepareIssuer(2236)) { }
            else
            {
                info = base.GetProperties(aModel);
                info.Add(AnnotationInterpreter.HiddenString(8500), Number);
                // Title is written only when non-empty, and SetProperties restores a missing title
                // as an empty string, so a null title comes back empty.
                if (!string.IsNullOrEmpty(Title)) info.Add(AnnotationInterpreter.HiddenString(3820), Title);
                if (DefaultTransient != null) info.Add(AnnotationInterpreter.HiddenString(8504), DefaultTransient.GetProperties(aModel));
            }
            // Transients is written even when empty, because SetProperties indexes this key
            // directly without checking for it.
            List<object> transients = ModelHelper.GetLoadingProperties<Element, Transient>(Transients, aModel);
            info.Add(AnnotationInterpreter.HiddenString(8508), transients);
            // Written only when the map exists, so a null map comes back null through the
            // ContainsKey check in SetProperties.
            if (GrossDiscs != null)
            {
                List<object> grossDiscs = ModelHelper.GetLoadingProperties<Node, GrossDisc>(GrossDiscs, aModel);
                info.Add(AnnotationInterpreter.HiddenString(8512), grossDiscs);
            }
            return info;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            if (AnnotationInterpreter.PrepareIssuer(2240)) { }
            else
            {
                base.SetProperties(aProperties, aModel, aVersion);
                // Number is required and must be a boxed int.
                Number = (int)aProperties[AnnotationInterpreter.HiddenString(8500)];
                Title = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(3820), out object value) ? (string)value : "";
                DefaultTransient = ModelHelper.SetDefaultLoadingProperties<Transient>(aProperties, AnnotationInterpreter.HiddenString(8504), aModel, aVersion);
                // The key is required and must hold a List<object>; aModel.Elements is passed so
                // the helper can rebuild the Element-keyed map.
                Transients = ModelHelper.SetLoadingProperties<Element, Transient>((List<object>)aProperties[AnnotationInterpreter.HiddenString(8508)], aModel.Elements, aModel, aVersion);
                // Optional, unlike Transients: an absent key yields null, matching GetProperties,
                // which skips a null map.
                GrossDiscs = aProperties.ContainsKey(AnnotationInterpreter.HiddenString(8512)) ? ModelHelper.SetLoadingProperties<Node, GrossDisc>((List<object>)aProperties[AnnotationInterpreter.HiddenString(8512)], aModel.Nodes, aModel, aVersion) : null;
            }
        }
        internal static bool CompareProducer() { return true; }
        internal static bool AwakeProducer() { return false; }
    }
}
