/*
 * Wraps a string-keyed dictionary of doubles and exposes a fixed set of read-only string
 * properties, each looking up one entry. Each property builds its key through
 * ProccesorPolicyListener.HiddenString with an integer argument. ReflectTest then turns the stored
 * double into text, or into an empty string when the key is absent. Sif, NodeAt, NodeAf and IsBody
 * are plain settable values kept alongside the dictionary.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.MetaPiping.Selection;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Revision
{
    public class SifBased
    {
        public UserSIF Sif { get; set; }
        public string NodeAt { get; set; }

        public string NodeAf { get; set; }
        public string IsBody { get; set; }

        /// <summary>
        /// Starts empty, so each computed property yields an empty string until entries are added.
        /// </summary>
        public Dictionary<string, double> SIFs { get; set; } = new Dictionary<string, double> { };

        /// <summary>
        /// Missing keys give empty text instead of an exception; present values go through
        /// double.ToString, so the text follows the current culture's number formatting.
        /// </summary>
        private string ReflectTest(string prop)
        {
            if(!SIFs.ContainsKey(prop))
            {
                return "";
            }
            return SIFs[prop].ToString();
        }

        /// <summary>
        /// Each getter asks ProccesorPolicyListener.HiddenString for its dictionary key on every read,
        /// so keys are never cached here.
        /// </summary>
        public string i => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 73));

        /// <summary>
        /// The arguments step by four from 211 + 73 to 211 + 145, one offset per property, so
        /// changing or reordering an offset changes which key that property reads.
        /// </summary>
        public string B1 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 77));
        public string C1 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 81));
        public string K1 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 85));

        public string B2 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 89));
        public string C2 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 93));
        public string K2 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 97));

        public string C3 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 101));
        public string CP => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 105));
        public string C3P => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 109));
        public string K3 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 113));


        public string ii => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 117));
        public string i0 => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 121));
        public string it => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 125));

        public string ia => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 129));
        public string Ii => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 133));
        public string Io => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 137));

        public string It => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 141));
        public string Ia => ReflectTest(ProccesorPolicyListener.HiddenString(211 + 145));
    }
}
