using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Methods for serialization and deserialization
    /// </summary>
    public interface ISerializable
    {
        Dictionary<string, object> GetProperties(Model aModel);

        /// <summary>
        /// aVersion is passed so that properties written by an older format can be read back
        /// differently.
        /// </summary>
        void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion);
    }
}
