/*
 * A WPF page that edits one extension length for a pipe. SetValues fills the text box and the
 * stored value. The button parses the text and calls the change callback, and callers then read
 * the value through GetExtend or GetReportProperties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for FEAPipePropertiesPage.xaml
    /// </summary>
    public partial class FEAPipePropertiesPage : Page
    {
        private Action mChangedMethod;

        private double mTmpExtend;
        private double mExtend;

        /// <summary>The pipe's extension length; a change is handed to the window.</summary>
        public FEAPipePropertiesPage(Action aChangedMethod)
        {
            InitializeComponent();
            mChangedMethod = aChangedMethod;
        }

        public void SetValues(double aExtend)
        {
            ExtendTextbox.Text = aExtend.ToString();
            mExtend = aExtend;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // TryParse sets mExtend to 0 on text it cannot read, such as "abc", and the callback
            // still fires.
            double.TryParse(ExtendTextbox.Text, out mExtend);

            // A negative entry such as -2 becomes mTmpExtend, which holds its default of 0 here.
            if ( mExtend < 0 )
            {
                mExtend = mTmpExtend;
            }

            if ( mChangedMethod != null )
            {
                mChangedMethod();
            }
        }

        public double GetExtend()
        {
            return mExtend;
        }

        public Dictionary<string, string> GetReportProperties()
        {
            // The value is reported in metres, so 1.5 becomes "1.5 m".
            return new Dictionary<string, string> 
            {
                { "Extend", mExtend.ToString() + " m"},
            };
        }
    }
}
