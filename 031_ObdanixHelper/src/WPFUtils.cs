using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Obdanix.Helper
{
    /// <summary>
    /// WPF helpers shared by the plug-ins: images for ribbon buttons and pages, the colour map used
    /// for legends and coloured drawings, data grid columns and row editing, and bitmap clean-up for
    /// report pictures.
    /// </summary>
    public static class WPFUtils
    {
        /// <summary>
        /// Loads an image by the name the callers give: a pack URI, an "/Assembly;component/path"
        /// resource, a manifest resource name, or a file relative to the program's folder. Returns
        /// null when no such image can be found.
        /// </summary>
        public static BitmapImage CreateBitmapImage(string aName)
        {
            if (string.IsNullOrEmpty(aName))
                return null;
            try
            {
                if (aName.StartsWith("pack:", StringComparison.OrdinalIgnoreCase) || aName.Contains(";component/"))
                {
                    string uri = aName.StartsWith("pack:", StringComparison.OrdinalIgnoreCase) ? aName : "pack://application:,,,/" + aName.TrimStart('/');
                    return LoadBitmap(image => image.UriSource = new Uri(uri, UriKind.Absolute));
                }
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, aName);
                if (File.Exists(file))
                    return LoadBitmap(image => image.UriSource = new Uri(Path.GetFullPath(file)));
                Assembly assembly = typeof(WPFUtils).Assembly;
                string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n == aName || n.EndsWith("." + aName.Replace('/', '.'), StringComparison.OrdinalIgnoreCase));
                if (resource != null)
                    return LoadBitmap(image => image.StreamSource = assembly.GetManifestResourceStream(resource));
            }
            catch (Exception)
            {
                // A resource named but not shipped gives no image.
            }
            return null;
        }

        static BitmapImage LoadBitmap(Action<BitmapImage> aSetSource)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            aSetSource(image);
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Colour map from blue (0) through cyan, green and yellow to red (1); values outside
        /// [0, 1] are clamped.
        /// </summary>
        static void GetMapRgb(double aValue, out byte aRed, out byte aGreen, out byte aBlue)
        {
            if (double.IsNaN(aValue) || aValue < 0.0)
                aValue = 0.0;
            else if (aValue > 1.0)
                aValue = 1.0;
            double r = Math.Min(Math.Max(Math.Min(4.0 * aValue - 1.5, -4.0 * aValue + 4.5), 0.0), 1.0);
            double g = Math.Min(Math.Max(Math.Min(4.0 * aValue - 0.5, -4.0 * aValue + 3.5), 0.0), 1.0);
            double b = Math.Min(Math.Max(Math.Min(4.0 * aValue + 0.5, -4.0 * aValue + 2.5), 0.0), 1.0);
            aRed = (byte)Math.Round(r * 255.0);
            aGreen = (byte)Math.Round(g * 255.0);
            aBlue = (byte)Math.Round(b * 255.0);
        }

        /// <summary>Map colour of a fraction in [0, 1], for drawings (System.Drawing).</summary>
        public static System.Drawing.Color GetMapColor(double aValue)
        {
            GetMapRgb(aValue, out byte r, out byte g, out byte b);
            return System.Drawing.Color.FromArgb(255, r, g, b);
        }

        /// <summary>Map colour of one of the eight iso-levels 0 to 7 used by contour plots.</summary>
        public static System.Drawing.Color GetMapColor(int aLevel)
        {
            return GetMapColor(aLevel / 7.0);
        }

        /// <summary>The same map colour as GetMapColor, for WPF brushes.</summary>
        public static Color _GetMapColor(double aValue)
        {
            GetMapRgb(aValue, out byte r, out byte g, out byte b);
            return Color.FromArgb(255, r, g, b);
        }

        /// <summary>
        /// Adds a text column bound to aBindingPath. aResourceKey, when not empty, names a
        /// converter or a cell style found in the grid's resources.
        /// </summary>
        public static DataGridTextColumn AddDatagridColumn(DataGrid aDataGrid, string aHeader, string aBindingPath, int aWidth, FontWeight aFontWeight, string aResourceKey)
        {
            object resource = string.IsNullOrEmpty(aResourceKey) ? null : aDataGrid.TryFindResource(aResourceKey);
            DataGridTextColumn column = AddDatagridColumn(aDataGrid, aHeader, aBindingPath, aWidth, aFontWeight, resource as IValueConverter);
            if (resource is Style style)
                column.CellStyle = style;
            return column;
        }

        public static DataGridTextColumn AddDatagridColumn(DataGrid aDataGrid, string aHeader, string aBindingPath, int aWidth, FontWeight aFontWeight, IValueConverter aConverter)
        {
            Binding binding = new Binding(aBindingPath);
            if (aConverter != null)
                binding.Converter = aConverter;
            DataGridTextColumn column = new DataGridTextColumn
            {
                Header = aHeader,
                Binding = binding,
                MinWidth = aWidth,
                FontWeight = aFontWeight,
                IsReadOnly = aDataGrid.IsReadOnly
            };
            aDataGrid.Columns.Add(column);
            return column;
        }

        public static DataGridTextColumn AddDatagridColumn(DataGrid aDataGrid, string aHeader, string aBindingPath, int aWidth)
        {
            return AddDatagridColumn(aDataGrid, aHeader, aBindingPath, aWidth, FontWeights.Regular, "");
        }

        /// <summary>
        /// Adds a narrow column whose cells are filled with the brush held by the row's
        /// aColorPath property (the legend colour of the row).
        /// </summary>
        public static DataGridTextColumn AddDatagridColoredColumn(DataGrid aDataGrid, string aHeader, string aColorPath, int aWidth)
        {
            Style style = new Style(typeof(DataGridCell));
            style.Setters.Add(new Setter(Control.BackgroundProperty, new Binding(aColorPath)));
            DataGridTextColumn column = new DataGridTextColumn
            {
                Header = aHeader,
                Width = aWidth,
                IsReadOnly = true,
                CellStyle = style
            };
            aDataGrid.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Adds a text column on a coloured background; the text colour is taken from the row's
        /// aFontColorPath property when one is named.
        /// </summary>
        public static DataGridTextColumn AddDatagridColoredFontColumn(DataGrid aDataGrid, string aHeader, string aBindingPath, string aFontColorPath, int aWidth, FontWeight aFontWeight, Brush aBackground, string aResourceKey)
        {
            DataGridTextColumn column = AddDatagridColumn(aDataGrid, aHeader, aBindingPath, aWidth, aFontWeight, aResourceKey);
            Style style = new Style(typeof(DataGridCell), column.CellStyle);
            style.Setters.Add(new Setter(Control.BackgroundProperty, aBackground));
            if (!string.IsNullOrEmpty(aFontColorPath))
                style.Setters.Add(new Setter(Control.ForegroundProperty, new Binding(aFontColorPath)));
            column.CellStyle = style;
            return column;
        }

        /// <summary>Inserts a new row above the selected one (at the top when none is selected).</summary>
        public static void InsertDatagridRowAbove<T>(DataGrid aDataGrid, ObservableCollection<T> aRows)
        {
            int index = aDataGrid.SelectedIndex;
            InsertRow(aDataGrid, aRows, index < 0 ? 0 : index);
        }

        /// <summary>Inserts a new row below the selected one (at the end when none is selected).</summary>
        public static void InsertDatagridRowBelow<T>(DataGrid aDataGrid, ObservableCollection<T> aRows)
        {
            int index = aDataGrid.SelectedIndex;
            InsertRow(aDataGrid, aRows, index < 0 ? aRows.Count : index + 1);
        }

        static void InsertRow<T>(DataGrid aDataGrid, ObservableCollection<T> aRows, int aIndex)
        {
            aRows.Insert(Math.Min(aIndex, aRows.Count), Activator.CreateInstance<T>());
            aDataGrid.SelectedIndex = Math.Min(aIndex, aRows.Count - 1);
        }

        /// <summary>Removes the rows selected in the grid (the rows of the selected cells).</summary>
        public static void DeleteDatagridRow<T>(DataGrid aDataGrid, ObservableCollection<T> aRows)
        {
            var selected = aDataGrid.SelectedCells.Select(c => c.Item).Concat(aDataGrid.SelectedItems.Cast<object>()).OfType<T>().Distinct().ToList();
            foreach (T row in selected)
                aRows.Remove(row);
        }

        /// <summary>Switches the grid between whole-row and single-cell selection.</summary>
        public static void SwitchDatagridSelectionMode(DataGrid aDataGrid)
        {
            aDataGrid.SelectionUnit = aDataGrid.SelectionUnit == DataGridSelectionUnit.FullRow ? DataGridSelectionUnit.Cell : DataGridSelectionUnit.FullRow;
        }

        /// <summary>Renumbers the row headers (1, 2, ...) after rows are added or removed.</summary>
        public static void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e, DataGrid aDataGrid)
        {
            ItemContainerGenerator generator = aDataGrid.ItemContainerGenerator;
            for (int i = 0; i < aDataGrid.Items.Count; i++)
            {
                if (generator.ContainerFromIndex(i) is DataGridRow row)
                    row.Header = (i + 1).ToString();
            }
        }

        /// <summary>Copies the selected cells, with the column headers, to the clipboard as text.</summary>
        public static void CopyDatagridSelectionToClipboard(DataGrid aDataGrid)
        {
            if (aDataGrid.SelectedCells.Count == 0)
                aDataGrid.SelectAllCells();
            aDataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            ApplicationCommands.Copy.Execute(null, aDataGrid);
        }

        /// <summary>Crops the rows and columns of white pixels around a picture.</summary>
        public static System.Drawing.Bitmap RemoveWhiteBorders(System.Drawing.Bitmap aBitmap)
        {
            int left = aBitmap.Width, top = aBitmap.Height, right = -1, bottom = -1;
            for (int y = 0; y < aBitmap.Height; y++)
            {
                for (int x = 0; x < aBitmap.Width; x++)
                {
                    System.Drawing.Color c = aBitmap.GetPixel(x, y);
                    if (c.A == 0 || (c.R == 255 && c.G == 255 && c.B == 255))
                        continue;
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                    top = Math.Min(top, y);
                    bottom = Math.Max(bottom, y);
                }
            }
            if (right < 0)
                return aBitmap;
            return aBitmap.Clone(new System.Drawing.Rectangle(left, top, right - left + 1, bottom - top + 1), aBitmap.PixelFormat);
        }

        /// <summary>Draws aOverlay over aBase and returns the combined picture.</summary>
        public static System.Drawing.Bitmap OverlayBitmaps(System.Drawing.Bitmap aBase, System.Drawing.Bitmap aOverlay)
        {
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(aBase.Width, aBase.Height);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result))
            {
                graphics.DrawImage(aBase, 0, 0, aBase.Width, aBase.Height);
                if (aOverlay != null)
                    graphics.DrawImage(aOverlay, 0, 0, aBase.Width, aBase.Height);
            }
            return result;
        }

        /// <summary>Converts a WPF image into a System.Drawing bitmap (PNG round trip).</summary>
        public static System.Drawing.Bitmap ConvertImageSourceToBitmap(ImageSource aImage)
        {
            if (!(aImage is BitmapSource source))
                return null;
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return new System.Drawing.Bitmap(stream);
        }
    }
}
