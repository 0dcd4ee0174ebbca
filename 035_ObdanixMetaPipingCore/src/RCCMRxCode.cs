/*
 * Sets up a piping code whose SIF list gains twelve named factors, and holds arrays and a per-case
 * dictionary that DisposeSIFs releases. The constructor passes its arguments unchanged to
 * PipingCode, then appends the names after anything the base constructor already put in SIFList.
 * DisposeSIFs drops every array and dictionary reference, so these fields must be filled again
 * before any later use.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core;

public partial class RCCMRxCode : PipingCode
{
    public RCCMRxCode(char code, int edition, bool pressureStiffening, TeeModeling branchModeling)
        : base(code, edition, pressureStiffening, branchModeling)
    {
        // The SIF slots, in the order CalculateSIFs fills them: the Class 1 indices, then the
        // pressure factor and the three moment factors of the secondary checks (slots 8 to 11).
        SIFList.AddRange(new[] { "B1", "C1", "K1", "B2", "C2", "K2", "C3", "K3", "Bs", "i1", "i2", "i3" });
    }

    private const int SpecificationIndex0 = 0;
    private const int SpecificationIndex1 = 1;
    private const int SpecificationIndex2 = 2;
    private const int SpecificationIndex3 = 3;
    private const int SpecificationIndex4 = 4;
    private const int SpecificationIndex5 = 5;
    private const int SpecificationIndex6 = 6;
    private const int SpecificationIndex7 = 7;
    private const int SpecificationIndex8 = 8;
    private const int SpecificationIndex9 = 9;
    private const int SpecificationIndex10 = 10;
    private const int SpecificationIndex11 = 11;
    private const int SpecificationIndex12 = 12;
    private const int SpecificationIndex13 = 13;
    private const int SpecificationIndex14 = 14;
    private const int SpecificationIndex15 = 15;

    /// <summary>
    /// Static, so one copy is shared by every RCCMRxCode instance; DisposeSIFs does not touch these
    /// tables.
    /// </summary>
    private static int[] SpecificationTable1;
    private static int[] SpecificationTable2;
    private static int[] SpecificationTable3;
    private static int[] SpecificationTable4;

    protected double[,] Dot;
    protected double[,] Dotm;

    protected double[,] A;
    protected double[,] PmA;
    protected double[,,] PmpbA;
    protected double[] TmA;
    /// <summary>
    /// NegligibleCreep and DurationA are value fields, so DisposeSIFs cannot null them and they
    /// keep their last values.
    /// </summary>
    public bool NegligibleCreep;
    protected double DurationA;
    protected double[,,] PmphipbA;
    protected double[,] UACPm;
    protected double[,] WACDPm;
    protected double[,,] DeltaUA;
    protected double[,,] UACPmphipb;
    protected double[,,] WACDPmphipb;

    protected Dictionary<StaticCase, double> RrMaxA;

    /// <summary>
    /// Each reference is only set to null, leaving the arrays to the garbage collector. Reading any
    /// of these fields afterwards, before it is reassigned, gives null.
    /// </summary>
    protected override void DisposeSIFs()
    {
        SIFs = null;
        Z = null;
        Dot = null;
        Dotm = null;
        A = null;
        PmA = null;
        PmpbA = null;
        TmA = null;
        PmphipbA = null;
        DeltaUA = null;
        UACPm = null;
        UACPmphipb = null;
        WACDPm = null;
        WACDPmphipb = null;
        RrMaxA = null;
    }
}
