using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using XDesignerProperty;

namespace XDesignerDom
{
	/// <summary>
	/// 设计文档中所有界面要素的基础类
	/// </summary>
	public class DesignElement
	{
		public static Font DefaultFont = new Font(FontFamily.GenericMonospace, 9);
		protected string strID = null;
		protected string strText = null;
		/// <summary>
		/// Bounds relative to the parent's client area.
		/// </summary>
		protected Rectangle myBounds = new Rectangle(0, 0, 100, 20);
		protected DesignElementContainer myParent = null;
		protected DesignDocument myOwnerDocument = null;
		protected Font myFont = null;
		private bool bolLock = false;
		private Image myIcon = null;

		public string ID
		{
			get { return strID; }
		}
		public virtual string Text
		{
			get { return strText; }
			set { strText = value; }
		}
		/// <summary>
		/// 在树状列表中显示的文本
		/// </summary>
		public virtual string LabelText
		{
			get { return Text; }
		}
		public int Left
		{
			get { return myBounds.X; }
			set { myBounds.X = value; }
		}
		public int Top
		{
			get { return myBounds.Y; }
			set { myBounds.Y = value; }
		}
		public int Width
		{
			get { return myBounds.Width; }
			set { myBounds.Width = value; }
		}
		public int Height
		{
			get { return myBounds.Height; }
			set { myBounds.Height = value; }
		}
		/// <summary>
		/// Bounds in the coordinates of the document's client area.
		/// </summary>
		public Rectangle AbsBounds
		{
			get
			{
				Rectangle rect = myBounds;
				if( myParent != null ) rect.Offset(myParent.ClientOrigin);
				return rect;
			}
		}
		public DesignElementContainer Parent
		{
			get { return myParent; }
		}
		internal virtual void SetOwner(DesignElementContainer vParent, DesignDocument vDocument)
		{
			myParent = vParent;
			myOwnerDocument = vDocument;
		}
		/// <summary>
		/// 为true时用户不能改变对象大小
		/// </summary>
		public virtual bool Lock
		{
			get { return bolLock; }
			set { bolLock = value; }
		}
		public Image Icon
		{
			get { return myIcon; }
			set { myIcon = value; }
		}
		public Font Font
		{
			get { return myFont == null ? DefaultFont : myFont; }
		}
		public bool IsCurrent
		{
			get { return myOwnerDocument != null && myOwnerDocument.CurrentObject == this; }
		}
		public virtual string TagName
		{
			get { return "element"; }
		}
		/// <summary>
		/// Default names for an element created from the toolbar, after it was added.
		/// </summary>
		public virtual bool InitDesignProperty()
		{
			strID = TagName + myParent.GetElementsCount(this.GetType());
			return true;
		}
		/// <summary>
		/// Lays out the element after a change of its content; a plain element has none.
		/// </summary>
		public virtual void Resize()
		{
		}
		/// <summary>
		/// Called once the whole document is loaded; a plain element has nothing to resolve.
		/// </summary>
		public virtual void AfterLoad()
		{
		}
		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}
		public void Invalidate()
		{
			if( myOwnerDocument == null ) return;
			myOwnerDocument.PreviewInvalidate = true;
			if( myOwnerDocument.VirtualControl != null ) myOwnerDocument.VirtualControl.Invalidate();
		}
		/// <summary>
		/// Scrolls the design view so that the element is seen.
		/// </summary>
		public void ScrollToView()
		{
			ScrollableControl ctl = myOwnerDocument.VirtualControl as ScrollableControl;
			if( ctl == null ) return;
			Rectangle view = new Rectangle(- ctl.AutoScrollPosition.X, - ctl.AutoScrollPosition.Y, ctl.ClientSize.Width, ctl.ClientSize.Height);
			Rectangle rect = AbsBounds;
			if( ! view.Contains(rect) ) ctl.AutoScrollPosition = new Point(rect.X - 20, rect.Y - 20);
		}
		public bool EqualsOrContains(DesignElement element)
		{
			for( DesignElement e = element ; e != null ; e = e.myParent ) if( e == this ) return true;
			return false;
		}
		/// <summary>
		/// Draws the element at e.ViewBounds.
		/// </summary>
		public virtual bool RefreshView(DesignPaintEventArgs e)
		{
			CustomDraw(e);
			return true;
		}
		protected virtual void CustomDraw(DesignPaintEventArgs e)
		{
			e.Graphics.DrawRectangle(IsCurrent ? Pens.Red : Pens.Gray, e.ViewBounds);
		}

