using System;
using System.Windows;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;

namespace Obdanix.MetaStructure.GridEditor.Windows
{
	/// <summary>
	/// Interaction logic for NewNodeWindow.xaml
	/// </summary>
	public partial class NewNodeWindow : Window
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
		/// aNewName only fills the text box in advance; OKClick still checks it for uniqueness.
		/// </summary>
		public NewNodeWindow(IObdanixApplication aApplication, Model aModel, string aNewName)
		{
			InitializeComponent();
			this.ContentRendered += OnContentRendered;
			this.application = aApplication;
			this.model = aModel;
			this.NameTextbox.Text = aNewName;
		}

		/// <summary>
		/// Shows the window modally.
		/// </summary>
		public bool ShowModal()
		{
			return this.ShowDialog().Value;
		}

		/// <summary>
		/// Called when user clicks on OK button.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void OKClick(object sender, RoutedEventArgs e)
		{
			double x;
			double y;
			double z;

			// An empty name and a duplicate name give the same message.
			if (this.NameTextbox.Text != "" && ModelHelper.NodeNameExists(model, this.NameTextbox.Text) == false)
			{
				// Invalid or empty coordinate text goes to ConvertToMKS as is; the result is not
				// checked here.
				x = model.Units.ConvertToMKS(UNIT.Length, this.XTextbox.Text);
				y = model.Units.ConvertToMKS(UNIT.Length, this.YTextbox.Text);
				z = model.Units.ConvertToMKS(UNIT.Length, this.ZTextbox.Text);

				// A node within 0.001 MKS of the entered point counts as a duplicate, so
				// near-coincident nodes are rejected.
				Node node = ModelHelper.FindNode(model, x, y, z, 0.001);
				if (node == null)
				{
					this.DialogResult = true;
					this.Close();
					return;
				}

				MessageBox.Show(application.GetTranslated("These coordinates already exist!"));
				return;
			}

			MessageBox.Show(application.GetTranslated("This name already exists!"));
		}

		/// <summary>
		/// Gets the user values.
		/// </summary>
		/// <param name="aName"></param>
		/// <param name="aX"></param>
		/// <param name="aY"></param>
		/// <param name="aZ"></param>
		public void GetUserValues(out string aName, out double aX, out double aY, out double aZ)
		{
			aName = this.NameTextbox.Text;
			// The conversion is done again on the text box contents, so the returned values match
			// those checked in OKClick only if the text is unchanged.
			aX = model.Units.ConvertToMKS(UNIT.Length, this.XTextbox.Text);
			aY = model.Units.ConvertToMKS(UNIT.Length, this.YTextbox.Text);
			aZ = model.Units.ConvertToMKS(UNIT.Length, this.ZTextbox.Text);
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
			this.NameTextbox.Focus();
		}
	}
}
