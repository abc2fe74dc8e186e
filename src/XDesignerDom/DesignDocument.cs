using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using XDesignerGUI;
using XDesignerProperty;

namespace XDesignerDom
{
	public delegate void DesignDocumentChangeHandler(DesignDocument document, DesignElement element, int ChangeMode);

	/// <summary>
	/// 文档样式标记，含义由派生的文档决定
	/// </summary>
	public class DesignDocumentStyles
	{
		public bool Flag1 = false;
		public bool Flag2 = false;
	}

	/// <summary>
	/// 设计文档
	/// </summary>
	public abstract class DesignDocument : DesignElementContainer
	{
		public string FileName = null;
		public string Desc = null;
		public bool MouseDragMove = false;
		/// <summary>
		/// Set when the overview must be drawn again.
		/// </summary>
		public bool PreviewInvalidate = true;
		/// <summary>
		/// Set while the document is written for a code template.
		/// </summary>
		public bool ForXSLTFlag = false;
		/// <summary>
		/// Scale of the drawing under way.
		/// </summary>
		public double RuntimeScaleRate = 1.0;
		public XImageList ImageList = null;
		/// <summary>
		/// The design view.
		/// </summary>
		public Control VirtualControl = null;
		protected DesignDocumentStyles myStyles = new DesignDocumentStyles();
		private bool bolModified = false;
		private DesignElement myCurrentObject = null;
		private string strCreateTag = null;
		private DesignElementContainer myLineContainer = null;

		/// <summary>
		/// Raised with mode 1 when an element changed, and with mode 0 when a create mode ended.
		/// </summary>
		public event DesignDocumentChangeHandler OnChange = null;
		public event EventHandler CurrentObjectChanged = null;

		public DesignDocument()
		{
			myOwnerDocument = this;
			myBounds = new Rectangle(0, 0, 800, 600);
		}
		public bool Modified
		{
			get { return bolModified; }
			set
			{
				if( bolModified == value ) return;
				bolModified = value;
				RaiseChangeElement(this);
			}
		}
		public DesignElement CurrentObject
		{
			get { return myCurrentObject; }
		}
		public void SetCurrentObject(DesignElement element)
		{
			if( myCurrentObject == element ) return;
			myCurrentObject = element;
			Invalidate();
			if( CurrentObjectChanged != null ) CurrentObjectChanged(this, EventArgs.Empty);
		}
		public void RaiseChangeElement(DesignElement element)
		{
			if( OnChange != null ) OnChange(this, element, 1);
		}
		/// <summary>
		/// The tag of the element that the next click on the view creates; null for none.
		/// </summary>
		public string CreateTag
		{
			get { return strCreateTag; }
		}
		/// <summary>
		/// The container of a link being created; null when no link is being created.
		/// </summary>
		public DesignElementContainer CreateLineContainer
		{
			get { return myLineContainer; }
		}
		public void BeginCreateElement(string vTagName)
		{
			strCreateTag = vTagName;
			myLineContainer = null;
		}
		public void BeginCreateLineElement(string vTagName, DesignElementContainer vContainer)
		{
			strCreateTag = vTagName;
			myLineContainer = vContainer;
		}
		public void EndCreateElement()
		{
			strCreateTag = null;
			myLineContainer = null;
			if( OnChange != null ) OnChange(this, this, 0);
		}
		public abstract DesignDocumentReader CreateReader();
		public abstract DesignElement CreateElement(string vTagName);
		public abstract bool CanCreateElement(DesignElementContainer vParent, string vTagName);
		public abstract int GetImageIndex(DesignElement element);
		/// <summary>
		/// Called after the element was moved.
		/// </summary>
		public abstract void ElementLocationChange(DesignElement element);

