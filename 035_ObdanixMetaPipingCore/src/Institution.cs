using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public interface IIndexed
    {
        int Index { get; set; }
    }
    /// <summary>
    /// ShallowCopy copies other's fields into this instance. The two Clone methods return new
    /// objects.
    /// </summary>
    public interface IDuplicatable
    {
        void ShallowCopy(object other);
        object ShallowClone();
        object DeepClone();
    }
    public interface IEquivalent
    {
        bool IsEquivalent(object other);
    }
    /// <summary>
    /// NbSubElements and IntermediaryNodes describe the internal subdivision of an element. Offset
    /// gives a node's displacement vector.
    /// </summary>
    public interface ICompoundElement
    {
        int NbSubElements { get; }
        List<Node> IntermediaryNodes { get; }
        Vector3D Offset(Node node);
    }
    public interface IAnchorSolution
    {
        /// <summary>
        /// Results are written into the caller's array, which the method may replace. The ID and
        /// unit lists for the same caseNumber describe those array entries in order.
        /// </summary>
        void GetAnchorStresses(int caseNumber, int loadset, ref double[] stresses);
        List<string> GetAnchorStressIDList(int caseNumber);
        List<UNIT> GetAnchorStressUnitList(int caseNumber);
    }
    public interface IJointSolution
    {
        void GetJointStresses(int caseNumber, int loadset, ref double[] stresses);
        List<string> GetJointStressIDList(int caseNumber);
        List<UNIT> GetJointStressUnitList(int caseNumber);
    }
}
