namespace Obdanix.FEA
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Obdanix.Wrappers;

    /// <summary>
    /// Brick Mesh Property Container
    /// </summary>
    public partial class FEABrickMeshDefinitionPage : Page
    {
        private double mSize = 0.0;
        private double mGlobalSeedDefault = 50;
        private int mThickness = 5;
        
        private readonly int mThicknessDefault = 5;

        private Action OnPropertyChange = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public FEABrickMeshDefinitionPage()
        {
            InitializeComponent();
        }

        /// <summary>The brick mesh's sizes and layers; a change remeshes.</summary>
        public FEABrickMeshDefinitionPage(Action aOnPropertyChange) : this()
        {
            OnPropertyChange = aOnPropertyChange;
        }

        /// <summary>
        /// Select button click event
        /// </summary>
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // A failed parse leaves mSize at 0, which the check below then replaces with the
            // default, so empty or non-numeric text ends up as 50.
            double.TryParse(SizeTextbox.Text, out mSize);

            // Sizes below 1.0, including zero and negatives, are treated as unset; the textbox is
            // rewritten so the page shows the value actually used.
            if (mSize < 1.0)
            {
                mSize = mGlobalSeedDefault;
                SizeTextbox.Text = mGlobalSeedDefault.ToString();
            }

            // Same rule for the thickness count: unparsable, zero or negative input falls back to
            // 5 and is echoed back to the textbox.
            int.TryParse(NumTextbox.Text, out mThickness);

            if (mThickness < 1)
            {
                mThickness = mThicknessDefault;
                NumTextbox.Text = mThicknessDefault.ToString();
            }

            // Both buttons share this handler, so either one revalidates both fields before
            // notifying.
            if (OnPropertyChange != null)
            {
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Get mesh size
        /// </summary>
        public double GetMeshSize()
        {
            return mSize;
        }

        /// <summary>
        /// Get thickenss number
        /// </summary>
        public int GetThicknessNumber()
        {
            return mThickness;
        }

        /// <summary>
        /// Set values for mesh size and number of element on thickness
        /// </summary>
        public void SetValues(double aMeshSize, int aThicknessNumber)
        {
            // Applies the same lower bounds as Select_Click, so stored values and textboxes always
            // hold at least 1.0 and 1.
            mSize = aMeshSize < 1.0 ? mGlobalSeedDefault : aMeshSize;
            mThickness = aThicknessNumber < 1 ? mThicknessDefault : aThicknessNumber;

            SizeTextbox.Text = mSize.ToString();
            NumTextbox.Text = mThickness.ToString();
        }

        /// <summary>
        /// Get report mesh size properties
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetReportMeshSizeProperties()
        {
            Dictionary<string, string> aList = new Dictionary<string, string>()
            {
                { StrategyVisitorWrapper.HiddenString(2860), mSize.ToString() + StrategyVisitorWrapper.HiddenString(2864) },
                { StrategyVisitorWrapper.HiddenString(2868), mThickness.ToString() }
            };

            return aList;
        }
    }
}