		/// <summary>
		/// Refreshes the bounds of the links and fits the size to the content; the size only grows
		/// unless Shrink is set.
		/// </summary>
		public void FixBounds(bool Shrink)
		{
			foreach( DesignElement e in myItems ) if( e is DesignLinkElement ) ((DesignLinkElement)e).RefreshBounds();
			Rectangle rect = GetContentBounds(true);
			if( Shrink ) SetClientSize(rect.Right, rect.Bottom);
			else SetClientSize(Math.Max(ClientWidth, rect.Right), Math.Max(ClientHeight, rect.Bottom));
		}
		public override bool FromXML(XmlElement RootElement)
		{
			base.FromXML(RootElement);
			AfterLoad();
			return true;
		}
		public override bool LoadProperties(IPropertyPackage Loader)
		{
			base.LoadProperties(Loader);
			if( Loader.HasModified("desc") ) Desc = Loader.GetString("desc");
			return true;
		}
		public override bool SaveProperties(IPropertyPackage Saver)
		{
			base.SaveProperties(Saver);
			Saver.SetString("desc", Desc);
			return true;
		}
		public void Save(string strFileName)
		{
			ToXMLDocument().Save(strFileName);
			FileName = strFileName;
			Modified = false;
		}
	}

	/// <summary>
	/// 设计文档读取器
	/// </summary>
	public abstract class DesignDocumentReader
	{
		protected DesignDocument myDocument = null;
		protected string strSaveFileName = null;
		public DesignDocument Document
		{
			get { return myDocument; }
			set { myDocument = value; }
		}
		/// <summary>
		/// Description and pattern pairs for the open dialog.
		/// </summary>
		public abstract string[] FileFilter { get; }
		public abstract bool Load(string strFileName);
		public abstract bool Load(byte[] bs);
		public abstract bool Load(Stream myStream);
		public XmlDocument LoadXMLDocument(byte[] bs)
		{
			XmlDocument myDoc = new XmlDocument();
			myDoc.XmlResolver = null;
			myDoc.Load(new MemoryStream(bs));
			return myDoc;
		}
		/// <summary>
		/// Transforms the source by the stylesheet and returns the result as a document.
		/// </summary>
		public XmlDocument ConvertXMLDocument(XmlDocument XSLTDoc, XmlDocument SourceDoc, string strFileName)
		{
			XslCompiledTransform myTransform = new XslCompiledTransform();
			myTransform.Load(XSLTDoc);
			MemoryStream myStream = new MemoryStream();
			myTransform.Transform(SourceDoc, null, myStream);
			myStream.Position = 0;
			XmlDocument myDoc = new XmlDocument();
			myDoc.Load(myStream);
			return myDoc;
		}
	}

	/// <summary>
	/// 用XSLT模板由设计文档生成代码
	/// </summary>
	public class DesignDocumentTransform
	{
		private DesignDocument myDocument = null;
		private XmlDocument myXSLTDocument = null;
		private string strResult = null;
		public DesignDocumentTransform(DesignDocument doc)
		{
			myDocument = doc;
		}
		/// <summary>
		/// The template; null when there is none and the result is the XML itself.
		/// </summary>
		public XmlDocument XSLTDocument
		{
			get { return myXSLTDocument; }
		}
		/// <summary>
		/// The generated text; null when the transform failed.
		/// </summary>
		public string Result
		{
			get { return strResult; }
		}
		public void LoadXSLTDocument(string strFileName)
		{
			myXSLTDocument = null;
			if( strFileName == null ) return;
			myXSLTDocument = new XmlDocument();
			try 
			{
				myXSLTDocument.Load(strFileName);
			}
			catch( Exception ) 
			{
				// an unreadable template stays empty, so the transform fails and gives no result
			}
		}
		public void Transform()
		{
			Transform(myDocument);
		}
		/// <summary>
		/// Transforms the XML of the element; the document's ForXSLTFlag holds only for this XML.
		/// </summary>
		public void Transform(DesignElement element)
		{
			XmlDocument myDoc = element.ToXMLDocument();
			myDocument.ForXSLTFlag = false;
			StringWriter myWriter = new StringWriter();
			try 
			{
				if( myXSLTDocument == null ) myDoc.Save(myWriter);
				else 
				{
					XslCompiledTransform myTransform = new XslCompiledTransform();
					myTransform.Load(myXSLTDocument);
					myTransform.Transform(myDoc, null, myWriter);
				}
				strResult = myWriter.ToString();
			}
			catch( Exception ) 
			{
				strResult = null;
			}
		}
	}
}
