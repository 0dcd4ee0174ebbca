/*
 * Edits a clamp library stored as a JSON file and shows it as a tree of editable rows: general
 * settings, then each pipe size with its list of clamps and their force values. The hierarchy host
 * calls OnEvent to open, create or drop a library. Opening loads the clamp model and the pipe
 * library it refers to, and those supply the units. Refresh rebuilds the whole tree, and the tree
 * calls back into the OnInit handlers to fill each cell by row header and column index. The change
 * and button handlers write edits into the model, save the file at once, and rebuild the tree when
 * the row layout changes. SetSelected and GetSelected let a caller preset one clamp and read back
 * the clicked clamp, converted to MKS if asked.
 */
namespace Obdanix.MetaPiping.Pages
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using Obdanix.Controls;
  using Obdanix.Helper;
  using Obdanix.MetaPiping.Core;
  using Obdanix.MetaPiping.Specification;
  using Obdanix.SDK;
  using Obdanix.Treeview;

  /// <summary>
  /// Interaction logic for ClampPropertiesPage.xaml
  /// </summary>
  public partial class ClampPropertiesPage : Page
  {
        public ClampPropertiesPage()
        {
            InitializeComponent();
        }

    /// <summary>
    /// Host application used for translated labels and for locating pipe libraries.
    /// </summary>
    private IObdanixApplication application;

    /// <summary>
    /// Library being edited; null means nothing is open, and Refresh then leaves the tree empty.
    /// </summary>
    private ClampLibraryModel clampModel;

    /// <summary>
    /// Pipe library named by the clamp library. It supplies the sizes offered by the add-size
    /// button and, through LoadPipeLibrary, the units.
    /// </summary>
    private PipingLibraryModel pipeModel;

    /// <summary>
    /// Path every edit is saved to. It is set on OpenItem even when the file does not exist.
    /// </summary>
    private string libraryFile;

    /// <summary>
    /// True while Refresh rebuilds the tree. The change and click handlers return early, so filling
    /// controls is not mistaken for user edits and does not trigger saves or nested refreshes.
    /// </summary>
    private bool updating;

    /// <summary>
    /// When false, editors are disabled, most buttons are hidden, and Refresh lists only sizes
    /// matching diameter and clamps matching clampType.
    /// </summary>
    private bool editable = true;

    /// <summary>
    /// True only during the Refresh run by OpenItem, so the expand state of the previous file is
    /// neither memorized nor restored.
    /// </summary>
    private bool loading;

    /// <summary>
    /// Accent brush for secondary text such as the units value and the dimension column headers.
    /// </summary>
    private SolidColorBrush noteColor = ResourceHelper.CreateColorBrush(ResourceHelper.BaseColors.Accent);

    /// <summary>
    /// Holds the Units object used for MKS conversion and unit labels; LoadPipeLibrary replaces it
    /// with the pipe library's units.
    /// </summary>
    private Model units = new Model();

    /// <summary>
    /// Clamp under the last mouse press in the tree, returned by GetSelected.
    /// </summary>
    private Clamp property;

    /// <summary>
    /// Pipe diameter in MKS given to SetSelected. When not editable, sizes are compared with it.
    /// </summary>
    private double diameter;

    /// <summary>
    /// Compared with 2 to decide whether fixed or movable clamps are listed when not editable.
    /// </summary>
    private int clampType;

    /// <summary>
    /// Set by SetSelected and cleared by OpenItem. When true, Refresh leaves out the name and pipe
    /// library rows.
    /// </summary>
    private bool information;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetApplication(IObdanixApplication aApplication)
    {
      // Dropping the model forces a fresh open; no refresh is done here, so the tree keeps its old
      // rows until the next Refresh.
      this.application = aApplication;
      this.clampModel = null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void TranslateAll()
    {
    }

    /// <summary>
    /// Returns whether the event was handled. Every case returns true except ShowItem, which
    /// returns false for directories so only files are offered as items.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool OnEvent(string aPath, HierarchyEventType aEventType)
    {
      bool handled = true;

      switch (aEventType)
      {
        case HierarchyEventType.ChangeLevel:
          // Changing level or deleting an item drops both models, so the Refresh below clears the
          // tree.
          this.clampModel = null;
          this.pipeModel = null;
          this.Refresh();
          break;

        case HierarchyEventType.CreateItem:
          // A new library is written under the item's Library\Hangers folder. An existing file is
          // left untouched and the user gets a translated message instead.
          string newLibraryFile = aPath + "\\Library\\Hangers\\ClampLibrary.json";
          if (!File.Exists(newLibraryFile))
          {
            new ClampLibraryModel().SaveToFile(newLibraryFile);
          }
          else
          {
            MessageBox.Show(this.application.GetTranslated("-0422-Creating a new library if you want the data persists"));
          }

          break;

        case HierarchyEventType.DeleteItem:
          this.clampModel = null;
          this.pipeModel = null;
          this.Refresh();
          break;

        case HierarchyEventType.OpenItem:
          this.libraryFile = aPath;
          this.clampModel = null;
          this.pipeModel = null;
          // loading must be set before Refresh and cleared after it; otherwise expand states from
          // the previously shown file would be memorized and reapplied to the new tree.
          this.loading = true;
          if (File.Exists(this.libraryFile))
          {
            this.clampModel = new ClampLibraryModel();
            this.clampModel.LoadFromFile(this.libraryFile);
            // The pipe library can only be loaded after the clamp model, because its name comes
            // from clampModel.PipeLibrary.
            this.pipeModel = this.LoadPipeLibrary();
            // A file opened from the hierarchy is always shown in full, including the name and
            // pipe library rows hidden by SetSelected.
            this.information = false;
          }

          this.Refresh();
          this.loading = false;
          break;

        case HierarchyEventType.ShowItem:
          handled = (File.GetAttributes(aPath) & FileAttributes.Directory) != FileAttributes.Directory;
          break;

        case HierarchyEventType.RenameItem:
          handled = true;
          break;
      }

      return handled;
    }

    /// <summary>
    /// Returns null when no clamp model is open or the named pipe library does not exist. On
    /// success it also switches units to the pipe library's unit system, so size diameters and
    /// labels are read in those units.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private PipingLibraryModel LoadPipeLibrary()
    {
      if (this.clampModel == null)
      {
        return null;
      }

      PipingLibraryViewModel viewModel = new PipingLibraryViewModel(this.application);
      if (!viewModel.LibraryExists(this.clampModel.PipeLibrary))
      {
        return null;
      }

      PipingLibraryModel model = PipingLibraryViewModel.LoadLibrary(viewModel.GetPipingDirectory(), this.clampModel.PipeLibrary);
      this.units.Units = new Units(model.Units);
      return model;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // Cleared on every press, so clicking anywhere except a clamp row leaves GetSelected with
      // nothing selected.
      this.property = null;

      if (e.Source is ExtendedGrid)
      {
        // A clamp row's cells sit in an ExtendedGrid whose parent item carries the Clamp in Tag2.
        // Other rows have no Clamp there and leave property null.
        object tag = ((ExtendedTreeviewItem)((ExtendedGrid)e.Source).Parent).Tag2;
        if (tag is Clamp)
        {
          this.property = (Clamp)tag;
        }
      }
    }

    /// <summary>
    /// Rebuilds the tree from scratch: column sets, then general rows, then a row per pipe size
    /// with a header and one row per clamp. Cell content is filled afterwards through the OnInit
    /// handlers, which dispatch on the header strings set here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Refresh()
    {
      this.updating = true;

      if (!this.loading)
      {
        this.TreeView.MemorizeExpands();
      }

      this.TreeView.Clear();

      if (this.clampModel != null)
      {
        // Columns1: label 150, value 300, button 20. Used for the general rows and each size row.
        this.TreeView.Columns1[0].Width = 150;
        this.TreeView.Columns1.Add(new TreeviewColumn("-", 300));
        this.TreeView.Columns1.Add(new TreeviewColumn("-", 20));

        // Columns2: label and one button, for the sizes group row.
        this.TreeView.Columns2[0].Width = 150;
        this.TreeView.Columns2.Add(new TreeviewColumn("-", 20));

        // Columns3: label, name, code (the clamp rows use this column for the movable/fixed
        // choice), five force columns, and two buttons (delete and curves).
        this.TreeView.Columns3[0].Width = 150;
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 150));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 150));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 75));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 75));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 75));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 75));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 75));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 20));
        this.TreeView.Columns3.Add(new TreeviewColumn("-", 20));

        // Handlers are removed before being added, so repeated Refreshes keep exactly one
        // subscription each instead of firing a handler several times per cell.
        this.TreeView.OnInitTextBlock -= this.TreeView_OnInitTextBlock;
        this.TreeView.OnInitTextBox -= this.TreeView_OnInitTextBox;
        this.TreeView.OnInitComboBox -= this.TreeView_OnInitComboBox;
        this.TreeView.OnInitButton -= this.TreeView_OnInitButton;
        this.TreeView.OnTextBoxChanged -= this.TreeView_OnTextBoxChanged;
        this.TreeView.OnComboBoxChanged -= this.TreeView_OnComboBoxChanged;
        this.TreeView.OnButtonClick -= this.TreeView_OnButtonClick;
        this.TreeView.OnInsertButtonClick -= this.TreeView_OnInsertButtonClick;

        this.TreeView.OnInitTextBlock += this.TreeView_OnInitTextBlock;
        this.TreeView.OnInitTextBox += this.TreeView_OnInitTextBox;
        this.TreeView.OnInitComboBox += this.TreeView_OnInitComboBox;
        this.TreeView.OnInitButton += this.TreeView_OnInitButton;
        this.TreeView.OnTextBoxChanged += this.TreeView_OnTextBoxChanged;
        this.TreeView.OnComboBoxChanged += this.TreeView_OnComboBoxChanged;
        this.TreeView.OnButtonClick += this.TreeView_OnButtonClick;
        this.TreeView.OnInsertButtonClick += this.TreeView_OnInsertButtonClick;

        // The column set chosen here applies to the items created after it until it is changed
        // again.
        this.TreeView.currentColumns = ColumnsIndex.Columns1;

        if (!this.information)
        {
          ExtendedTreeviewItem nameItem = new ExtendedTreeviewItem(this.TreeView, "-Name-", 0);
          nameItem.SetControlType(0, ControlType.TextBlock);
          nameItem.SetControlType(1, ControlType.TextBox);
          nameItem.SetControlType(2, ControlType.Button);
          this.TreeView.Items.Add(nameItem);

          ExtendedTreeviewItem libraryItem = new ExtendedTreeviewItem(this.TreeView, "-PIPE-", 0);
          libraryItem.SetControlType(0, ControlType.TextBlock);
          libraryItem.SetControlType(1, ControlType.TextBlock);
          libraryItem.SetControlType(2, ControlType.Button);
          this.TreeView.Items.Add(libraryItem);
        }

        // Units and the level factor rows are shown in both the full and the information view.
        ExtendedTreeviewItem unitsItem = new ExtendedTreeviewItem(this.TreeView, "-Units-", 0);
        unitsItem.SetControlType(0, ControlType.TextBlock);
        unitsItem.SetControlType(1, ControlType.TextBlock);
        unitsItem.SetControlType(2, ControlType.Button);
        this.TreeView.Items.Add(unitsItem);

        ExtendedTreeviewItem levelBItem = new ExtendedTreeviewItem(this.TreeView, "-LevelB-", 0);
        levelBItem.SetControlType(0, ControlType.TextBlock);
        levelBItem.SetControlType(1, ControlType.TextBox);
        levelBItem.SetControlType(2, ControlType.Button);
        this.TreeView.Items.Add(levelBItem);

        ExtendedTreeviewItem levelCItem = new ExtendedTreeviewItem(this.TreeView, "-LevelC-", 0);
        levelCItem.SetControlType(0, ControlType.TextBlock);
        levelCItem.SetControlType(1, ControlType.TextBox);
        levelCItem.SetControlType(2, ControlType.Button);
        this.TreeView.Items.Add(levelCItem);

        ExtendedTreeviewItem levelDItem = new ExtendedTreeviewItem(this.TreeView, "-LevelD-", 0);
        levelDItem.SetControlType(0, ControlType.TextBlock);
        levelDItem.SetControlType(1, ControlType.TextBox);
        levelDItem.SetControlType(2, ControlType.Button);
        this.TreeView.Items.Add(levelDItem);

        ExtendedTreeviewItem levelTItem = new ExtendedTreeviewItem(this.TreeView, "-LevelT-", 0);
        levelTItem.SetControlType(0, ControlType.TextBlock);
        levelTItem.SetControlType(1, ControlType.TextBox);
        levelTItem.SetControlType(2, ControlType.Button);
        this.TreeView.Items.Add(levelTItem);

        this.TreeView.currentColumns = ColumnsIndex.Columns2;

        ExtendedTreeviewItem sizesItem = new ExtendedTreeviewItem(this.TreeView, "-SIZES-", 0);
        sizesItem.SetControlType(0, ControlType.TextBlock);
        sizesItem.SetControlType(1, ControlType.Button);
        this.TreeView.Items.Add(sizesItem);

        // Each size becomes a level-1 row under the sizes group, with a dimensions header and its
        // clamp rows at level 2 below it.
        foreach (ClampSizeModel size in this.clampModel.ClampSizes)
        {
          // Size diameters are stored in library units and converted to MKS only for comparison
          // with diameter.
          double sizeDiameter = this.units.Units.ConvertToMKS(UNIT.Length, size.Diameter);
          // With editable true every size is listed; otherwise only sizes within 0.0011 of
          // diameter after conversion.
          if (this.editable || Compare.Equal(sizeDiameter, this.diameter, 0.0011))
          {
            this.TreeView.currentColumns = ColumnsIndex.Columns1;
            ExtendedTreeviewItem sizeItem = new ExtendedTreeviewItem(this.TreeView, "-SIZE-", 1);
            // Tag carries the size so the delete button and the text block handler know which size
            // the row is for.
            sizeItem.Tag = size;
            sizeItem.SetControlType(0, ControlType.TextBlock);
            sizeItem.SetControlType(1, ControlType.TextBlock);
            sizeItem.SetControlType(2, ControlType.Button);
            sizesItem.Items.Add(sizeItem);

            this.TreeView.currentColumns = ColumnsIndex.Columns3;
            ExtendedTreeviewItem headerItem = new ExtendedTreeviewItem(this.TreeView, "-DIMENSIONS-", 2);
            headerItem.Tag = size;
            headerItem.SetControlType(0, ControlType.TextBlock);
            headerItem.SetControlType(1, ControlType.TextBlock);
            headerItem.SetControlType(2, ControlType.TextBlock);
            headerItem.SetControlType(3, ControlType.TextBlock);
            headerItem.SetControlType(4, ControlType.TextBlock);
            headerItem.SetControlType(5, ControlType.TextBlock);
            headerItem.SetControlType(6, ControlType.TextBlock);
            headerItem.SetControlType(7, ControlType.TextBlock);
            headerItem.SetControlType(8, ControlType.Button);
            sizeItem.Items.Add(headerItem);

            foreach (Clamp clamp in size.Clamps)
            {
              // When not editable, clampType 2 lists only fixed clamps and any other value lists
              // only movable ones; for example, a fixed clamp is skipped when clampType is 1.
              if (!this.editable && clamp.IsFixedClamp() != (this.clampType == 2))
              {
                continue;
              }

              ExtendedTreeviewItem clampItem = new ExtendedTreeviewItem(this.TreeView, "-NOTE-", 2);
              // Tag holds the owning size, needed to remove the clamp from it, and Tag2 holds the
              // clamp itself.
              clampItem.Tag = size;
              clampItem.Tag2 = clamp;
              clampItem.SetControlType(0, ControlType.TextBlock);
              clampItem.SetControlType(1, ControlType.TextBox);
              clampItem.SetControlType(2, ControlType.ComboBox);
              clampItem.SetControlType(3, ControlType.TextBox);
              clampItem.SetControlType(4, ControlType.TextBox);
              clampItem.SetControlType(5, ControlType.TextBox);
              clampItem.SetControlType(6, ControlType.TextBox);
              clampItem.SetControlType(7, ControlType.TextBox);
              clampItem.SetControlType(8, ControlType.Button);
              clampItem.SetControlType(9, ControlType.Button);
              sizeItem.Items.Add(clampItem);
            }
          }
        }
      }

      // Paired with MemorizeExpands above: expansion is restored after the rebuild except while
      // loading a newly opened file.
      if (!this.loading)
      {
        this.TreeView.RestoreExpands();
      }

      this.updating = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnInitTextBlock(ExtendedTreeviewItem sender, TextBlock control, string header, int index)
    {
      switch (header)
      {
        case "-Name-":
          control.Text = this.application.GetTranslated("-Name-");
          control.FontWeight = FontWeights.Bold;
          break;

        case "-SIZE-":
          {
            ClampSizeModel size = (ClampSizeModel)sender.Tag;
            if (index == 0)
            {
              control.Text = size.DN;
              control.FontWeight = FontWeights.Bold;
            }
            else if (index == 1)
            {
              // The diameter is shown as stored, in library units, labelled with the current
              // length unit.
              control.Text = "Ø " + size.Diameter.ToString() + " " + this.units.Units.GetUnitLabel(UNIT.Length);
            }

            break;
          }

        case "-Units-":
          if (index == 0)
          {
            control.Text = this.application.GetTranslated("-0128-Vu");
            control.FontWeight = FontWeights.Bold;
          }
          else
          {
            control.Foreground = this.noteColor;
            // The units value comes from the clamp library, not from the units object used for
            // labels.
            control.Text = this.clampModel.Units == UNITSYSTEM.METRIC ? this.application.GetTranslated("-Metric-") : this.application.GetTranslated("-Imperial-");
          }

          break;

        case "-LevelB-":
          control.Text = this.application.GetTranslated("-Level B factor-");
          control.FontWeight = FontWeights.Bold;
          break;

        case "-LevelC-":
          control.Text = this.application.GetTranslated("-Level C factor-");
          control.FontWeight = FontWeights.Bold;
          break;

        case "-LevelD-":
          control.Text = this.application.GetTranslated("-Level D factor-");
          control.FontWeight = FontWeights.Bold;
          break;

        case "-LevelT-":
          control.Text = this.application.GetTranslated("-Level T factor-");
          control.FontWeight = FontWeights.Bold;
          break;

        case "-SIZES-":
          control.Text = this.application.GetTranslated("-0131-Size-");
          control.FontWeight = FontWeights.Bold;
          break;

        // Column 0 of the header stays empty. Each force column's tooltip starts with the current
        // force unit label.
        case "-DIMENSIONS-":
          control.Foreground = this.noteColor;
          switch (index)
          {
            case 1:
              control.Text = this.application.GetTranslated("-Name-");
              break;

            case 2:
              control.Text = this.application.GetTranslated("0130-Code");
              break;

            case 3:
              control.Text = this.application.GetTranslated("-Fa fixed-");
              control.ToolTip = this.units.Units.GetUnitLabel(UNIT.Force) + " - " + this.application.GetTranslated("-Fa fixed tooltip-");
              break;

            case 4:
              control.Text = this.application.GetTranslated("-Fa-");
              control.ToolTip = this.units.Units.GetUnitLabel(UNIT.Force) + " - " + this.application.GetTranslated("-Fa tooltip-");
              break;

            case 5:
              control.Text = this.application.GetTranslated("-Fam-");
              control.ToolTip = this.units.Units.GetUnitLabel(UNIT.Force) + " - " + this.application.GetTranslated("-Fam tooltip-");
              break;

            case 6:
              control.Text = this.application.GetTranslated("-Fbm-");
              control.ToolTip = this.units.Units.GetUnitLabel(UNIT.Force) + " - " + this.application.GetTranslated("-Fbm tooltip-");
              break;

            case 7:
              control.Text = this.application.GetTranslated("-Fb-");
              control.ToolTip = this.units.Units.GetUnitLabel(UNIT.Force) + " - " + this.application.GetTranslated("-Fb tooltip-");
              break;
          }

          break;

        case "-PIPE-":
          if (index != 0)
          {
            control.Text = this.clampModel.PipeLibrary;
          }
          else
          {
            control.Text = this.application.GetTranslated("-0096-Pipe library-");
            control.FontWeight = FontWeights.Bold;
          }

          break;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnInitTextBox(ExtendedTreeviewItem sender, TextBox control, string header, int index)
    {
      // Every text box starts enabled or disabled by editable; the force columns below may disable
      // it further.
      control.IsEnabled = this.editable;

      if (header == "-Name-")
      {
        control.Text = this.clampModel.Name;
      }
      else if (header == "-LevelB-")
      {
        control.Text = this.clampModel.LevelBFactor.ToString();
      }
      else if (header == "-LevelC-")
      {
        control.Text = this.clampModel.LevelCFactor.ToString();
      }
      else if (header == "-LevelD-")
      {
        control.Text = this.clampModel.LevelDFactor.ToString();
      }
      else if (header == "-LevelT-")
      {
        control.Text = this.clampModel.LevelTFactor.ToString();
      }
      else if (header == "-NOTE-")
      {
        Clamp clamp = (Clamp)sender.Tag2;
        switch (index)
        {
          case 1:
            control.Text = clamp.Name;
            break;

          // Fa is shown in column 3 for fixed clamps and in column 4 for movable ones; whichever
          // column does not apply is emptied, disabled and greyed.
          case 3:
            if (clamp.IsFixedClamp())
            {
              control.Text = clamp.Fa.ToString();
              control.Background = Brushes.White;
            }
            else
            {
              control.Text = "";
              control.IsEnabled = false;
              control.Background = Brushes.Silver;
            }

            break;

          case 4:
          case 5:
          case 6:
          case 7:
            // Fixed clamps use none of the four movable force columns, so all four are blanked and
            // disabled.
            if (clamp.IsFixedClamp())
            {
              control.Text = "";
              control.IsEnabled = false;
              control.Background = Brushes.Silver;
            }
            else
            {
              // Maps the column to the field: 4 Fa, 5 Fam, 6 Fbm, 7 Fb.
              double value = index == 4 ? clamp.Fa : index == 5 ? clamp.Fam : index == 6 ? clamp.Fbm : clamp.Fb;
              control.Text = value.ToString();
              control.Background = Brushes.White;
            }

            break;
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnInitComboBox(ExtendedTreeviewItem sender, ComboBox control, string header, int index)
    {
      control.IsEnabled = this.editable;
      // Items are cleared first because the same combo box may be filled again when the cell is
      // reinitialized.
      control.Items.Clear();

      if (header == "-NOTE-")
      {
        Clamp clamp = (Clamp)sender.Tag2;
        control.Items.Add(this.application.GetTranslated("0100-Movable"));
        control.Items.Add(this.application.GetTranslated("0099-Fixed"));
        // Index 0 is movable and 1 is fixed, matching the check in TreeView_OnComboBoxChanged.
        control.SelectedIndex = clamp.IsFixedClamp() ? 1 : 0;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnInitButton(ExtendedTreeviewItem sender, Button control, string header, int index)
    {
      // Buttons are hidden when not editable, but the curves button below is made visible again so
      // curves can still be viewed.
      control.Visibility = this.editable ? Visibility.Visible : Visibility.Hidden;

      string icon = null;

      if (header == "-PIPE-")
      {
        icon = "/Icons/Repeat.png";
      }
      else if (header == "-SIZES-" || header == "-DIMENSIONS-")
      {
        icon = "/Icons/Create.png";
      }
      else if (header == "-SIZE-")
      {
        icon = "/Icons/Delete.png";
      }
      else if (header == "-NOTE-")
      {
        Clamp clamp = (Clamp)sender.Tag2;
        // Column 8 is always delete. Column 9 shows the curves icon only for movable clamps; a
        // fixed clamp's column 9 button gets no icon.
        if (index == 8)
        {
          icon = "/Icons/Delete.png";
        }
        else if (!clamp.IsFixedClamp())
        {
          icon = "/Icons/Charts.png";
          control.Visibility = Visibility.Visible;
        }
      }

      if (icon != null)
      {
        // Icons are loaded from relative resource paths and shown at 16 by 16.
        BitmapImage bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.UriSource = new Uri(icon, UriKind.Relative);
        bitmap.EndInit();

        Image image = new Image();
        image.Width = 16;
        image.Height = 16;
        image.Source = bitmap;
        control.Content = image;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnTextBoxChanged(ExtendedTreeviewItem sender, TextBox control, string header, int index)
    {
      if (this.updating)
      {
        return;
      }

      double value;
      // On a parse failure value is left at 0, so a level factor or force typed as text that does
      // not parse under the current culture is saved as 0; for example "2.5x" stores 0.
      double.TryParse(control.Text, out value);

      if (header == "-Name-")
      {
        this.clampModel.Name = control.Text;
      }
      else if (header == "-LevelB-")
      {
        this.clampModel.LevelBFactor = value;
      }
      else if (header == "-LevelC-")
      {
        this.clampModel.LevelCFactor = value;
      }
      else if (header == "-LevelD-")
      {
        this.clampModel.LevelDFactor = value;
      }
      else if (header == "-LevelT-")
      {
        this.clampModel.LevelTFactor = value;
      }
      else if (header == "-NOTE-")
      {
        Clamp clamp = (Clamp)sender.Tag2;
        switch (index)
        {
          case 1:
            clamp.Name = control.Text;
            break;

          case 3:
          // Columns 3 and 4 both edit Fa; only one of them is enabled for a given clamp.
          case 4:
            clamp.Fa = value;
            break;

          case 5:
            clamp.Fam = value;
            break;

          case 6:
            clamp.Fbm = value;
            break;

          case 7:
            clamp.Fb = value;
            break;
        }
      }
      else
      {
        // Unrecognised headers return before the save, so only real model edits write the file.
        return;
      }

      // Every accepted keystroke saves the whole library to libraryFile immediately.
      this.clampModel.SaveToFile(this.libraryFile);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnComboBoxChanged(ExtendedTreeviewItem sender, ComboBox control, string header, int index)
    {
      if (this.updating)
      {
        return;
      }

      if (header == "-NOTE-")
      {
        Clamp clamp = (Clamp)sender.Tag2;
        // No fixed flag is stored here; only the force values change. Switching to fixed zeroes
        // Fam, Fbm and Fb and keeps Fa. Switching to movable sets Fb to 1. For example, Fam 5, Fbm
        // 3, Fb 2 become 0, 0, 0 when made fixed.
        if (control.SelectedIndex == 1)
        {
          clamp.Fam = 0;
          clamp.Fbm = 0;
          clamp.Fb = 0;
        }
        else
        {
          clamp.Fb = 1;
        }

        this.clampModel.SaveToFile(this.libraryFile);
        // The rebuilt row reads its state back through IsFixedClamp, which enables and disables
        // the matching force columns.
        this.Refresh();
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnButtonClick(ExtendedTreeviewItem sender, Button control, string header, int index)
    {
      if (this.updating)
      {
        return;
      }

      if (header == "-PIPE-")
      {
        PipingLibraryViewModel viewModel = new PipingLibraryViewModel(this.application);
        List<string> libraries = viewModel.GetPipeLibraries();
        if (libraries.Count > 0)
        {
          int selected = new ComboWindow().ShowModal("0124-Size", "0136-Clamp standard", libraries, 0, "O.K.", "-0034-Cancel");
          // Picking the library already in use does nothing. A different one clears all sizes,
          // since they were taken from the old library, and the pipe library's units are adopted.
          if (selected > -1 && this.clampModel.PipeLibrary != libraries[selected])
          {
            this.clampModel.ClampSizes.Clear();
            this.clampModel.PipeLibrary = libraries[selected];
            this.pipeModel = this.LoadPipeLibrary();
            this.clampModel.Units = this.pipeModel.Units;
            this.clampModel.SaveToFile(this.libraryFile);
            this.Refresh();
          }
        }
      }
      else if (header == "-SIZES-")
      {
        if (this.pipeModel != null)
        {
          // Both lists are requested with the same limit so sizes[i] and diameters[i] describe the
          // same pipe size.
          List<string> sizes = this.pipeModel.GetAscendantPipeSizes(99999999);
          List<double> diameters = this.pipeModel.GetAscendantPipeDiameters(99999999);
          int selected = new ComboWindow().ShowModal("0124-Size", "0135-Diameter @", sizes, 0, "O.K.", "-0034-Cancel");
          if (selected > -1)
          {
            // The new size stores the pipe library's designation and diameter as given, in that
            // library's units, and starts with no clamps.
            this.clampModel.ClampSizes.Add(new ClampSizeModel() { DN = sizes[selected], Diameter = diameters[selected] });
            this.clampModel.SaveToFile(this.libraryFile);
            this.Refresh();
          }
        }
      }
      else if (header == "-SIZE-")
      {
        ClampSizeModel size = (ClampSizeModel)sender.Tag;
        this.clampModel.ClampSizes.Remove(size);
        this.clampModel.SaveToFile(this.libraryFile);
        this.Refresh();
      }
      else if (header == "-DIMENSIONS-")
      {
        ClampSizeModel size = (ClampSizeModel)sender.Tag;
        // A new default clamp is appended to this size's list and appears as a new row after the
        // Refresh.
        Clamp clamp = new Clamp();
        size.Clamps.Add(clamp);
        this.clampModel.SaveToFile(this.libraryFile);
        this.Refresh();
      }
      else if (header == "-NOTE-")
      {
        ClampSizeModel size = (ClampSizeModel)sender.Tag;
        Clamp clamp = (Clamp)sender.Tag2;
        // Column 8 deletes the clamp from its size. Any other button on the row opens the curves
        // window, and only for movable clamps.
        if (index == 8)
        {
          size.Clamps.Remove(clamp);
          this.clampModel.SaveToFile(this.libraryFile);
          this.Refresh();
        }
        else if (!clamp.IsFixedClamp())
        {
          new ShowClampCurvesWindow(clamp).ShowDialog();
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TreeView_OnInsertButtonClick(ExtendedTreeviewItem sender, Button control, string header, int aColumnIndex)
    {
    }

    /// <summary>
    /// Method for retrieving the properties
    /// </summary>
    /// <param name="aConvertToMKS">Convert to use default units</param>
    /// <returns>The selected clamp</returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Clamp GetSelected(bool aConvertToMKS)
    {
      // Without conversion, or with nothing selected, the clicked clamp object itself is returned,
      // which may be null.
      if (aConvertToMKS && this.property != null)
      {
        // A new Clamp is built from the selection and converted from the library units, so the
        // clamp held by the model is not converted.
        Clamp mKSClamp = new Clamp(this.property);
        mKSClamp.ConvertToMKS(this.clampModel.Units);

        // The library-wide level factors are copied onto the returned clamp so the caller receives
        // them together with its forces.
        mKSClamp.LevelBFactor = this.clampModel.LevelBFactor;
        mKSClamp.LevelCFactor = this.clampModel.LevelCFactor;
        mKSClamp.LevelDFactor = this.clampModel.LevelDFactor;
        mKSClamp.LevelTFactor = this.clampModel.LevelTFactor;

        return mKSClamp;
      }

      return this.property;
    }

    /// <summary>
    /// Method for presetting the properties
    /// </summary>
    /// <param name="aUserUnits">User units</param>
    /// <param name="aMKSClamp">Clamp length properties in meters</param>
    /// <param name="aPipeMKSDiameter">Pipe size diameter in meters</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetSelected(UNITSYSTEM aUserUnits, Clamp aMKSClamp, double aPipeMKSDiameter)
    {
      // Builds a library model from the single given clamp, in the caller's units and for the
      // given diameter, and switches to the information view. Neither libraryFile nor pipeModel is
      // changed here.
      this.clampModel = new ClampLibraryModel(aMKSClamp, aUserUnits, aPipeMKSDiameter);
      this.diameter = aPipeMKSDiameter;
      this.information = true;
      this.Refresh();
    }
  }
}
