using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// All the pertinent editions of a specific piping code.
  /// </summary>
  public class CodeEditionsDef
  {
    /// <summary>
    /// The code letter abbreviation
    /// </summary>
    public char Code;

    /// <summary>
    /// Name of the code
    /// </summary>
    public string Name;

    /// <summary>
    /// Dynamic list of available editions of that code
    /// </summary>
    public Dictionary<int, String> Editions;

  }
}
