/*
 * Builds a fixed-size modal dialog with one label and one text box per value, in rows 32 pixels
 * apart, and copies the edited texts back into the caller's list only when OK closes it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DBStruct
{
	/// <summary>
	/// 输入若干个值的对话框，每个值一个带标题的文本框
	/// </summary>
	public class dlgInputItem : Form
	{
		private TextBox[] txtValues = null;

		private dlgInputItem(string[] titles, ArrayList values)
		{
			this.Text = "输入";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			// The height is 40 plus 32 per row, so 2 values give 104, which leaves the last 32
			// pixels for the button row.
			this.ClientSize = new Size(320, 40 + values.Count * 32);
			txtValues = new TextBox[values.Count];
			for( int iCount = 0 ; iCount < values.Count ; iCount ++ ) 
			{
				Label lbl = new Label();
				// InputValues passes exactly two titles, so any value past the second gets a blank
				// label.
				lbl.Text = iCount < titles.Length ? titles[iCount] : "";
				lbl.Bounds = new Rectangle(8, 11 + iCount * 32, 72, 20);
				txtValues[iCount] = new TextBox();
				// The list must hold strings or null, because any other item type fails this cast.
				txtValues[iCount].Text = (string)values[iCount];
				txtValues[iCount].Bounds = new Rectangle(88, 8 + iCount * 32, 224, 20);
				this.Controls.Add(lbl);
				this.Controls.Add(txtValues[iCount]);
			}
			Button cmdOK = new Button();
			cmdOK.Text = "确定";
			cmdOK.DialogResult = DialogResult.OK;
			// The buttons sit at the bottom right, measured from the client height set above.
			cmdOK.Bounds = new Rectangle(156, this.ClientSize.Height - 32, 75, 25);
			Button cmdCancel = new Button();
			cmdCancel.Text = "取消";
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Bounds = new Rectangle(237, this.ClientSize.Height - 32, 75, 25);
			this.Controls.Add(cmdOK);
			this.Controls.Add(cmdCancel);
			// Enter closes the dialog as OK and Escape closes it as Cancel.
			this.AcceptButton = cmdOK;
			this.CancelButton = cmdCancel;
		}

		/// <summary>
		/// Shows one text box for each value, titled Title1, Title2 in order. On OK the edited
		/// values are written back into the list and true is returned.
		/// </summary>
		public static bool InputValues(string Title1, string Title2, ArrayList values)
		{
			using( dlgInputItem dlg = new dlgInputItem(new string[] { Title1, Title2 }, values) ) 
			{
				if( dlg.ShowDialog() != DialogResult.OK ) return false;
				for( int iCount = 0 ; iCount < values.Count ; iCount ++ ) values[iCount] = dlg.txtValues[iCount].Text;
				return true;
			}
		}
	}
}
