using System.Windows.Forms;
using DBStruct;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DBStruct.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainWindowOpensWithItsTabs()
		{
			using( frmDBDesigner2 frm = new frmDBDesigner2() ) 
			{
				frm.Show();
				// Lets pending load messages run before the controls are inspected.
				Application.DoEvents();
				TabControl tab = (TabControl)frm.Controls[0];
				Assert.Equal(new[] { "设计", "代码", "查询数据" }, new[] { tab.TabPages[0].Text, tab.TabPages[1].Text, tab.TabPages[2].Text });
				Assert.StartsWith("数据库结构设计器", frm.Text);
			}
		}
	}
}
