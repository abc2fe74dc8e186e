/*
 * Draws two kinds of design element: a label that paints an optional 16x16 icon and its text
 * inside its view bounds, and a link that draws a straight line between two other elements. A link
 * stores its ends as dotted ID paths counted from the document. SaveProperties rebuilds those
 * paths from the live ends, and AfterLoad turns them back into elements and refreshes the link's
 * bounds.
 */
using System;
using System.Drawing;
using XDesignerProperty;

namespace XDesignerDom
{
	/// <summary>
	/// 显示图标和文本的界面要素
	/// </summary>
	public class DesignLabelElement : DesignElement
	{
		/// <summary>
		/// When false, the text is drawn with the NoWrap flag, on one line.
		/// </summary>
		protected bool bolMultiline = true;
		protected StringAlignment intAlign = StringAlignment.Center;
		private Color intTextColor = SystemColors.WindowText;

		public virtual Color TextColor
		{
			get { return intTextColor; }
			set { intTextColor = value; }
		}
		/// <summary>
		/// True while the current object is a link that ends on this element.
		/// </summary>
		public bool LinkHightlight
		{
			get
			{
				DesignLinkElement myLink = myOwnerDocument == null ? null : myOwnerDocument.CurrentObject as DesignLinkElement;
				return myLink != null && ( myLink.Element1 == this || myLink.Element2 == this );
			}
		}
		protected override void CustomDraw(DesignPaintEventArgs e)
		{
			Rectangle rect = e.ViewBounds;
			// Text starts 2 pixels in, and an icon moves it 18 more (16 for the icon, 2 for a
			// gap); for example, bounds at X=100 put the text at 120.
			int intLeft = rect.X + 2;
			if( Icon != null ) 
			{
				e.Graphics.DrawImage(Icon, intLeft, rect.Y + (rect.Height - 16) / 2, 16, 16);
				intLeft += 18;
			}
			using( StringFormat myFormat = new StringFormat(bolMultiline ? 0 : StringFormatFlags.NoWrap) ) 
			using( SolidBrush myBrush = new SolidBrush(TextColor) ) 
			{
				myFormat.Alignment = intAlign;
				myFormat.LineAlignment = StringAlignment.Center;
				e.Graphics.DrawString(Text, Font, myBrush, new RectangleF(intLeft, rect.Y, rect.Right - intLeft, rect.Height), myFormat);
			}
		}
	}

	/// <summary>
	/// 连接两个界面要素的连线
	/// </summary>
	public class DesignLinkElement : DesignElement
	{
		private DesignElement myElement1 = null;
		private DesignElement myElement2 = null;
		private string strPath1 = null;
		private string strPath2 = null;

