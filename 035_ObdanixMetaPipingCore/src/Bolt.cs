using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// Represents a bolt for a linear type fastener, uses metric or english units.
  /// </summary>
  public class Bolt
  {
    #region Properties
    /// <summary>
    /// Name of the bolt
    /// </summary>
    public string Name;

    /// <summary>
    /// In metric this is the bolt diameter in millimeters, in english it is bolt diameter in inches
    /// </summary>
    public double Diameter;

    /// <summary>
    /// In metric this is the thread pitch in millimeters, in english it is bolt threads per inch
    /// </summary>
    public double Pitch;

    /// <summary>
    /// Material currently assigned to the bolt
    /// </summary>
    public Material Material;

    /// <summary>
    /// Area of the bolt in the non threaded region in centimeters squared for metric, and inches squared for english
    /// </summary>
    public double ResistantArea;
    #endregion

    public Bolt()
    {
      Name = "";
    }

    public Bolt(string name, double diameter, double pitch, double resistantArea, Material material)
    {
      Name = name;
      Diameter = diameter;
      Pitch = pitch;
      ResistantArea = resistantArea;
      Material = material;
    }

    #region Other
    /// <summary>
    /// Get a dictionary of bolt properties
    /// </summary>
    /// <param name="aModel">Model</param>
    /// <returns></returns>
    public Dictionary<string, object> GetProperties(Model aModel)
    {
      // Only non-default values are stored, so a zero diameter, pitch or area, an empty name or no
      // material is left out and restored as the default by SetProperties.
      Dictionary<string, object> lProperties = new Dictionary<string, object>();

      if (Name != "")
        lProperties.Add("Name", Name);
      if (Diameter != 0.0)
        lProperties.Add("Diameter", Diameter);
      if (Pitch != 0)
        lProperties.Add("Pitch", Pitch);
      if (ResistantArea != 0.0)
        lProperties.Add("ResistantArea", ResistantArea);
      if (Material != null)
        lProperties.Add("Material", aModel.Materials.IndexOf(Material));

      return lProperties;
    }

    /// <summary>
    /// Populate properties of the bolt
    /// </summary>
    /// <param name="aProperties">Dictionary of properties</param>
    /// <param name="aModel">Model</param>
    /// <param name="aVersion">Version</param>
    public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
    {
      object lTmp;

      // Every field is reset, so keys absent from the dictionary clear values left from an earlier
      // load rather than keeping them.
      Name = aProperties.TryGetValue("Name", out lTmp) ? (string)lTmp : "";
      Diameter = aProperties.TryGetValue("Diameter", out lTmp) ? (double)lTmp : 0.0;
      Pitch = aProperties.TryGetValue("Pitch", out lTmp) ? (double)lTmp : 0.0;
      ResistantArea = aProperties.TryGetValue("ResistantArea", out lTmp) ? (double)lTmp : 0.0;

      this.Material = null;

      // An index outside the model's material list leaves the bolt with no material instead of
      // throwing.
      if (aProperties.TryGetValue("Material", out lTmp) &&
        (int)lTmp >= 0 && (int)lTmp < aModel.Materials.Count)
        Material = aModel.Materials[(int)lTmp];
    }
    #endregion
  }
}
