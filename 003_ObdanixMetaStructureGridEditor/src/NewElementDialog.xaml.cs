using System.Windows;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;

namespace Obdanix.MetaStructure.GridEditor
{
	/// <summary>
	/// Interaction logic for NewElementWindow.xaml
	/// </summary>
	public partial class NewElementWindow : Window
	{
		/// <summary>
		/// Application.
		/// </summary>
		private IObdanixApplication application;

		/// <summary>
		/// Model.
		/// </summary>
		private Model model;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aApplication">Obdanix application</param>
		/// <param name="aModel">Model</param>
		public NewElementWindow(IObdanixApplication aApplication, Model aModel)
		{
			InitializeComponent();
			this.ContentRendered += OnContentRendered;
			this.application = aApplication;
			this.model = aModel;
		}

		/// <summary>
		/// Shows the window modally.
		/// </summary>
		public bool ShowModal()
		{
			// Items are added on each call, so ShowModal is meant to be called once per window
			// instance; a second call would list every type twice.
			this.TypeCombo.Items.Add("Beam");
			this.TypeCombo.Items.Add("Rigid");
			this.TypeCombo.Items.Add("Spring");
			this.TypeCombo.Items.Add("Matrix");
			this.TypeCombo.SelectedIndex = 0;

			// ShowDialog returns true only when OKClick set DialogResult to true; Cancel or
			// closing the window yields false.
			return this.ShowDialog().Value;
		}

		/// <summary>
		/// Called when user clicks on OK button.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void OKClick(object sender, RoutedEventArgs e)
		{
			// Both names must be non-empty and different, which rejects a member from a node to
			// itself. The comparison is ordinal and case-sensitive, with no trimming.
			if (this.Node1Textbox.Text != "" && this.Node2Textbox.Text != "" && this.Node1Textbox.Text != Node2Textbox.Text)
			{
				// Find returns the first node with a matching name, or null when there is none.
				Node n1 = model.Nodes.Find(n => n.Name == Node1Textbox.Text);
				Node n2 = model.Nodes.Find(n => n.Name == Node2Textbox.Text);

				if (n1 != null && n2 != null)
				{
					// Setting DialogResult on a modal window already closes it.
					this.DialogResult = true;
					this.Close();
					return;
				}

				MessageBox.Show(application.GetTranslated("Invalid nodes"));
				return;
			}

			MessageBox.Show(application.GetTranslated("Invalid nodes"));
		}

		/// <summary>
		/// Gets the user values.
		/// </summary>
		/// <param name="aType">Element type</param>
		/// <param name="aNode1">Node 1</param>
		/// <param name="aNode2">Node 2</param>
		public void GetUserValues(out string aType, out string aNode1, out string aNode2)
		{
			// Is null if nothing is selected; ShowModal selects index 0, so after OK it holds one
			// of the four types.
			aType = this.TypeCombo.SelectedItem as string;
			aNode1 = this.Node1Textbox.Text;
			aNode2 = this.Node2Textbox.Text;
		}

		/// <summary>
		/// Called when user clicks on Cancel button.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void CancelClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// Called when user interface is ready.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void OnContentRendered(object sender, System.EventArgs e)
		{
			this.Node1Textbox.Focus();
		}
	}
}
