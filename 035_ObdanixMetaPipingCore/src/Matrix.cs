/*
 * Models a two-node element whose local stiffness is a stored 6x6 matrix rather than one derived
 * from section or material. Its local axes are built from the stored ZDir together with the
 * inherited XDir. GetProperties writes the lower triangle of Stiffness as numbered entries, and
 * SetProperties rebuilds a new 6x6 Symmetric matrix from the same keys, so both must keep one key
 * format with 1-based indices.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Obdanix.Resolver;
namespace Obdanix.MetaPiping.Core
{
    public class Matrix : Element, IDuplicatable
    {
        private Vector3D _zDir;
        private SquareMatrix _stiffness;

        public Vector3D ZDir
        {
            get
            {
                return this._zDir;
            }
            set
            {
                _zDir = value;
            }
        }

        public SquareMatrix Stiffness
        {
            get
            {
                return this._stiffness;
            }
            set
            {
                _stiffness = value;
            }
        }

        public override string Description
        {
            get
            {
                return AnnotationInterpreter.HiddenString(1272);
            }
        }

        public override string Properties
        {
            get
            {
                return string.Format(AnnotationInterpreter.HiddenString(1004), Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + AnnotationInterpreter.HiddenString(1008) +
                    string.Format(AnnotationInterpreter.HiddenString(1012), Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + AnnotationInterpreter.HiddenString(1008) +
                    string.Format(AnnotationInterpreter.HiddenString(1016), this.DL.Length);
            }
        }
        public override void GetLocalAxes(int end, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            // y is ZDir crossed with XDir, and x is y crossed with z, giving unit axes at right
            // angles; e.g. ZDir (0,0,1) and XDir (1,0,0) give y (0,1,0), z (0,0,1), x (1,0,0).
            // ZDir must not be parallel to XDir, since their cross product is then zero.
            y = Vector3D.CrossProduct(this.ZDir, this.XDir);
            y.Normalize();
            z = ZDir;
            z.Normalize();
            x = Vector3D.CrossProduct(y, z);
        }

        public override SquareMatrix GetLocalStiffnessMatrix(OperatingCondition oper = null, double duration = 0, PipingCode code = null)
        {
            // The stored matrix is returned as is, whatever operating condition, duration or code
            // is passed.
            return this.Stiffness;
        }

        public Matrix()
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
            Matrix o = (Matrix)other;
            this.ZDir = o.ZDir;
            this.Stiffness = o.Stiffness;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> dictionary = null;
            if (!AnnotationInterpreter.PrepareIssuer(736))
            {
                dictionary = base.GetProperties(aModel);
                dictionary.Add(AnnotationInterpreter.HiddenString(1240), ZDir);
            }

            // Row i with columns j up to i covers the lower triangle only: 1+2+...+6 = 21 entries,
            // keyed with i+1 and j+1, so row index 2, column index 1 is saved under 3 and 2.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j <= i; j++)
                {
                    dictionary.Add(string.Format(AnnotationInterpreter.HiddenString(1276), i + 1, j + 1), Stiffness[i, j]);
                }
            }

            return dictionary;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            if (AnnotationInterpreter.PrepareIssuer(740))
            {
                base.SetProperties(aProperties, aModel, aVersion);
                // ZDir must be stored as a string in a form Vector3D.Parse accepts.
                this.ZDir = System.Windows.Media.Media3D.Vector3D.Parse((string)aProperties[AnnotationInterpreter.HiddenString(1240)]);
                this.Stiffness = new SquareMatrix(6, MatrixType.Symmetric, 0);
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        // Each of the 21 keys must be present and hold a boxed double; a missing
                        // key throws KeyNotFoundException, and another numeric type fails the
                        // unboxing cast.
                        this.Stiffness[i, j] = (double)aProperties[string.Format(AnnotationInterpreter.HiddenString(1276), i + 1, j + 1)];
                    }
                }
            }
        }
    }
}
