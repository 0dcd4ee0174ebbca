/*
 * Adds time-history settings to DynamicCase: damping, rigid correction, resultant moment, explicit
 * scheme, time step, archive rate and an event name. Both constructors run the base constructor
 * and then SingletonInterpreter.Initialize. ShallowCopy copies the base state and then these
 * settings from another THFCase, while ShallowClone uses MemberwiseClone. GetProperties extends
 * the base dictionary and writes the optional settings only when they differ from their defaults.
 * SetProperties reads them back and uses defaults for missing keys.
 */
using Obdanix.Resolver;
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class THFCase : DynamicCase, IDuplicatable
    {
        /*............................ PUBLIC MEMBERS .............................*/

        public double Damping { get; set; }
        public bool RigidCorrection { get; set; }
        public bool ResultantMoment { get; set; }
        public bool ExplicitScheme { get; set; }
        public double TimeStep { get; set; }
        public int ArchiveRate { get; set; }
        public string Event { get; set; }

        //--------------------------------------------------- CONSTRUCTORS

        public THFCase()
            : base()
        {
            SingletonInterpreter.Initialize();
        }

        public THFCase(int line, int number, String title, char equation)
            : base(line, number, title, equation)
        {
            SingletonInterpreter.Initialize();
        }

        public Object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The base copy runs before the cast, so if other is not a THFCase, the base fields are
        /// already copied when the cast throws.
        /// </summary>
        public void ShallowCopy(Object other)
        {
            base.ShallowCopy(other);
            THFCase elbow = (THFCase)other;
            Damping = elbow.Damping;
            RigidCorrection = elbow.RigidCorrection;
            ResultantMoment = elbow.ResultantMoment;
            ExplicitScheme = elbow.ExplicitScheme;
            TimeStep = elbow.TimeStep;
            ArchiveRate = elbow.ArchiveRate;
            Event = elbow.Event;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            // When PrepareIssuer(2272) returns true the method returns null, not an empty
            // dictionary.
            if (Wrappers.AnnotationInterpreter.PrepareIssuer(2272)) return default;

            // Add throws ArgumentException if the base dictionary already holds any of these keys.
            Dictionary<string, object> properties = base.GetProperties(aModel);
            properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8644), Damping);
            properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8648), RigidCorrection);
            // A false flag writes no key. On reading, the presence of the key alone sets
            // ResultantMoment to true.
            if (ResultantMoment == true)
                properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8652), ResultantMoment);
            if (ExplicitScheme == true)
                properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8656), ExplicitScheme);
            // A zero TimeStep, a zero ArchiveRate and a null or empty Event are all left out.
            if (TimeStep != 0)
                properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8660), TimeStep);
            if (ArchiveRate != 0)
                properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8664), ArchiveRate);
            if (!string.IsNullOrEmpty(Event))
                properties.Add(Wrappers.AnnotationInterpreter.HiddenString(8668), Event);
            return properties;
        }

        //--------------------------------------------------- PROPERTIES

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // The base properties load first, and nothing loads unless PrepareIssuer(2276) returns
            // true.
            if (Wrappers.AnnotationInterpreter.PrepareIssuer(2276))
            {
                base.SetProperties(aProperties, aModel, aVersion);
                // These two keys are required: the indexer throws KeyNotFoundException if one is
                // absent, and each value must be exactly a boxed double or bool.
                Damping = (double)aProperties[Wrappers.AnnotationInterpreter.HiddenString(8644)];
                RigidCorrection = (bool)aProperties[Wrappers.AnnotationInterpreter.HiddenString(8648)];
                ResultantMoment = aProperties.ContainsKey(Wrappers.AnnotationInterpreter.HiddenString(8652));
                ExplicitScheme = aProperties.ContainsKey(Wrappers.AnnotationInterpreter.HiddenString(8672));
                // Missing keys give 0, 0 and "", so a null Event comes back as "".
                TimeStep = aProperties.TryGetValue(Wrappers.AnnotationInterpreter.HiddenString(8660), out object timeStep) ? (double)timeStep : 0;
                // The value must be a boxed int; a boxed long or double would throw on unboxing.
                ArchiveRate = aProperties.TryGetValue(Wrappers.AnnotationInterpreter.HiddenString(8664), out object archiveRate) ? (int)archiveRate : 0;
                Event = aProperties.TryGetValue(Wrappers.AnnotationInterpreter.HiddenString(8668), out object aEvent) ? (string)aEvent : "";
            }
        }
    }
}
