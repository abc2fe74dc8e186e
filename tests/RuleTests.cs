using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using XDesignerData;
using Xunit;

namespace DBStruct.Tests
{
	public class RuleTests
	{
		/// <summary>
		/// Wraps the table markup in a dbstruct root and loads it as UTF-8, so tests can build
		/// documents inline.
		/// </summary>
		static DesignDBDocument Load(string tables)
		{
			DesignDBDocument doc = new DesignDBDocument();
			doc.CreateReader().Load(Encoding.UTF8.GetBytes("<dbstruct>" + tables + "</dbstruct>"));
			return doc;
		}

		[Fact]
		public void PreferredWidthCountsChineseAsTwoBytes()
		{
			DesignDBDocument doc = Load("<table tname='t'><field fname='名称' ftype='int' desc='说明' /></table>");
			DesignDBTableElement table = doc.GetTable("t");
			DesignDBFieldElement field = table.GetField("名称");
			Assert.Equal(95, table.PreferredWidth);		// (3 + 4 + 2 + 2) * 7.2 + 16
			Assert.Equal("名称   int", field.Text);
			// Returns false when the width is unchanged and true only after something, here the
			// caption, alters it.
			Assert.False(table.RefreshPreferredWidth());
			table.TName = "数据表名称表";
			Assert.True(table.RefreshPreferredWidth());
			Assert.Equal(102, table.PreferredWidth);	// caption: 12 bytes
			// The description column counts only after a refresh, and Resize must follow the
			// refresh for Width to pick it up.
			doc.ShowObjectDesc = true;
			table.RefreshPreferredWidth();
			table.Resize();
			Assert.Equal(152, table.Width);	// 3 + (4 + 2) + 2 + (4 + 2) + 2
			Assert.Equal("说明   名称   int", field.Text);
		}

		[Fact]
		public void UniteMarksNewAndDeletedAndClearsMatched()
		{
			DesignDBDocument doc = Load("<table tname='x'><field fname='a' desc='甲' /><field fname='b' /></table><table tname='y' />");
			DesignDBDocument db = Load("<table tname='X'><field fname='A' desc='乙' ftype='int' /><field fname='c' /></table><table tname='z'><field fname='q' /></table>");
			db.Desc = "库";
			// Tables and fields match by name ignoring case. Matched items keep their own
			// description, take the name and type from db, and clear their tag. Items only in doc
			// become "delete" (red); items only in db are added as "new" (blue).
			doc.Unite(db);
			DesignDBTableElement x = doc.GetTable("x"), y = doc.GetTable("y"), z = doc.GetTable("z");
			Assert.Equal("库", doc.Desc);
			Assert.Equal(new object[] { null, "delete", "new", "new" }, new[] { x.Tag, y.Tag, z.Tag, z.GetField("q").Tag });
			Assert.Equal(new object[] { null, "delete", "new" }, x.Items.Cast<DesignDBFieldElement>().Select(f => f.Tag));
			Assert.Equal("A 甲 int", x.GetField("a").FName + " " + x.GetField("a").Desc + " " + x.GetField("a").FType);
			Assert.Equal(new[] { Color.Red, Color.Blue }, new[] { y.CaptionColor, z.CaptionColor });
			Assert.Equal(new[] { Color.Red, Color.Blue }, new[] { x.GetField("b").TextColor, x.GetField("c").TextColor });
			// Each Unite retags everything, so a table that was "new" becomes "delete" when
			// absent, and a rematched table gets its normal colour back.
			doc.Unite(Load("<table tname='y' />"));
			Assert.Equal(new object[] { "delete", null, "delete" }, new[] { x.Tag, y.Tag, z.Tag });
			Assert.Equal(SystemColors.WindowText, y.CaptionColor);
		}

		[Fact]
		public void GetTableAndGetFieldIgnoreCaseAndLookInGroups()
		{
			DesignDBDocument doc = new DesignDBDocument();
			using( Stream s = File.OpenRead(UI.Demo) ) doc.CreateReader().Load(s);
			Assert.Same(doc.Items[0], doc.GetTable("EMP").Parent);
			Assert.Same(doc.Items[1], doc.GetTable("Log"));
			Assert.Equal("dept_id", doc.GetField("Emp.DEPT_ID").FName);
			// Text before the dot and surrounding spaces are ignored when looking up a field
			// inside a table.
			Assert.Same(doc.GetField("emp.dept_id"), doc.GetTable("emp").GetField("any. Dept_Id "));
			Assert.All(new[] { " ", "hr", null }, n => Assert.Null(doc.GetTable(n)));
			// A bare field name with no table part finds nothing.
			Assert.All(new[] { "dept_id", ".id", "nope.id", "log.nope", null }, n => Assert.Null(doc.GetField(n)));
		}

