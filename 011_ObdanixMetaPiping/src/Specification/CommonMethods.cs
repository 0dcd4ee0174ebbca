/*
 * Converts between stored piping-specification values and the items of WPF combo boxes.
 * OnInitComboBox fills a combo chosen by item name and selects the entry that matches a stored
 * value. The other methods translate in both directions between stored codes or enum values and
 * combo indexes or display text. The code combo and CharCodeToComboboxIndex both put '*' first and
 * then PipingCode.Defs in order, and the edition combo reads Defs at the code combo index minus
 * one, so all three rely on that order. The material-type index table, its reverse and
 * MaterialTypeToString follow the order of the material combo items.
 */
using System;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;
using Obdanix.Lists;

namespace Obdanix.MetaPiping.Specification
{
    public static class CommonMethods
    {
        /// <summary>
        /// On initialization combo box.
        /// </summary>
        /// <param name="selectedIndex">Selected index.</param>
        /// <param name="combo">Combo.</param>
        /// <param name="aItemName">Name of Item</param>
        /// <param name="aColumnIndex">Column index</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnInitComboBox(object selectedIndex, ComboBox combo, string aItemName, int aColumnIndex)
        {
            // Clearing first means a repeated call rebuilds the list rather than appending to the
            // previous items.
            combo.Items.Clear();
            if (aItemName == MethodDispatcher.HiddenString(68))
            {
                combo.Items.Add(MethodDispatcher.HiddenString(420));
                combo.Items.Add(MethodDispatcher.HiddenString(416));
                // selectedIndex must be a boxed int here, because the cast throws
                // InvalidCastException for any other boxed type.
                combo.SelectedIndex = (int)selectedIndex;
            }
            else if (aItemName == MethodDispatcher.HiddenString(1312))
            {
                // The first entry carries '*' as its tag, the same first slot that
                // CharCodeToComboboxIndex uses, so indexes from that method line up with this
                // list.
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1780), Tag = '*' });
                foreach (var def in PipingCode.Defs)
                {
                    combo.Items.Add(new ComboBoxItem() { Content = def.Name, Tag = def.Code });
                }
                // Selecting index 0 first makes the leading entry the fallback when no tag equals
                // selectedIndex.
                combo.SelectedIndex = 0;
                foreach (ComboBoxItem item in combo.Items)
                {
                    // Both the tag and selectedIndex are unboxed as char, so in this branch
                    // selectedIndex must be a boxed char code, not the int index that other
                    // branches expect.
                    if ((char)item.Tag == (char)selectedIndex)
                    {
                        combo.SelectedItem = item;
                        break;
                    }
                }
            }
            else if (aItemName == MethodDispatcher.HiddenString(1316))
            {
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1780), Tag = 0 });
                // aColumnIndex is read as a position in the code combo, where 0 is the '*' entry.
                // So 0 adds no editions, and 2, for example, lists the editions of
                // PipingCode.Defs[1].
                if (aColumnIndex > 0)
                {
                    foreach (var edition in PipingCode.Defs[aColumnIndex - 1].Editions)
                    {
                        combo.Items.Add(new ComboBoxItem() { Content = edition.Value, Tag = edition.Key });
                    }
                }
                combo.SelectedIndex = 0;
                foreach (ComboBoxItem item in combo.Items)
                {
                    // Unboxing as int requires selectedIndex and every Key stored as a tag to be
                    // boxed int values, the leading entry's tag 0 included.
                    if ((int)item.Tag == (int)selectedIndex)
                    {
                        combo.SelectedItem = item;
                        break;
                    }
                }
            }
            else if (aItemName == "MaterialType")
            {
                combo.Items.Add("Forged");
                combo.Items.Add("Forged Alloy");
                combo.Items.Add("Austenitic Alloy");
                combo.Items.Add("AF_SA_105");
                combo.Items.Add("AF_SA_266");
                combo.Items.Add("Bolting");
                combo.Items.Add("AF_SA_532");
                combo.Items.Add("AF_SA_572");
                combo.Items.Add("RCC-M");
                // Column index 99 leaves out the Custom entry, so the valid indexes are 0 to 8.
                // Otherwise index 9 is Custom, which TransforComboIndexToMaterialType maps to 100.
                if (aColumnIndex != 99)
                {
                    combo.Items.Add("Custom");
                }
                combo.SelectedIndex = (int)selectedIndex;
            }
            else if (aItemName == MethodDispatcher.HiddenString(1648))
            {
                // Each of the twelve items has content only and no tag, so the selection is
                // restored by position from selectedIndex.
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1824) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1828) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1832) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1836) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1840) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1844) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1848) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1852) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1856) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1860) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1864) });
                combo.Items.Add(new ComboBoxItem() { Content = MethodDispatcher.HiddenString(1868) });
                combo.SelectedIndex = (int)selectedIndex;
            }
            else if (aItemName == MethodDispatcher.HiddenString(1776))
            {
                // The item order matches the text that ConvertFlangeTypeToString gives for WN, Z,
                // N, SO, LJ and BL, in that order, so the shared strings stay in step between the
                // two.
                combo.Items.Add("WN");
                combo.Items.Add("Z-Type");
                combo.Items.Add("N-Type");
                combo.Items.Add(MethodDispatcher.HiddenString(1884));
                combo.Items.Add(MethodDispatcher.HiddenString(1888));
                combo.Items.Add(MethodDispatcher.HiddenString(1892));
                combo.SelectedIndex = (int)selectedIndex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CharCodeToComboboxIndex(char code)
        {
            // Rebuilds the tag order of the code combo: '*' at 0, then each PipingCode.Defs code
            // at its position plus one. For example, the code of Defs[0] gives 1, and a code that
            // is not in the list gives -1 from IndexOf.
            var list = new System.Collections.Generic.List<char>();
            list.Add('*');
            foreach (var item in PipingCode.Defs)
            {
                list.Add(item.Code);
            }
            return list.IndexOf(code);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TranslateMaterialPropertyByCodeIndex(string aProperty, string aCodeIndex)
        {
            string str = "NA";
            // Only code index "8" changes the property name, and only for the three listed
            // properties; any other pair returns aProperty unchanged.
            if (aProperty == "ScalarArray" && aCodeIndex == "8")
            {
                return "NA";
            }
            if (aProperty == MethodDispatcher.HiddenString(1900) && aCodeIndex == "8")
            {
                return MethodDispatcher.HiddenString(1584);
            }
            if (aProperty == "VectorScalarArray" && aCodeIndex == "8")
            {
                return MethodDispatcher.HiddenString(1916);
            }
            str = aProperty;
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int TransforComboIndexToMaterialType(int aComboSelectedIndex)
        {
            // Combo positions 0 to 5 map to types 1 to 6. Positions 6, 7 and 8 skip ahead to 9, 10
            // and 11, and position 9 (Custom) gives 100. Any other index, including -1 for no
            // selection, falls back to 1.
            int result = 1;
            switch (aComboSelectedIndex)
            {
                case 0:
                    result = 1;
                    break;
                case 1:
                    result = 2;
                    break;
                case 2:
                    result = 3;
                    break;
                case 3:
                    result = 4;
                    break;
                case 4:
                    result = 5;
                    break;
                case 5:
                    result = 6;
                    break;
                case 6:
                    result = 9;
                    break;
                case 7:
                    result = 10;
                    break;
                case 8:
                    result = 11;
                    break;
                case 9:
                    result = 100;
                    break;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int TransforMaterialTypeToComboIndex(int aMaterialType)
        {
            // Exact reverse of TransforComboIndexToMaterialType for the ten listed types; for
            // example, 10 gives 7. Any unlisted type, such as 7 or 8, returns 0, the same as type
            // 1.
            int result = 0;
            switch (aMaterialType)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                    result = 1;
                    break;
                case 3:
                    result = 2;
                    break;
                case 4:
                    result = 3;
                    break;
                case 5:
                    result = 4;
                    break;
                case 6:
                    result = 5;
                    break;
                case 9:
                    result = 6;
                    break;
                case 10:
                    result = 7;
                    break;
                case 11:
                    result = 8;
                    break;
                case 100:
                    result = 9;
                    break;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MaterialTypeToString(Obdanix.MetaPiping.Core.MaterialType aMaterialType)
        {
            // Each text equals the material combo item at the matching position, so an enum value
            // can be matched to its combo entry by this string.
            string result = "";
            switch (aMaterialType)
            {
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_336:
                    result = "Forged";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_182:
                    result = "Forged Alloy";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_479:
                    result = "Austenitic Alloy";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_105:
                    result = "AF_SA_105";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_266:
                    result = "AF_SA_266";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_516:
                    result = "Bolting";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_532:
                    result = "AF_SA_532";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_SA_572:
                    result = "AF_SA_572";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Af_RCC_M:
                    result = "RCC-M";
                    break;
                case Obdanix.MetaPiping.Core.MaterialType.Custom:
                    result = "Custom";
                    break;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertFlangeTypeToString(Obdanix.MetaPiping.Core.FlangeType aType)
        {
            string result = "";
            switch (aType)
            {
                case Obdanix.MetaPiping.Core.FlangeType.WN:
                    result = "WN";
                    break;
                case Obdanix.MetaPiping.Core.FlangeType.Z:
                    result = "Z-Type";
                    break;
                case Obdanix.MetaPiping.Core.FlangeType.N:
                    result = "N-Type";
                    break;
                case Obdanix.MetaPiping.Core.FlangeType.SO:
                    result = MethodDispatcher.HiddenString(1884);
                    break;
                case Obdanix.MetaPiping.Core.FlangeType.LJ:
                    result = MethodDispatcher.HiddenString(1888);
                    break;
                case Obdanix.MetaPiping.Core.FlangeType.BL:
                    result = MethodDispatcher.HiddenString(1892);
                    break;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Obdanix.MetaPiping.Core.FlangeType ConvertStringToFlangeType(string aString)
        {
            // Tries each FlangeType value in declaration order and returns the first one whose
            // display text equals aString, which inverts ConvertFlangeTypeToString. Text that
            // matches none, and null, both return WN, the same result as "WN" itself.
            var arr = (FlangeType[])Enum.GetValues(typeof(FlangeType));
            var i = 0;
            while (i < arr.Length)
            {
                var val = arr[i];
                if (ConvertFlangeTypeToString(val) == aString)
                {
                    return val;
                }
                i += 1;
            }
            return FlangeType.WN;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int RCCMRxSpecIdToComboIndex(string aSpecId)
        {
            // Gives the position of aSpecId in SupportedSpecIDs, the inverse of
            // ComboIndexToRCCMRxSpecId for each id the list contains.
            return RCCMRxMaterial.SupportedSpecIDs.IndexOf(aSpecId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ComboIndexToRCCMRxSpecId(int aIndex)
        {
            // aIndex is used directly as a position in SupportedSpecIDs, so it must lie within
            // that list. A combo's -1 for no selection is not a valid position.
            return RCCMRxMaterial.SupportedSpecIDs[aIndex];
        }

        static internal bool VerifyGlobal() 
        {
            // Makes no checks: the result is fixed at true, as RevertGlobal's is fixed at false.
            return true;
        }

        static internal bool RevertGlobal() 
        {
            return false;
        }
    }
}
