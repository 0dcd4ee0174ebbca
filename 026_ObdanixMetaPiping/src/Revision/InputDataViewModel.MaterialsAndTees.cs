/*
 * Fills the review data grid with either the model's used materials or its tees, rebuilding the
 * columns on each call. Both methods first pass a GetTest check and PrepareGrid. They then record
 * which kind of data the grid shows in m_ReviewDataType and set the selection controller to match.
 * The materials view builds a color legend on the draw controller and colors every element by its
 * material, while the tees view clears that legend. Values are converted from MKS to the model's
 * display units, and those units' labels are built into the column headers.
 */
namespace Obdanix.MetaPiping.Revision;

using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Obdanix.MetaPiping.Revision.Listeners.ProccesorPolicyListener;

public partial class InputDataViewModel
{
    #region FillDataTables

    /// <summary>
    /// Lists only the materials the model uses, sorted by name. Each row's color also fills its
    /// legend entry and every element made of that material.
    /// </summary>
    public void FillMaterials()
    {
        // Unlike FillTees, a true result here ends the method before the grid is touched.
        if (GetTest(84))
        {
            return;
        }

        // If the grid can't be prepared, nothing else changes, so the legend and data type keep
        // their earlier values.
        if (!PrepareGrid(this.dataGrid))
        {
            return;
        }

        // A new legend replaces any earlier one, so entries from a previous fill don't remain.
        this.drawController.customLegend = new CustomLegend();
        this.drawController.customLegend.fontSize = 30;
        this.m_ReviewDataType = ReviewDataType.Materials;

        WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", HiddenString(444), 50);
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(376), HiddenString(376), 40, FontWeights.Regular, "");
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(768) + this.m_Model.Units.GetUnitLabel(UNIT.Temperature) + HiddenString(384), HiddenString(772), 60, FontWeights.Regular, "");
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(776) + this.m_Model.Units.GetUnitLabel(UNIT.Temperature) + HiddenString(384), HiddenString(780), 60, FontWeights.Regular, "");
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(784), HiddenString(788), 80, FontWeights.Regular, "");
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(792) + this.m_Model.Units.GetUnitLabel(UNIT.Density) + HiddenString(384), HiddenString(796), 80, FontWeights.Regular, "");
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(800), HiddenString(800), 80, FontWeights.Regular, "");
        WPFUtils.AddDatagridColumn(this.dataGrid, HiddenString(416), HiddenString(416), 80, FontWeights.Regular, "");

        // Starts at -1 so the first increment gives index 0. It counts every sorted material, used
        // or not, so a material's color depends on its place in the full sorted list.
        int e = -1;
        List<Material> s = this.m_Model.Materials;
        s = s.OrderBy(p => p.Name).ToList();

        foreach (Material y in s)
        {
            e++;
            if (!ModelHelper.IsMaterialUsed(this.m_Model, y.Name, false))
            {
                continue;
            }

            // The color fraction is the index over the total material count. For example, the
            // third of four sorted materials gives 2 / 4 = 0.5, and the legend entry below uses
            // the same fraction.
            this.dataGrid.Items.Add(new MaterialBased
            {
                Brush = new SolidColorBrush(WPFUtils._GetMapColor((double)e / (double)this.m_Model.Materials.Count)),
                Name = y.Name,
                RefTemperature = this.m_Model.Units.ConvertTemperatureFromMKS(y.RefTemperature),
                MaxTemperature = this.m_Model.Units.ConvertTemperatureFromMKS(y.MaxTemperature),
                ThermalExpansionOption = y.ThermalExpansionOption,
                Density = this.m_Model.Units.ConvertFromMKS(UNIT.Density, y.Density),
                Poisson = y.Poisson,
                Description = y.Description
            });

            // Only the first color recorded for a name is kept.
            if (!this.drawController.customLegend.legendLines.ContainsKey(y.Name))
            {
                this.drawController.customLegend.legendLines.Add(y.Name, WPFUtils.GetMapColor((double)e / (double)this.m_Model.Materials.Count));
            }
        }

        foreach (Element aa in this.m_Model.Elements)
        {
            // Looks up the element's material in the same sorted list, so the element gets the
            // same fraction as that material's row and legend entry.
            int w = s.IndexOf(aa.Material);
            this.drawController.AddElementToColorList(aa, WPFUtils.GetMapColor((double)w / (double)this.m_Model.Materials.Count));
        }

        // Modules other than CE and MD leave the selection type as it was.
        ObdanixModule ab = this.m_CurrentModule;
        if (ab == ObdanixModule.CE)
        {
            this.m_SelectionController.SetSelectionType(SelectionType.Element);
        }
        else if (ab == ObdanixModule.MD)
        {
            this.m_SelectionController.SetSelectionType(SelectionType.Line);
        }
    }

    /// <summary>
    /// Lists one row per tee node, with its sizes and angle converted to display units and rounded.
    /// </summary>
    public void FillTees()
    {
        if (!GetTest(88))
        {
            return;
        }

        if (!PrepareGrid(this.dataGrid))
        {
            return;
        }

        // The legend is cleared, so material colors from the materials view aren't shown with
        // tees.
        this.drawController.customLegend = null;
        this.m_ReviewDataType = ReviewDataType.Tees;

        AddTextColumn(this.dataGrid, HiddenString(372), HiddenString(376), 50);
        AddTextColumn(this.dataGrid, HiddenString(496), HiddenString(496), 250);
        AddTextColumn(this.dataGrid, HiddenString(804) + this.m_Model.Units.GetUnitLabel(UNIT.Length) + HiddenString(384), HiddenString(808), 50);
        AddTextColumn(this.dataGrid, HiddenString(812) + this.m_Model.Units.GetUnitLabel(UNIT.Length) + HiddenString(384), HiddenString(816), 50);
        AddTextColumn(this.dataGrid, HiddenString(820) + this.m_Model.Units.GetUnitLabel(UNIT.Length) + HiddenString(384), HiddenString(824), 50);
        AddTextColumn(this.dataGrid, HiddenString(828) + this.m_Model.Units.GetUnitLabel(UNIT.Length) + HiddenString(384), HiddenString(832), 50);
        AddTextColumn(this.dataGrid, HiddenString(836) + this.m_Model.Units.GetUnitLabel(UNIT.Length) + HiddenString(384), HiddenString(840), 50);
        AddTextColumn(this.dataGrid, HiddenString(844) + this.m_Model.Units.GetUnitLabel(UNIT.Angle) + HiddenString(384), HiddenString(848), 50);
        AddTextColumn(this.dataGrid, HiddenString(852) + this.m_Model.Units.GetUnitLabel(UNIT.Length) + HiddenString(384), HiddenString(856), 50);

        // Each key is read back with TryGetValue and skipped if no tee comes back.
        foreach (Node i in this.m_Model.Tees.Keys)
        {
            if (!this.m_Model.Tees.TryGetValue(i, out Tee s))
            {
                continue;
            }

            // The branch's material type is passed with the tee type to choose the translated type
            // text.
            MaterialType w = s.Branch.Material.Type;
            // Every size and the angle is converted from MKS, then rounded to m_Counter decimal
            // places. The row stores the Node itself alongside its name.
            this.dataGrid.Items.Add(new NodeTees
            {
                node = i,
                Name = i.Name,
                Type = ModelHelper.GetTeeTypeTranslatedText(this.m_Application, w, s.Type),
                TN = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Length, s.TN), m_Counter),
                RP = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Length, s.RP), m_Counter),
                PD = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Length, s.PD), m_Counter),
                R2 = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Length, s.R2), m_Counter),
                RX = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Length, s.RX), m_Counter),
                Angle = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Angle, s.Angle), m_Counter),
                L1 = System.Math.Round(this.m_Model.Units.ConvertFromMKS(UNIT.Length, s.L1), m_Counter)
            });
        }

        // Tees are selected as a whole, regardless of the current module.
        this.m_SelectionController.SetSelectionType(SelectionType.Tee);
    }
    #endregion
}
