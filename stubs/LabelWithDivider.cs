/*
 * STAND-IN for a third-party WinForms control that the dialogs use for headings: a Label that
 * draws its text and then a horizontal divider line from the end of the text to its right edge.
 */
using System.Drawing;

namespace System.Windows.Forms
{
	public class LabelWithDivider : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int textWidth = Text.Length > 0 ? TextRenderer.MeasureText(e.Graphics, Text, Font).Width + 4 : 0;
			int y = Height / 2;
			e.Graphics.DrawLine(SystemPens.ControlDark, textWidth, y, Width, y);
		}
	}
}
