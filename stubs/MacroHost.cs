// Stand-in for the VBA macro engine (no VBA engine can be had here): it lists the public methods
// that the class of the window object declares, runs the chosen one and shows what it returned.
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace MacroHost
{
	public class MacroHostForm : Form
	{
		private object myWindow = null;
		private ListBox lstMacros = new ListBox();
		private Button cmdRun = new Button();
		private Label lblResult = new Label();

		public MacroHostForm(object vWindow)
		{
			myWindow = vWindow;
			this.Text = "宏";
			this.ClientSize = new Size(360, 240);
			lstMacros.Bounds = new Rectangle(8, 8, 260, 160);
			foreach( MethodInfo m in vWindow.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) ) 
				if( m.GetParameters().Length == 0 ) lstMacros.Items.Add(m.Name);
			if( lstMacros.Items.Count > 0 ) lstMacros.SelectedIndex = 0;
			cmdRun.Text = "运行";
			cmdRun.Bounds = new Rectangle(276, 8, 75, 25);
			cmdRun.Click += new EventHandler(cmdRun_Click);
			lblResult.Bounds = new Rectangle(8, 176, 344, 56);
			this.Controls.AddRange(new Control[] { lstMacros, cmdRun, lblResult });
		}
		/// <summary>
		/// Shows what the macro returned: a connection's type and connection string, nothing for
		/// null.
		/// </summary>
		private void cmdRun_Click(object sender, EventArgs e)
		{
			object result = myWindow.GetType().GetMethod((string)lstMacros.SelectedItem).Invoke(myWindow, null);
			IDbConnection myConn = result as IDbConnection;
			if( result == null ) lblResult.Text = "";
			else if( myConn != null ) lblResult.Text = myConn.GetType().Name + ": " + myConn.ConnectionString;
			else lblResult.Text = result.ToString();
		}
	}
}
