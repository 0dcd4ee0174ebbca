/*
 * Keeps five reducer dimensions (an extension length, two lengths and two radii) both in text
 * boxes and in private fields. SetValues fills both at once. The click handler parses the boxes
 * back into the fields, replacing unparseable or non-positive input with a stored fallback, and
 * then notifies the owner through a callback. The getters and GetReportProperties read only the
 * fields, so they reflect the last SetValues call or click, never text that is still being edited.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Obdanix.MetaPiping.Core;
using Obdanix.Reporting;
using Obdanix.SDK;
using Obdanix.Wrappers;
using devDept.Eyeshot;
using devDept.Graphics;

namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for FEABrickReducer.xaml
    /// </summary>
    public partial class FEABrickReducerPropertiesPage : Page
    {
        /// <summary>
        /// Set by the constructor; the click handler tolerates a missing callback.
        /// </summary>
        private IObdanixApplication? mObdanixApplication;
        /// <summary>
        /// Invoked at the end of every click, once all five fields are settled, so the receiver
        /// reads a consistent set through the getters.
        /// </summary>
        private Action? mOnResultChanged;

        /// <summary>The reducer's lengths and radii; a change is handed to the window.</summary>
        public FEABrickReducerPropertiesPage(IObdanixApplication aApplication, Action aOnResultChanged)
        {
            // Creates the text boxes from the XAML that SetValues and the click handler use.
            InitializeComponent();
            mObdanixApplication = aApplication;
            mOnResultChanged = aOnResultChanged;
        }

        /// <summary>
        /// Fallbacks that the click handler uses when a box parses to zero or less.
        /// </summary>
        private double mDefaultExtendLength;
        private double mDefaultL1Length;
        private double mDefaultL2Length;
        private double mDefaultr1Length;
        private double mDefaultr2Length;

        /// <summary>
        /// Current values read by the getters and the report; only SetValues and the click handler
        /// change them.
        /// </summary>
        private double mExtendLength;
        private double mL1Length;
        private double mL2Length;
        private double mr1Length;
        private double mr2Length;
        /// <summary>
        /// Writes each box and its field together, so the getters match the displayed text before
        /// any click happens.
        /// </summary>
        public void SetValues(double aExtend, double aL1, double aL2,
            double ar1, double ar2)
        {
            ExtendTextbox.Text = aExtend.ToString();
            mExtendLength = aExtend;

            L1Textbox.Text = aL1.ToString();
            mL1Length = aL1;
            L2Textbox.Text = aL2.ToString();
            mL2Length = aL2;

            r1Textbox.Text = ar1.ToString();
            mr1Length = ar1;
            r2Textbox.Text = ar2.ToString();
            mr2Length = ar2;
        }

        private void CustomizeButton_Click(object sender, RoutedEventArgs e)
        {
            // TryParse stores 0 when parsing fails, so bad text ends up in the fallback branch.
            // For example, "abc" becomes 0 and then the default, "-2.5" becomes the default, and
            // "12" is kept.
            Double.TryParse(ExtendTextbox.Text, out mExtendLength);
            if (mExtendLength <= 0)
            {
                mExtendLength = mDefaultExtendLength;
            }

            Double.TryParse(L1Textbox.Text, out mL1Length);
            if (mL1Length <= 0)
            {
                mL1Length = mDefaultL1Length;
            }

            Double.TryParse(L2Textbox.Text, out mL2Length);
            if (mL2Length <= 0)
            {
                mL2Length = mDefaultL2Length;
            }

            Double.TryParse(r1Textbox.Text, out mr1Length);
            if (mr1Length <= 0)
            {
                mr1Length = mDefaultr1Length;
            }

            Double.TryParse(r2Textbox.Text, out mr2Length);
            if (mr2Length <= 0)
            {
                mr2Length = mDefaultr2Length;
            }

            // Runs only after all five values are final; a null callback is skipped.
            mOnResultChanged?.Invoke();
        }

        /// <summary>
        /// Returns the stored field, not the live text box content.
        /// </summary>
        public double GetExtend()
        {
            return mExtendLength;
        }

        public double GetL1()
        {
            return mL1Length;
        }

        public double GetL2()
        {
            return mL2Length;
        }

        public double Getr1()
        {
            return mr1Length;
        }

        public double Getr2()
        {
            return mr2Length;
        }

        /// <summary>
        /// Each value is followed by the same unit text; keys and suffix come from HiddenString
        /// lookups, so the report order matches the field order here.
        /// </summary>
        public Dictionary<string, string> GetReportProperties()
        {
            // The values use ToString with the current culture, the same culture TryParse uses
            // when reading them back in the click handler.
            return new Dictionary<string, string>()
            {
                { StrategyVisitorWrapper.HiddenString(2800), mExtendLength.ToString() + StrategyVisitorWrapper.HiddenString(2804) },
                { StrategyVisitorWrapper.HiddenString(3004), mL1Length.ToString() + StrategyVisitorWrapper.HiddenString(2804) },
                { StrategyVisitorWrapper.HiddenString(3008), mL2Length.ToString() + StrategyVisitorWrapper.HiddenString(2804) },
                { StrategyVisitorWrapper.HiddenString(3048), mr1Length.ToString() + StrategyVisitorWrapper.HiddenString(2804) },
                { StrategyVisitorWrapper.HiddenString(3052), mr2Length.ToString() + StrategyVisitorWrapper.HiddenString(2804) }
                };
        }
    }
}
