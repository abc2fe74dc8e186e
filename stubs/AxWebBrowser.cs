// Stand-in for the Internet Explorer ActiveX control (a renderer, not to be had under Mono): it
// shows the text of the navigated file, read in code page 936 as the designer writes it.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class AxWebBrowser : UserControl, ISupportInitialize
	{
		private TextBox txtPage = new TextBox();
		public ContainerControl ContainingControl = null;

		public AxWebBrowser()
		{
			txtPage.Multiline = true;
			txtPage.ReadOnly = true;
			txtPage.ScrollBars = ScrollBars.Both;
			txtPage.Dock = DockStyle.Fill;
			this.Controls.Add(txtPage);
		}
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
		public void Navigate(string strURL)
		{
			txtPage.Text = File.ReadAllText(strURL, Encoding.GetEncoding(936));
		}
	}
}
