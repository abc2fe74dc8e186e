// Stand-in for the ICSharpCode.TextEditor control (its package is not served here): a plain
// multi-line text box with the members the designer sets. It draws no highlighting, rulers or
// markers; the settings are kept as they are given.
using System;
using System.Text;
using System.Windows.Forms;

namespace ICSharpCode.TextEditor.Document
{
	public enum IndentStyle { None, Auto, Smart }
	public enum LineViewerStyle { None, FullRow }
}

namespace ICSharpCode.TextEditor
{
	public class TextEditorControl : UserControl
	{
		private TextBox txtEditor = new TextBox();
		public bool ShowEOLMarkers, ShowSpaces, ShowTabs, ShowVRuler, ShowHRuler, ShowInvalidLines;
		public Encoding Encoding = Encoding.Default;
		public Document.IndentStyle IndentStyle = Document.IndentStyle.Smart;
		public Document.LineViewerStyle LineViewerStyle = Document.LineViewerStyle.None;

		public TextEditorControl()
		{
			txtEditor.Multiline = true;
			txtEditor.ScrollBars = ScrollBars.Both;
			txtEditor.WordWrap = false;
			txtEditor.AcceptsTab = true;
			txtEditor.Dock = DockStyle.Fill;
			this.Controls.Add(txtEditor);
		}
		public override string Text
		{
			get { return txtEditor.Text; }
			set { txtEditor.Text = value; }
		}
		/// <summary>
		/// This stand-in shows plain text, whatever the highlighting.
		/// </summary>
		public void SetHighlighting(string strName)
		{
		}
	}
}
