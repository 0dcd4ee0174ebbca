/*
 * Edits an existing stiffness matrix element in place. The constructor builds a ShallowClone that
 * carries the new X and Z axes, stiffness, diameter and mass settings. Redo and Undo make the
 * identical SwapContents call on the live matrix and that clone, so Undo depends on a second swap
 * reversing the first. The live Matrix instance stays the same object, so references to it
 * elsewhere remain valid.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyMatrixCommand : BaseCommand
    {
        private Matrix matrix;
        private Matrix modifiedMatrix;

        public ModifyMatrixCommand(Model aConceptionModel, Matrix aMatrix, double aXX, double aXY, double aXZ, double aZX, double aZY, double aZZ,
                                   double aK11, double aK21, double aK22, double aK31, double aK32, double aK33, double aK41, double aK42, double aK43, double aK44, double aK51, double aK52, double aK53, double aK54, double aK55, double aK61, double aK62, double aK63, double aK64, double aK65, double aK66,
                                   double aDiameter, MassModel aMassModel, double aMass, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            matrix = aMatrix;
            modifiedMatrix = (Matrix)aMatrix.ShallowClone();
            modifiedMatrix.XDir = new Vector3D(aXX, aXY, aXZ);
            modifiedMatrix.ZDir = new Vector3D(aZX, aZY, aZZ);
            // The clone gets a new symmetric zero matrix instead of edits to the existing one, so
            // the original's Stiffness object is left as it was. Only the lower triangle is
            // filled, with aKij at zero-based [i-1, j-1]; for example, aK64 goes to [5, 3].
            modifiedMatrix.Stiffness = new SquareMatrix(6, MatrixType.Symmetric, 0);
            modifiedMatrix.Stiffness[0, 0] = aK11;
            modifiedMatrix.Stiffness[1, 0] = aK21;
            modifiedMatrix.Stiffness[1, 1] = aK22;
            modifiedMatrix.Stiffness[2, 0] = aK31;
            modifiedMatrix.Stiffness[2, 1] = aK32;
            modifiedMatrix.Stiffness[2, 2] = aK33;
            modifiedMatrix.Stiffness[3, 0] = aK41;
            modifiedMatrix.Stiffness[3, 1] = aK42;
            modifiedMatrix.Stiffness[3, 2] = aK43;
            modifiedMatrix.Stiffness[3, 3] = aK44;
            modifiedMatrix.Stiffness[4, 0] = aK51;
            modifiedMatrix.Stiffness[4, 1] = aK52;
            modifiedMatrix.Stiffness[4, 2] = aK53;
            modifiedMatrix.Stiffness[4, 3] = aK54;
            modifiedMatrix.Stiffness[4, 4] = aK55;
            modifiedMatrix.Stiffness[5, 0] = aK61;
            modifiedMatrix.Stiffness[5, 1] = aK62;
            modifiedMatrix.Stiffness[5, 2] = aK63;
            modifiedMatrix.Stiffness[5, 3] = aK64;
            modifiedMatrix.Stiffness[5, 4] = aK65;
            modifiedMatrix.Stiffness[5, 5] = aK66;
            modifiedMatrix.Diameter = aDiameter;
            modifiedMatrix.MassModel = aMassModel;
            modifiedMatrix.Mass = aMass;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.SwapContents<Matrix>(matrix, modifiedMatrix);
        }

        public override void Undo()
        {
            // Undo swaps back before base.Undo, mirroring Redo's order.
            ModelHelper.SwapContents<Matrix>(matrix, modifiedMatrix);
            base.Undo();
        }
    }

}