		[Fact]
		public void ConnectionHelperMakesSqlConnectionsOnlyFromAProvider()
		{
			Assert.Equal("SQLOLEDB", ConnectionHelper.GetProvider(UI.Conn));
			// Without a provider clause no connection is made.
			Assert.Null(ConnectionHelper.CreateConnection(UI.Conn.Substring(18)));
			Assert.Null(ConnectionHelper.CreateConnection(null));
			// Any provider name yields a SqlConnection. The provider clause is stripped and a
			// trailing ";" is added.
			using( IDbConnection conn = ConnectionHelper.CreateConnection("provider = MySqlProv ;" + UI.Conn.Substring(18)) ) 
			{
				Assert.IsType<SqlConnection>(conn);
				Assert.Equal(UI.Conn.Substring(18) + ";", conn.ConnectionString);
				Assert.True(ConnectionHelper.IsSQLServer(conn));
				Assert.False(ConnectionHelper.IsOracle(conn) || ConnectionHelper.IsJet40(conn) || ConnectionHelper.IsSQLServer(null));
				// Needs a live server reachable through UI.Conn.
				conn.Open();
				Assert.Equal(ConnectionState.Open, conn.State);
			}
		}

		[Fact]
		public void OpenConnectionReadsKeyFlagsFromTheServer()
		{
			DesignDBDocument doc = new DesignDBDocument();
			bool ok;
			using( UI.Answer(f => UI.Fill(f, true, UI.Conn)) ) ok = DesignDBDocument.OpenConnection(doc);
			Assert.True(ok);
			Assert.Equal(new[] { "dept", "emp" }, doc.AllTables.Cast<DesignDBTableElement>().Select(t => t.TName));
			Assert.Equal(new[] { "dept_id", "empno", "ename", "salary" }, doc.GetTable("emp").GetFieldNames());
			string[] flags = doc.AllTables.Cast<DesignDBTableElement>().SelectMany(t => t.Items.Cast<DesignDBFieldElement>())
				.Select(f => f.FName + (f.PrimaryKey ? " key" : "") + (f.Indexed ? " index" : "") + (f.Nullable ? " null" : "")).ToArray();
			// Every primary key column is also reported as indexed.
			Assert.Equal(new[] { "id key index", "name index", "dept_id index null", "empno key index", "ename null", "salary null" }, flags);
			Assert.Equal("ename nvarchar 40", doc.GetField("emp.ename").Desc + " " + doc.GetField("emp.ename").FType + " " + doc.GetField("emp.ename").FWidth);
		}

		[Fact]
		public void QueryPageIsCappedAndAFailingQueryAlerts()
		{
			using( frmDBDesigner2 frm = UI.Show(null) ) 
			{
				UI.Field<TabControl>(frm, "myTab").SelectedIndex = 2;
				TextEditorControl sql = UI.Field<TextEditorControl>(frm, "txtSQL");
				string page;
				using( UI.Answer(f => UI.Fill(f, true, UI.Conn)) ) 
				{
					// Returns 5000 rows, far more than the page can hold.
					sql.Text = "with recursive n(i) as (select 1 union all select i + 1 from n where i < 5000) select i from n";
					UI.Field<Button>(frm, "cmdExecuteSQL").PerformClick();
					page = UI.Field<Control>(frm, "myQueryWeb").Controls[0].Text;
					sql.Text = "select * from nosuchtable";
					UI.Field<Button>(frm, "cmdExecuteSQL").PerformClick();
				}
				// Running a query writes this file beside the executable.
				File.Delete(Path.Combine(Application.StartupPath, "tempdb.html"));
				Assert.EndsWith("<br/><b>数据量过多,无法全部显示</b></body></html>", page);
				Assert.InRange(page.Length, 51200, 51400);
				Assert.DoesNotContain("<td>5000</td>", page);
				Assert.StartsWith("查询数据出错：", UI.Alerts.Single());
				Assert.Contains("nosuchtable", UI.Alerts[0]);
				Assert.False(UI.Field<Button>(frm, "cmdPrevious").Enabled);
			}
		}

		[Fact]
		public void CancelledConnectionDialogChangesNothing()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				UI.Field<TabControl>(frm, "myTab").SelectedIndex = 2;
				UI.Field<TextEditorControl>(frm, "txtSQL").Text = "select 1";
				using( UI.Answer(f => { UI.Fill(f, true, "Data Source=x"); UI.Fill(f, false); }) ) 
				{
					frm.HandleCommand("conn", null, null, null);
					UI.Field<Button>(frm, "cmdExecuteSQL").PerformClick();
					Assert.Null(new DBVBAWindow(frm).PromptConnection());
					Assert.False(DesignDBDocument.OpenConnection(doc));
				}
				// The rejected string and the cancel each lead to one alert per entry point, four
				// in all.
				Assert.Equal(4, UI.Alerts.Count(a => a.StartsWith("无法使用这个连接字符串。")));
				Assert.Equal(4, UI.Alerts.Count);
				Assert.Null(doc.ConnectionString);
				Assert.False(doc.Modified);
				Assert.Equal(new[] { "dept", "emp", "log" }, doc.AllTables.Cast<DesignDBTableElement>().Where(t => t.Tag == null).Select(t => t.TName));
				Assert.Equal("", UI.Field<Control>(frm, "myQueryWeb").Controls[0].Text);
			}
		}
	}
}
