using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// RSecCase stores the inputs for a dynamic RSecCase in seismic piping system
    /// </summary>
    public class RSecCase : DynamicCase, IDuplicatable
    {
        #region Constructor and Destructor

        /// <summary>
        /// RSecCase
        /// </summary>
        public RSecCase()
        {

        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="aLineNumber"></param>
        /// <param name="aCaseNumber"></param>
        /// <param name="aTitle"></param>
        /// <param name="aEquation"></param>
        public RSecCase(int aLineNumber, int aCaseNumber, string aTitle, char aEquation)
            :
            base(aLineNumber, aCaseNumber, aTitle, aEquation)
        {

        }

        #endregion

        

        #region Get/Set Functions

        /// <summary>
        /// Get Set Event Neutrality
        /// </summary>
        public int Event
        {
            set;
            get;
        }
        

        /// <summary>
        /// Get Set Local Response Combination Method
        /// </summary>
        public SecondaryCombination SecondaryCombination
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set SpatialCombination
        /// </summary>
        public SpatialCombination SpatialCombination
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set Additional Response on X Direction
        /// </summary>
        public double FX
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set Additional Response on Y Direction
        /// </summary>
        public double FY
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set Additional Response on Z Direction
        /// </summary>
        public double FZ
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set Is Secondary or not 
        /// </summary>
        public bool IsSecondary
        {
            set;
            get;
        }

        #endregion

        #region IDuplication Functions

        /// <summary>
        /// Return a clone of this RSecCase object
        /// </summary>
        /// <returns>clone of RSecCase object</returns>
        public object ShallowClone()
        {
            // The shallow copy shares any reference fields of DynamicCase with the source case.
            // The properties declared in this class are value types and are therefore independent.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Copy the content of other RSecCase into this RSecCase 
        /// </summary>
        /// <param name="other">other RSecCase to be copied from</param>
        public void ShallowCopy(Object other)
        {
            // The base fields are overwritten before the cast. A non-RSecCase argument therefore
            // throws only after this case has been partly modified.
            base.ShallowCopy(other);
            RSecCase lOther = (RSecCase)other;
            Event = lOther.Event;
            SecondaryCombination = lOther.SecondaryCombination;
            SpatialCombination = lOther.SpatialCombination;
            FX = lOther.FX;
            FY = lOther.FY;
            FZ = lOther.FZ;
            IsSecondary = lOther.IsSecondary;
        }
        #endregion

        #region Serialization Functions
        /// <summary>
        /// Get RSecCase's properties and return it as a key-value map.
        /// </summary>
        /// <returns>the key-value map containing the object properties of this case</returns>
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> lPropertiesMap = base.GetProperties(aModel);
            lPropertiesMap.Add(JsonKey.Event, Event);
            lPropertiesMap.Add(JsonKey.SecondaryCombination, SecondaryCombination);
            
            // SpatialCombination is always written here, unlike in RPrimCase. This keeps newer
            // files from falling into the legacy inference in SetProperties.
            lPropertiesMap.Add(JsonKey.SpatialCombination, SpatialCombination);
            
            // A factor of exactly 1.0 is not stored, and SetProperties restores the same 1.0 when
            // the key is absent.
            if (FX != 1.0)
            {
                lPropertiesMap.Add(JsonKey.FX, FX);
            }

            if (FY != 1.0)
            {
                lPropertiesMap.Add(JsonKey.FY, FY);
            }

            if (FZ != 1.0)
            {
                lPropertiesMap.Add(JsonKey.FZ, FZ);
            }

            lPropertiesMap.Add(JsonKey.IsSecondary, IsSecondary);

            return lPropertiesMap;
        }


        /// <summary>
        /// Set RSecCase's properties using the key-value mapping.
        /// </summary>
        /// <param name="aProperties">key-value mapping</param>
        /// <param name="aModel">the context data model</param>
        /// <param name="aVersion">
        /// The project version of the file. Instead of comparing the model version vs. the application version,
        /// it would be best to compare the project version since the model version could be modified too often (not
        /// only during specific major release, but during bug fixes of other release as well).
        /// </param>
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel,aVersion);
            // Event, SecondaryCombination and IsSecondary are required keys, and the indexer
            // throws KeyNotFoundException if a file lacks one. Each boxed value must match its
            // target type exactly.
            Event = (int)aProperties[JsonKey.Event];
            // SecondaryCombination must be set before the SpatialCombination fallback below,
            // because that fallback is derived from it.
            SecondaryCombination = (SecondaryCombination)aProperties[JsonKey.SecondaryCombination];
            object lValue;
            if (aProperties.TryGetValue(JsonKey.SpatialCombination, out lValue))
            {
                SpatialCombination = (SpatialCombination)lValue;
            }
            else
            {
                // for older files, Absolute secondary combination would mean Spatial Combination Method to be Rigid,
                // all others would mean SRSS
                SpatialCombination = (SecondaryCombination == SecondaryCombination.Absolute) ? SpatialCombination.Rigid : SpatialCombination.SRSS;
            }

            // A missing factor defaults to 1.0. The stored value must be a boxed double for the
            // unboxing cast to succeed.
            FX = aProperties.TryGetValue(JsonKey.FX, out lValue) ? (double)lValue : 1.0;
            FY = aProperties.TryGetValue(JsonKey.FY, out lValue) ? (double)lValue : 1.0;
            FZ = aProperties.TryGetValue(JsonKey.FZ, out lValue) ? (double)lValue : 1.0;

            IsSecondary = (bool)aProperties[JsonKey.IsSecondary];
           
        }

        #endregion
    }
}
