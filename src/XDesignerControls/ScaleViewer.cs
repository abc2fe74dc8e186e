/*
 * Draws the whole design document shrunk to fit this control with its aspect ratio kept. It
 * repaints only when the document has flagged its overview as out of date.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XDesignerDom;

namespace XDesignerControls
{
	/// <summary>
	/// 缩略图：整个设计文档缩小到控件大小显示
	/// </summary>
	public class ScaleViewer : Control
	{
		public DesignDocument Document = null;
		public ScaleViewer()
		{
			this.DoubleBuffered = true;
			this.BackColor = Color.White;
		}
		/// <summary>
		/// Redraws when the document says the overview is out of date.
		/// </summary>
		public void RefreshView()
		{
			if( Document == null || ! Document.PreviewInvalidate ) return;
			Document.PreviewInvalidate = false;
			Invalidate();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// The smaller ratio makes both dimensions fit, and Math.Max avoids division by zero.
			// For example, a 200x150 control and an 800x600 document give 0.25.
			double rate = Math.Min((double)ClientSize.Width / Math.Max(1, Document.Width), (double)ClientSize.Height / Math.Max(1, Document.Height));
			e.Graphics.ScaleTransform((float)rate, (float)rate);
			// The rate holds only while this drawing runs and is reset to 1.0 even if drawing
			// throws.
			Document.RuntimeScaleRate = rate;
			try 
			{
				Document.RefreshView(new DesignPaintEventArgs(e.Graphics, Document.AbsBounds));
			}
			finally 
			{
				Document.RuntimeScaleRate = 1.0;
			}
		}
	}
}
