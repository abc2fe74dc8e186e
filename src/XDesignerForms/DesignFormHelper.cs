using System;
using System.IO;
using System.Windows.Forms;
using XDesignerDom;

namespace XDesignerForms
{
	/// <summary>
	/// 设计器窗体的辅助对象：模板列表、文档树、提示和窗体标题
	/// </summary>
	public class DesignFormHelper
	{
		private TreeView myTreeView = null;
		private DesignDocument myDocument = null;
		private string strTitle = null;
		public DesignFormHelper(TreeView vTreeView, DesignDocument vDocument, string vTitle)
		{
			myTreeView = vTreeView;
			myDocument = vDocument;
			strTitle = vTitle;
		}
		/// <summary>
		/// First item: no template; then each file of the startup folder that matches, without
		/// ".xml".
		/// </summary>
		public void FillTemplateList(ComboBox cboTemplate, string strPattern)
		{
			cboTemplate.Items.Clear();
			cboTemplate.Items.Add("(无模板)");
			string[] strFiles = Directory.GetFiles(Application.StartupPath, strPattern);
			Array.Sort(strFiles);
			foreach( string strFile in strFiles ) cboTemplate.Items.Add(Path.GetFileNameWithoutExtension(strFile));
			cboTemplate.SelectedIndex = 0;
		}
		public void RefreshTreeView2()
		{
			myTreeView.BeginUpdate();
			myTreeView.Nodes.Clear();
			TreeNode myNode = new TreeNode();
			FillNode(myNode, myDocument);
			myTreeView.Nodes.Add(myNode);
			myNode.ExpandAll();
			myTreeView.EndUpdate();
		}
		/// <summary>
		/// Sets the text and icon of the element's node and builds its children again; the current
		/// object stays selected.
		/// </summary>
		public void RefreshTreeNode(DesignElement element)
		{
			TreeNode myNode = GetNode(element);
			if( myNode == null ) return;
			DesignElement myCurrent = myDocument.CurrentObject;
			FillNode(myNode, element);
			myTreeView.SelectedNode = GetNode(myCurrent);
		}
		private void FillNode(TreeNode myNode, DesignElement element)
		{
			myNode.Text = element.LabelText;
			myNode.Tag = element;
			myNode.ImageIndex = myDocument.GetImageIndex(element);
			myNode.SelectedImageIndex = myNode.ImageIndex;
			myNode.Nodes.Clear();
			if( element is DesignElementContainer ) foreach( DesignElement child in ((DesignElementContainer)element).Items ) 
			{
				TreeNode myChild = new TreeNode();
				FillNode(myChild, child);
				myNode.Nodes.Add(myChild);
			}
		}
		/// <summary>
		/// The node of the element; null when the tree has none.
		/// </summary>
		public TreeNode GetNode(DesignElement element)
		{
			return GetNode(myTreeView.Nodes, element);
		}
		private TreeNode GetNode(TreeNodeCollection myNodes, DesignElement element)
		{
			foreach( TreeNode myNode in myNodes ) 
			{
				if( myNode.Tag == element ) return myNode;
				TreeNode myChild = GetNode(myNode.Nodes, element);
				if( myChild != null ) return myChild;
			}
			return null;
		}
		public void Alert(string strText, bool IsError)
		{
			MessageBox.Show(myTreeView.FindForm(), strText, strTitle, MessageBoxButtons.OK, IsError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
		}
		/// <summary>
		/// Title, file name, and a mark while the document is modified.
		/// </summary>
		public string FormCaption
		{
			get
			{
				string strCaption = strTitle;
				if( myDocument.FileName != null ) strCaption = strCaption + " - " + myDocument.FileName;
				if( myDocument.Modified ) strCaption = strCaption + " *";
				return strCaption;
			}
		}
	}
}
