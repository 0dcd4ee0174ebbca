/*
 * Builds one six-by-six stiffness matrix element in the constructor, adds it to the model on Redo
 * and removes it on Undo. ElementCommandHelper.SetUpElement does the shared element setup. The
 * constructor then adds the local Z axis, the stiffness values, the diameter and the mass
 * settings. Every Redo and Undo reuses the same Matrix instance.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class AddMatrixCommand : BaseCommand
    {
        public Matrix matrix;
        private int index;

        /// <summary>
        /// A stiffness matrix element from aNode1 to aNode2 (a new node when null), with local X and Z
        /// axes; the 21 stiffnesses are the lower triangle, row by row ([1,1], [2,1], [2,2], [3,1]...).
        /// </summary>
        public AddMatrixCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ,
                                double aXX, double aXY, double aXZ, double aZX, double aZY, double aZZ,
                                double aK11, double aK21, double aK22, double aK31, double aK32, double aK33, double aK41, double aK42, double aK43, double aK44, double aK51, double aK52, double aK53, double aK54, double aK55, double aK61, double aK62, double aK63, double aK64, double aK65, double aK66,
                                double aDiameter, MassModel aMassModel, double aMass, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            matrix = new Matrix();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, matrix, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            // SetUpElement takes only the X direction, so the Z axis is set here afterwards.
            matrix.ZDir = new Vector3D(aZX, aZY, aZZ);
            // Starts as a fresh symmetric matrix of zeros, and only the 21 entries on and below
            // the diagonal are written. Each aKij goes to zero-based [i-1, j-1], so aK53 lands in
            // Stiffness[4, 2].
            matrix.Stiffness = new SquareMatrix(6, MatrixType.Symmetric, 0);
            matrix.Stiffness[0, 0] = aK11;
            matrix.Stiffness[1, 0] = aK21;
            matrix.Stiffness[1, 1] = aK22;
            matrix.Stiffness[2, 0] = aK31;
            matrix.Stiffness[2, 1] = aK32;
            matrix.Stiffness[2, 2] = aK33;
            matrix.Stiffness[3, 0] = aK41;
            matrix.Stiffness[3, 1] = aK42;
            matrix.Stiffness[3, 2] = aK43;
            matrix.Stiffness[3, 3] = aK44;
            matrix.Stiffness[4, 0] = aK51;
            matrix.Stiffness[4, 1] = aK52;
            matrix.Stiffness[4, 2] = aK53;
            matrix.Stiffness[4, 3] = aK54;
            matrix.Stiffness[4, 4] = aK55;
            matrix.Stiffness[5, 0] = aK61;
            matrix.Stiffness[5, 1] = aK62;
            matrix.Stiffness[5, 2] = aK63;
            matrix.Stiffness[5, 3] = aK64;
            matrix.Stiffness[5, 4] = aK65;
            matrix.Stiffness[5, 5] = aK66;
            matrix.Diameter = aDiameter;
            matrix.MassModel = aMassModel;
            matrix.Mass = aMass;
            // Stays -1 unless InsertMatrixCommand supplies the position found by
            // PrepareElementInsertion.
            index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, matrix, index);
        }

        public override void Undo()
        {
            // Undo reverses Redo's order: the element is removed before base.Undo runs.
            ModelHelper.RemoveElementFromModel(conceptionModel, matrix, index);
            base.Undo();
        }
    }

}
