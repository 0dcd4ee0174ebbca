/*
 * Describes a named group of FEM element indices together with visibility and enable flags, a
 * string data map and three string lists for subgroups. The constructor fills every field, so none
 * is null afterwards, though all stay public and writable.
 */
namespace Obdanix.FEA
{
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;

    public class FEAGroup
    {
        public string type;

        //! Group name
        public string name;

        //! FEM element index
        public List<int> elements;

        //! visible
        public bool visible;

        //! enabled
        public bool enable;

        //! datalist
        public Dictionary<string, string> datas;

        //! GroupVisible
        public bool groupvisible;

        //! subGroup의 index list
        public List<string> subGroups;
        public List<string> subGroupsIntersection;
        public List<string> subGroupsColor;

        /// <summary>
        /// Copies aDataList and aElementList into new collections, so later edits to the caller's
        /// dictionary or array do not reach the group; a null aDataList throws from the Dictionary
        /// copy constructor. All three flags start true and the subgroup lists start empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FEAGroup(string type, string name, Dictionary<string, string> aDataList, params int[] aElementList)
        {
            this.type = type;
            this.name = name;
            this.datas = new Dictionary<string, string>(aDataList);
            this.elements = new List<int>(aElementList);
            this.visible = true;
            this.enable = true;
            this.groupvisible = true;
            this.subGroups = new List<string>();
            this.subGroupsIntersection = new List<string>();
            this.subGroupsColor = new List<string>();
        }
    }
}
