using System.Collections.Generic;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// One row of transient data; Values holds the numbers as a list.
    /// </summary>
    public class TransientDataItem
    {
        private IList<double> _values;
        public IList<double> Values
        {
            get
            {
                return this._values;
            }
            set
            {
                this._values = value;
            }
        }
    }
}
