/*
 * Lets macros run from the designer's VBA window prompt the user for a database connection.
 */
using XDesignerGUI;
using System.Data;
using System.Windows.Forms;
using XDesignerForms;
using System.Data.OleDb;
using System.Data.SqlClient;
using XDesignerData;
using XDesignerCommon;
using XDesignerDom;
using XDesignerControls;

namespace DBStruct
{
	/// <summary>
	/// DBVBAWindow 的摘要说明。
	/// </summary>
	public class DBVBAWindow : DesignerVBAWindow
	{
		internal DBVBAWindow(frmDBDesigner2 frm) : base(frm)
		{
		}
		/// <summary>
		/// 提供给VBA宏调用程序的方法，打开连接数据库对话框
		/// </summary>
		/// <returns></returns>
		public IDbConnection PromptConnection() 
		{
			// The dialog offers every supported database type. It returns the connection it
			// created when the user confirms, or null on cancel, and the dialog is disposed in
			// both cases.
			using(dlgOpenConnection dlg = new dlgOpenConnection())
			{
				dlg.AutoCreateConnection = true;
				dlg.SuppertDBType = dlgOpenConnection.SuppertDBTypeConst.ALL;
				if(dlg.ShowDialog() == DialogResult.OK)
				{
					return dlg.CreatedConnection;
				}
			}
			return null;
		}
	}
}
