/*
 * Builds a color-keyed legend of one model property in a WPF DataGrid, colors the drawing to
 * match, and turns a clicked row into a selection of the items that row stands for. FillProperties
 * clears the grid and hands off to one Fill method. Each Fill method reads the model from the
 * selection controller, adds columns, and adds one row per distinct value with a brush from
 * _GetMapColor. It then passes each matching element or node to the draw controller with a
 * GetMapColor color taken from an index-based fraction, and sets the selection type.
 * PropertyTabPageRowSelection rebuilds each item's key the same way, so a row finds its items.
 * Supply the controller through the constructor and the application and spec controller through
 * their setters before filling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Configurations = Obdanix.MetaPiping.Conception.Configurations;


namespace Obdanix.MetaPiping.Pages
{
  public partial class PropertyTabPage : Page
  {
    #region Constructor

    /// <summary>
    /// Leaves m_Controller unset. The fill and selection methods dereference it, so they throw
    /// NullReferenceException on an instance built only with this constructor.
    /// </summary>
    public PropertyTabPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so InitializeComponent builds dataGrid before the
    /// controller is stored.
    /// </summary>
    public PropertyTabPage(IPropertyPageController aController) : this()
    {
      m_Controller = aController;
    }

    #endregion

    #region Application

    /// <summary>
    /// Stores the application, which FillEndConditions and row selection use to turn node joint
    /// types into display strings. Also reads a node color value from the settings controller when
    /// one is available.
    /// </summary>
    public void SetApplication(IObdanixApplication aApplication)
    {
      m_Application = aApplication;

      IObdanixSettingsController _SettingsController = m_Application.GetSettingsController();
      if (_SettingsController != null)
      {
        // Convert.ToInt32 turns a null setting into 0 and throws FormatException on text that is
        // not an integer.
        var _Value = Convert.ToInt32(_SettingsController.GetSettingValue(Configurations.ParamsDatabaseConfig.HiddenString(1580), Configurations.ParamsDatabaseConfig.HiddenString(1584)));

        // A zero result keeps the current m_NodeColorValue, so a stored zero cannot override an
        // earlier value.
        if (_Value != 0)
          m_NodeColorValue = _Value;
      }
    }
    #endregion

    #region SpecificationController

    /// <summary>
    /// In pipe mode, the spec controller supplies each pipe's specification text in FillSections
    /// and in section row selection, so it must be set before either runs there.
    /// </summary>
    public void SetSpecificationController(SpecController aSpecController)
    {
      m_SpecController = aSpecController;
    }
    #endregion

    #region Fill_Grid

    /// <summary>
    /// Removes the columns as well as the rows, because each property type builds its own column
    /// set.
    /// </summary>
    public void ClearGrid()
    {
      dataGrid.Columns.Clear();
      dataGrid.Items.Clear();
    }

    public void FillProperties(PropertyType aPropertyType)
    {
      // Clearing first stops columns from an earlier property from piling up. An enum value with
      // no case below leaves the grid empty.
      ClearGrid();

      switch (aPropertyType)
      {
        case PropertyType.DesignConditions:
          FillDesignConditions();
          break;
        case PropertyType.RoomTemperature:
          FillRoomTemperatures();
          break;
        case PropertyType.Stress:
          FillStressOnOff();
          break;
        case PropertyType.PipingCode:
          FillPipingCodes();
          break;
        case PropertyType.EndConditions:
          FillEndConditions();
          break;
        case PropertyType.Section:
          FillSections();
          break;
        case PropertyType.Soil:
          FillSoils();
          break;
      }

    }

    public void FillSections()
    {
      if (!Configurations.ParamsDatabaseConfig.InvokeReponse(1280))
        return;
      // With no model there is nothing to list, and the grid stays empty after the clear done by
      // FillProperties.
      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      // A narrow swatch column shows each row's brush, followed by three text columns.
      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1592), Configurations.ParamsDatabaseConfig.HiddenString(1592), 100, FontWeights.Regular, "");
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1596), Configurations.ParamsDatabaseConfig.HiddenString(1596), 100, FontWeights.Regular, "");
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1600), Configurations.ParamsDatabaseConfig.HiddenString(1600), 100, FontWeights.Regular, "");

      // currentModule picks what is listed. A non-zero value lists beams, each with an empty
      // specification. Zero lists pipes, each with its specification from the spec controller.
      ObdanixModule _ObdanixModule = m_Controller.GetDrawController().currentModule;
      var _SectionProperties = new List<SectionProperty>();
      Piping _Piping;
      Reducer _Reducer;
      Beam _Beam;
      string _Sp, _NmSec, _DSec, _NmMat, _DMat;

      if (_ObdanixModule != 0)
      {
        foreach (Element _Element in _Model.Elements)
        {
          _Beam = _Element as Beam;
          if (_Beam == null)
            continue;

          _Sp = "";
          _NmSec = _Beam.Section.Name;
          _DSec = _Beam.Section.Description;
          _NmMat = _Beam.Material.Name;
          _DMat = _Beam.Material.Description;

          // Exists compares the specification, section and material strings, so each combination
          // appears once, in the order it first occurs in Model.Elements.
          if (!SectionProperty.Exists(_SectionProperties, _Sp, _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec, _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat))
          {
            _SectionProperties.Add(new SectionProperty { Specification = _Sp, Section = _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec, Material = _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat });
          }
        }
      }
      else
      {
        foreach (Element _Element in _Model.Elements)
        {
          _Piping = _Element as Piping;
          if (_Piping == null)
            continue;

          _Sp = m_SpecController.GetSpecificationOfSection(_Piping, 0);
          _NmSec = _Piping.Section.Name;
          _DSec = _Piping.Section.Description;
          _NmMat = _Piping.Material.Name;
          _DMat = _Piping.Material.Description;

          // A reducer is keyed by Section2 instead of Section, so it groups with pipes of that
          // second section.
          _Reducer = _Piping as Reducer;
          if (_Reducer != null)
          {
            _NmSec = _Reducer.Section2.Name;
            _DSec = _Reducer.Section2.Description;
          }

          if (!SectionProperty.Exists(_SectionProperties, _Sp, _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec, _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat))
          {
            _SectionProperties.Add(new SectionProperty { Specification = _Sp, Section = _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec, Material = _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat });
          }
        }
      }

      // The collected list is copied into new grid rows so each row can carry a brush computed
      // from its position.
      int ind = 0;
      foreach (SectionProperty _SectionProperty in _SectionProperties)
      {
        // The fraction is position divided by count. With 4 distinct entries, rows get 0, 0.25,
        // 0.5 and 0.75, so the fraction never reaches 1.
        dataGrid.Items.Add(new SectionProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(ind / (double)_SectionProperties.Count)), Specification = _SectionProperty.Specification, Section = _SectionProperty.Section, Material = _SectionProperty.Material });
        ind++;
      }

      int index;
      if (_ObdanixModule != 0)
      {
        foreach (Element _Element in _Model.Elements)
        {
          _Beam = _Element as Beam;
          if (_Beam == null)
            continue;

          _Sp = "";
          _NmSec = _Beam.Section.Name;
          _DSec = _Beam.Section.Description;
          _NmMat = _Beam.Material.Name;
          _DMat = _Beam.Material.Description;

          // The beam's key is rebuilt exactly as in the first pass, so IndexOf finds its row and
          // the element gets a color from that row's position fraction.
          index = SectionProperty.IndexOf(_SectionProperties, _Sp, _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec, _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat);
          m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(index / (double)_SectionProperties.Count));
        }
        // Beams were colored, so the selection type is set to beams. The pipe branch sets it to
        // general elements.
        m_Controller.GetSelectionController().SetSelectionType(SelectionType.Beam);
      }
      else
      {
        foreach (Element _Element in _Model.Elements)
        {
          _Piping = _Element as Piping;
          if (_Piping == null)
            continue;

          // The key uses the same spec call, reducer rule and separator as the first pipe pass. A
          // change to any of them must be repeated there and in PropertyTabPageRowSelection, or
          // IndexOf will not find the row.
          _Sp = m_SpecController.GetSpecificationOfSection(_Piping, 0);
          _NmSec = _Piping.Section.Name;
          _DSec = _Piping.Section.Description;
          _NmMat = _Piping.Material.Name;
          _DMat = _Piping.Material.Description;

          _Reducer = _Piping as Reducer;
          if (_Reducer != null)
          {
            _NmSec = _Reducer.Section2.Name;
            _DSec = _Reducer.Section2.Description;
          }

          index = SectionProperty.IndexOf(_SectionProperties, _Sp, _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec, _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat);
          m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(index / (double)_SectionProperties.Count));
        }
        m_Controller.GetSelectionController().SetSelectionType(SelectionType.Element);
      }
    }

    public void FillPipingCodes()
    {
      if (Configurations.ParamsDatabaseConfig.InvokeReponse(1284))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      // Swatch column plus two text columns, filled from PipingCodeProperty's Code and Edition.
      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1604), Configurations.ParamsDatabaseConfig.HiddenString(1604), 150, FontWeights.Regular, "");
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1608), Configurations.ParamsDatabaseConfig.HiddenString(1608), 150, FontWeights.Regular, "");

      string _Code = "";
      string _Edition = "";
      string _FoundEdition;

      // The first row describes the model-wide calculation code by its definition name and edition
      // label. If the code has no entry in PipingCode.Defs both stay empty. If the edition key is
      // missing, only the edition stays empty.
      CodeEditionsDef _CodeEditionsDef = PipingCode.Defs.Find(x => x.Code == _Model.CalculationCode.Code);

      if (_CodeEditionsDef != null)
      {
        _Code = _CodeEditionsDef.Name;

        if (_CodeEditionsDef.Editions.TryGetValue(_Model.CalculationCode.Edition, out _FoundEdition))
        {
          _Edition = _FoundEdition;
        }
      }

      // The default row always uses fraction 0. It is flagged Default so row selection can tell it
      // apart from an explicit code with the same name and edition.
      dataGrid.Items.Add(new PipingCodeProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(0)), Code = _Code, Edition = _Edition, Default = true });

      for (int i = 0; i < _Model.PipingCodes.Count; i++)
      {
        PipingCode _PipingCode = _Model.PipingCodes[i];

        _CodeEditionsDef = PipingCode.Defs.Find(x => x.Code == _PipingCode.Code);

        if (_CodeEditionsDef != null)
        {
          _Code = _CodeEditionsDef.Name;

          if (_CodeEditionsDef.Editions.TryGetValue(_PipingCode.Edition, out _FoundEdition))
          {
            _Edition = _FoundEdition;
          }
        }

        // Explicit codes use (i + 1) / Count. With 2 codes, the rows get 0.5 and 1.0, so the last
        // one reaches the top of the color map.
        dataGrid.Items.Add(new PipingCodeProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor((i + 1) / (double)_Model.PipingCodes.Count)), Code = _Code, Edition = _Edition, Default = false });
      }

      //Foreach element on the drawing
      Piping _Piping;
      int _Index;

      foreach (Element _Element in _Model.Elements)
      {
        _Piping = _Element as Piping;

        if (_Piping != null)
        {
          if (_Piping.PipingCode != null)
          {
            // The pipe's position in PipingCodes is shifted by one, so 0 means the pipe uses the
            // default code and lines up with the default row.
            _Index = _Model.PipingCodes.IndexOf(_Piping.PipingCode) + 1;
          }
          else
          {
            _Index = 0;
          }

          // Guards the division when the model has no explicit codes. Every pipe then gets color
          // 0, the same as the default row.
          if (_Model.PipingCodes.Count > 0)
          {
            m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(_Index / (double)_Model.PipingCodes.Count));
          }
          else
          {
            m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(0));
          }
        }
      }
      m_Controller.GetSelectionController().SetSelectionType(SelectionType.Element);
    }

    public void FillStressOnOff()
    {
      if (!Configurations.ParamsDatabaseConfig.InvokeReponse(1288))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1612), Configurations.ParamsDatabaseConfig.HiddenString(1616), 100, FontWeights.Regular, "");

      // Two fixed rows are added: fraction 0 carries the label that row selection gives stress-off
      // pipes, and fraction 1 carries the label for stress-on pipes.
      dataGrid.Items.Add(new StressOnOffProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(0)), Off = Configurations.ParamsDatabaseConfig.HiddenString(1616) });
      dataGrid.Items.Add(new StressOnOffProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(1)), Off = Configurations.ParamsDatabaseConfig.HiddenString(1620) });

      double color;
      Piping _Piping;

      //Foreach element on the drawing
      foreach (Element _Element in _Model.Elements)
      {
        _Piping = _Element as Piping;

        if (_Piping != null)
        {
          // Stress-off pipes get 0 and stress-on pipes get 1, matching the two rows above.
          color = 0;
          if (!_Piping.StressOff)
          {
            color = 1;
          }
          m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(color));
        }
      }
      m_Controller.GetSelectionController().SetSelectionType(SelectionType.Element);
    }

    public void FillSoils()
    {
      if (Configurations.ParamsDatabaseConfig.InvokeReponse(1292))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1388), Configurations.ParamsDatabaseConfig.HiddenString(1624), 150, FontWeights.Regular, "");

      int _ISoil = 0;
      // One more than the soil count, to make room for the leading row that stands for pipes
      // without a soil.
      int _Count = _Model.Soils.Count + 1;

      // The no-soil row takes fraction 0. Its label is the same string row selection matches for
      // pipes whose Soil is null. With 2 soils, Count is 3 and the rows get 0, 1/3 and 2/3.
      this.dataGrid.Items.Add(new SoilBasedProperty { Label = Configurations.ParamsDatabaseConfig.HiddenString(76), Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(_ISoil / (double)_Count)) });
      _ISoil++;

      foreach (Soil _Soil in _Model.Soils)
      {
        this.dataGrid.Items.Add(new SoilBasedProperty { Label = _Soil.Label, Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(_ISoil / (double)_Count)) });
        _ISoil++;
      }

      Piping _Piping;
      int ind;
      foreach (Element _Element in _Model.Elements)
      {
        _Piping = _Element as Piping;

        if (_Piping != null)
        {
          if (_Piping.Soil != null)
          {
            // Shifted by one to line up with the soil rows, which follow the no-soil row.
            ind = _Model.Soils.IndexOf(_Piping.Soil) + 1;
          }
          else
          {
            ind = 0;
          }
          m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(ind / (double)_Count));
        }
      }
      m_Controller.GetSelectionController().SetSelectionType(SelectionType.Element);
    }

    public void FillRoomTemperatures()
    {
      if (Configurations.ParamsDatabaseConfig.InvokeReponse(1296))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      // The temperature header is built around the model's unit label, so it shows the unit the
      // row values are converted into.
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1628) + _Model.Units.GetUnitLabel(UNIT.Temperature) + Configurations.ParamsDatabaseConfig.HiddenString(1632), Configurations.ParamsDatabaseConfig.HiddenString(1636), 150, FontWeights.Regular, "");

      var _Temperatures = new List<double>();
      double _Temperature;
      // Position 0 holds the model default in display units. Element-specific values follow in the
      // order they first appear.
      _Temperatures.Add(_Model.Units.ConvertTemperatureFromMKS(_Model.DefaultRoomTemperature));

      //Foreach element on the drawing
      foreach (Element _Element in _Model.Elements)
      {
        double? _RoomTemperature = _Element.RoomTemperature;
        if (!_RoomTemperature.HasValue)
          continue;

        _Temperature = _Model.Units.ConvertTemperatureFromMKS((double)_RoomTemperature.Value);

        // Duplicates are detected by exact double equality of the converted values, so
        // temperatures that differ only in the last bits get separate rows.
        if (_Temperatures.IndexOf(_Temperature) == -1)
        {
          _Temperatures.Add(_Temperature);
        }
      }

      for (int i = 0; i < _Temperatures.Count; i++)
      {
        int index;
        // Row 0 uses fraction 0, and row i > 0 uses (i + 1) / Count. That is the fraction an
        // element whose value sits at position i gets below, because elements use IndexOf + 1.
        // With 3 entries, the rows get 0, 2/3 and 1.
        if (i == 0)
        {
          index = i;
        }
        else
        {
          index = i + 1;
        }

        dataGrid.Items.Add(new RoomTemperatureProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(index / (double)_Temperatures.Count)), RoomTemperature = _Temperatures[i] });
      }

      int Index;
      // Unlike the other fill methods, every element is colored here, not only pipes.
      foreach (Element _Element in _Model.Elements)
      {
        // Elements without their own temperature keep Index 0, the same fraction as the first row.
        Index = 0;
        double? _RoomTemperature = _Element.RoomTemperature;

        if (_RoomTemperature.HasValue)
        {
          _Temperature = _Model.Units.ConvertTemperatureFromMKS((double)_RoomTemperature.Value);
          Index = _Temperatures.IndexOf(_Temperature);
          Index++;
        }

        m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(Index / (double)_Temperatures.Count));
      }
      m_Controller.GetSelectionController().SetSelectionType(SelectionType.Element);
    }

    public void FillDesignConditions()
    {
      if (!Configurations.ParamsDatabaseConfig.InvokeReponse(1300))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      int Index;
      int i;
      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      // Temperature and pressure headers carry the model's unit labels, matching the converted
      // values in the rows.
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1640) + _Model.Units.GetUnitLabel(UNIT.Temperature), Configurations.ParamsDatabaseConfig.HiddenString(1644), 100, FontWeights.Regular, "");
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1648) + _Model.Units.GetUnitLabel(UNIT.Pressure), Configurations.ParamsDatabaseConfig.HiddenString(1652), 100, FontWeights.Regular, "");

      // The default row keeps its OperatingCondition object, so selection can match pipes without
      // their own condition by comparing objects.
      dataGrid.Items.Add(new DesignConditionProperty
      {
        DesignCondition = _Model.DefaultDesignCondition,
        Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(0)),
        Temperature = _Model.Units.ConvertTemperatureFromMKS(_Model.DefaultDesignCondition.Temperature),
        Pressure = _Model.Units.ConvertFromMKS(UNIT.Pressure, _Model.DefaultDesignCondition.Pressure)
      });

      for (i = 0; i < _Model.DesignConditions.Count; i++)
      {
        OperatingCondition _DesignCondition = _Model.DesignConditions[i];
        // Index i + 1 leaves 0 for the default row. With 2 conditions, the rows get 0, 0.5 and
        // 1.0.
        Index = i + 1;

        dataGrid.Items.Add(new DesignConditionProperty
        {
          DesignCondition = _DesignCondition,
          Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(Index / (double)_Model.DesignConditions.Count)),
          Temperature = _Model.Units.ConvertTemperatureFromMKS(_DesignCondition.Temperature),
          Pressure = _Model.Units.ConvertFromMKS(UNIT.Pressure, _DesignCondition.Pressure)
        });
      }

      //Foreach element on the drawing
      foreach (Element _Element in _Model.Elements)
      {
        Piping _Piping = _Element as Piping;

        if (_Piping != null)
        {
          if (_Piping.DesignCondition != null)
          {
            // Shifted by one, so a pipe without its own condition gets 0 and lines up with the
            // default row.
            Index = _Model.DesignConditions.IndexOf(_Piping.DesignCondition) + 1;
          }
          else
          {
            Index = 0;
          }

          // Avoids dividing by zero when the model lists no extra conditions. All pipes then get
          // the default row's color.
          if (_Model.DesignConditions.Count > 0)
          {
            m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(Index / (double)_Model.DesignConditions.Count));
          }
          else
          {
            m_Controller.GetDrawController().AddElementToColorList(_Element, Obdanix.Helper.WPFUtils.GetMapColor(0));
          }
        }
      }
      m_Controller.GetSelectionController().SetSelectionType(SelectionType.Element);
    }

    public void FillEndConditions()
    {
      if (!Configurations.ParamsDatabaseConfig.InvokeReponse(1304))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;
      Model _Model = m_Controller.GetSelectionController().model;

      Obdanix.Helper.WPFUtils.AddDatagridColoredColumn(this.dataGrid, "", Configurations.ParamsDatabaseConfig.HiddenString(1588), 50);
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1656), Configurations.ParamsDatabaseConfig.HiddenString(1660), 200, FontWeights.Regular, "");
      // Length columns show their unit between the two fixed header strings, as the values are
      // converted to display units.
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1664) + _Model.Units.GetUnitLabel(UNIT.Length) + Configurations.ParamsDatabaseConfig.HiddenString(1632), Configurations.ParamsDatabaseConfig.HiddenString(1668), 60, FontWeights.Regular, "");
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1672) + _Model.Units.GetUnitLabel(UNIT.Length) + Configurations.ParamsDatabaseConfig.HiddenString(1632), Configurations.ParamsDatabaseConfig.HiddenString(1676), 45, FontWeights.Regular, "");
      Obdanix.Helper.WPFUtils.AddDatagridColumn(this.dataGrid, Configurations.ParamsDatabaseConfig.HiddenString(1680) + _Model.Units.GetUnitLabel(UNIT.Length) + Configurations.ParamsDatabaseConfig.HiddenString(1632), Configurations.ParamsDatabaseConfig.HiddenString(1684), 45, FontWeights.Regular, "");

      var _EndConditionProperties = new List<EndConditionProperty>();
      int i;
      string jointType;
      double _Mismatch;
      double _Fillet;
      double _TMax;

      foreach (Node _Node in _Model.Nodes)
      {
        // Nodes for which either ModelHelper test returns an object are skipped here. They are
        // skipped the same way when coloring and when selecting, so the row list and the node
        // colors stay consistent.
        if (ModelHelper.IsNodeABendNode3(_Model, _Node) != null
         || ModelHelper.IsNodeaValveSpecialNode(_Model, _Node) != null)
        {
          continue;
        }

        jointType = ConnectionHelper.GetConnectionTypeString(m_Application, _Node.JointType);
        // Lengths are converted to display units and rounded to m_Precision digits. Nodes whose
        // values differ only beyond that precision therefore share a row, and row selection
        // repeats this rounding to find them.
        _Mismatch = Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.Mismatch), m_Precision);
        _Fillet = Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.FilletLength), m_Precision);
        _TMax = Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.TMax), m_Precision);

        // Rows are the distinct combinations of joint type string and the three rounded lengths,
        // in the order they first occur among the nodes.
        if (EndConditionProperty.Exists(_EndConditionProperties, jointType, _Mismatch, _Fillet, _TMax))
        {
          continue;
        }

        _EndConditionProperties.Add(new EndConditionProperty { JointType = jointType, Mismatch = _Mismatch, Fillet = _Fillet, TMax = _TMax });
      }

      i = 0;
      foreach (var _EndConditionProperty in _EndConditionProperties)
      {
        // Same position-over-count fraction as the other lists. With 5 distinct end conditions,
        // rows get 0, 0.2, 0.4, 0.6 and 0.8.
        dataGrid.Items.Add(new EndConditionProperty { Brush = new SolidColorBrush(Obdanix.Helper.WPFUtils._GetMapColor(i / (double)_EndConditionProperties.Count)), JointType = _EndConditionProperty.JointType, Mismatch = _EndConditionProperty.Mismatch, Fillet = _EndConditionProperty.Fillet, TMax = _EndConditionProperty.TMax });
        i++;
      }

      foreach (Node _Node in _Model.Nodes)
      {
        if (ModelHelper.IsNodeABendNode3(_Model, _Node) != null
         || ModelHelper.IsNodeaValveSpecialNode(_Model, _Node) != null)
        {
          continue;
        }

        jointType = ConnectionHelper.GetConnectionTypeString(m_Application, _Node.JointType);
        _Mismatch = Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.Mismatch), m_Precision);
        _Fillet = Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.FilletLength), m_Precision);
        _TMax = Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.TMax), m_Precision);

        // The node's key is rebuilt with identical conversion and rounding, so IndexOf returns its
        // row. The loop counter i is reused and reassigned here for each node.
        i = EndConditionProperty.IndexOf(_EndConditionProperties, jointType, _Mismatch, _Fillet, _TMax);
        // Nodes go through AddNodeToColorList, which also receives m_NodeColorValue from settings.
        // Elements are colored without that value.
        m_Controller.GetDrawController().AddNodeToColorList(_Node, Obdanix.Helper.WPFUtils.GetMapColor(i / (double)_EndConditionProperties.Count), m_NodeColorValue);
      }
      // Nodes were colored, so the selection type is set to nodes, unlike the element-based lists.
      m_Controller.GetSelectionController().SetSelectionType(SelectionType.Node);
    }

    #endregion

    #region Events

    /// <summary>
    /// Clears the selection, then uses the row's concrete type to decide which elements or nodes to
    /// add, rebuilding each item's key as the matching Fill method did. A null or unrecognised row
    /// leaves the selection empty, and the view is recentered either way.
    /// </summary>
    public void PropertyTabPageRowSelection(object rowObject)
    {
      if (!Configurations.ParamsDatabaseConfig.InvokeReponse(1308))
        return;

      if (m_Controller.GetSelectionController().model == null)
        return;

      Model _Model = m_Controller.GetSelectionController().model;

      // Read before dispatch so section rows follow the same beam-or-pipe rule as FillSections.
      Obdanix.SDK.ObdanixModule movingModule = m_Controller.GetDrawController().currentModule;

      // Clearing first makes the selection reflect only the clicked row. Passing null therefore
      // just deselects.
      m_Controller.GetSelectionController().UnselectList();

      SoilBasedProperty _SoilBasedProperty = rowObject as SoilBasedProperty;
      if (_SoilBasedProperty != null)
      {
        foreach (Element _Element in _Model.Elements)
        {
          Piping _Piping = _Element as Piping;
          if (_Piping != null)
          {
            if (_Piping.Soil == null)
            {
              // Pipes with no soil belong to the leading no-soil row, whose label FillSoils set to
              // this same string.
              if (_SoilBasedProperty.Label == Configurations.ParamsDatabaseConfig.HiddenString(76))
                m_Controller.GetSelectionController().AddElementToSelection(_Element);
            }
            else
            {
              // Other pipes are matched to a soil row by label text, not by object, so soils
              // sharing a label are selected together.
              if (_SoilBasedProperty.Label == _Piping.Soil.Label)
                m_Controller.GetSelectionController().AddElementToSelection(_Element);
            }
          }
        }
      }
      else
      {
        PipingCodeProperty _PipingCodeProperty = rowObject as PipingCodeProperty;
        if (_PipingCodeProperty != null)
        {
          string _DefaultCode = "";
          string _DefaultEdition = "";
          string _Edition;

          // The default name and edition are recomputed from the calculation code exactly as in
          // FillPipingCodes, so the string comparisons below line up with the row's values.
          CodeEditionsDef _CodeEditionsDef = PipingCode.Defs.Find(x => x.Code == _Model.CalculationCode.Code);

          if (_CodeEditionsDef != null)
          {
            _DefaultCode = _CodeEditionsDef.Name;
            if (_CodeEditionsDef.Editions.TryGetValue(_Model.CalculationCode.Edition, out _Edition))
            {
              _DefaultEdition = _Edition;
            }
          }

          foreach (Element _Element in _Model.Elements)
          {
            Piping _Piping = _Element as Piping;

            if (_Piping == null)
              continue;

            if (_Piping.PipingCode != null)
            {
              string _Code = "";
              string _PipingEdition = "";

              _CodeEditionsDef = PipingCode.Defs.Find(x => x.Code == _Piping.PipingCode.Code);

              if (_CodeEditionsDef != null)
              {
                _Code = _CodeEditionsDef.Name;
                if (_CodeEditionsDef.Editions.TryGetValue(_Piping.PipingCode.Edition, out _Edition))
                {
                  _PipingEdition = _Edition;
                }
              }

              // The Default check stops an explicit code from matching the default row even when
              // name and edition coincide. The branch below applies the reverse rule.
              if (_PipingCodeProperty.Code == _Code && _PipingCodeProperty.Edition == _PipingEdition && !_PipingCodeProperty.Default)
              {
                m_Controller.GetSelectionController().AddElementToSelection(_Element);
              }
            }
            else
            {
              if (_PipingCodeProperty.Code == _DefaultCode && _PipingCodeProperty.Edition == _DefaultEdition && _PipingCodeProperty.Default)
              {
                m_Controller.GetSelectionController().AddElementToSelection(_Element);
              }
            }
          }
        }
        else
        {
          StressOnOffProperty _StressOnOffProperty = rowObject as StressOnOffProperty;

          if (_StressOnOffProperty != null)
          {
            foreach (Element _Element in _Model.Elements)
            {
              Piping _Piping = _Element as Piping;
              if (_Piping != null)
              {
                string _StressOnOff;
                if (!_Piping.StressOff)
                {
                  // Each pipe is mapped to the same label strings used for the two stress rows,
                  // then compared with the clicked row's label.
                  _StressOnOff = Configurations.ParamsDatabaseConfig.HiddenString(1620);
                }
                else
                {
                  _StressOnOff = Configurations.ParamsDatabaseConfig.HiddenString(1616);
                }
                if (_StressOnOff == _StressOnOffProperty.Off)
                {
                  m_Controller.GetSelectionController().AddElementToSelection(_Element);
                }
              }
            }
          }
          else
          {
            RoomTemperatureProperty _RoomTemperatureProperty = rowObject as RoomTemperatureProperty;
            if (_RoomTemperatureProperty != null)
            {
              double Temperature;

              // The row holds a display-unit value, so it is converted back to MKS and compared
              // with a 1e-9 tolerance instead of exactly.
              Temperature = _Model.Units.ConvertTemperatureToMKS(_RoomTemperatureProperty.RoomTemperature);

              foreach (Element _Element in _Model.Elements)
              {
                double? _RoomTemperature = _Element.RoomTemperature;

                if (_RoomTemperature.HasValue)
                {
                  if (Compare.Equal((double)_RoomTemperature.Value, Temperature, 1e-9))
                  {
                    m_Controller.GetSelectionController().AddElementToSelection(_Element);
                  }
                }
                else
                {
                  // Elements without their own temperature are selected by the row whose value
                  // equals the model default.
                  if (Compare.Equal(_Model.DefaultRoomTemperature, Temperature, 1e-9))
                  {
                    m_Controller.GetSelectionController().AddElementToSelection(_Element);
                  }
                }
              }
            }
            else
            {
              DesignConditionProperty _DesignConditionProperty = rowObject as DesignConditionProperty;
              if (_DesignConditionProperty != null)
              {
                foreach (Element _Element in _Model.Elements)
                {
                  Piping _Piping = _Element as Piping;
                  if (_Piping == null)
                    continue;

                  if (_Piping.DesignCondition != null)
                  {
                    // Rows carry the condition object itself, so matching compares objects with ==
                    // instead of temperature and pressure values.
                    if (_Piping.DesignCondition == _DesignConditionProperty.DesignCondition)
                    {
                      m_Controller.GetSelectionController().AddElementToSelection(_Element);
                    }
                  }
                  else
                  {
                    // Pipes with no condition of their own match only the row built from the
                    // model's default condition.
                    if (_Model.DefaultDesignCondition == _DesignConditionProperty.DesignCondition)
                    {
                      m_Controller.GetSelectionController().AddElementToSelection(_Element);
                    }
                  }
                }
              }
              else
              {
                SectionProperty _SectionProperty = rowObject as SectionProperty;
                if (_SectionProperty != null)
                {
                  Beam _Beam;
                  Reducer _Reducer;
                  Piping _Piping;
                  string _Sp, _NmSec, _DSec, _NmMat, _DMat;

                  // Uses the same module rule as FillSections: beams when non-zero, pipes
                  // otherwise.
                  if (movingModule != 0)
                  {
                    foreach (Element _Element in _Model.Elements)
                    {
                      _Beam = _Element as Beam;

                      if (_Beam != null)
                      {
                        _Sp = "";
                        _NmSec = _Beam.Section.Name;
                        _DSec = _Beam.Section.Description;
                        _NmMat = _Beam.Material.Name;
                        _DMat = _Beam.Material.Description;

                        // The beam key is rebuilt with an empty specification and the same
                        // separator, so it equals the strings stored in the row.
                        if (_SectionProperty.Specification == _Sp &&
                            _SectionProperty.Section == _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec &&
                            _SectionProperty.Material == _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat)
                          m_Controller.GetSelectionController().AddElementToSelection(_Element);
                      }
                    }
                  }
                  else
                  {
                    foreach (Element _Element in _Model.Elements)
                    {
                      _Piping = _Element as Piping;

                      if (_Piping != null)
                      {
                        // The pipe key is built as in FillSections, including the reducer's
                        // Section2, so an exact string match finds every pipe grouped into the
                        // clicked row.
                        _Sp = m_SpecController.GetSpecificationOfSection(_Piping, 0);
                        _NmSec = _Piping.Section.Name;
                        _DSec = _Piping.Section.Description;
                        _NmMat = _Piping.Material.Name;
                        _DMat = _Piping.Material.Description;

                        _Reducer = _Piping as Reducer;
                        if (_Reducer != null)
                        {
                          _NmSec = _Reducer.Section2.Name;
                          _DSec = _Reducer.Section2.Description;
                        }

                        if (_SectionProperty.Specification == _Sp &&
                            _SectionProperty.Section == _NmSec + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DSec &&
                            _SectionProperty.Material == _NmMat + Configurations.ParamsDatabaseConfig.HiddenString(92) + _DMat)
                          m_Controller.GetSelectionController().AddElementToSelection(_Element);
                      }
                    }
                  }
                }
                else
                {
                  EndConditionProperty _EndConditionProperty = rowObject as EndConditionProperty;
                  if (_EndConditionProperty != null)
                  {
                    double _Mismatch;
                    double _Fillet;
                    double _TMax;
                    string jointType;

                    jointType = _EndConditionProperty.JointType;
                    // Row values are already in display units and rounded. The node values are
                    // converted into display units and rounded, as when the rows were built.
                    _Mismatch = _EndConditionProperty.Mismatch;
                    _Fillet = _EndConditionProperty.Fillet;
                    _TMax = _EndConditionProperty.TMax;

                    foreach (Node _Node in _Model.Nodes)
                    {
                      if (ModelHelper.IsNodeABendNode3(_Model, _Node) != null || ModelHelper.IsNodeaValveSpecialNode(_Model, _Node) != null)
                        continue;

                      // Node values are converted and rounded exactly as in FillEndConditions, so
                      // exact == on the doubles matches the stored row values.
                      if (jointType == ConnectionHelper.GetConnectionTypeString(m_Application, _Node.JointType)
                          && _Mismatch == Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.Mismatch), m_Precision)
                          && _Fillet == Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.FilletLength), m_Precision)
                          && _TMax == Math.Round(_Model.Units.ConvertFromMKS(UNIT.Length, _Node.TMax), m_Precision))
                      {
                        // Matching nodes, not elements, are added, matching the node selection
                        // type set by FillEndConditions.
                        m_Controller.GetSelectionController().AddNodeToSelection(_Node);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      // Runs on every call, including a null row, so listeners and the view update after the
      // selection is cleared.
      m_Controller.SelectionChanged();
      // Centers the view on whatever is now selected. The two flags are passed as true in every
      // call here.
      m_Controller.GetDrawController().CenterViewToSelected(m_Controller.GetSelectionController().selectedList, true, true);
    }

    /// <summary>
    /// Receives the display index of a clicked column header. Its body is empty, so a header click
    /// has no effect beyond reaching here.
    /// </summary>
    public void PropertyTabPageColumnHeaderClick(int column)
    {
    }
    #endregion

    #region PageEvents

    /// <summary>
    /// A single selected row selects its items. Zero or several selected rows pass null, which only
    /// clears the selection.
    /// </summary>
    void Page_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (dataGrid.SelectedItems.Count == 1)
      {
        PropertyTabPageRowSelection(dataGrid.SelectedItems[0]);
        return;
      }
      PropertyTabPageRowSelection(null);
    }

    void DataGrid_GotFocus(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Walks up the visual tree from the clicked element to the enclosing DataGridColumnHeader. A
    /// click outside any header reaches a null parent and returns.
    /// </summary>
    void ColumnHeader_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      int _Column = 0;

      DependencyObject _Object;
      _Object = (DependencyObject)e.OriginalSource;

      while (true)
      {
        if (_Object == null)
          return;
        if (_Object is DataGridColumnHeader)
        {
          break;
        }

        _Object = VisualTreeHelper.GetParent(_Object);
      }

      // Headers with no Column, such as the filler header after the last column, are ignored.
      if ((_Object as DataGridColumnHeader).Column == null)
        return;

      // DisplayIndex gives the column's on-screen position, which can differ from its position in
      // Columns after the user reorders columns.
      _Column = (_Object as DataGridColumnHeader).Column.DisplayIndex;

      PropertyTabPageColumnHeaderClick(_Column);
    }

    void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Copying goes through the helper, which works on the grid's current selection.
      Obdanix.Helper.WPFUtils.CopyDatagridSelectionToClipboard(dataGrid);
    }
    #endregion

    #region Variables


    /// <summary>
    /// Set in SetApplication and needed for joint type strings in end-condition rows and their
    /// selection.
    /// </summary>
    private Obdanix.SDK.IObdanixApplication m_Application;
    /// <summary>
    /// Supplies the selection controller (model and current selection), the draw controller
    /// (coloring, current module, view) and the SelectionChanged notification.
    /// </summary>
    private Obdanix.MetaPiping.Conception.IPropertyPageController m_Controller;
    /// <summary>
    /// Set through SetSpecificationController and used only for pipe specification strings.
    /// </summary>
    private SpecController m_SpecController;
    /// <summary>
    /// Number of decimal digits for rounding end-condition lengths. Rows and row selection must use
    /// the same value, or exact comparisons stop matching.
    /// </summary>
    private int m_Precision;
    /// <summary>
    /// Passed with each node color. It is replaced in SetApplication only when the settings value
    /// is non-zero.
    /// </summary>
    private int m_NodeColorValue;

    #endregion
  }
}
