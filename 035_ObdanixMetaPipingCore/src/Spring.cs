/*
 * Models a two-node spring whose stiffness is six uncoupled values, three translational and three
 * rotational, on the diagonal of a 6x6 local matrix, with zero mass. A spring with a nonzero DL
 * takes its local axes from the base element, while a zero-length one builds them from ZDir and
 * XDir. GetProperties omits each value equal to its default (SPRS_TSTIFF, SPRS_RSTIFF, a zero
 * ZDir, a false IsDynamic) and SetProperties restores those defaults for missing keys, so both
 * must share keys and defaults.
 */
using System;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using Obdanix.Wrappers;
using Obdanix.Resolver;
namespace Obdanix.MetaPiping.Core
{
    public class Spring : Element, IDuplicatable
    {
        private Vector3D _zDir;
        private double _kx;
        private double _ky;
        private double _kz;
        private double _krx;
        private double _kry;
        private double _krz;
        /// <summary>
        /// Saved properties record this flag by whether its key exists, not by the stored value.
        /// </summary>
        private bool _isDynamic;

        public Vector3D ZDir { get
            {return this._zDir;
}
 set
            {_zDir = value;
}
 }

        public double Kx { get
            {return this._kx;
}
 set
            {_kx = value;
}
 }

        public double Ky { get
            {return this._ky;
}
 set
            {_ky = value;
}
 }

        public double Kz { get
            {return this._kz;
}
 set
            {_kz = value;
}
 }

        public double Krx { get
            {return this._krx;
}
 set
            {_krx = value;
}
 }

        public double Kry { get
            {return this._kry;
}
 set
            {_kry = value;
}
 }

        public double Krz { get
            {return this._krz;
}
 set
            {_krz = value;
}
 }

        /// <summary>
        /// Fixed at zero whatever the stiffness or geometry.
        /// </summary>
        public override double Mass { get
            {return 0;
}
 }

        public bool IsDynamic { get
            {return this._isDynamic;
}
 set
            {_isDynamic = value;
}
 }

        public override string Description { get
            {return AnnotationInterpreter.HiddenString(1236);
}
 }

