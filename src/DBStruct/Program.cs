/*
 * Runs the designer main form and shows each exception raised on the UI thread in a dialog.
 */
using System;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DBStruct.Tests")]

namespace DBStruct
{
	internal class Program
	{
		[STAThread]
		private static void Main()
		{
			// 与 .NET Framework 一样显示未处理的异常并继续运行，Mono 默认会结束程序
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
			{
				// Choosing Abort in the dialog quits; any other result keeps the application
				// running.
				if( new ThreadExceptionDialog(e.Exception).ShowDialog() == DialogResult.Abort ) Application.Exit();
			};
			Application.Run(new frmDBDesigner2());
		}
	}
}
