/*
 * Gives a design element an ordered list of children and a client area below an optional caption
 * bar. It passes ownership, hit testing, layout, sorting, drawing, load hooks and XML reading and
 * writing down the tree. Children keep bounds relative to their parent's client origin, which is
 * worked out from absolute bounds up the chain. Later children are drawn over earlier ones and are
 * hit first. DesignCaptionContainer fixes the caption at 20 pixels and paints the background,
 * caption, icon and text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace XDesignerDom
{
	/// <summary>
	/// 能盛装其他界面要素的容器
	/// </summary>
	public class DesignElementContainer : DesignElement
	{
		/// <summary>
		/// List order is drawing order, and the sort methods rewrite it.
		/// </summary>
		protected DesignElementList myItems = new DesignElementList();
		public DesignElementList Items
		{
			get { return myItems; }
		}
		/// <summary>
		/// Height of the bar above the client area.
		/// </summary>
		protected virtual int CaptionHeight
		{
			get { return 0; }
		}
		/// <summary>
		/// Top-left corner of the client area in the document's client coordinates.
		/// </summary>
		public Point ClientOrigin
		{
			get
			{
				Rectangle rect = AbsBounds;
				// The client area starts below the caption, so a caption container at absolute
				// (50,40) has its client origin at (50,60).
				return new Point(rect.Left, rect.Top + CaptionHeight);
			}
		}
		public int ClientWidth
		{
			get { return myBounds.Width; }
		}
		public int ClientHeight
		{
			get { return myBounds.Height - CaptionHeight; }
		}
		public void SetClientSize(int intWidth, int intHeight)
		{
			myBounds.Width = intWidth;
			// The caption is added back here, so ClientHeight returns what was set:
			// SetClientSize(200,100) on a caption container makes Height 120.
			myBounds.Height = intHeight + CaptionHeight;
		}
		internal override void SetOwner(DesignElementContainer vParent, DesignDocument vDocument)
		{
			base.SetOwner(vParent, vDocument);
			// Re-owning cascades, so nested children get the new document too.
			foreach( DesignElement e in myItems ) e.SetOwner(this, vDocument);
		}
		public int Add(DesignElement e)
		{
			// The parent and document are set before the child is listed, so its AbsBounds and
			// InitDesignProperty can see its parent.
			e.SetOwner(this, myOwnerDocument);
			return myItems.Add(e);
		}
		public void Clear()
		{
			// This only empties the list; removed children keep their parent and document
			// references.
			myItems.Clear();
		}
		public int GetElementsCount(Type vType)
		{
			int intCount = 0;
			// Counts exact type matches only, not subclasses; InitDesignProperty uses this count
			// to number new IDs.
			foreach( DesignElement e in myItems ) if( e.GetType() == vType ) intCount ++;
			return intCount;
		}
		/// <summary>
		/// The deepest element under the point (document client coordinates); this container when
		/// no child is there.
		/// </summary>
		public DesignElement GetElementAt(int x, int y)
		{
			// Walks back to front so the topmost drawn child wins; links use their own hit test
			// and other children their rectangle. A hit container is searched in turn and returns
			// itself when no grandchild is hit.
			for( int iCount = myItems.Count - 1 ; iCount >= 0 ; iCount -- ) 
			{
				DesignElement e = myItems[iCount];
				bool bolHit = e is DesignLinkElement ? ((DesignLinkElement)e).HitTest(x, y) : e.AbsBounds.Contains(x, y);
				if( bolHit ) return e is DesignElementContainer ? ((DesignElementContainer)e).GetElementAt(x, y) : e;
			}
			return this;
		}
		/// <summary>
		/// Union of the children's bounds; links count only when IncludeLinks is set.
		/// </summary>
		public Rectangle GetContentBounds(bool IncludeLinks)
		{
			Rectangle rect = Rectangle.Empty;
			foreach( DesignElement e in myItems ) 
			{
				if( e is DesignLinkElement && ! IncludeLinks ) continue;
				// Uses relative bounds, not AbsBounds; a container with no counted children yields
				// Rectangle.Empty.
				Rectangle r = new Rectangle(e.Left, e.Top, e.Width, e.Height);
				rect = rect.IsEmpty ? r : Rectangle.Union(rect, r);
			}
			return rect;
		}
		/// <summary>
		/// Moves the children so that the content starts at the margin, and fits the client size.
		/// </summary>
		public void CompressClientSize(int intMargin)
		{
			Rectangle rect = GetContentBounds(false);
			foreach( DesignElement e in myItems ) 
			{
				// For example, content starting at (30,50) with margin 10 moves a child at (30,50)
				// to (10,10). With no children the client size becomes 20x20.
				e.Left = e.Left - rect.Left + intMargin;
				e.Top = e.Top - rect.Top + intMargin;
			}
			SetClientSize(rect.Width + intMargin * 2, rect.Height + intMargin * 2);
		}
		public void SortChild(bool Ascending, bool ByText)
		{
			SortItems(delegate(DesignElement a, DesignElement b)
			{
				// A case-insensitive compare of Text or ID; descending order just negates the
				// result.
				int intResult = ByText ? string.Compare(a.Text, b.Text, true) : string.Compare(a.ID, b.ID, true);
				return Ascending ? intResult : - intResult;
			});
		}
		/// <summary>
		/// Sorts the children by position: Top * RowWeight + Left.
		/// </summary>
		public void SortPostion(int RowWeight)
		{
			SortItems(delegate(DesignElement a, DesignElement b)
			{
				// Long arithmetic avoids overflow. With RowWeight 1000, top 10 and left 5 give
				// 10005, which sorts ahead of top 11 and left 0 at 11000.
				return ((long)a.Top * RowWeight + a.Left).CompareTo((long)b.Top * RowWeight + b.Left);
			});
		}
		private void SortItems(Comparison<DesignElement> myComparison)
		{
			// Copies the children out, sorts the copy and refills the list; List.Sort is not
			// stable, so equal keys may change order.
			List<DesignElement> myList = new List<DesignElement>();
			foreach( DesignElement e in myItems ) myList.Add(e);
			myList.Sort(myComparison);
			myItems.Clear();
			foreach( DesignElement e in myList ) myItems.Add(e);
		}
		/// <summary>
		/// Lays the children (links aside) out in rows from Left,Top, Left apart across and Top
		/// apart down, starting a new row where one would pass MaxWidth.
		/// </summary>
		public void InitChildLocation(int intLeft, int intTop, int MaxWidth)
		{
			int x = intLeft;
			int y = intTop;
			int intRowHeight = 0;
			foreach( DesignElement e in myItems ) 
			{
				if( e is DesignLinkElement ) continue;
				// A new row starts only when the row already holds an element, so an element wider
				// than MaxWidth still gets a row. For example, with left 10, MaxWidth 300 and
				// widths 100, 100, 100, x goes 10, 120, then 230 plus 100 passes 300 and the third
				// element wraps to x=10.
				if( x > intLeft && x + e.Width > MaxWidth ) 
				{
					x = intLeft;
					// The next row begins below the tallest element so far, with a gap of intTop.
					y = y + intRowHeight + intTop;
					intRowHeight = 0;
				}
				e.Left = x;
				e.Top = y;
				x = x + e.Width + intLeft;
				if( intRowHeight < e.Height ) intRowHeight = e.Height;
			}
		}
		public override void AfterLoad()
		{
			// The recursion reaches every descendant, because each container forwards to its own
			// children.
			foreach( DesignElement e in myItems ) e.AfterLoad();
		}
		/// <summary>
		/// Draws this container, then its children.
		/// </summary>
		public override bool RefreshView(DesignPaintEventArgs e)
		{
			base.RefreshView(e);
			foreach( DesignElement element in myItems ) 
				element.RefreshView(new DesignPaintEventArgs(e.Graphics, element.AbsBounds));
			return true;
		}
		public override bool FromXML(XmlElement RootElement)
		{
			base.FromXML(RootElement);
			// Existing children are dropped after the attributes are read.
			Clear();
			foreach( XmlNode xNode in RootElement.ChildNodes ) 
			{
				if( ! (xNode is XmlElement) ) continue;
				DesignElement e = myOwnerDocument.CreateElement(xNode.Name);
				// Tag names that CreateElement does not know are skipped.
				if( e == null ) continue;
				// Added before its own FromXML so that a nested container has its owner document
				// when it creates grandchildren.
				Add(e);
				e.FromXML((XmlElement)xNode);
			}
			return true;
		}
		public override bool ToXML(XmlElement RootElement)
		{
			base.ToXML(RootElement);
			foreach( DesignElement e in myItems ) 
			{
				// Each child becomes a nested element named by its TagName, holding its attributes
				// and then its own children.
				XmlElement element = RootElement.OwnerDocument.CreateElement(e.TagName);
				RootElement.AppendChild(element);
				e.ToXML(element);
			}
			return true;
		}
	}

	/// <summary>
	/// 边框样式
	/// </summary>
	public class DesignBorderStyle
	{
		public Color BackColor = Color.White;
	}

	/// <summary>
	/// 带标题栏的容器
	/// </summary>
	public class DesignCaptionContainer : DesignElementContainer
	{
		protected Color intCaptionColor = SystemColors.ActiveCaptionText;
		protected Color intCaptionBackColor = SystemColors.ActiveCaption;
		protected DesignBorderStyle myBorder = new DesignBorderStyle();
		protected bool bolMultiSelect = false;
		private StringAlignment intCaptionAlign = StringAlignment.Center;

		protected override int CaptionHeight
		{
			get { return 20; }
		}
		public virtual Color CaptionColor
		{
			get { return intCaptionColor; }
			set { intCaptionColor = value; }
		}
		public virtual Color CaptionBackColor
		{
			get { return intCaptionBackColor; }
			set { intCaptionBackColor = value; }
		}
		public StringAlignment CaptionAlign
		{
			get { return intCaptionAlign; }
			set { intCaptionAlign = value; }
		}
		protected override void CustomDraw(DesignPaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle rect = e.ViewBounds;
			Rectangle caption = new Rectangle(rect.X, rect.Y, rect.Width, CaptionHeight);
			// Fills the whole box, then the caption strip, then draws the 16x16 icon; the base
			// border comes last so it stays on top.
			using( SolidBrush myBrush = new SolidBrush(myBorder.BackColor) ) g.FillRectangle(myBrush, rect);
			using( SolidBrush myBrush = new SolidBrush(CaptionBackColor) ) g.FillRectangle(myBrush, caption);
			if( Icon != null ) g.DrawImage(Icon, caption.X + 2, caption.Y + 2, 16, 16);
			using( StringFormat myFormat = new StringFormat(StringFormatFlags.NoWrap) ) 
			using( SolidBrush myBrush = new SolidBrush(CaptionColor) ) 
			{
				myFormat.Alignment = CaptionAlign;
				myFormat.LineAlignment = StringAlignment.Center;
				// The text stays on one line, aligned by CaptionAlign and centred vertically, with
				// the first 20 pixels left for the icon.
				g.DrawString(Text, Font, myBrush, new RectangleF(caption.X + 20, caption.Y, caption.Width - 20, caption.Height), myFormat);
			}
			base.CustomDraw(e);
		}
	}
}
