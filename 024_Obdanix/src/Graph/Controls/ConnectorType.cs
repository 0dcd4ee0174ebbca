namespace Obdanix.Graph.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Runtime.CompilerServices;
	using Telerik.Windows.Controls.Diagrams;
	using Obdanix.Graph.Messages;

	/// <summary>
	/// Names the two directions a connector can have.
	/// </summary>
	public enum ConnectorType
	{
        InputConnector,
        OutputConnector,
        // Names the callers of other parts give the two kinds.
        Input = InputConnector,
        Output = OutputConnector,
        Left = InputConnector,
        Down = OutputConnector
	}
}
