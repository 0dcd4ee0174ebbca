/*
 * Holds one named, coloured group of shell elements with its visibility and enable flags, a
 * string-to-string data map and three lists of sub-group names.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Obdanix.FEA
{
  public class ShellGroup
  {
    public int id;
    public string name;
    public Color color;
    public bool visible;
    public bool enable;
    public Dictionary<string, string> datas;
    public bool groupvisible;
    public List<string> subGroups;
    public List<string> subGroupsIntersection;
    public List<string> subGroupsColor;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ShellGroup(int aId,
      string aName,
      Color aColor,
      Dictionary<string, string> aDataList,
      bool aVisibility,
      bool aEnable,
      bool aGroupVisible,
      List<string> aSubGroups = null,
      List<string> aSubGroupsIntersection = null,
      List<string> aSubGroupsColor = null)
    {
      this.id = aId;
      this.name = aName;
      this.color = aColor;
      this.visible = aVisibility;
      this.datas = aDataList;
      this.enable = aEnable;
      this.groupvisible = aGroupVisible;
      // Each sub-group list is copied into a new list, so later edits to the caller's list don't
      // reach this group, and null becomes an empty list. The data dictionary, by contrast, is
      // stored by reference.
      this.subGroups = aSubGroups != null ? new List<string>(aSubGroups) : new List<string>();
      this.subGroupsIntersection = aSubGroupsIntersection != null ? new List<string>(aSubGroupsIntersection) : new List<string>();
      this.subGroupsColor = aSubGroupsColor != null ? new List<string>(aSubGroupsColor) : new List<string>();
    }
  }
}
