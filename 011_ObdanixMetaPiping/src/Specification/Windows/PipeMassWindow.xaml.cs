/*
 * Shows a dialog that works out the mass of a pipe section from its diameter, wall thickness and
 * density, plus insulation and jacket layers and an extra mass. The constructor fills the pipe
 * fields from the given pipe and looks up the density in the material library. StopEvent parses
 * every field and writes the rounded masses back into text blocks. Callers read GetTotalMass and
 * GetInsulationThickness after the dialog closes; both reparse the displayed text, so the total
 * stays 0 until StopEvent has run.
 */
using Obdanix.MetaPiping.Core;
using System;
using System.Windows;

namespace Obdanix.MetaPiping.Specification.Windows
{
    /// <summary>
    /// Interaction logic for PipeMassWindow.xaml
    /// </summary>
    public partial class PipeMassWindow : Window
    {
        public PipeMassWindow(Obdanix.SDK.IObdanixApplication aApplication, SpecificationPipe aPipe, Model aModel, MaterialLibraryModel aMaterialLibrary)
        {
            // InitializeComponent must run first so the named text boxes exist before they are
            // filled.
            InitializeComponent();
            m_Pipe = aPipe;
            m_Model = aModel;
            DiameterTextBlock.Text = aPipe.Diameter.ToString();
            ThicknessTextBlock.Text = aPipe.Thickness.ToString();
            // The density box is set only when a library is given and it finds the pipe's
            // material; otherwise its text stays as loaded.
            MaterialModel material = aMaterialLibrary != null ? aMaterialLibrary.GetMaterialByDenomination(aPipe.Material) : null;
            if (material != null)
                DensityTextBox.Text = material.RO.ToString();
            InsulationThicknessTextBox.Text = aPipe.InsulationThickness.ToString();
        }

        private SpecificationPipe m_Pipe;
        private Model m_Model;

        public double GetTotalMass()
        {
            double totalMass;
            // TryParse yields 0 for empty or non-numeric text, so this returns 0 until StopEvent
            // writes a total.
            double.TryParse(TotalMassTextBlock.Text, out totalMass);

            return totalMass;
        }

        public double GetInsulationThickness()
        {
            double insulationThickness;
            double.TryParse(InsulationThicknessTextBox.Text, out insulationThickness);

            return insulationThickness;
        }

        #region EventMethods

        void RunEvent(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes ShowDialog return true; InstantiateEvent below
            // makes it return false.
            DialogResult = true;
            Close();
        }

        void InstantiateEvent(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        void StopEvent(object sender, RoutedEventArgs e)
        {
            double pipeOD = 0;
            double pipeThickness = 0;
            double pipeDensity = 0;
            double insulationThickness = 0;
            double insulationDensity = 0;
            double jacketThickness = 0;
            double jacketDensity = 0;
            double additionalMass = 0;
            double totalMass, pipeMass, insulMass, jacketMass;

            // A blank or invalid entry counts as 0 rather than throwing.
            double.TryParse(DiameterTextBlock.Text, out pipeOD);
            double.TryParse(ThicknessTextBlock.Text, out pipeThickness);
            double.TryParse(DensityTextBox.Text, out pipeDensity);
            double.TryParse(InsulationThicknessTextBox.Text, out insulationThickness);
            double.TryParse(InsulationDensityTextBox.Text, out insulationDensity);
            double.TryParse(JacketThicknessTextBox.Text, out jacketThickness);
            double.TryParse(JacketDensityTextBox.Text, out jacketDensity);
            double.TryParse(AdditionalMassTextBox.Text, out additionalMass);

            // Each layer's mass is its ring area between outer and inner radius, divided by
            // 1,000,000, times its density; e.g. diameter 100, thickness 5, density 7850 gives
            // π(50²−45²)/1e6·7850 ≈ 11.71.
            pipeMass = (Math.PI * (pipeOD / 2) * (pipeOD / 2) / 1000000 -
                        Math.PI * (pipeOD / 2 - pipeThickness) * (pipeOD / 2 - pipeThickness) / 1000000)
                       * pipeDensity;

            insulMass = (Math.PI * (pipeOD / 2 + insulationThickness) * (pipeOD / 2 + insulationThickness) / 1000000 -
                         Math.PI * (pipeOD / 2) * (pipeOD / 2) / 1000000)
                        * insulationDensity;

            // The jacket ring starts at the insulation's outer radius, so it wraps both pipe and
            // insulation.
            jacketMass = (Math.PI * (pipeOD / 2 + insulationThickness + jacketThickness) * (pipeOD / 2 + insulationThickness + jacketThickness) / 1000000 -
                          Math.PI * (pipeOD / 2 + insulationThickness) * (pipeOD / 2 + insulationThickness) / 1000000)
                         * jacketDensity;

            PipeMassTextBlock.Text = Math.Round(pipeMass, 2).ToString();

            // Insulation and jacket are shown as one combined mass.
            InsulMassTextBlock.Text = Math.Round(insulMass + jacketMass, 2).ToString();

            // The total is rounded from the unrounded parts, so it can differ slightly from the
            // sum of the displayed values.
            totalMass = Math.Round(pipeMass + insulMass + jacketMass + additionalMass, 2);
            TotalMassTextBlock.Text = totalMass.ToString();
        }

        #endregion

    }
}
