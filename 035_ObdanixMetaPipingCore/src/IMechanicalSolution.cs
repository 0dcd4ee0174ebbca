/*
 * Declares the contract for reading a solved piping model: the design and analysis models, load
 * cases, frequencies, and per-case results. Results are addressed by case number and loadset, or
 * by mode for mode shapes, and are written into caller-supplied arrays. The interface extends
 * IDisposable, so callers dispose the solution when done.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Provide model and analysis data
    /// </summary>
    public interface IMechanicalSolution : System.IDisposable
    {
        Model GetDesignModel();

        Model GetAnalysisModel();

        List<LoadCase> GetLoadCases();

        List<double> GetFrequencies();

        int GetNumberOfLoadsets(int caseNumber, ResultType type);

        List<double> GetTimeSteps(int caseNumber, ResultType type);

        /// <summary>
        /// Because the array is passed by ref, an implementation may fill the caller's buffer or
        /// assign a new array, so read the variable after the call.
        /// </summary>
        void GetDisplacements(int caseNumber, int loadset, ref double[] displacements);

        void GetAccelerations(int caseNumber, int loadset, ref double[] accelerations);

        void GetReactions(int caseNumber, int loadset, ref double[] reactions);

        void GetForces(int caseNumber, int loadset, ref double[] forces);

        void GetRestraintForces(int caseNumber, int loadset, ref double[] forces);

        void GetModeShape(int mode, ref double[] modeShape);

        void GetStresses(int caseNumber, int loadset, int stressIndex, ref double[] stresses);

        void GetAllStresses(int caseNumber, int loadset, ref double[] stresses);

        /// <summary>
        /// Callers that omit the argument get the ratio with includeTermal false.
        /// </summary>
        double GetMaxStressRatio(bool includeTermal = false);

        List<string> GetStressIDList(int caseNumber);

        List<UNIT> GetStressUnitList(int caseNumber);
    }
}
