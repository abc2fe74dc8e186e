using System;
using System.Windows.Forms;
using System.Xml;

namespace XDesignerGUI
{
	public delegate void XToolbarButtonClickHandler(XToolbar toolbar, XToolButton button);

	/// <summary>
	/// 工具条，按钮由应用程序资源中的button元素定义
	/// </summary>
	public class XToolbar : ToolStrip
	{
		internal XToolButton myLastPushed = null;
		public event XToolbarButtonClickHandler ButtonClick = null;

		/// <summary>
		/// Adds a button for each element such as
		/// &lt;button command="table" text="数据表" group="create" /&gt; (toggle="true" for an
		/// on/off button, pushed="true" for one pushed at start).
		/// </summary>
		public void LoadButtons(XmlNodeList myNodes)
		{
			foreach( XmlElement element in myNodes ) 
			{
				XToolButton myButton = new XToolButton();
				myButton.Command = element.GetAttribute("command");
				myButton.Text = element.GetAttribute("text");
				myButton.Group = element.HasAttribute("group") ? element.GetAttribute("group") : null;
				myButton.Toggle = element.GetAttribute("toggle") == "true";
				myButton.Click += new EventHandler(myButton_Click);
				this.Items.Add(myButton);
				myButton.Pushed = element.GetAttribute("pushed") == "true";
			}
		}
		private void myButton_Click(object sender, EventArgs e)
		{
			XToolButton myButton = (XToolButton)sender;
			if( myButton.Toggle ) myButton.Pushed = ! myButton.Pushed;
			else if( myButton.Group != null ) myButton.Pushed = true;
			UpdateButtonState();
			if( ButtonClick != null ) ButtonClick(this, myButton);
		}
		public XToolButton GetButton(string strCommand)
		{
			foreach( ToolStripItem myItem in this.Items ) 
				if( myItem is XToolButton && ((XToolButton)myItem).Command == strCommand ) return (XToolButton)myItem;
			return null;
		}
		public bool GetPushed(string strCommand)
		{
			return GetButton(strCommand).Pushed;
		}
		/// <summary>
		/// Releases the other buttons of the group of the button pushed last.
		/// </summary>
		public void UpdateButtonState()
		{
			if( myLastPushed == null ) return;
			foreach( ToolStripItem myItem in this.Items ) 
			{
				XToolButton myButton = myItem as XToolButton;
				if( myButton != null && myButton != myLastPushed && myButton.Group == myLastPushed.Group ) myButton.Pushed = false;
			}
		}
	}

	/// <summary>
	/// 工具条按钮
	/// </summary>
	public class XToolButton : ToolStripButton
	{
		public string Command = null;
		/// <summary>
		/// Buttons of one group release each other; null for a button of no group.
		/// </summary>
		public string Group = null;
		public bool Toggle = false;
		public bool Pushed
		{
			get { return this.Checked; }
			set
			{
				this.Checked = value;
				if( value && Group != null && Owner is XToolbar ) ((XToolbar)Owner).myLastPushed = this;
			}
		}
	}
}
