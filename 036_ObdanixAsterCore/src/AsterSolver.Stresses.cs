/*
 * Reads per-case result fields for element stresses, anchor values on restrained nodes and joint
 * values, naming each field "OBDANIX", the case number and a suffix. The public getters go through
 * ReadField or ReadComponentNames; GetStresses does the same work inline and then keeps a single
 * point per element end. ReadField checks the step count, optionally checks the entity count
 * through CheckField, and then hands the caller's array to WriteToken. Whether a read goes ahead,
 * repeats or stops early depends on Messages.AccountCandidateMessage.WritePrototype and on the
 * RateConnection and RegisterConnection results at each step.
 */
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region IMPLEMENTATION

        /// <summary>
        /// Produces one value per element end, taken from point stressIndex of the case's REFERENCE
        /// field, so the output holds 2 * Elements.Count entries. The stresses array must be at
        /// least that long, or the copy loop throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetStresses(int caseNumber, int loadset, int stressIndex, ref double[] stresses)
        {
            // When this check fails the method returns and stresses is left unchanged.
            if (!Messages.AccountCandidateMessage.WritePrototype(m_Global))
                return;

            string sCaseNumber = caseNumber.ToString();
            // The field name is "OBDANIX", the case number, underscores padding the number to
            // four characters, then the suffix; case 7 gives "OBDANIX7___REFERENCE". A case
            // number of five or more digits makes the pad count negative and the string
            // constructor throws.
            string sFieldName = "OBDANIX" + sCaseNumber + new string('_', 4 - sCaseNumber.Length) + "REFERENCE";
            // Entity type 2 is paired with the element count here and in the element reads below,
            // while type 1 is paired with RestrainedNodes.
            int iType = 2;
            int iNumberOfEntity = 0;
            int iNumberOfPoint = 0;
            int iMeshType = 0;
            StringBuilder sName = null;
            double dTime = 0.0;
            int numStep = 0;
            // The first pass skips the step-count read when RateConnection is already true. The
            // loop repeats while RateConnection stays true after each pass and ends through the
            // break.
            bool skipStepCount = RateConnection();
            while (true)
            {
                if (!skipStepCount)
                {
                    numStep = 0;
                    dTime = 0.0;
                }
                // When the step read was skipped, numStep stays 0, so any positive loadset zeroes
                // the output. For example, loadset 1 with numStep 0 returns all zeros.
                if ((!skipStepCount && ReadFieldNumberOfSteps(_medFile, sFieldName, ref numStep) < 0) || loadset > numStep)
                {
                    for (int j = 0; j < stresses.Length; j++) stresses[j] = 0.0;
                    return;
                }

                // A 65-character buffer receives the name that VerifyToken reports.
                sName = new StringBuilder(65);
                if (!RegisterConnection())
                    return;
                iNumberOfEntity = 0;
                if (!RateConnection())
                    break;
                skipStepCount = false;
            }

            iNumberOfPoint = 0;
            iMeshType = 0;
            VerifyToken(_medFile, sFieldName, iType, ref iNumberOfEntity, ref iNumberOfPoint, ref iMeshType, sName);
            // The entity count must equal the element count and stressIndex must be below the
            // point count; otherwise only a message is shown and stresses keeps its old contents.
            if (iNumberOfEntity != _solvedModel.Elements.Count || stressIndex >= iNumberOfPoint)
            { MessageBox.Show("Invalid stress index."); return; }

            // Holds every point for both ends of every element. For example, 3 points and 10
            // elements gives 60 values.
            double[] stressesn = new double[iNumberOfPoint * 2 * _solvedModel.Elements.Count];
            // A loadset of zero or less selects the last step (numStep); a positive loadset
            // selects that step.
            WriteToken(_medFile, sFieldName, iType, "", loadset <= 0 ? numStep : loadset, ref dTime, stressesn);
            RateConnection();

            // The buffer runs element by element, then end 0 and end 1, then points. With 3 points
            // and stressIndex 1, element 0 yields indices 1 and 4, and element 1 yields indices 7
            // and 10.
            int valueIndex = 0;
            int stressCount = 0;
            for (int j = 0; j < _solvedModel.Elements.Count; j++)
            {
                for (int node = 0; node < 2; node++)
                {
                    for (int i = 0; i < iNumberOfPoint; i++)
                    {
                        if (i == stressIndex)
                        {
                            stresses[stressCount] = stressesn[valueIndex];
                            stressCount++;
                        }
                        valueIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the largest point-0 stress over the load cases. Cases with Equation '1' are
        /// always skipped, and cases with '7' are skipped unless includeThermal is set. Because the
        /// result starts at 0.0, it is never negative, and it is 0.0 when no case is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetMaxStressRatio(bool includeThermal = false)
        {
            double[] stresses = new double[_solvedModel.Elements.Count * 2];
            double maxStress = 0.0;
            RegisterConnection();
            RateConnection();
            foreach (var cas in GetLoadCases())
            {
                if (cas.Equation == '1')
                    continue;
                if (!includeThermal)
                {
                    if (cas.Equation == '7')
                        continue;
                    // When this holds, the buffer is not refreshed, so the maximum is taken again
                    // from the previous case's values, or from zeros before any read.
                    if (RateConnection())
                    {
                        maxStress = Math.Max(maxStress, stresses.Max());
                        continue;
                    }
                }
                // Loadset 0 reads the last step, and index 0 picks the first point at each element
                // end.
                GetStresses(cas.Number, 0, 0, ref stresses);
                maxStress = Math.Max(maxStress, stresses.Max());
            }

            return maxStress;
        }

        /// <summary>
        /// Reads every component of the REFERENCE field for all elements at the given loadset, with
        /// the element count as the expected entity count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllStresses(int caseNumber, int loadset, ref double[] stresses)
        {
            ReadField(caseNumber, loadset, "REFERENCE", 2, "", _solvedModel.Elements.Count, ref stresses);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAnchorStressIDList(int caseNumber)
        {
            return ReadComponentNames(caseNumber, Messages.AccountCandidateMessage.HiddenString(640));
        }

        /// <summary>
        /// The case number must exist in _loadCases and the calculation code must be a
        /// StructureCode; otherwise a null reference is dereferenced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<UNIT> GetAnchorStressUnitList(int caseNumber)
        {
            LoadCase loadCase = _loadCases.Find(x => x.Number == caseNumber);
            return (_solvedModel.CalculationCode as StructureCode).GetAnchorStressUnitList(loadCase.Equation, loadCase.CheckFasteners);

        }

        /// <summary>
        /// Uses entity type 1 and expects one entry per restrained node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAnchorStresses(int caseNumber, int loadset, ref double[] stresses)
        {
            ReadField(caseNumber, loadset, Messages.AccountCandidateMessage.HiddenString(640), 1, "", _solvedModel.RestrainedNodes.Count, ref stresses);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetJointStressIDList(int caseNumber)
        {
            return ReadComponentNames(caseNumber, Messages.AccountCandidateMessage.HiddenString(644));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<UNIT> GetJointStressUnitList(int caseNumber)
        {
            LoadCase loadCase = _loadCases.Find(x => x.Number == caseNumber);
            return (_solvedModel.CalculationCode as StructureCode).GetJointStressUnitList(loadCase.Equation);
        }

        /// <summary>
        /// Uses entity type 2 and expects one entry per element, the same shape as GetAllStresses
        /// with a different suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetJointStresses(int caseNumber, int loadset, ref double[] stresses)
        {
            ReadField(caseNumber, loadset, Messages.AccountCandidateMessage.HiddenString(644), 2, "", _solvedModel.Elements.Count, ref stresses);
        }

        #region HELPERS

        /// <summary>
        /// Fills values from the case field named by suffix. A loadset above the stored step count,
        /// or a failed step read, zeroes the array. An expectedCount of 0 skips the entity-count
        /// check except on a check-only pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadField(int caseNumber, int loadset, string suffix, int entityType, string profile, int expectedCount, ref double[] values)
        {
            string sFieldName = null;
            double dRealValue = 0.0;
            int numStep = 0;
            bool checkOnly = !RegisterConnection();
            if (!checkOnly)
            {
                // This check has the opposite sense to the other calls to WritePrototype: a true
                // result ends the read.
                if (Messages.AccountCandidateMessage.WritePrototype(68))
                    return;
                string sCaseNumber = caseNumber.ToString();
                sFieldName = "OBDANIX" + sCaseNumber + new string('_', 4 - sCaseNumber.Length) + suffix;
            }

            while (true)
            {
                if (!checkOnly)
                {
                    dRealValue = 0.0;
                    if (ReadFieldNumberOfSteps(_medFile, sFieldName, ref numStep) < 0 || loadset > numStep)
                    {
                        for (int i = 0; i < values.Length; i++)
                            values[i] = 0.0;
                        return;
                    }
                }

                // A false result from CheckField returns with values untouched.
                if ((checkOnly || expectedCount > 0) && !CheckField(sFieldName, entityType, expectedCount))
                    return;

                // A loadset of zero or less selects the last step that was read.
                WriteToken(_medFile, sFieldName, entityType, profile, loadset <= 0 ? numStep : loadset, ref dRealValue, values);
                // The loop ends only when RegisterConnection returns true. Otherwise it repeats
                // with the full step check.
                if (RegisterConnection())
                    return;
                checkOnly = false;
            }
        }

        /// <summary>
        /// Returns the component names of a case's field. Each name occupies a fixed slot of MedNameSize
        /// bytes, and trailing spaces are trimmed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> ReadComponentNames(int caseNumber, string suffix)
        {
            List<string> list = null;
            int numOfComponents = 0;
            byte[] sComponentNames = null;

            // When this gate is true, list stays null and numOfComponents stays 0, so the method
            // returns null rather than an empty list.
            if (!Messages.AccountCandidateMessage.WritePrototype(72))
            {
                string sCaseNumber = caseNumber.ToString();
                string sFieldName = "OBDANIX" + sCaseNumber + new string('_', 4 - sCaseNumber.Length) + suffix;
                list = new List<string>();
                numOfComponents = ReadFieldNumberOfComponents(_medFile, sFieldName);
                // A component count of zero or less returns an empty list without reading any
                // names.
                if (numOfComponents <= 0)
                    return list;

                // Allocates one fixed-size slot per component plus one extra byte. For example, 3
                // components occupy 3 * MedNameSize + 1 bytes.
                sComponentNames = new byte[numOfComponents * MedNameSize + 1];
                ReadFieldComponentNames(_medFile, sFieldName, numOfComponents, sComponentNames);
            }

            for (int i = 0; i < numOfComponents; i++)
            {
                byte[] name = new byte[MedNameSize];
                Array.Copy(sComponentNames, i * MedNameSize, name, 0, MedNameSize);
                list.Add(System.Text.Encoding.UTF8.GetString(name).TrimEnd());
            }

            return list;
        }

        /// <summary>
        /// Dispatches on fieldKind, with every value other than 0, 1 and 2 going to the default
        /// branch. Every branch reads the last step (loadset 0) with an expected count of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadCaseField(int fieldKind, int caseNumber, ref double[] values)
        {
            RateConnection();
            // When RegisterConnection is false, the case-1 field is read whatever fieldKind is.
            if (!RegisterConnection())
            {
                ReadField(caseNumber, 0, Messages.AccountCandidateMessage.HiddenString(624), 0, Messages.AccountCandidateMessage.HiddenString(648), 0, ref values);
                return;
            }

            if (!Messages.AccountCandidateMessage.WritePrototype(76))
                return;

            switch (fieldKind)
            {
                case 0: ReadField(caseNumber, 0, Messages.AccountCandidateMessage.HiddenString(616), 0, "", 0, ref values); break;
                case 1: ReadField(caseNumber, 0, Messages.AccountCandidateMessage.HiddenString(624), 0, Messages.AccountCandidateMessage.HiddenString(648), 0, ref values); break;
                case 2: ReadField(caseNumber, 0, Messages.AccountCandidateMessage.HiddenString(628), 2, "", 0, ref values); break;
                default: ReadField(caseNumber, 0, Messages.AccountCandidateMessage.HiddenString(632), 1, "", 0, ref values); break;

            }
        }

        /// <summary>
        /// Reads fixed-named fields that do not depend on the case number, at an explicit step and
        /// with no step-count or entity-count check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadGlobalField(int fieldKind, int step, ref double[] values)
        {
            double dRealValue = 0.0;
            // WritePrototype(80) is consulted only when RateConnection is false, and a false
            // result ends the call.
            if (RateConnection() == false)
            {
                if (!Messages.AccountCandidateMessage.WritePrototype(80))
                    return;
            }

            switch (fieldKind)
            {
                case 0: WriteToken(_medFile, Messages.AccountCandidateMessage.HiddenString(656), 0, "", step, ref dRealValue, values); break;
                case 1:
                    WriteToken(_medFile, Messages.AccountCandidateMessage.HiddenString(660), 0, Messages.AccountCandidateMessage.HiddenString(648), step, ref dRealValue, values);
                    RateConnection();
                    break;
                case 2: WriteToken(_medFile, Messages.AccountCandidateMessage.HiddenString(664), 2, "", step, ref dRealValue, values); break;
                default: WriteToken(_medFile, Messages.AccountCandidateMessage.HiddenString(668), 1, "", step, ref dRealValue, values); break;

            }
        }

        /// <summary>
        /// Returns true only when RateConnection is false and VerifyToken reports exactly
        /// expectedCount entities; the reported point count is not used. In every other case it
        /// shows a message and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckField(string fieldName, int entityType, int expectedCount)
        {
            StringBuilder sName = new StringBuilder(65);
            int iNumberOfEntity = 0, iNumberOfPoint = 0, iMeshType = 0;

            RegisterConnection();
            if (!RateConnection())
            {
                RegisterConnection();
                VerifyToken(_medFile, fieldName, entityType, ref iNumberOfEntity, ref iNumberOfPoint, ref iMeshType, sName);
                if (iNumberOfEntity == expectedCount)
                    return true;
            }

            MessageBox.Show("Field is missing.");
            return false;
        }
        #endregion
        #endregion
    }
}
