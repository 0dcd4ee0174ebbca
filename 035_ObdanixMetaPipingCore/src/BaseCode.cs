using Obdanix.Controls;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// This is the base of all new or modified piping codes.
  /// To create a new code for MetaPiping3 apart from the existing codes, a user would extend this abstract base class.
  /// </summary>
  public abstract class BaseCode
  {
    /// <summary>
    /// The letter code abbreviation
    /// </summary>
    public char Code;

    /// <summary>
    /// Current edition of the code that is assigned.
    /// </summary>
    public int Edition;

    /// <summary>
    /// Flag to see before loading an instance of a specific piping code to see if we have an implementation before missing files cause an exception
    /// </summary>
    public bool IsImplemented;

    /// <summary>
    /// Name of the code
    /// </summary>
    public String Name;

    /// <summary>
    /// Release date of the code
    /// </summary>
    public String ReleaseDate;

    /// <summary>
    /// The Target of the code, either Stress, Elimination (non stress), or a combination.
    /// </summary>
    protected BaseCode()
    {
      Warnings = new List<String>();
    }

    public abstract CodeTarget Target { get; }

    /// <summary>
    /// Get warnings
    /// </summary>
    public List<String> Warnings { get; set; }

    /// <summary>
    /// Get output from piping code calc process
    /// </summary>
    public TextReport Output { get; set; }

  }
}
