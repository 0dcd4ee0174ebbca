/*
 * Base link that saves only its runtime class name under "Type", reads nothing back and reports
 * itself valid. Subclasses override these virtual members.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class Link
    {
        #region I/O

        public virtual Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> Properties = new Dictionary<string, object>();
            // identifier :<Type>
            Properties.Add("Type", this.GetType().Name);
            return Properties;
        }

        public virtual void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
        }

        #endregion

        #region Optimize

        public virtual bool IsValid()
        {
            return true;
        }

        #endregion
    }
}
