/*
 * Holds a layer's name and visibility flag and moves the layer to and from a property dictionary
 * keyed by AnnotationInterpreter.HiddenString(920).
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Controls;
    using Obdanix.Wrappers;
    using Obdanix.Resolver;

    public class Layer
    {
        string _name;
        bool _visible;

        public Layer()
        {
        }

        public Layer(string aName, bool aVisible)
        {
            _name = aName;
            _visible = aVisible;
        }

        #region Define Properties
        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
               _name = value;
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        public Dictionary<String, Object> GetProperties(Model aModel)
        {
            Dictionary<String, Object> returnProperties = new Dictionary<string, object>();
            // Only the name is stored and Visible is not written, so visibility does not survive a
            // round trip through these two methods.
            returnProperties[AnnotationInterpreter.HiddenString(920)] = Name;
            return returnProperties;
        }
        #endregion

        public void SetProperties(Dictionary<String, Object> aProperties, Model aModel, int aVersion)
        {
            // The indexer throws KeyNotFoundException when the key is absent, and the cast fails
            // unless the value is a string or null; Visible is then always reset to true.
            Name = (string)aProperties[AnnotationInterpreter.HiddenString(920)];
            Visible = true;      
        }
    }
}
