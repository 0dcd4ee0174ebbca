using System;
using System.CodeDom;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// Abstract class with methods to perform the computation of stresses according to the selected Piping Code.
  /// </summary>
  #region Other
  public abstract class CalculationCode : BaseCode
  {
    /// <summary>
    /// Model being processed
    /// </summary>
    protected Model model;

    /// <summary>
    /// Analysis results
    /// </summary>
    protected IMechanicalSolution solution;

    /// <summary>
    /// Input file name
    /// </summary>
    protected string inputFile;

    /// <summary>
    /// First element to process
    /// </summary>
    protected int firstElem;

    /// <summary>
    /// Last element to process
    /// </summary>
    protected int lastElem;

    /// <summary>
    /// Get list of Stress Equation IDs
    /// </summary>
    public abstract List<String> GetEquationIDList();

    /// <summary>
    /// Get list of Stress IDs
    /// </summary>
    /// <param name="equation">Stress Equation ID</param>
    public abstract List<String> GetStressIDList(char equation);

    /// <summary>
    /// Get list of Stress units of measure for a given equation
    /// </summary>
    public abstract List<UNIT> GetStressUnitList(char equation);

    /// <summary>
    /// Calculate stresses for the given load set
    /// </summary>
    /// <param name="lc">Load case</param>
    /// <param name="loadset">Load set</param>
    /// <param name="nbStresses">Number of stresses to fill</param>
    /// <param name="stresses">Array of computed stresses</param>
    /// <param name="maxRatio">Maximum stress ratio</param>
    /// <param name="maxElem">Element with maximum stress ratio</param>
    public abstract bool CalculateStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses,
      out double maxRatio, out Element maxElem);


    /// <summary>
    /// Initialize code calculation
    /// </summary>
    /// <param name="model">Model</param>
    /// <param name="solution">Analysis results</param>
    /// <param name="inputFile">Input file name</param>
    /// <param name="firstElem">First element to process</param>
    /// <param name="lastElem">Last element to process</param>
    public virtual void InitCalculation(Model model, IMechanicalSolution solution, string inputFile,
                      int firstElem = 0, int lastElem = -1)
    {
      // InitCalculation must run before CalculateStresses or the report writers, since they rely
      // on the fields set here.
      this.model = model;
      this.firstElem = firstElem;
      this.solution = solution;
      this.inputFile = inputFile;
      // A last element of -1 means through the final element, for example 120 elements give
      // lastElem 119; an empty model gives -1.
      this.lastElem = (lastElem != -1) ? lastElem : model.Elements.Count - 1;
    }

    /// <summary>
    /// Terminate code calculation
    /// </summary>
    public virtual void EndCalculation()
    {
      // Clearing these references lets the model and solution be collected once the run ends;
      // InitCalculation is needed again before another run.
      solution = null;
      inputFile = null;
      model = null;
    }

    /// <summary>
    /// Get number of stresses for a given equation
    /// </summary>
    /// <param name="equation">Stress Equation name</param>
    public int GetNbStresses(char equation)
    {
      return GetStressIDList(equation).Count;
    }

    /// <summary>
    /// Output table headers for a specific load set/case and code name
    /// </summary>
    /// <param name="lc">Load case</param>
    /// <param name="loadset">Load set</param>
    /// <param name="section">Code section to report</param>
    protected void WriteHeaders(LoadCase lc, int loadset, string section)
    {
      // Old titles are cleared first so each load case table starts with only its own headers.
      Output.RemoveTiles(0);
      Output.AddTitle(string.Format("{0} {1}", lc.Number, lc.Title));
      // A load set of zero or less adds no load set line.
      if (loadset > 0)
        Output.AddTitle(string.Format("Load case (solution) results - load set {0}", loadset));
      Output.AddTitle();
      Output.AddTitle(section);
      // The underline matches the section title length, so a 10-character section gets ten plus
      // signs.
      Output.AddTitle(new string('+', section.Length));
      Output.AddTitle();
    }

    /// <summary>
    /// Output element results described by its node tags
    /// </summary>
    /// <param name="elem">Element</param>
    /// <param name="end">0 for the first (start) end of the element, otherwise for the second (end)</param>
    protected void WriteElementDescription(Element elem, int end)
    {
      // The second end leaves the description column blank and shows only the end node, so both
      // rows of an element line up under one description.
      if (end != 0)
      {
        Output.AddCell(8);
        Output.AddCell(elem.Node2.Name, "D3");
      }
      else
      {
        Output.AddCell(elem.Description, "");
        Output.AddCell(elem.Node1.Name, "D3");
      }
    }

    /// <summary>
    /// Flush stresses computed for the element into the results table.
    /// </summary>
    /// <param name="elem">Element</param>
    /// <param name="end">0 for the first (start) end of the element, otherwise for the second (end)</param>
    /// <param name="stresses">Array of stresses already computed for all the elements</param>
    /// <param name="nbStresses">Number of stresses to write</param>
    /// <param name="sindex">Index to a given stress in the stress array</param>
    /// <param name="findex">Index to format for a given stress in the stress array</param>
    protected void FlushElementStresses(Element elem, int end, double[] stresses, int nbStresses, ref int sindex, ref int findex)
    {
      int i;

      // Written stresses are zeroed so the slots read as empty if visited again.
      for (i = sindex; i < sindex + nbStresses; i++)
        stresses[i] = 0.0;

      // Each call advances the stress index by the count written and the format index by a fixed
      // 6, so callers must keep their format table in steps of six per element end.
      sindex = sindex + nbStresses;
      findex = findex + 6;

      // The blank 18-character prefix on the second end lines up its node under the first end's
      // node, after an 8-character description and 10-character node.
      if (end != 0)
        Output.WriteLine("".PadRight(18) + elem.Node2.Name.PadRight(10));
      else
        Output.WriteLine((elem.Description).PadRight(8) + elem.Node1.Name.PadRight(10));
    }
  }

  #endregion
}
