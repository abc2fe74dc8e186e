/*
 * Provides a scrollable view over a DesignDocument that turns mouse points into document
 * coordinates. It runs one of three modes read from the document: link creation, element creation,
 * or selection with drag-move or corner-resize. Mouse down picks the mode and the target, mouse
 * move applies deltas, and mouse up commits, refits the document, marks it modified and raises its
 * change event. A double click opens a hidden text box for in-place text editing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XDesignerDom;

namespace XDesignerControls
{
	/// <summary>
	/// 设计文档的滚动视图：绘制、选择、移动、改变大小、新建对象和在位编辑文本
	/// </summary>
	public class VirtualControlBase : UserControl
	{
		private DesignDocument myDocument = null;
		/// <summary>
		/// Last mouse point in document coordinates; move deltas are measured from it.
		/// </summary>
		private Point myLastPoint = Point.Empty;
		/// <summary>
		/// The element being moved or resized by the mouse.
		/// </summary>
		private DesignElement myDragElement = null;
		/// <summary>
		/// True when the current drag resizes myDragElement instead of moving it.
		/// </summary>
		private bool bolResize = false;
		/// <summary>
		/// The element where a link drag began; it is null when the press landed on empty document,
		/// so no link is made.
		/// </summary>
		private DesignElement myLineStart = null;
		private TextBox txtLabel = new TextBox();
		/// <summary>
		/// The element whose text the box is editing; null means no edit is open and EndLabelEdit
		/// does nothing.
		/// </summary>
		private DesignElement myLabelElement = null;

		public VirtualControlBase()
		{
			this.AutoScroll = true;
			this.DoubleBuffered = true;
			this.BackColor = Color.White;
			txtLabel.Visible = false;
			txtLabel.KeyDown += new KeyEventHandler(txtLabel_KeyDown);
			txtLabel.Leave += new EventHandler(txtLabel_Leave);
			this.Controls.Add(txtLabel);
		}
		public DesignDocument Document
		{
			get { return myDocument; }
			set
			{
				myDocument = value;
				// Links the document back to this view so that elements can invalidate and scroll
				// it.
				myDocument.VirtualControl = this;
			}
		}
		/// <summary>
		/// Fits the scroll area to the document and repaints; the overview is drawn again too.
		/// </summary>
		public override void Refresh()
		{
			this.AutoScrollMinSize = new Size(myDocument.Width, myDocument.Height);
			myDocument.PreviewInvalidate = true;
			base.Refresh();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// AutoScrollPosition is zero or negative, so this shifts document coordinates into the
			// visible area.
			e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			myDocument.RefreshView(new DesignPaintEventArgs(e.Graphics, myDocument.AbsBounds));
			base.OnPaint(e);
		}
		private Point ToDocument(Point p)
		{
			// This reverses the paint shift: a point at (10,10) in a view scrolled 100 down maps
			// to (10,110).
			return new Point(p.X - AutoScrollPosition.X, p.Y - AutoScrollPosition.Y);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this.Focus();
			Point p = ToDocument(e.Location);
			DesignElement hit = myDocument.GetElementAt(p.X, p.Y);
			myLastPoint = p;
			myDragElement = null;
			if( myDocument.CreateLineContainer != null ) 
			{
				myLineStart = hit == myDocument ? null : hit;
				return;
			}
			if( myDocument.CreateTag != null ) 
			{
				CreateElementAt(hit, p);
				return;
			}
			myDocument.SetCurrentObject(hit);
			Rectangle rect = hit.AbsBounds;
			// A resize needs an unlocked container, other than the document, pressed within 6
			// pixels of its bottom-right corner. For example, a corner at (300,200) accepts points
			// from (294,194) to (306,206).
			bolResize = hit != myDocument && hit is DesignElementContainer && ! hit.Lock 
				&& Math.Abs(p.X - rect.Right) <= 6 && Math.Abs(p.Y - rect.Bottom) <= 6;
			if( bolResize ) myDragElement = hit;
			else if( myDocument.MouseDragMove ) 
			{
				// a field moves with its table
				myDragElement = hit is DesignElementContainer ? hit : hit.Parent;
				// The document never moves, and an element whose parent is the document is not
				// dragged either.
				if( myDragElement == myDocument ) myDragElement = null;
			}
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Only a left-button drag with a target chosen on mouse down has any effect.
			if( myDragElement == null || e.Button != MouseButtons.Left ) return;
			Point p = ToDocument(e.Location);
			if( bolResize ) 
			{
				// The size follows the mouse delta but never drops below 40 pixels.
				myDragElement.Width = Math.Max(40, myDragElement.Width + p.X - myLastPoint.X);
				myDragElement.Height = Math.Max(40, myDragElement.Height + p.Y - myLastPoint.Y);
			}
			else 
			{
				myDragElement.Left += p.X - myLastPoint.X;
				myDragElement.Top += p.Y - myLastPoint.Y;
				myDocument.ElementLocationChange(myDragElement);
			}
			// Deltas are incremental, so the last point must advance after every step.
			myLastPoint = p;
			Invalidate();
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Point p = ToDocument(e.Location);
			if( myDocument.CreateLineContainer != null && myLineStart != null ) 
			{
				DesignElement myEnd = myDocument.GetElementAt(p.X, p.Y);
				// No link is made when the mouse is released on empty document or on the start
				// element.
				if( myEnd != myDocument && myEnd != myLineStart ) 
				{
					// CreateTag must name a link type, or this cast fails.
					DesignLinkElement myLink = (DesignLinkElement)myDocument.CreateElement(myDocument.CreateTag);
					// The link is added before InitDesignProperty because the default ID counts
					// siblings through the parent.
					myDocument.CreateLineContainer.Add(myLink);
					myLink.Element1 = myLineStart;
					myLink.Element2 = myEnd;
					myLink.InitDesignProperty();
					EndCreate(myLink);
				}
				myLineStart = null;
			}
			else if( myDragElement != null ) 
			{
				// A resize lays out the element's content, while a move notifies the document once
				// more. Either way the document then grows to fit and is marked modified.
				if( bolResize ) myDragElement.Resize();
				else myDocument.ElementLocationChange(myDragElement);
				myDocument.FixBounds(false);
				myDocument.Modified = true;
				myDocument.RaiseChangeElement(myDragElement);
				myDragElement = null;
				Refresh();
			}
		}
		/// <summary>
		/// Creates an element of the create mode in the deepest container under the point that
		/// may hold it.
		/// </summary>
		private void CreateElementAt(DesignElement hit, Point p)
		{
			string strTag = myDocument.CreateTag;
			DesignElement element = hit;
			// Climbs from the hit element to the first container allowed to hold the tag; if none
			// is found, nothing is created.
			while( element != null && ! ( element is DesignElementContainer && myDocument.CanCreateElement((DesignElementContainer)element, strTag) ) ) 
				element = element.Parent;
			if( element == null ) return;
			DesignElementContainer myContainer = (DesignElementContainer)element;
			element = myDocument.CreateElement(strTag);
			myContainer.Add(element);
			// Converts the document point into the container's client coordinates, which begin
			// below any caption bar.
			Point origin = myContainer.ClientOrigin;
			element.Left = p.X - origin.X;
			element.Top = p.Y - origin.Y;
			element.Width = 200;
			element.Height = 150;
			// Added to the container first, because InitDesignProperty numbers the ID through the
			// parent.
			element.InitDesignProperty();
			element.Resize();
			EndCreate(element);
		}
		private void EndCreate(DesignElement element)
		{
			myDocument.FixBounds(false);
			myDocument.SetCurrentObject(element);
			myDocument.Modified = true;
			// This clears the create mode after one element, so the next click selects again.
			myDocument.EndCreateElement();
			Refresh();
		}
		/// <summary>
		/// Double click edits the text of the current object in place.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			DesignElement element = myDocument.CurrentObject;
			// The document and links have no in-place text.
			if( element == null || element == myDocument || element is DesignLinkElement ) return;
			LabelEditArgs args = new LabelEditArgs();
			element.BeginLabelEdit(args);
			myLabelElement = element;
			Rectangle rect = element.AbsBounds;
			// The box covers the element's top edge in view coordinates and is at least 100 pixels
			// wide.
			txtLabel.Bounds = new Rectangle(rect.X + AutoScrollPosition.X, rect.Y + AutoScrollPosition.Y, Math.Max(rect.Width, 100), 20);
			txtLabel.Text = args.Label;
			txtLabel.Visible = true;
			txtLabel.Focus();
			txtLabel.SelectAll();
		}
		private void txtLabel_KeyDown(object sender, KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Enter ) EndLabelEdit(false);
			else if( e.KeyCode == Keys.Escape ) EndLabelEdit(true);
		}
		private void txtLabel_Leave(object sender, EventArgs e)
		{
			// Losing focus commits the edit, as Enter does.
			EndLabelEdit(false);
		}
		private void EndLabelEdit(bool Cancel)
		{
			DesignElement element = myLabelElement;
			if( element == null ) return;
			// The field is cleared before the box is hidden, because hiding can move focus and
			// raise Leave; that second call then finds no edit open.
			myLabelElement = null;
			txtLabel.Visible = false;
			LabelEditArgs args = new LabelEditArgs();
			args.Label = txtLabel.Text;
			args.Cancel = Cancel;
			element.EndLabelEdit(args);
			// A cancelled edit leaves the element and the modified flag untouched, but the view is
			// still refreshed.
			if( ! Cancel ) 
			{
				element.Resize();
				myDocument.Modified = true;
				myDocument.RaiseChangeElement(element);
			}
			Refresh();
		}
	}
}
