/*
 * A hand-built dialog where the user picks a database type and edits a connection string.
 * SuppertDBType filters the type list. Picking a type by hand replaces the string with that type's
 * template. On load, a given string selects the type its provider suggests. OK checks the string
 * and, with AutoCreateConnection, builds the connection that CreatedConnection returns.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;
using XDesignerCommon;
using XDesignerData;

namespace XDesignerGUI
{
	/// <summary>
	/// 连接数据库对话框
	/// </summary>
	public class dlgOpenConnection : Form
	{
		/// <summary>
		/// These are bit flags, so several types combine: ALL is 1|2|4|8 = 15, and Oracle and Jet40
		/// are second names for dbOracle and dbAccess.
		/// </summary>
		[Flags]
		public enum SuppertDBTypeConst
		{
			dbSQLServer = 1,
			dbOracle = 2,
			dbAccess = 4,
			ODBC = 8,
			ALL = 15,
			Oracle = dbOracle,
			Jet40 = dbAccess
		}
		/// <summary>
		/// DBTypes, DBTypeNames and DBTemplates are parallel: entry i of each belongs to the same
		/// type. The lookups go from name to type to template by that shared index.
		/// </summary>
		private static readonly SuppertDBTypeConst[] DBTypes = { SuppertDBTypeConst.dbSQLServer, SuppertDBTypeConst.dbOracle, SuppertDBTypeConst.dbAccess, SuppertDBTypeConst.ODBC };
		private static readonly string[] DBTypeNames = { "SQL Server", "Oracle", "Access", "ODBC" };
		private static readonly string[] DBTemplates = {
			"Provider=SQLOLEDB;Data Source=localhost;Initial Catalog=;User ID=sa;Password=",
			"Provider=OraOLEDB.Oracle;Data Source=;User ID=;Password=",
			"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=",
			"DSN=;UID=;PWD=" };

		private ComboBox cboType = new ComboBox();
		private TextBox txtConnection = new TextBox();
		private Button cmdOK = new Button();
		private Button cmdCancel = new Button();
		private SuppertDBTypeConst intSuppertDBType = SuppertDBTypeConst.ALL;
		private IDbConnection myConnection = null;
		/// <summary>
		/// True: OK creates the connection, and refuses a string that gives none.
		/// </summary>
		public bool AutoCreateConnection = false;

		public dlgOpenConnection()
		{
			this.Text = "连接数据库";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(480, 150);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			cboType.DropDownStyle = ComboBoxStyle.DropDownList;
			cboType.Bounds = new Rectangle(8, 8, 200, 24);
			cboType.SelectionChangeCommitted += new EventHandler(cboType_SelectionChangeCommitted);
			txtConnection.Multiline = true;
			txtConnection.Bounds = new Rectangle(8, 40, 464, 64);
			cmdOK.Text = "确定";
			cmdOK.Bounds = new Rectangle(312, 116, 75, 25);
			cmdOK.Click += new EventHandler(cmdOK_Click);
			cmdCancel.Text = "取消";
			cmdCancel.Bounds = new Rectangle(397, 116, 75, 25);
			cmdCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = cmdOK;
			this.CancelButton = cmdCancel;
			this.Controls.AddRange(new Control[] { cboType, txtConnection, cmdOK, cmdCancel });
			SuppertDBType = SuppertDBTypeConst.ALL;
		}
		public string ConnectionString
		{
			get { return txtConnection.Text; }
			set { txtConnection.Text = value; }
		}
		/// <summary>
		/// The types the list offers.
		/// </summary>
		public SuppertDBTypeConst SuppertDBType
		{
			get { return intSuppertDBType; }
			set
			{
				intSuppertDBType = value;
				cboType.Items.Clear();
				// Adds the name of each type whose bit is set, in array order. For example, a
				// value of dbSQLServer|ODBC (9) lists only SQL Server and ODBC.
				for( int iCount = 0 ; iCount < DBTypes.Length ; iCount ++ ) 
					if( ( value & DBTypes[iCount] ) != 0 ) cboType.Items.Add(DBTypeNames[iCount]);
			}
		}
		public IDbConnection CreatedConnection
		{
			get { return myConnection; }
		}
		private SuppertDBTypeConst SelectedType
		{
			get { return DBTypes[Array.IndexOf(DBTypeNames, cboType.Text)]; }
		}
		/// <summary>
		/// Selects the type of the given string, or the first type and its template when there is
		/// no string.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if( StringFormatHelper.IsBlankString(ConnectionString) ) 
			{
				cboType.SelectedIndex = 0;
				// SelectionChangeCommitted is raised only by user choices, so the first template
				// is loaded by a direct call.
				cboType_SelectionChangeCommitted(null, null);
				return;
			}
			string strProvider = ConnectionHelper.GetProvider(ConnectionString);
			// Without a provider the type falls back to ODBC (index 3). A provider containing SQL
			// or ORA picks SQL Server or Oracle, and any other provider picks Access.
			int index = 3;
			if( strProvider != null ) 
			{
				strProvider = strProvider.ToUpper();
				if( strProvider.IndexOf("SQL") >= 0 ) index = 0;
				else if( strProvider.IndexOf("ORA") >= 0 ) index = 1;
				else index = 2;
			}
			// If the list does not offer that type, IndexOf gives -1 and the first listed type is
			// selected instead.
			cboType.SelectedIndex = Math.Max(0, cboType.Items.IndexOf(DBTypeNames[index]));
		}
		private void cboType_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Overwrites whatever the user typed with the selected type's template.
			ConnectionString = DBTemplates[Array.IndexOf(DBTypes, SelectedType)];
		}
		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Cleared on each attempt so that a refused retry leaves no connection from an earlier
			// one.
			myConnection = null;
			string strMessage = null;
			if( AutoCreateConnection && StringFormatHelper.HasContent(ConnectionString) ) 
			{
				try 
				{
					// ODBC strings become an OdbcConnection; the other types go to
					// ConnectionHelper. An exception's message is kept for the refusal text.
					if( SelectedType == SuppertDBTypeConst.ODBC ) myConnection = new OdbcConnection(ConnectionString);
					else myConnection = ConnectionHelper.CreateConnection(ConnectionString);
				}
				catch( Exception ext ) 
				{
					strMessage = ext.Message;
				}
			}
			// A blank string is always refused. With AutoCreateConnection, so is a string from
			// which no connection was made.
			if( StringFormatHelper.IsBlankString(ConnectionString) || ( AutoCreateConnection && myConnection == null ) ) 
			{
				MessageBox.Show(this, "无法使用这个连接字符串。" + strMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Setting DialogResult closes the modal dialog. cmdOK has no DialogResult of its own,
			// so refused input keeps the dialog open.
			this.DialogResult = DialogResult.OK;
		}
	}
}
