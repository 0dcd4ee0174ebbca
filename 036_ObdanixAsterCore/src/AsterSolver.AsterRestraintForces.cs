/*
 * Reads a result field from an open MED handle through two native calls and sums it into a flat
 * array with six slots per restraint. The first call reports counts and component names that size
 * the buffer the second call fills.
 */
using System;
using System.Text;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Runtime.InteropServices;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        [DllImport(@"Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int VerifyToken(IntPtr med, string fieldStr, int step, ref int count, ref int nbPoints, ref int nbCompo, StringBuilder compo);

        [DllImport(@"Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldValues", CallingConvention = CallingConvention.Cdecl)]
        private static extern int WriteToken(IntPtr med, string fieldStr, int step, string compo, int nbCompo, ref double dt, double[] vals);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetAsterRestraintForces(IntPtr handleAs, string fieldStr, int step, ref double dt, ref double[] forces)
        {
            int fieldId = 2;

            int nbDeclID = 0;
            int nbGP = 0;
            int nbCompo = 0;

            StringBuilder compo = new StringBuilder(65);
            VerifyToken(handleAs, fieldStr, fieldId, ref nbDeclID, ref nbGP, ref nbCompo, compo);
            // The buffer holds points times components times entries; a zero count leaves it
            // empty.
            double[] vals = new double[nbGP * nbCompo * nbDeclID];
            WriteToken(handleAs, fieldStr, fieldId, compo.ToString(), step, ref dt, vals);

            // Zeroing first lets entries that map to the same restraint add up without old values.
            for (int i = 0; i < forces.Length; ++i)
            {
                forces[i] = 0;
            }

            for (int il = 0; il < nbDeclID; il++)
            {
                // Example: "R3_x" becomes "3_x", then "3", filling forces[18] through forces[23];
                // Convert.ToInt32 throws on a non-numeric remainder.
                string grpName = _restraintForceGroupNames[il].Substring(1);

                int underscore = grpName.IndexOf('_');
                if (underscore > 0)
                    grpName = grpName.Substring(0, underscore);

                int grpIdx = Convert.ToInt32(grpName);
                // Only the first six values of each twelve-value block are summed.
                for (int ii = 0; ii < 6; ii++)
                    forces[grpIdx * 6 + ii] += vals[il * 12 + ii];
            }
        }
    }
}
