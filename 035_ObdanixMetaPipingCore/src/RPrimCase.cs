using System;
using System.Collections.Generic;
using System.Linq;


namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// RPrimCase stores the inputs for a dynamic RPrimCase in seismic piping system
    /// </summary>
    public class RPrimCase : DynamicCase, IDuplicatable
    {
        
        #region Constructor and Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RPrimCase()
        {

        }


        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="aLineNumber"></param>
        /// <param name="aCaseNumber"></param>
        /// <param name="aTitle"></param>
        /// <param name="aEquation"></param>
        public RPrimCase(int aLineNumber, int aCaseNumber, string aTitle, char aEquation)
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
        public ModalCombination ModalCombination
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set level Combination method
        /// </summary>
        public LevelCombination LevelCombination
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set Spatial Combination method
        /// </summary>
        public SpatialCombination SpatialCombination
        {
            set;
            get;
        }

        /// <summary>
        /// Get Set Directional Combination Order
        /// </summary>
        public CombinationOrder CombinationOrder
        {
            set;
            get;
        }


        /// <summary>
        /// Whether to use rigid correction factor 
        /// </summary>
        public RigidCorrection  RigidCorrection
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

        #endregion

        #region IDuplication Functions

        /// <summary>
        /// Return a clone of this RPrimCase object
        /// </summary>
        /// <returns>clone of RPrimCase object</returns>
        public object ShallowClone()
        {
            // MemberwiseClone copies every field one to one, so any reference fields held by
            // DynamicCase end up shared between the clone and this case.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Copy the content of other RPrimCase into this RPrimCase 
        /// </summary>
        /// <param name="other">other RPrimCase to be copied from</param>
        public void ShallowCopy(Object other)
        {
            // The base fields are copied first. The cast below throws InvalidCastException when
            // other is not an RPrimCase, and that happens after the base fields have already been
            // overwritten.
            base.ShallowCopy(other);
            RPrimCase lOther = (RPrimCase)other;
            Event = lOther.Event;
            ModalCombination = lOther.ModalCombination;
            LevelCombination = lOther.LevelCombination;
            SpatialCombination = lOther.SpatialCombination;
            CombinationOrder = lOther.CombinationOrder;
            RigidCorrection = lOther.RigidCorrection;
            FX = lOther.FX;
            FY = lOther.FY;
            FZ = lOther.FZ;
        }
        #endregion


        #region Serialization Functions
        /// <summary>
        /// Get RPrimCase's properties and return it as a key-value map.
        /// </summary>
        /// <param name="aModel">the context data model</param>
        /// <returns>the key-value map containing the object properties of this case</returns>
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            // The base map is extended in place. Dictionary.Add throws if the base already wrote
            // any of these keys, so every key must stay unique across the class chain.
            Dictionary<string, object> lPropertiesMap = base.GetProperties(aModel);
            lPropertiesMap.Add(JsonKey.Event, Event);
            lPropertiesMap.Add(JsonKey.ModalCombination, ModalCombination);
            lPropertiesMap.Add(JsonKey.LevelCombination, LevelCombination);

            // SRSS is left out of the map because SetProperties restores it as the default. A file
            // that lacks the key therefore loads with the same value it was saved with.
            if (SpatialCombination != SpatialCombination.SRSS)
                lPropertiesMap.Add(JsonKey.SpatialCombination, SpatialCombination);
            lPropertiesMap.Add(JsonKey.CombinationOrder, CombinationOrder);
            lPropertiesMap.Add(JsonKey.RigidCorrection, RigidCorrection);

            // A factor of 1.0 is the default and is not written. Only an exact 1.0 is skipped, so
            // a value like 0.9999999 is still stored.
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

            return lPropertiesMap;
        }


        /// <summary>
        /// Set RPrimCase's properties using the key-value mapping.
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
            base.SetProperties(aProperties, aModel, aVersion);
            // These keys are required. A file missing any of them makes the indexer throw
            // KeyNotFoundException. The unboxing casts also demand the exact stored type, so a
            // boxed long or string here would throw InvalidCastException.
            Event = (int)aProperties[JsonKey.Event];
            ModalCombination = (ModalCombination)aProperties[JsonKey.ModalCombination];
            LevelCombination = (LevelCombination)aProperties[JsonKey.LevelCombination];
            object lValue;
            // A missing key means the file was saved with SRSS or predates the setting. Either way
            // SRSS is the right value, matching the omission in GetProperties.
            SpatialCombination = aProperties.TryGetValue(JsonKey.SpatialCombination, out lValue) ?
                (SpatialCombination)lValue : SpatialCombination.SRSS;
            CombinationOrder = (CombinationOrder)aProperties[JsonKey.CombinationOrder];
            RigidCorrection = (RigidCorrection)aProperties[JsonKey.RigidCorrection];
            
            // An absent factor falls back to 1.0, mirroring GetProperties. The cast needs a boxed
            // double, so a boxed integer such as 2 would throw instead of converting.
            FX = aProperties.TryGetValue(JsonKey.FX, out lValue) ? (double)lValue : 1.0;
            FY = aProperties.TryGetValue(JsonKey.FY, out lValue) ? (double)lValue : 1.0;
            FZ = aProperties.TryGetValue(JsonKey.FZ, out lValue) ? (double)lValue : 1.0;
        }

        #endregion

    }
}
