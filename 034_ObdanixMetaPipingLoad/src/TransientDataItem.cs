using System.Collections.Generic;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// One row of transient data; Values holds the numbers as a list.
    /// </summary>
    public class TransientDataItem
    {
        /// <summary>
        /// One time step of the transient grid: the six columns of a Transient.TR row, all zero.
        /// </summary>
        public TransientDataItem()
        {
            _values = new List<double>(new double[6]);
        }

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
