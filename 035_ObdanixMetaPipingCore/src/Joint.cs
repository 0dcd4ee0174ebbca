using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Base joint: six support stiffnesses and the key/value I/O shared by the bolted and welded
    /// joints.
    /// </summary>
    public class Joint
    {
        #region Properties

        protected BeamJointType JointType;

        public double Kx, Ky, Kz, Krx, Kry, Krz;

        #endregion

        #region I/O

        /// <summary>
        /// "Type" holds the runtime class name, which lets a reader choose the subclass.
        /// Stiffnesses equal to the model's anchor defaults are left out.
        /// </summary>
        public virtual Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> Properties;
            Properties = new Dictionary<string, object>();
            // identifier :<Type>
            Properties.Add("Type", GetType().Name);
            // Exact equality with the default is used, so any other value, however close, is
            // written.
            if (Kx != Model.ANCH_TSTIFF)
            {
                // reaction stiffness in x direction :<xh> => Kx
                Properties.Add("xh", Kx);
            }
            if (Ky != Model.ANCH_TSTIFF)
            {
                // reaction stiffness in y direction :<yk> => Ky
                Properties.Add("yk", Ky);
            }
            if (Kz != Model.ANCH_TSTIFF)
            {
                // reaction stiffness in z direction :<zj> => Kz
                Properties.Add("zj", Kz);
            }
            if (Krx != Model.ANCH_RSTIFF)
            {
                // reaction rotational stiffnes abot xx :<wh> => Krx
                Properties.Add("wh", Krx);
            }
            if (Kry != Model.ANCH_RSTIFF)
            {
                // reaction rotational stiffnes abot yy :<qk> => Kry
                Properties.Add("qk", Kry);
            }
            if (Krz != Model.ANCH_RSTIFF)
            {
                // reaction rotational stiffnes abot zz :<pj> => Krz
                Properties.Add("pj", Krz);
            }
            return Properties;
        }

        /// <summary>
        /// A missing key restores the anchor default, which mirrors the omission made in
        /// GetProperties.
        /// </summary>
        public virtual void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            object Value;
            // reaction stiffness in x direction :<xh.Kx>
            Kx = aProperties.TryGetValue("xh", out Value) ? (double)Value : Model.ANCH_TSTIFF;
            // reaction stiffness in y direction :<yk.Ky>
            Ky = aProperties.TryGetValue("yk", out Value) ? (double)Value : Model.ANCH_TSTIFF;
            // reaction stiffness in z direction :<zj.Kz>
            Kz = aProperties.TryGetValue("zj", out Value) ? (double)Value : Model.ANCH_TSTIFF;
            // reaction rotational stiffnes abot xx :<wh.Krx>
            Krx = aProperties.TryGetValue("wh", out Value) ? (double)Value : Model.ANCH_RSTIFF;
            // reaction rotational stiffnes abot yy :<qk.Kry>
            Kry = aProperties.TryGetValue("qk", out Value) ? (double)Value : Model.ANCH_RSTIFF;
            // reaction rotational stiffnes abot zz :<pj.Krz>
            Krz = aProperties.TryGetValue("pj", out Value) ? (double)Value : Model.ANCH_RSTIFF;
        }

        /// <summary>
        /// Dispatches virtually, so the copy has the runtime subclass of aSource; aSource must not
        /// be null.
        /// </summary>
        public static Joint DeepClone(Joint aSource)
        {
            return aSource.DeepClone();
        }

        public virtual Joint DeepClone()
        {
            return (Joint)MemberwiseClone();
        }

        /// <summary>
        /// Only the six stiffnesses are copied; the joint type and the connection details stay
        /// unchanged on aTarget.
        /// </summary>
        public void CopyStiffnessTo(Joint aTarget)
        {
            aTarget.Kx = Kx;
            aTarget.Ky = Ky;
            aTarget.Kz = Kz;
            aTarget.Krx = Krx;
            aTarget.Kry = Kry;
            aTarget.Krz = Krz;
        }

        #endregion

        public BeamJointType GetJoinType()
        {
            return JointType;
        }
    }
}