        public override string Properties { get
            {return string.Format(AnnotationInterpreter.HiddenString(1004), Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + string.Format(AnnotationInterpreter.HiddenString(1012), Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + string.Format(AnnotationInterpreter.HiddenString(1016), this.DL.Length);
}
 }

        public override void GetLocalAxes(int end, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            // When this check passes, all three axes come back as zero vectors and nothing is
            // computed.
            if (AnnotationInterpreter.PrepareIssuer(724))
            {
                x = default(Vector3D);
                y = default(Vector3D);
                z = default(Vector3D);
                return;
            }

            Vector3D dL = this.DL;
            // Any nonzero component of DL hands the work to the base element; only when DL is
            // exactly (0,0,0) are the axes built from ZDir.
            if (dL.X != 0 || dL.Y != 0 || dL.Z != 0)
            {
                base.GetLocalAxes(end, out x, out y, out z);
                return;
            }

            // y = ZDir × XDir, z = ZDir, x = y × z, all of unit length; ZDir must be nonzero and
            // not parallel to XDir here, or the cross product is zero.
            y = Vector3D.CrossProduct(this.ZDir, this.XDir);
            y.Normalize();
            z = ZDir;
            z.Normalize();
            x = Vector3D.CrossProduct(y, z);
        }

        public override SquareMatrix GetLocalStiffnessMatrix(OperatingCondition oper = null, double duration = 0, PipingCode code = null)
        {
            // Indices 0 to 2 hold Kx, Ky, Kz and 3 to 5 hold Krx, Kry, Krz; no off-diagonal entry
            // is set. A new matrix is built on each call, so editing it leaves the spring's fields
            // unchanged.
            return new SquareMatrix(6, MatrixType.Symmetric, 0)
            {
                [0, 0] = this.Kx,
                [1, 1] = this.Ky,
                [2, 2] = this.Kz,
                [3, 3] = this.Krx,
                [4, 4] = this.Kry,
                [5, 5] = this.Krz
            };
        }

        public Spring()
        {
            SingletonInterpreter.Initialize();
        }

        public Spring(int line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, double diameter) : base(line, node1, node2, dl, material, x, diameter)
        {
            SingletonInterpreter.Initialize();
        }

        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        public void ShallowCopy(object other)
        {
            base.ShallowCopy(other);
            // The cast throws InvalidCastException unless other is a Spring.
            Spring o = (Spring)other;
            this.ZDir = o.ZDir;
            this.Kx = o.Kx;
            this.Ky = o.Ky;
            this.Kz = o.Kz;
            this.Krx = o.Krx;
            this.Kry = o.Kry;
            this.Krz = o.Krz;
            this.IsDynamic = o.IsDynamic;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> dictionary = default(Dictionary<string, object>);
            if (!AnnotationInterpreter.PrepareIssuer(728))
            {
                dictionary = base.GetProperties(aModel);
                // A zero ZDir is left out because SetProperties restores default(Vector3D), the
                // same zero vector, for a missing key.
                if (this.ZDir.Length != 0)
                {
                    dictionary.Add(AnnotationInterpreter.HiddenString(1240), this.ZDir);
                }

                // E.g. with Kx equal to SPRS_TSTIFF no entry is written, and loading yields
                // SPRS_TSTIFF again.
                if (this.Kx != Model.SPRS_TSTIFF)
                {
                    dictionary.Add(AnnotationInterpreter.HiddenString(1244), this.Kx);
                }

                if (this.Ky != Model.SPRS_TSTIFF)
                {
                    dictionary.Add(AnnotationInterpreter.HiddenString(1248), this.Ky);
                }

                if (this.Kz != Model.SPRS_TSTIFF)
                {
                    dictionary.Add(AnnotationInterpreter.HiddenString(1252), this.Kz);
                }
            }

            // Rotational values are compared against SPRS_RSTIFF, matching the defaults
            // SetProperties uses.
            if (this.Krx != Model.SPRS_RSTIFF)
            {
                dictionary.Add(AnnotationInterpreter.HiddenString(1256), this.Krx);
            }

            if (this.Kry != Model.SPRS_RSTIFF)
            {
                dictionary.Add(AnnotationInterpreter.HiddenString(1260), this.Kry);
            }

            if (this.Krz != Model.SPRS_RSTIFF)
            {
                dictionary.Add(AnnotationInterpreter.HiddenString(1264), this.Krz);
            }

            if (this.IsDynamic)
            {
                // Written only when true; loading checks only that the key exists.
                dictionary.Add(AnnotationInterpreter.HiddenString(1268), this.IsDynamic);
            }

            return dictionary;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // When this check passes, the spring is left unchanged and base properties are not
            // read.
            if (AnnotationInterpreter.PrepareIssuer(732))
            {
                return;
            }

            base.SetProperties(aProperties, aModel, aVersion);
            object val;
            // Each value falls back to its default when its key is absent; a present value must be
            // a string for ZDir and a boxed double for a stiffness, or the cast throws.
            this.ZDir = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1240), out val) ? System.Windows.Media.Media3D.Vector3D.Parse((string)val) : default(Vector3D));
            this.Kx = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1244), out val) ? ((double)val) : Model.SPRS_TSTIFF);
            this.Ky = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1248), out val) ? ((double)val) : Model.SPRS_TSTIFF);
            this.Kz = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1252), out val) ? ((double)val) : Model.SPRS_TSTIFF);
            this.Krx = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1256), out val) ? ((double)val) : Model.SPRS_RSTIFF);
            this.Kry = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1260), out val) ? ((double)val) : Model.SPRS_RSTIFF);
            this.Krz = (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1264), out val) ? ((double)val) : Model.SPRS_RSTIFF);
            this.IsDynamic = aProperties.ContainsKey(AnnotationInterpreter.HiddenString(1268));
        }
    }
}
