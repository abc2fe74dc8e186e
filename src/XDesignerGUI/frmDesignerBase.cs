/*
 * Lays out the designer's main window and ties a design document to a tree, a property list, a
 * scaled overview, a design surface and a code page. Derived forms supply the document, resource
 * name, images, create-button handling, change handling and code generation through abstract
 * members. The constructor calls several of these members before the derived constructor body
 * runs. Events keep the views in step: selecting a node makes its element current, a
 * current-object change refills the properties and reselects the node, and an edited property is
 * written back to the current element.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.TextEditor;
using MacroHost;
using XDesigner;
using XDesignerControls;
using XDesignerDom;
using XDesignerForms;
using XDesignerProperty;

namespace XDesignerGUI
{
	/// <summary>
	/// 设计器主窗体的基础类：工具条、文档树、属性列表、缩略图，设计和代码页
	/// </summary>
	public abstract class frmDesignerBase : Form
	{
		protected TabControl myTab = new TabControl();
		protected Panel pnlCreateCode = new Panel();
		protected ComboBox cboTemplate = new ComboBox();
		protected Button cmdSaveCode = new Button();
		protected TreeView myTreeView = new TreeView();
		protected XToolbar myToolbar = new XToolbar();
		protected ScaleViewer myScaleViewer = new ScaleViewer();
		protected DesignDocument myDesignDocument = null;
		protected DesignFormHelper myControl = null;
		protected DesignDocumentTransform myTransform = null;
		private VirtualControlBase myView = new VirtualControlBase();
		private PropertyListControl myPropertyList = new PropertyListControl();
		private TextEditorControl txtCode = new TextEditorControl();
		private XmlDocument myResource = new XmlDocument();

		public frmDesignerBase()
		{
			// Runs first because everything below uses myDesignDocument. As a virtual call from
			// the constructor, it runs before the derived class's constructor body.
			InitDesignDocument();
			// The resource XDesigner.[ResAppName].xml must exist in this assembly; the title
			// string and the toolbar buttons below are read from it.
			using( Stream myStream = typeof(frmDesignerBase).Assembly.GetManifestResourceStream("XDesigner." + ResAppName + ".xml") ) 
				myResource.Load(myStream);
			ImageListLoadInfo info = new ImageListLoadInfo();
			GetAppImageListLoadInfo(info);
			// With resources, XDesignerImageList reads the names under RootPath. Otherwise each
			// file name is joined to RootPath and loaded from disk.
			if( info.UseResource ) 
			{
				XDesignerImageList.RootPath = info.RootPath;
				myDesignDocument.ImageList = new XDesignerImageList(info.FileNames);
			}
			else 
			{
				myDesignDocument.ImageList = new XImageList();
				foreach( string strName in info.FileNames ) myDesignDocument.ImageList.Add(Path.Combine(info.RootPath, strName));
			}
			myControl = new DesignFormHelper(myTreeView, myDesignDocument, GetStringRes("title"));
			myTransform = new DesignDocumentTransform(myDesignDocument);

			this.Text = GetStringRes("title");
			this.ClientSize = new Size(1180, 720);
			// Every button element anywhere in the resource becomes a toolbar button.
			myToolbar.LoadButtons(myResource.SelectNodes("//button"));
			myToolbar.ButtonClick += new XToolbarButtonClickHandler(myToolbar_ButtonClick);
			myTreeView.Dock = DockStyle.Fill;
			myTreeView.HideSelection = false;
			// The tree shares the document's images, so the indexes from GetImageIndex point into
			// this list.
			myTreeView.ImageList = myDesignDocument.ImageList.ImageList;
			myTreeView.AfterSelect += new TreeViewEventHandler(myTreeView_AfterSelect);
			myPropertyList.Dock = DockStyle.Bottom;
			myPropertyList.Height = 220;
			myPropertyList.ValueChanged += new EventHandler(myPropertyList_ValueChanged);
			myScaleViewer.Dock = DockStyle.Bottom;
			myScaleViewer.Height = 160;
			myScaleViewer.Document = myDesignDocument;
			Panel pnlLeft = new Panel();
			pnlLeft.Dock = DockStyle.Left;
			pnlLeft.Width = 240;
			// Docking goes from the last control in the collection to the first. So the overview
			// sits at the very bottom, the property list above it, and the tree fills the rest.
			pnlLeft.Controls.AddRange(new Control[] { myTreeView, myPropertyList, myScaleViewer });

			myView.Dock = DockStyle.Fill;
			myView.Document = myDesignDocument;
			// The overview follows each repaint of the design view that marked it out of date.
			myView.Paint += delegate { myScaleViewer.RefreshView(); };
			TabPage tabDesign = new TabPage("设计");
			tabDesign.Controls.Add(myView);
			Button cmdCreateCode = new Button();
			cmdCreateCode.Text = "生成代码";
			cmdCreateCode.Bounds = new Rectangle(216, 8, 90, 24);
			cmdCreateCode.Click += new EventHandler(cmdCreateCode_Click);
			cmdSaveCode.Text = "保存代码";
			cmdSaveCode.Bounds = new Rectangle(314, 8, 90, 24);
			cmdSaveCode.Enabled = false;
			cmdSaveCode.Click += new EventHandler(cmdSaveCode_Click);
			cboTemplate.DropDownStyle = ComboBoxStyle.DropDownList;
			cboTemplate.Bounds = new Rectangle(8, 8, 200, 24);
			pnlCreateCode.Dock = DockStyle.Top;
			pnlCreateCode.Height = 40;
			pnlCreateCode.Controls.AddRange(new Control[] { cboTemplate, cmdCreateCode, cmdSaveCode });
			txtCode.Dock = DockStyle.Fill;
			TabPage tabCode = new TabPage("代码");
			tabCode.Controls.AddRange(new Control[] { txtCode, pnlCreateCode });
			myTab.Dock = DockStyle.Fill;
			myTab.TabPages.AddRange(new TabPage[] { tabDesign, tabCode });
			// Same docking order: the toolbar takes the top, the left panel the left edge, and the
			// tab control fills what remains.
			this.Controls.AddRange(new Control[] { myTab, pnlLeft, myToolbar });

			myDesignDocument.OnChange += new DesignDocumentChangeHandler(myDocument_OnChange);
			myDesignDocument.OnChange += new DesignDocumentChangeHandler(myDocument_RefreshTreeNode);
			myDesignDocument.CurrentObjectChanged += new EventHandler(myDocument_CurrentObjectChanged);
			this.Load += new EventHandler(frmDesignerBase_Load);
		}

		protected abstract void InitDesignDocument();
		/// <summary>
		/// Name of the application resource XDesigner.[ResAppName].xml.
		/// </summary>
		protected abstract string ResAppName { get; }
		protected abstract string GetDemoFileName();
		protected abstract void CreateButtonClick(XToolbar toolbar, XToolButton button);
		protected abstract void myDocument_OnChange(DesignDocument document, DesignElement element, int ChangeMode);
		protected abstract void cmdCreateCode_Click(object sender, EventArgs e);
		protected abstract void GetAppImageListLoadInfo(ImageListLoadInfo info);
		protected abstract DesignerVBAWindow CreateVBAWindow();

		private void frmDesignerBase_Load(object sender, EventArgs e)
		{
			AfterLoad();
		}
		public virtual void AfterLoad()
		{
			RefreshView();
			this.Text = myControl.FormCaption;
		}
		/// <summary>
		/// 处理命令：打开、保存、演示文件和宏
		/// </summary>
		/// <param name="Arg1">open and save: the file name; null asks for one</param>
		public virtual bool HandleCommand(string vCommand, object Arg1, object Arg2, object Arg3)
		{
			// Returns false for commands not handled here, so an override can tell whether the
			// base took the command.
			switch( vCommand ) 
			{
				case "open":
					// An Arg1 that is not a string counts as null and brings up the open dialog.
					OpenFile(Arg1 as string);
					return true;
				case "demo":
					OpenFile(Path.Combine(Application.StartupPath, GetDemoFileName()));
					return true;
				case "save":
					{
						string strFileName = Arg1 as string;
						// The target is Arg1, then the document's own file name. A save dialog
						// appears only when both are null, and cancelling it still reports the
						// command as handled.
						if( strFileName == null ) strFileName = myDesignDocument.FileName;
						if( strFileName == null ) 
						{
							using( SaveFileDialog dlg = new SaveFileDialog() ) 
							{
								dlg.Filter = "XML文件|*.xml";
								if( dlg.ShowDialog(this) != DialogResult.OK ) return true;
								strFileName = dlg.FileName;
							}
						}
						myDesignDocument.Save(strFileName);
						this.Text = myControl.FormCaption;
						return true;
					}
				case "vba":
					using( MacroHostForm frm = new MacroHostForm(CreateVBAWindow()) ) frm.ShowDialog(this);
					return true;
			}
			return false;
		}
		private void OpenFile(string strFileName)
		{
			// The reader is created before the dialog so that its FileFilter entries, joined by |,
			// form the dialog filter.
			DesignDocumentReader myReader = myDesignDocument.CreateReader();
			if( strFileName == null ) 
			{
				using( OpenFileDialog dlg = new OpenFileDialog() ) 
				{
					dlg.Filter = string.Join("|", myReader.FileFilter);
					if( dlg.ShowDialog(this) != DialogResult.OK ) return;
					strFileName = dlg.FileName;
				}
			}
			myDesignDocument.SetCurrentObject(null);
			myReader.Load(strFileName);
			// Reset after loading so that the caption shows no modified mark for a file just
			// opened.
			myDesignDocument.Modified = false;
			RefreshView();
			this.Text = myControl.FormCaption;
		}
		/// <summary>
		/// Rebuilds the tree and repaints the design view and the overview.
		/// </summary>
		public void RefreshView()
		{
			myControl.RefreshTreeView2();
			// Rebuilding the tree drops the selection, so the current object's node is selected
			// again. When there is no current object, GetNode gives null and nothing is selected.
			myTreeView.SelectedNode = myControl.GetNode(myDesignDocument.CurrentObject);
			myView.Refresh();
			myScaleViewer.RefreshView();
		}
		public string GetStringRes(string strName, params object[] args)
		{
			// Finds a string element by its name attribute and formats its text. For example, text
			// "{0} rows" with args 7 gives "7 rows".
			XmlNode myNode = myResource.SelectSingleNode("//string[@name='" + strName + "']");
			return string.Format(myNode.InnerText, args);
		}
		/// <summary>
		/// Shows generated code; highlighting by Format when it is not null. Saving is possible
		/// when there is code.
		/// </summary>
		public void ShowCreatedCode(string strCode, string Format)
		{
			txtCode.Text = strCode == null ? "" : strCode;
			if( Format != null ) txtCode.SetHighlighting(Format);
			// Null code gives an empty editor and disables saving.
			cmdSaveCode.Enabled = strCode != null;
		}
		private void cmdSaveCode_Click(object sender, EventArgs e)
		{
			using( SaveFileDialog dlg = new SaveFileDialog() ) 
			{
				// Written in code page 936 instead of the UTF-8 that WriteAllText uses by default.
				if( dlg.ShowDialog(this) == DialogResult.OK ) File.WriteAllText(dlg.FileName, txtCode.Text, Encoding.GetEncoding(936));
			}
		}
		private void myToolbar_ButtonClick(XToolbar toolbar, XToolButton button)
		{
			// Grouped buttons go to the derived CreateButtonClick. Any other button's Command goes
			// to HandleCommand with no arguments, so open and save ask for a file unless the
			// document already has a name.
			if( button.Group != null ) CreateButtonClick(toolbar, button);
			else HandleCommand(button.Command, null, null, null);
		}
		private void myTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			myDesignDocument.SetCurrentObject((DesignElement)e.Node.Tag);
		}
		/// <summary>
		/// Shows the properties of the new current object and selects it in the tree.
		/// </summary>
		private void myDocument_CurrentObjectChanged(object sender, EventArgs e)
		{
			DesignElement element = myDesignDocument.CurrentObject;
			ShowProperties(element);
			if( element == null ) return;
			// An element without a node makes the whole tree rebuild, so that it can be selected.
			if( myControl.GetNode(element) == null ) myControl.RefreshTreeView2();
			myTreeView.SelectedNode = myControl.GetNode(element);
		}
		private void myDocument_RefreshTreeNode(DesignDocument document, DesignElement element, int ChangeMode)
		{
			// Only ChangeMode 1 rebuilds a node, and never for the document itself, which is the
			// tree's root. The property list is refilled whenever the changed element is current.
			if( ChangeMode == 1 && element != document ) myControl.RefreshTreeNode(element);
			if( element == myDesignDocument.CurrentObject ) ShowProperties(element);
		}
		/// <summary>
		/// Applies the edited value to the current object.
		/// </summary>
		private void myPropertyList_ValueChanged(object sender, EventArgs e)
		{
			DesignElement element = myDesignDocument.CurrentObject;
			// Marks the values as coming from the user before the element reads them back.
			myPropertyList.Items.FromUI = true;
			element.LoadProperties(myPropertyList.Items);
			myDesignDocument.Modified = true;
			myView.Refresh();
			// Refilling from the element shows the values as the element now holds them. The rows
			// are rebuilt, so no row stays selected.
			ShowProperties(element);
		}
		private void ShowProperties(DesignElement element)
		{
			// A null element leaves the collection null, which empties the property list.
			PropertyListItemCollection myProps = null;
			if( element != null ) 
			{
				myProps = new PropertyListItemCollection();
				element.SaveProperties(myProps);
			}
			myPropertyList.Items = myProps;
		}
	}
}
