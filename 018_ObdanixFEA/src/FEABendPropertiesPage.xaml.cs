using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    /// <summary>
    /// Bend extend properties page
    /// </summary>
    public partial class FEABendPropertiesPage : Page
    {
        #region Private Fields

        private Action _OnPropertyChanged;

        private double _DefaultExtend = 0;
        private double _Extend = 0;

        /// <summary>The bend's extension length; a change is handed to the window.</summary>
        public FEABendPropertiesPage(Action aOnPropertyChanged)
        {
            InitializeComponent();
            _OnPropertyChanged = aOnPropertyChanged;
        }

        #endregion

        #region FEA BendPropertiesPage Functions

        /// <summary>
        /// Extend Ceneter To End Setting
        /// </summary>
        /// <param name="aExtend">Value to be set</param>
        public void SetValues(double aExtend)
        {
            this.ExtendTextbox.Text = aExtend.ToString();
            this._Extend = aExtend;
        }

        void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Non-numeric text makes TryParse set the extent to 0 rather than keep the previous
            // value.
            Double.TryParse(this.ExtendTextbox.Text, out this._Extend);

            // Negative input falls back to the default of 0, so the stored extent is never
            // negative.
            if (this._Extend < 0)
                this._Extend = this._DefaultExtend;

            // Callers are notified after every Apply, even when the entered text was rejected.
            if (this._OnPropertyChanged != null)
                this._OnPropertyChanged();
        }

        /// <summary>
        /// Extend Ceneter To End
        /// </summary>
        /// <returns>Value if gets failed returns 0 and if succeded value</returns>
        public double GetExtend()
        {
            return this._Extend;
        }

        /// <summary>
        /// Provide values fo report
        /// </summary>
        /// <returns>Values for report</returns>
        public Dictionary<string, string> GetReportProperties()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The unit suffix is appended to the number, e.g. 150 becomes "150" followed by that
            // suffix.
            dic[StrategyVisitorWrapper.HiddenString(2800)] = this._Extend.ToString() + StrategyVisitorWrapper.HiddenString(2804);

            return dic;
        }

        #endregion
    }
}
