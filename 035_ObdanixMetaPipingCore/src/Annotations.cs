using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Checks the constraint of maximum allowable displacement 
    /// on the beam based on the BP, ISSC, EN13480 and ASMEB31.3
    /// standard. The constraint can be checked at end nodes for 
    /// Beam end node displacement constraint, internal node for 
    /// beam internal node displacement constraint and on the 
    /// whole beam for the Beam displacement ratio constraint. 
    /// </summary>
    public class BeamRestraintConstraint : IConstraint
    {
        /// <summary>
        /// Only restraints reachable under "Nodes" can be targeted by this pointer.
        /// </summary>
        public EntityPointer<Restraint> Restraint = new EntityPointer<Restraint>(null, "Nodes"); //!< Entity that contains the restraint
        public double Maximum; //!< Maximum allowed value

        /// <summary>
        /// Make the constraint inactive
        /// </summary>
        /// <param name="aModel">Model that contain the pointer</param>
        public void Deactivate(Model aModel)
        {
            // Linking to null keeps the constraint in place but detaches it, which deactivates it.
            Restraint.LinkTo(null, aModel);
        }

        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model</param>
        /// <returns>Serialized data</returns>
        public Dictionary<string, Object> GetProperties(Model aModel)
        {
            // Every key here is required by SetProperties except Restraint; it indexes ID and
            // Maximum directly and throws on a missing one.
            Dictionary<string, Object> res = new Dictionary<string, Object>();
            res.Add(nameof(ID), ID);
            res.Add(nameof(Restraint), Restraint.GetProperties(aModel));
            res.Add(nameof(Maximum), Maximum);
            return res;
        }

        /// <summary>
        /// Set the properties
        /// </summary>
        /// <param name="aProperties">Data ready to deserialize</param>
        /// <param name="aModel">Model that contain the end node</param>
        /// <param name="aVersion">Version of the serializer</param>
        public void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            // ID and Maximum are mandatory keys; a missing Restraint only leaves the constraint
            // unlinked.
            ID = (string)aProperties[nameof(ID)];
            {
                // Without a Restraint key the link is cleared with a null model, unlike
                // Deactivate, which passes the model.
                if (aProperties.TryGetValue(nameof(Restraint), out Object tmpValue)) Restraint.LinkTo((Dictionary<string, Object>)tmpValue, aModel);
                else Restraint.LinkTo(null, null);
            }
            Maximum = (double)aProperties[nameof(Maximum)];
        }
    }

    /// <summary>
    /// Checks the constraint of maximum allowable linear displacement 
    /// on the beam based on the EN13480 standard.
    /// </summary>
    public class DisplacementConstraint : IConstraint
    {
        /// <summary>
        /// The target can be a node or a restraint; the two paths list where the pointer may
        /// resolve.
        /// </summary>
        public EntityPointer<IEntity> Entity = new EntityPointer<IEntity>(null, "Nodes", "Restraints"); //!< Entity that contains the field
        public double Maximum; //!< Maximum allowed value

        /// <summary>
        /// Make the constraint inactive
        /// </summary>
        /// <param name="aModel">Model that contain the pointer</param>
        public void Deactivate(Model aModel)
        {
            Entity.LinkTo(null, aModel);
        }

        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model</param>
        /// <returns>Serialized data</returns>
        public Dictionary<string, Object> GetProperties(Model aModel)
        {
            Dictionary<string, Object> res = new Dictionary<string, Object>();
            res.Add(nameof(ID), ID);
            res.Add(nameof(Entity), Entity.GetProperties(aModel));
            res.Add(nameof(Maximum), Maximum);
            return res;
        }

        /// <summary>
        /// Set the properties
        /// </summary>
        /// <param name="aProperties">Data ready to deserialize</param>
        /// <param name="aModel">Model that contain the end node</param>
        /// <param name="aVersion">Version of the serializer</param>
        public void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            // ID and Maximum must be present, or the dictionary indexer throws
            // KeyNotFoundException.
            ID = (string)aProperties[nameof(ID)];
            if (aProperties.TryGetValue(nameof(Entity), out Object tmpValue)) Entity.LinkTo((Dictionary<string, Object>)tmpValue, aModel);
            else Entity.LinkTo(null, null);
            Maximum = (double)aProperties[nameof(Maximum)];
        }
    }

    /// <summary>
    /// Checks the constraint of maximum allowable angular displacement 
    /// on the beam node based on the EN13480 standard.
    /// </summary>
    public class AngleConstraint : IConstraint
    {
        public EntityPointer<IEntity> Entity = new EntityPointer<IEntity>(null, "Nodes", "Restraints"); //!< Entity that contains the field
        public Vector3D Maximum; //!< Maximum allowed value
        /// <summary>
        /// Saved only when true; on loading, the presence of the key sets it.
        /// </summary>
        public bool IsAngleVector; // For EN13480, constraintes the angle vector of normal and tangeent vectors

        /// <summary>
        /// Make the constraint inactive
        /// </summary>
        /// <param name="aModel">Model that contain the pointer</param>
        public void Deactivate(Model aModel)
        {
            Entity.LinkTo(null, aModel);
        }

        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model</param>
        /// <returns>Serialized data</returns>
        public Dictionary<string, Object> GetProperties(Model aModel)
        {
            Dictionary<string, Object> res = new Dictionary<string, Object>();
            res.Add(nameof(ID), ID);
            res.Add(nameof(Entity), Entity.GetProperties(aModel));
            res.Add(nameof(Maximum), Maximum);
            if(IsAngleVector) res.Add(nameof(IsAngleVector), IsAngleVector);
            return res;
        }

        /// <summary>
        /// Set the properties
        /// </summary>
        /// <param name="aProperties">Data ready to deserialize</param>
        /// <param name="aModel">Model that contain the end node</param>
        /// <param name="aVersion">Version of the serializer</param>
        public void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            ID = (string)aProperties[nameof(ID)];
            if (aProperties.TryGetValue(nameof(Entity), out Object tmpValue)) Entity.LinkTo((Dictionary<string, Object>)tmpValue, aModel);
            else Entity.LinkTo(null, null);
            // This cast expects a boxed Vector3D already in the dictionary, so it works only if
            // the reader converted the value to that type.
            Maximum = (Vector3D)aProperties[nameof(Maximum)];
            IsAngleVector = aProperties.TryGetValue(nameof(IsAngleVector), out tmpValue);
        }
    }

    /// <summary>
    /// Checks the constraint of maximal allowable restraint loads 
    /// on the restraint and sustained loads for equipments nozzles
    /// </summary>
    public class LoadConstraint : IConstraint
    {
        public EntityPointer<IEntity> Entity = new EntityPointer<IEntity>(null, "Nodes", "Restraints"); //!< Entity that contains the field
        public Vector3D MaximumForce; //!< Maximum allowed value for forces
        public Vector3D MaximumMoment; //!< Maximum allowed value for moments

        /// <summary>
        /// Make the constraint inactive
        /// </summary>
        /// <param name="aModel">Model that contain the pointer</param>
        public void Deactivate(Model aModel)
        {
            Entity.LinkTo(null, aModel);
        }

        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model</param>
        /// <returns>Serialized data</returns>
        public Dictionary<string, Object> GetProperties(Model aModel)
        {
            Dictionary<string, Object> res = new Dictionary<string, Object>();
            res.Add(nameof(ID), ID);
            res.Add(nameof(Entity), Entity.GetProperties(aModel));
            res.Add(nameof(MaximumForce), MaximumForce);
            res.Add(nameof(MaximumMoment), MaximumMoment);
            return res;
        }

        /// <summary>
        /// Set the properties
        /// </summary>
        /// <param name="aProperties">Data ready to deserialize</param>
        /// <param name="aModel">Model that contain the end node</param>
        /// <param name="aVersion">Version of the serializer</param>
        public void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            ID = (string)aProperties[nameof(ID)];
            if (aProperties.TryGetValue(nameof(Entity), out Object tmpValue)) Entity.LinkTo((Dictionary<string, Object>)tmpValue, aModel);
            else Entity.LinkTo(null, null);
            // Both force and moment limits are required keys, and both must be boxed Vector3D
            // values.
            MaximumForce = (Vector3D)aProperties[nameof(MaximumForce)];
            MaximumMoment = (Vector3D)aProperties[nameof(MaximumMoment)];
        }
    }

    /// <summary>
    /// Checks the constraint of maximal allowable displacement ratio, check if this
    /// valve is lead tight
    /// </summary>
    public class ValveConstraint : IConstraint
    {
        public EntityPointer<Restraint> Restraint = new EntityPointer<Restraint>(null, "Nodes", "Restraints"); //!< Entity that contains the field
        public double Maximum; //!< Maximum allowed value
        /// <summary>
        /// An int selects the standard for the limit; the mapping of its values to standards lives
        /// outside this class.
        /// </summary>
        public int Version; //!< ASMEB313 or EN13480 for the limit

        /// <summary>
        /// Make the constraint inactive
        /// </summary>
        /// <param name="aModel">Model that contain the pointer</param>
        public void Deactivate(Model aModel)
        {
            Restraint.LinkTo(null, aModel);
        }

        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model</param>
        /// <returns>Serialized data</returns>
        public Dictionary<string, Object> GetProperties(Model aModel)
        {
            Dictionary<string, Object> res = new Dictionary<string, Object>();
            res.Add(nameof(ID), ID);
            res.Add(nameof(Restraint), Restraint.GetProperties(aModel));
            res.Add(nameof(Maximum), Maximum);
            res.Add(nameof(Version), Version);
            return res;
        }

        /// <summary>
        /// Set the properties
        /// </summary>
        /// <param name="aProperties">Data ready to deserialize</param>
        /// <param name="aModel">Model that contain the end node</param>
        /// <param name="aVersion">Version of the serializer</param>
        public void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            ID = (string)aProperties[nameof(ID)];
            if (aProperties.TryGetValue(nameof(Restraint), out Object tmpValue)) Restraint.LinkTo((Dictionary<string, Object>)tmpValue, aModel);
            else Restraint.LinkTo(null, null);
            Maximum = (double)aProperties[nameof(Maximum)];
            // Version is a required key and must be a boxed int; its absence throws.
            Version = (int)aProperties[nameof(Version)];
        }
    }

    /// <summary>
    /// Check tightness on gaskets in mechanical joints.
    /// </summary>
    public class GasketTightnessConstraint : IConstraint
    {
        /// <summary>
        /// Gaskets are reachable only through the RF and RJT flange paths under anchor plates.
        /// </summary>
        public EntityPointer<Gasket> Entity = new EntityPointer<Gasket>(null, "Connections/Flanges/RF/AnchorPlates/Gaskets",
            "Connections/Flanges/RJT/AnchorPlates/Gaskets"); //!< Entity that contains the field
        /// <summary>
        /// InternalPressure is neither saved nor loaded, so it holds its default after a load.
        /// </summary>
        public double InternalPressure; //!< Pressure to use for tightness check in Pa
        public double Maximum; //!< Maximum allowed value
        public int Version; //!< ASMEB313 or EN13480 for the limit

        /// <summary>
        /// Make the constraint inactive
        /// </summary>
        /// <param name="aModel">Model that contain the pointer</param>
        public void Deactivate(Model aModel)
        {
            Entity.LinkTo(null, aModel);
        }

        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model</param>
        /// <returns>Serialized data</returns>
        public Dictionary<string, Object> GetProperties(Model aModel)
        {
            Dictionary<string, Object> res = new Dictionary<string, Object>();
            res.Add(nameof(ID), ID);
            res.Add(nameof(Entity), Entity.GetProperties(aModel));
            res.Add(nameof(Maximum), Maximum);
            res.Add(nameof(Version), Version);
            return res;
        }

        /// <summary>
        /// Set the properties
        /// </summary>
        /// <param name="aProperties">Data ready to deserialize</param>
        /// <param name="aModel">Model that contain the end node</param>
        /// <param name="aVersion">Version of the serializer</param>
        public void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            ID = (string)aProperties[nameof(ID)];
            if (aProperties.TryGetValue(nameof(Entity), out Object tmpValue)) Entity.LinkTo((Dictionary<string, Object>)tmpValue, aModel);
            else Entity.LinkTo(null, null);
            Maximum = (double)aProperties[nameof(Maximum)];
            // Version is required here just as in ValveConstraint; both keys are written
            // unconditionally, so files from GetProperties always carry them.
            Version = (int)aProperties[nameof(Version)];
        }
    }
}