		public DesignElement Element1
		{
			get { return myElement1; }
			set { myElement1 = value; }
		}
		public DesignElement Element2
		{
			get { return myElement2; }
			set { myElement2 = value; }
		}
		/// <summary>
		/// The two ends of the line: from the side of Element1 that faces Element2 to the facing
		/// side of Element2, at the middle of their heights.
		/// </summary>
		private Point[] GetLinePoints()
		{
			Rectangle r1 = myElement1.AbsBounds;
			Rectangle r2 = myElement2.AbsBounds;
			// Compares the horizontal centres, and equal centres count as left to right; for
			// example, r1 at X=0 with width 100 (centre 50) and r2 at X=200 with width 50 (centre
			// 225) give a line from r1.Right=100 to r2.Left=200.
			bool bolLeftToRight = r1.Left + r1.Width / 2 <= r2.Left + r2.Width / 2;
			return new Point[]{
				new Point(bolLeftToRight ? r1.Right : r1.Left, r1.Top + r1.Height / 2),
				new Point(bolLeftToRight ? r2.Left : r2.Right, r2.Top + r2.Height / 2)};
		}
		/// <summary>
		/// Sets the bounds to the rectangle spanned by the line.
		/// </summary>
		public void RefreshBounds()
		{
			if( myElement1 == null || myElement2 == null ) return;
			Point[] ps = GetLinePoints();
			// The +1 keeps a purely horizontal or vertical line from giving a zero width or
			// height.
			Rectangle rect = Rectangle.FromLTRB(Math.Min(ps[0].X, ps[1].X), Math.Min(ps[0].Y, ps[1].Y), Math.Max(ps[0].X, ps[1].X) + 1, Math.Max(ps[0].Y, ps[1].Y) + 1);
			Point origin = myParent.ClientOrigin;
			// The line points are document coordinates while myBounds is relative to the parent's
			// client area, so the parent must be set before this runs.
			rect.Offset(- origin.X, - origin.Y);
			myBounds = rect;
		}
		/// <summary>
		/// True when the point lies within 4 pixels of the line.
		/// </summary>
		public bool HitTest(int x, int y)
		{
			if( myElement1 == null || myElement2 == null ) return false;
			Point[] ps = GetLinePoints();
			double dx = ps[1].X - ps[0].X;
			double dy = ps[1].Y - ps[0].Y;
			double len = dx * dx + dy * dy;
			// t is the projection of the point onto the line, clamped to 0..1, so the distance is
			// measured to the segment rather than the endless line; a zero-length line uses its
			// first end.
			double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - ps[0].X) * dx + (y - ps[0].Y) * dy) / len));
			double px = ps[0].X + t * dx - x;
			double py = ps[0].Y + t * dy - y;
			// 16 is 4 squared, which avoids a square root.
			return px * px + py * py <= 16;
		}
		public override bool RefreshView(DesignPaintEventArgs e)
		{
			// A link missing either end draws nothing and reports false.
			if( myElement1 == null || myElement2 == null ) return false;
			Point[] ps = GetLinePoints();
			using( Pen myPen = new Pen(IsCurrent ? Color.Red : Color.DarkBlue, IsCurrent ? 2 : 1) ) 
				e.Graphics.DrawLine(myPen, ps[0], ps[1]);
			return true;
		}
		/// <summary>
		/// ID path of an element from the document, such as "group.table.field".
		/// </summary>
		private static string GetPath(DesignElement element)
		{
			if( element == null ) return null;
			string strPath = element.ID;
			// Stops below the top ancestor, so the path starts under the document, where FindPath
			// begins.
			for( DesignElement e = element.Parent ; e != null && e.Parent != null ; e = e.Parent ) strPath = e.ID + "." + strPath;
			return strPath;
		}
		private DesignElement FindPath(string strPath)
		{
			DesignElement element = myOwnerDocument;
			if( strPath == null ) return null;
			foreach( string strID in strPath.Split('.') ) 
			{
				DesignElementContainer myContainer = element as DesignElementContainer;
				// Each step matches the ID ignoring case; a missing ID or a step through a
				// non-container gives null.
				element = myContainer == null ? null : myContainer.Items[strID];
				if( element == null ) return null;
			}
			return element;
		}
		/// <summary>
		/// Finds both ends from the paths that were read.
		/// </summary>
		public override void AfterLoad()
		{
			myElement1 = FindPath(strPath1);
			myElement2 = FindPath(strPath2);
			RefreshBounds();
		}
		public override bool LoadProperties(IPropertyPackage Loader)
		{
			base.LoadProperties(Loader);
			if( Loader.HasModified("element1") ) strPath1 = Loader.GetString("element1");
			if( Loader.HasModified("element2") ) strPath2 = Loader.GetString("element2");
			// From the property UI the ends are resolved at once; from XML this waits for the
			// document's AfterLoad, when every named element exists.
			if( Loader.FromUI ) AfterLoad();
			return true;
		}
		public override bool SaveProperties(IPropertyPackage Saver)
		{
			base.SaveProperties(Saver);
			// The paths are rebuilt on each save, so a changed ID of an end is written.
			strPath1 = GetPath(myElement1);
			strPath2 = GetPath(myElement2);
			Saver.SetString("element1", strPath1);
			Saver.SetString("element2", strPath2);
			return true;
		}
	}
}
