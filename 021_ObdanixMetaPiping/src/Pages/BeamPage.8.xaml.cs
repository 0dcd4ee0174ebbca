namespace Obdanix.MetaPiping.Pages {
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Obdanix.MetaPiping.Conception;
    using Obdanix.MetaPiping.Conception.Configurations;

    /// <summary>
    /// Interaction logic for BeamPage.xaml
    /// </summary>
    public partial class BeamPage : System.Windows.Controls.Page, Obdanix.MetaPiping.Conception.IObdanixLeftPage, System.Windows.Markup.IComponentConnector {

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            if (ParamsDatabaseConfig.InvokeReponse(296)) {
                return;
            }
            switch (connectionId) {
                case 1:
                    this.TitleFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 2:
                    this.MessageFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 3:
                    this.BeamProperties = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 4:
                    this.BeamPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 5:
                    this.BeamType = ((System.Windows.Controls.ComboBox)(target));
                    this.BeamType.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ValidateSingleton);
                    return;
                case 6:
                    this.LengthText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 7:
                    this.EText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 8:
                    this.Length = ((System.Windows.Controls.TextBox)(target));
                    this.Length.SelectionChanged += new System.Windows.RoutedEventHandler(this.ForgotSingleton);
                    return;
                case 9:
                    this.E = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 10:
                    this.R1Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 11:
                    this.R2Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 12:
                    this.R1 = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 13:
                    this.R2 = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 14:
                    this.D1Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 15:
                    this.D1 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 16:
                    this.Radio1 = ((System.Windows.Controls.RadioButton)(target));
                    this.Radio1.Checked += new System.Windows.RoutedEventHandler(this.CreateSingleton);
                    return;
                case 17:
                    this.D2Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 18:
                    this.D2 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 19:
                    this.Radio2 = ((System.Windows.Controls.RadioButton)(target));
                    this.Radio2.Checked += new System.Windows.RoutedEventHandler(this.CreateSingleton);
                    return;
                case 20:
                    this.D3Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 21:
                    this.D3 = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 22:
                    this.Radio3 = ((System.Windows.Controls.RadioButton)(target));
                    this.Radio3.Checked += new System.Windows.RoutedEventHandler(this.CreateSingleton);
                    return;
                case 23:
                    this.MaterialFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 24:
                    this.AllTypeGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 25:
                    this.HTText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 26:
                    this.TWText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 27:
                    this.HT = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 28:
                    this.TW = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 29:
                    this.BFText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 30:
                    this.TFText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 31:
                    this.BF = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 32:
                    this.TF = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 33:
                    this.Type0Grid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 34:
                    this.ARText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 35:
                    this.AR = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 36:
                    this.XSText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 37:
                    this.XS = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 38:
                    this.YSText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 39:
                    this.YS = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 40:
                    this.IXText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 41:
                    this.IX = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 42:
                    this.IYText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 43:
                    this.IY = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 44:
                    this.ITText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 45:
                    this.IT = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 46:
                    this.InsertText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 47:
                    this.ChkInsert = ((System.Windows.Controls.CheckBox)(target));
                    this.ChkInsert.Click += new System.Windows.RoutedEventHandler(this.PrintSingleton);
                    return;
                case 48:
                    this.StructurePanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 49:
                    this.SectionCombobox = ((System.Windows.Controls.ComboBox)(target));
                    this.SectionCombobox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ComputeSingleton);
                    return;
                case 50:
                    this.HTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 51:
                    this.BTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 52:
                    this.TWTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 53:
                    this.TFTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 54:
                    this.chkCable = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 55:
                    this.SectionCanvas = ((System.Windows.Controls.Canvas)(target));
                    return;
                case 56:
                    this.GraphicalEndingGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 57:
                    this.Extremity1Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 58:
                    this.Extremity1Combo = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 59:
                    this.Extremity2Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 60:
                    this.Extremity2Combo = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 61:
                    this.Beam1Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 62:
                    this.Beam1Combo = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 63:
                    this.Beam2Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 64:
                    this.Beam2Combo = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 65:
                    this.Offset1Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 66:
                    this.Offset1Textbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 67:
                    this.Offset2Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 68:
                    this.Offset2Textbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 69:
                    this.Joint1Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 70:
                    this.Joint1Combo = ((System.Windows.Controls.ComboBox)(target));
                    this.Joint1Combo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ChangeSingleton);
                    return;
                case 71:
                    this.Joint2Text = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 72:
                    this.Joint2Combo = ((System.Windows.Controls.ComboBox)(target));
                    this.Joint2Combo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ChangeSingleton);
                    return;
                case 73:
                    this.EditJoint1 = ((System.Windows.Controls.Button)(target));
                    this.EditJoint1.Click += new System.Windows.RoutedEventHandler(this.PatchSingleton);
                    return;
                case 74:
                    this.EditJoint2 = ((System.Windows.Controls.Button)(target));
                    this.EditJoint2.Click += new System.Windows.RoutedEventHandler(this.PostSingleton);
                    return;
                case 75:
                    this.CopyJoint1 = ((System.Windows.Controls.Button)(target));
                    this.CopyJoint1.Click += new System.Windows.RoutedEventHandler(this.QuerySingleton);
                    return;
                case 76:
                    this.PasteJoint1 = ((System.Windows.Controls.Button)(target));
                    this.PasteJoint1.Click += new System.Windows.RoutedEventHandler(this.ResetSingleton);
                    return;
                case 77:
                    this.CopyJoint2 = ((System.Windows.Controls.Button)(target));
                    this.CopyJoint2.Click += new System.Windows.RoutedEventHandler(this.UpdateSingleton);
                    return;
                case 78:
                    this.PasteJoint2 = ((System.Windows.Controls.Button)(target));
                    this.PasteJoint2.Click += new System.Windows.RoutedEventHandler(this.PopSingleton);
                    return;
                case 79:
                    this.BucklingXText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 80:
                    this.BucklingXTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 81:
                    this.BucklingYText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 82:
                    this.BucklingYTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 83:
                    this.BucklingZ = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 84:
                    this.BucklingZTextbox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 85:
                    this.LTBText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 86:
                    this.LTBCombobox = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 87:
                    this.LabelFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 88:
                    this.LocalXFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 89:
                    this.NextNodeFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 90:
                    this.OrientationFrame = ((System.Windows.Controls.Frame)(target));
                    return;
                case 91:
                    this.ButtonFrame = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 92:
                    this.Modify = ((System.Windows.Controls.Button)(target));
                    this.Modify.Click += new System.Windows.RoutedEventHandler(this.FillSingleton);
                    return;
                case 93:
                    this.Remove = ((System.Windows.Controls.Button)(target));
                    this.Remove.Click += new System.Windows.RoutedEventHandler(this.AwakeSingleton);
                    return;
                case 94:
                    this.InsertionFrame = ((System.Windows.Controls.Frame)(target));
                    return;
            }
            this._ObserverPrototype = true;
        }
        
        internal static bool ConnectProduct() {
            return true;
        }
        
        internal static bool PostProduct() {
            return false;
        }
    }
}
