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
			Application.Run(new frmDBDesigner2());
		}
	}
}
