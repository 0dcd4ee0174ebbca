/*
 * Wraps a mechanical solution obtained from a solver plugin and turns its flat result arrays into
 * lists of 3D vectors for nodes, restrained nodes and element ends. Load picks a solver by name
 * and replaces the held solution. Each result getter sizes a buffer from the analysis model's
 * counts, lets the solution fill it, and divides the values by the model's unit multipliers. Only
 * getMetal, getMaxStressRatio, Dispose and GetMechanicalSolution check for or tolerate a missing
 * solution. The other getters need a solution, set through the constructor or a successful Load
 * and not yet disposed.
 */
using Obdanix.Helper;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Wrappers;
    using Obdanix.Resolver;

    public class Solution
    {
        IObdanixApplication _application = null;
        IMechanicalSolution _solution = null;

        public Solution(IObdanixApplication application, IMechanicalSolution solution)
        {
            _application = application;
            _solution = solution;
        }

        public Boolean Load(string aSolverName, string aStudyDirectory, Model aDesignModel)
        {
            // Plugins are found by casting the application to IObdanixPluginRegistry, which throws
            // InvalidCastException if the application does not implement it. The first solver
            // whose name equals aSolverName decides the result, and later ones are not tried.
            foreach (IObdanixSolver solver in ((IObdanixPluginRegistry)this._application).EnumPluginSupportingInterface<IObdanixSolver>())
            {
                if (aSolverName == solver.GetSolverName())
                {
                    // The held solution is overwritten even when GetSolution returns null; Load
                    // then returns false and the result getters have no solution to read.
                    this._solution = solver.GetSolution(aDesignModel, aStudyDirectory);
                    return this._solution != null;
                }
            }
            return false;
        }

        public Model getMetal()
        {
            if (_solution == null) return null;
            return _solution.GetAnalysisModel();
        }

        public List<(Vector3D, Vector3D)> getDisplacements(int caseNumber)
        {
            int nOfNodes = _solution.GetAnalysisModel().Nodes.Count;
            // Six values per node, translations at 6n to 6n+2 and rotations at 6n+3 to 6n+5, so
            // node 2 uses indices 12 to 17.
            double[] displacements = new double[nOfNodes * 6];

            _solution.GetDisplacements(caseNumber, -1, ref displacements);

            double unit = _solution.GetAnalysisModel().Units.GetUnitMultiplier(UNIT.RDisplacement);

            List<(Vector3D, Vector3D)> dispRotns = new List<(Vector3D, Vector3D)>();

            for (int nodeNo = 0; nodeNo < nOfNodes; nodeNo++)
            {
                Vector3D disp = new Vector3D(displacements[nodeNo * 6] / unit, displacements[nodeNo * 6 + 1] / unit, displacements[nodeNo * 6 + 2] / unit);
                // Rotations are kept as returned; only the translations are divided by the
                // displacement unit multiplier.
                Vector3D rotn = new Vector3D(displacements[nodeNo * 6 + 3], displacements[nodeNo * 6 + 4], displacements[nodeNo * 6 + 5]);

                dispRotns.Add((disp, rotn));
            }

            return dispRotns;
        }

        /// <summary>
        /// Three values per node; like displacements, accelerations are divided by their unit
        /// multiplier.
        /// </summary>
        public List<Vector3D> getAccelerations(int caseNumber)
        {
            int nOfNodes = _solution.GetAnalysisModel().Nodes.Count;
            double[] accelerations = new double[nOfNodes * 3];

            _solution.GetAccelerations(caseNumber, -1, ref accelerations);

            double unit = _solution.GetAnalysisModel().Units.GetUnitMultiplier(UNIT.RAcceleration);

            List<Vector3D> accnsList = new List<Vector3D>();

            for (int nodeNo = 0; nodeNo < nOfNodes; nodeNo++)
            {
                Vector3D accn = new Vector3D(accelerations[nodeNo * 3] / unit, accelerations[nodeNo * 3 + 1] / unit, accelerations[nodeNo * 3 + 2] / unit);

                accnsList.Add(accn);
            }

            return accnsList;
        }

        public List<(Vector3D, Vector3D)> getReactions(int caseNumber)
        {
            // Sized by the restrained-node count, not all nodes, so the result has one force and
            // moment pair per restrained node, in the order the solution writes them; forces and
            // moments use separate multipliers.
            int nOfReactions = _solution.GetAnalysisModel().RestrainedNodes.Count;
            double[] reactions = new double[nOfReactions * 6];

            _solution.GetReactions(caseNumber, -1, ref reactions);

            double forceUnit = _solution.GetAnalysisModel().Units.GetUnitMultiplier(UNIT.RForce);
            double momentUnit = _solution.GetAnalysisModel().Units.GetUnitMultiplier(UNIT.RMoment);

            List<ValueTuple<Vector3D, Vector3D>> forMomList = new List<ValueTuple<Vector3D, Vector3D>>();

            for (int node = 0; node < nOfReactions; node++)
            {
                Vector3D force = new Vector3D(reactions[node * 6] / forceUnit, reactions[node * 6 + 1] / forceUnit, reactions[node * 6 + 2] / forceUnit);

                Vector3D moment = new Vector3D(reactions[node * 6 + 3] / momentUnit, reactions[node * 6 + 4] / momentUnit, reactions[node * 6 + 5] / momentUnit);

                forMomList.Add((force, moment));
            }

            return forMomList;
        }

        public List<(Vector3D, Vector3D)> getForces(int caseNumber)
        {
            int nOfElements = _solution.GetAnalysisModel().Elements.Count;
            // Twelve values per element, six for each of its two ends, so the result holds two
            // entries per element: element 3 reads offsets 36 and 42 and fills list entries 6 and
            // 7.
            double[] reactions = new double[nOfElements * 12];

            _solution.GetForces(caseNumber, -1, ref reactions);

            double forceUnit = _solution.GetAnalysisModel().Units.GetUnitMultiplier(UNIT.RForce);
            double momentUnit = _solution.GetAnalysisModel().Units.GetUnitMultiplier(UNIT.RMoment);

            List<ValueTuple<Vector3D, Vector3D>> forMomList = new List<ValueTuple<Vector3D, Vector3D>>();

            int offset = 0;

            for (int node = 0; node < nOfElements; node++)
            {
                for (int nodeApr = 0; nodeApr < 2; nodeApr++)
                {
                    Vector3D force = new Vector3D(reactions[offset] / forceUnit, reactions[offset + 1] / forceUnit, reactions[offset + 2] / forceUnit);

                    Vector3D moment = new Vector3D(reactions[offset + 3] / momentUnit, reactions[offset + 4] / momentUnit, reactions[offset + 5] / momentUnit);

                    // offset advances by 6 per end and is never reset, so it walks the buffer in
                    // order across all elements.
                    offset = offset + 6;

                    forMomList.Add((force, moment));
                }
            }

            return forMomList;
        }

        public List<(Vector3D, Vector3D)> getModeShape(int mode)
        {
            int nOfNodes = _solution.GetAnalysisModel().Nodes.Count;
            double[] dispRotns = new double[nOfNodes * 6];

            // Mode shape values are returned without dividing by any unit multiplier, unlike the
            // other result getters.
            _solution.GetModeShape(mode, ref dispRotns);

            List<(Vector3D, Vector3D)> dispRotns1 = new List<(Vector3D, Vector3D)>();

            for (int node = 0; node < nOfNodes; node++)
            {
                Vector3D rotn = new Vector3D(dispRotns[node * 6 + 3], dispRotns[node * 6 + 4], dispRotns[node * 6 + 5]);

                // Each entry is (translation, rotation), the same tuple order as getDisplacements,
                // although the rotation is built first.
                Vector3D disp = new Vector3D(dispRotns[node * 6], dispRotns[node * 6 + 1], dispRotns[node * 6 + 2]);

                dispRotns1.Add((disp, rotn));
            }

            return dispRotns1;
        }

        public List<String> getStressIDList(int caseNumber)
        {
            return _solution.GetStressIDList(caseNumber);
        }

        public List<Double> getStresses(int caseNumber, int stressIndex)
        {
            List<Double> stressList = new List<double>();
            List<String> stressIDList = _solution.GetStressIDList(caseNumber);
            // With no stress IDs for the case, GetStresses is not called and an empty list is
            // returned.
            if (stressIDList.Count == 0)
            {
                return stressList;
            }

            int nOfElements = _solution.GetAnalysisModel().Elements.Count;
            // Two values per element, so three elements give six stresses in the returned list.
            double[] stresses = new double[nOfElements * 2];

            _solution.GetStresses(caseNumber, -1, stressIndex, ref stresses);

            List<UNIT> stressUnitList = _solution.GetStressUnitList(caseNumber);
            int nOfStressIDs = stressIDList.Count;
            double[] unitList = new double[nOfStressIDs];
            // A multiplier is computed for every stress ID, but only the one at stressIndex is
            // applied; stressIndex must lie within the ID list or the lookup throws.
            for (int stressID = 0; stressID < nOfStressIDs; stressID++)
            {
                unitList[stressID] = _solution.GetAnalysisModel().Units.GetUnitMultiplier(stressUnitList[stressID]);
            }

            double unit = unitList[stressIndex];

            for (int i = 0; i < nOfElements * 2; i++)
            {
                stressList.Add(stresses[i] / unit);
            }

            return stressList;
        }

        public double getMaxStressRatio(Boolean includeTermal = false)
        {
            try
            {
                // Any exception from the solution, including one from a missing solution, is
                // swallowed and reported as a ratio of 0.
                return _solution.GetMaxStressRatio(includeTermal);
            }
            catch { return 0; }
        }

        public void Dispose()
        {
            if (this._solution != null)
            {
                this._solution.Dispose();
            }
            // Clearing the field makes getMetal return null afterwards and lets a repeated call
            // skip Dispose.
            this._solution = null;
        }

        public IMechanicalSolution GetMechanicalSolution()
        {
            return _solution;
        }
    }
}