		#region [[ 属性读写 ]]
		public virtual bool LoadProperties(IPropertyPackage Loader)
		{
			ReadBounds(Loader);
			if( Loader.HasModified("id") ) strID = Loader.GetString("id");
			if( Loader.HasModified("text") ) strText = Loader.GetString("text");
			return true;
		}
		public virtual bool SaveProperties(IPropertyPackage Saver)
		{
			WriteBounds(Saver);
			Saver.SetString("id", strID);
			Saver.SetString("text", strText);
			return true;
		}
		protected void ReadBounds(IPropertyPackage Loader)
		{
			if( Loader.HasModified("left") ) myBounds.X = Loader.GetInteger("left", 0);
			if( Loader.HasModified("top") ) myBounds.Y = Loader.GetInteger("top", 0);
			if( Loader.HasModified("width") ) myBounds.Width = Loader.GetInteger("width", 0);
			if( Loader.HasModified("height") ) myBounds.Height = Loader.GetInteger("height", 0);
		}
		protected void WriteBounds(IPropertyPackage Saver)
		{
			Saver.SetInteger("left", Left, 0);
			Saver.SetInteger("top", Top, 0);
			Saver.SetInteger("width", Width, 0);
			Saver.SetInteger("height", Height, 0);
		}
		/// <summary>
		/// Reads the attributes of the XML element as modified items through LoadProperties.
		/// </summary>
		public virtual bool FromXML(XmlElement RootElement)
		{
			PropertyListItemCollection myProps = new PropertyListItemCollection();
			foreach( XmlAttribute attr in RootElement.Attributes ) 
				myProps.SetValue(attr.Name, attr.Value, null).Modified = true;
			return LoadProperties(myProps);
		}
		/// <summary>
		/// Writes each item of SaveProperties that has a value other than its default.
		/// </summary>
		public virtual bool ToXML(XmlElement RootElement)
		{
			PropertyListItemCollection myProps = new PropertyListItemCollection();
			SaveProperties(myProps);
			foreach( PropertyStringItem myItem in myProps ) 
				if( ! string.IsNullOrEmpty(myItem.Value) && myItem.Value != myItem.DefaultValue ) 
					RootElement.SetAttribute(myItem.Name, myItem.Value);
			return true;
		}
		public XmlDocument ToXMLDocument()
		{
			XmlDocument myDoc = new XmlDocument();
			myDoc.AppendChild(myDoc.CreateElement(TagName));
			ToXML(myDoc.DocumentElement);
			return myDoc;
		}
		#endregion

		#region [[ Label Edit Features ]]
		/// <summary>
		/// 在位编辑的文本
		/// </summary>
		protected virtual string EditLabelValue
		{
			get { return Text; }
			set { Text = value; }
		}
		public void BeginLabelEdit(LabelEditArgs e)
		{
			e.Label = EditLabelValue;
		}
		public virtual void EndLabelEdit(LabelEditArgs e)
		{
			if( ! e.Cancel ) EditLabelValue = e.Label;
		}
		#endregion
	}

	/// <summary>
	/// 界面要素列表
	/// </summary>
	public class DesignElementList : CollectionBase
	{
		public DesignElement this[int index]
		{
			get { return (DesignElement)InnerList[index]; }
		}
		/// <summary>
		/// The element with this ID, ignoring case; null when there is none.
		/// </summary>
		public DesignElement this[string strID]
		{
			get
			{
				foreach( DesignElement e in InnerList ) if( string.Compare(e.ID, strID, true) == 0 ) return e;
				return null;
			}
		}
		public int Add(DesignElement e)
		{
			return InnerList.Add(e);
		}
		public int IndexOf(DesignElement e)
		{
			return InnerList.IndexOf(e);
		}
	}

	public class DesignPaintEventArgs
	{
		public readonly Graphics Graphics;
		/// <summary>
		/// The element's bounds in the drawing's coordinates.
		/// </summary>
		public readonly Rectangle ViewBounds;
		public DesignPaintEventArgs(Graphics g, Rectangle vViewBounds)
		{
			Graphics = g;
			ViewBounds = vViewBounds;
		}
		public void FillDrawRects(Brush myBrush, Rectangle rect)
		{
			Graphics.FillRectangle(myBrush, rect);
		}
	}

	public class LabelEditArgs
	{
		public string Label = null;
		public bool Cancel = false;
	}

	public class LabelEditModeConst
	{
		public const int Name = 0;
		public const int Desc = 1;
	}
}
