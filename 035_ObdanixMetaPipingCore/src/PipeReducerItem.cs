/*
 * Holds a length and a mass for one denomination string (DN), and Clone copies all three values
 * from another item.
 */
namespace Obdanix.MetaPiping.Core
{
    public class PipeReducerItem
    {
        public PipeReducerItem(string aDN)
        {
            DN = aDN;
        }

        private string _dn;
        public string DN
        {
            get { return _dn; }
            set { _dn = value; }
        }

        private double _length;
        public double Length
        {
            get { return _length; }
            set { _length = value; }
        }

        private double _mass;
        public double Mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        /// <summary>
        /// Overwrites every field, DN included, with the source's values and leaves the source
        /// unchanged.
        /// </summary>
        public void Clone(PipeReducerItem source) 
        {
            DN = source.DN;
            Length = source.Length;
            Mass = source.Mass;
        }
    }
}
