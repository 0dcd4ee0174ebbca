/*
 * Contract for a control that hosts viewports. It covers parent and color queries, double
 * buffering, tooltips, adding and removing a message filter, cursor clipping, hiding and loading,
 * and design-mode and paint-error checks. Window handles and message parameters pass as IntPtr.
 * The 3D mouse hook reports whether it handled a message through a ref flag. The control exposes a
 * settable render context and declares its own Dispose.
 */
using System;
using System.Drawing;
using System.IO;

internal interface IViewportControl
{
	bool ParentExists();
	Color GetForeColor();
	Color ParentBackColor();
	void DoubleBuffered(bool value);
	void ManageToolTip(string text);
	void EnableToolTip(bool enable);
	void AddMessageFilter();
	void RemoveMessageFilter();
	bool IsDesignMode();
	Point PointToScreenControl(Point point);
	void ClipCursor(Rectangle rectangle);
	void HideCursor(bool hide);
	bool PreFilterMessage(int message, IntPtr wParam);
	Stream LoadPickCursor();
	bool IsErrorInPaint();
	void SetParentHandle(IntPtr handle);
	IntPtr WndProcMouse3D(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled);
	devDept.Graphics.RenderContextBase RenderContext { get; set; }
	void LoadCursors();
	void InitializeViewports();
	void Dispose();
}
