/*
 * Exercises the database designer window end to end with xUnit. Each fact opens frmDBDesigner2 and
 * drives it through HandleCommand, toolbar buttons, mouse events, label edits or the property
 * list. It then asserts on both the DesignDBDocument model and the controls that show it. Tests
 * that write files delete them on their last line, so a failing assertion leaves the file behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using XDesignerDom;
using XDesignerForms;
using XDesignerGUI;
using XDesignerProperty;
using Xunit;

namespace DBStruct.Tests
{
	public class JobTests
	{
		[Fact]
		public void OpenSaveAndReopenKeepTheDesign()
		{
			string file = Path.GetTempFileName();
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				Assert.Equal(3, UI.Field<TreeView>(frm, "myTreeView").Nodes[0].Nodes.Count);
				// Items[2] is expected to be a link starting at emp.dept_id. After reopening, its
				// other end must be the reloaded dept.id object itself.
				Assert.Same(doc.GetField("emp.dept_id"), ((DesignLinkElement)doc.Items[2]).Element1);
				doc.GetTable("log").Desc = "日志表";
				doc.Modified = true;
				frm.HandleCommand("save", file, null, null);
				// Saving must clear Modified and put the saved path after the fixed caption in the
				// title.
				Assert.False(doc.Modified);
				Assert.Equal("数据库结构设计器 - " + file, frm.Text);
			}
			using( frmDBDesigner2 frm = UI.Show(file) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				Assert.Equal("人事管理", doc.Desc);
				Assert.Equal("日志表", doc.GetTable("log").Desc);
				Assert.Equal(new[] { "empno", "ename", "dept_id", "salary" }, doc.GetTable("emp").GetFieldNames());
				Assert.True(doc.GetField("emp.empno").PrimaryKey);
				Assert.Equal("40", doc.GetField("emp.ename").FWidth);
				Assert.Equal("empno", doc.GetTable("emp").KeyField);
				Assert.Same(doc.GetField("dept.id"), ((DesignLinkElement)doc.Items[2]).Element2);
			}
			File.Delete(file);
		}

		[Fact]
		public void PdmImportMakesGroupTablesAndKeys()
		{
			string file = Path.GetTempFileName();
			// Both symbols refer to table 't', so the one table is expected to appear twice inside
			// the diagram's group. The two positions are compared in sorted order.
			string symbol = "<o:TableSymbol><a:Rect>{0}</a:Rect><c:Object><o:Table Ref='t'/></c:Object></o:TableSymbol>";
			string column = "<o:Column Id='{0}'><a:Name>{1}</a:Name><a:Code>{2}</a:Code><a:DataType>{3}</a:DataType>{4}</o:Column>";
			File.WriteAllText(file, "<Model xmlns:a='attribute' xmlns:c='collection' xmlns:o='object'><o:Model><a:Name>库</a:Name>"
				+ "<o:PhysicalDiagram><a:Name>图</a:Name><a:Code>D1</a:Code><c:Symbols>"
				+ string.Format(symbol, "((-1000,2000), (3000,-500))") + string.Format(symbol, "((8000,0), (5000,3000))")
				+ "</c:Symbols></o:PhysicalDiagram><c:Tables><o:Table Id='t'><a:Name>员工</a:Name><a:Code>emp</a:Code><c:Columns>"
				+ string.Format(column, "c1", "工号", "empno", "int", "<a:Mandatory>1</a:Mandatory>")
				+ string.Format(column, "c2", "姓名", "ename", "varchar(20)", "<a:Length>20</a:Length>")
				+ "</c:Columns><c:Keys><o:Key Id='k'><c:Key.Columns><o:Column Ref='c1'/></c:Key.Columns></o:Key></c:Keys>"
				+ "<c:PrimaryKey><o:Key Ref='k'/></c:PrimaryKey></o:Table></c:Tables></o:Model></Model>");
			using( frmDBDesigner2 frm = UI.Show(file) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				// The imported file is not kept as FileName. The model's a:Name becomes the
				// document description, and the diagram's a:Code becomes the group ID.
				Assert.Null(doc.FileName);
				Assert.Equal("库", doc.Desc);
				DesignTableGroupElement group = (DesignTableGroupElement)doc.Items[0];
				Assert.Equal("D1", group.ID);
				DesignDBTableElement table = (DesignDBTableElement)group.Items[0];
				Assert.Equal("员工", table.Desc);
				Assert.Equal(new[] { "140,20", "20,40" }, group.Items.Cast<DesignElement>().Select(e => e.Left + "," + e.Top).OrderBy(s => s));
				DesignDBFieldElement empno = table.GetField("empno"), ename = table.GetField("ename");
				// a:Mandatory makes empno not nullable, and the c:PrimaryKey reference to key 'k'
				// makes it the primary key. ename has neither, so it stays nullable.
				Assert.True(empno.PrimaryKey && ! empno.Nullable && ename.Nullable && ! ename.PrimaryKey);
				// The data type varchar(20) is expected to yield FType "varchar" and FWidth "20",
				// while int stays whole.
				Assert.Equal("工号 int varchar 20", empno.Desc + " " + empno.FType + " " + ename.FType + " " + ename.FWidth);
			}
			File.Delete(file);
		}

		[Fact]
		public void ToolbarCreatesTableFieldsAndLink()
		{
			using( frmDBDesigner2 frm = UI.Show(null) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				XToolbar bar = UI.Field<XToolbar>(frm, "myToolbar");
				Control view = UI.Field<Control>(frm, "myView");
				bar.GetButton("table").PerformClick();
				// Placing a table at (50, 50) names it table1 and 数据表1 and drops the toolbar back
				// to the pointer tool.
				UI.Mouse(view, "Down", 50, 50);
				DesignDBTableElement table = (DesignDBTableElement)doc.Items[0];
				Assert.Equal("table1 数据表1 50", table.TName + " " + table.Desc + " " + table.Left);
				Assert.True(bar.GetPushed("point"));
				bar.GetButton("field").PerformClick();
				bar.GetButton("field").PerformClick();
				// Each field click appends the next NewField number, and the field just added
				// becomes current.
				Assert.Equal(new[] { "NewField0", "NewField1" }, table.GetFieldNames());
				Assert.Same(table.Items[1], doc.CurrentObject);
				bar.GetButton("fieldlink").PerformClick();
				// A drag from y 75 to y 95 inside the table must link its first field to its
				// second, naming the link fieldlink1.
				UI.Mouse(view, "Down", 60, 75);
				UI.Mouse(view, "Up", 60, 95);
				DesignDBFieldLinkElement link = (DesignDBFieldLinkElement)doc.Items[1];
				Assert.Equal("fieldlink1", link.ID);
				Assert.Same(table.Items[0], link.Element1);
				Assert.Same(table.Items[1], link.Element2);
				Assert.True(doc.Modified && bar.GetPushed("point"));
				bar.GetButton("tablegroup").PerformClick();
				UI.Mouse(view, "Down", 400, 50);
				DesignTableGroupElement group = (DesignTableGroupElement)doc.Items[2];
				// The grab point sits two pixels inside (600, 200). Dragging it by (50, 60) to end
				// at 250 by 210 fits a group placed at (400, 50) with a starting size of 200 by
				// 150.
				UI.Mouse(view, "Down", 598, 198);
				UI.Mouse(view, "Move", 648, 258);
				UI.Mouse(view, "Up", 648, 258);
				Assert.Equal("250 210", group.Width + " " + group.Height);
				bar.GetButton("move").PerformClick();
				int linkLeft = link.Left;
				// With the move tool, dragging the table by (100, 50) from (50, 50) should leave
				// it at 150, 100. The link between its fields should move the same 100 to the
				// right, and the property list's left row should show 150.
				UI.Mouse(view, "Down", 60, 55);
				UI.Mouse(view, "Move", 160, 105);
				UI.Mouse(view, "Up", 160, 105);
				Assert.Equal("150 100 " + (linkLeft + 100), table.Left + " " + table.Top + " " + link.Left);
				ListView rows = UI.Field<ListView>(UI.Field<PropertyListControl>(frm, "myPropertyList"), "lvwItems");
				Assert.Same(table, doc.CurrentObject);
				Assert.Contains(rows.Items.Cast<ListViewItem>(), i => i.Text == "left" && i.SubItems[1].Text == "150");
			}
		}

		[Fact]
		public void LabelEditChangesNameOrDescription()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				DesignDBFieldElement field = doc.GetField("emp.ename");
				// One LabelEditArgs is reused throughout. The last command sent, editfielddesc or
				// editfieldname, decides whether BeginLabelEdit offers the description or the name
				// and what EndLabelEdit writes back.
				LabelEditArgs args = new LabelEditArgs();
				frm.HandleCommand("editfielddesc", null, null, null);
				field.BeginLabelEdit(args);
				Assert.Equal("姓名", args.Label);
				args.Label = "名字";
				field.EndLabelEdit(args);
				frm.HandleCommand("editfieldname", null, null, null);
				field.BeginLabelEdit(args);
				Assert.Equal("ename", args.Label);
				args.Label = "emp_name";
				field.EndLabelEdit(args);
				Assert.Equal("名字", field.Desc);
				// The renamed field must be found under its new name typed in another case, and
				// its display text must lead with that name.
				Assert.Same(field, doc.GetField("emp.EMP_NAME"));
				Assert.StartsWith("emp_name ", field.Text);
				args.Cancel = true;
				doc.GetTable("emp").EndLabelEdit(args);
				Assert.NotNull(doc.GetTable("emp"));
			}
		}

		[Fact]
		public void PropertyListEditAppliesToTheField()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				DesignDBFieldElement field = doc.GetField("emp.ename");
				doc.SetCurrentObject(field);
				PropertyListControl list = UI.Field<PropertyListControl>(frm, "myPropertyList");
				ListView rows = UI.Field<ListView>(list, "lvwItems");
				Func<string, ListViewItem> row = name => rows.Items.Cast<ListViewItem>().First(i => i.Text == name);
				// Selecting the ftype row must fill the value combo with choices that include
				// varchar. ApplyValue then sets the selected row's property.
				row("ftype").Selected = true;
				Assert.Contains("varchar", UI.Field<ComboBox>(list, "cboValue").Items.Cast<string>());
				list.ApplyValue("varchar");
				row("fwidth").Selected = true;
				list.ApplyValue("80");
				Assert.Equal("varchar 80", field.FType + " " + field.FWidth);
				Assert.EndsWith(" varchar(80)", field.Text);
				Assert.Equal("80", row("fwidth").SubItems[1].Text);
				Assert.EndsWith(" *", frm.Text);
			}
		}

		[Fact]
		public void SortCommandsOrderFieldsAndTables()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				DesignDBTableElement emp = doc.GetTable("emp");
				doc.SetCurrentObject(emp.Items[0]);
				TreeNode node = UI.Field<DesignFormHelper>(frm, "myControl").GetNode(emp);
				frm.HandleCommand("sortasc", null, null, null);
				Assert.Equal(new[] { "dept_id", "empno", "ename", "salary" }, emp.GetFieldNames());
				// Sorting also lays the fields out again: the first field moves to Top 0, and the
				// tree node's children follow the new order.
				Assert.Equal(0, doc.GetField("emp.dept_id").Top);
				Assert.Equal("dept_id", node.Nodes[0].Text);
				frm.HandleCommand("sortdesc", null, null, null);
				Assert.Equal(new[] { "salary", "ename", "empno", "dept_id" }, emp.GetFieldNames());
				Assert.Equal("salary", node.Nodes[0].Text);
				emp.Left = 0;
				doc.SetCurrentObject(emp.Parent);
				// With emp moved to Left 0 and its parent current, sortposition must put emp first
				// in both the parent's items and its tree node.
				frm.HandleCommand("sortposition", null, null, null);
				Assert.Same(emp, emp.Parent.Items[0]);
				Assert.Same(emp, UI.Field<DesignFormHelper>(frm, "myControl").GetNode(emp.Parent).Nodes[0].Tag);
				// The current object is not a table, so sortasc must raise exactly one alert
				// asking for a table to be selected.
				using( UI.Answer(null) ) frm.HandleCommand("sortasc", null, null, null);
				Assert.Equal(new[] { "请先选择一个数据表。" }, UI.Alerts);
			}
		}

		[Fact]
		public void ToolbarTogglesShowNamesAndDescriptions()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				XToolbar bar = UI.Field<XToolbar>(frm, "myToolbar");
				DesignFormHelper helper = UI.Field<DesignFormHelper>(frm, "myControl");
				DesignDBFieldElement field = doc.GetField("emp.ename");
				// The two buttons toggle independently. With both on, fields show the description
				// and then the name. With names off, the description and type remain. With both
				// off, only the type is left. Turning names back on gives the padded name before
				// the type.
				bar.GetButton("showfielddesc").PerformClick();
				Assert.Equal("ename 姓名", helper.GetNode(field).Text);
				Assert.StartsWith("姓名   ename", field.Text);
				bar.GetButton("showfieldname").PerformClick();
				Assert.False(doc.ShowObjectName);
				Assert.Equal("姓名 员工", helper.GetNode(field).Text + " " + helper.GetNode(doc.GetTable("emp")).Text);
				Assert.Equal("姓名   nvarchar(40)", field.Text);
				bar.GetButton("showfielddesc").PerformClick();
				Assert.Equal("nvarchar(40)", field.Text);
				bar.GetButton("showfieldname").PerformClick();
				Assert.Equal("ename     nvarchar(40)", field.Text);
			}
		}

		[Fact]
		public void ConnImportUnitesTheDatabaseIntoTheDesign()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				using( UI.Answer(f => UI.Fill(f, true, UI.Conn)) ) frm.HandleCommand("conn", null, null, null);
				Assert.Empty(UI.Alerts);
				Assert.Equal(UI.Conn, doc.ConnectionString);
				// After the import, log is expected to be tagged "delete", while emp and every one
				// of its fields carry no tag. dept.id should get the description 编号 and width 4,
				// shown as int(4).
				Assert.Equal("delete", doc.GetTable("log").Tag);
				Assert.Null(doc.GetTable("emp").Tag);
				Assert.All(doc.GetTable("emp").Items.Cast<DesignDBFieldElement>(), f => Assert.Null(f.Tag));
				Assert.Equal("编号 4", doc.GetField("dept.id").Desc + " " + doc.GetField("dept.id").FWidth);
				Assert.Contains("int(4)", doc.GetField("dept.id").Text);
				Assert.True(doc.Modified);
				Assert.Same(doc, UI.Field<TreeView>(frm, "myTreeView").SelectedNode.Tag);
			}
		}

		[Fact]
		public void QueryAndOpenTableShowRowsAndKeepHistory()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				UI.Field<TabControl>(frm, "myTab").SelectedIndex = 2;
				TextEditorControl sql = UI.Field<TextEditorControl>(frm, "txtSQL");
				Button prev = UI.Field<Button>(frm, "cmdPrevious"), next = UI.Field<Button>(frm, "cmdNext");
				prev.PerformClick();
				Assert.False(prev.Enabled || next.Enabled);
				List<string> shown = new List<string>();
				using( UI.Answer(f => { shown.Add(f.Controls.OfType<TextBox>().First().Text); UI.Fill(f, true, UI.Conn); }) ) 
				{
					sql.Text = "select ename, dept_id from emp order by empno";
					UI.Field<Button>(frm, "cmdExecuteSQL").PerformClick();
					string page = UI.Field<Control>(frm, "myQueryWeb").Controls[0].Text;
					Assert.Contains("<td>张三</td>", page);
					Assert.Contains("<td>[NULL]</td>", page);
					Assert.Contains("共显示 2 个栏目 3 条记录", page);
					UI.Doc(frm).SetCurrentObject(UI.Doc(frm).GetTable("dept"));
					frm.HandleCommand("opentable", null, null, null);
				}
				// opentable writes its page to tempdb.html in the startup folder in code page 936,
				// with & escaped as &amp;.
				string file = Path.Combine(Application.StartupPath, "tempdb.html");
				Assert.Contains("<td>研发部</td>", File.ReadAllText(file, Encoding.GetEncoding(936)));
				Assert.Contains("<td>市场&amp;销售部</td>", File.ReadAllText(file, Encoding.GetEncoding(936)));
				File.Delete(file);
				// Each prompt's first text box is recorded before it is answered, so the second
				// connection prompt must already hold the string given at the first.
				Assert.Equal(UI.Conn, shown[1]);
				// Each run adds to the history. Previous steps back to the typed query, and Next
				// returns to the Select * From dept that opentable issued.
				Assert.True(prev.Enabled && ! next.Enabled);
				prev.PerformClick();
				Assert.Equal("select ename, dept_id from emp order by empno", sql.Text);
				Assert.True(! prev.Enabled && next.Enabled);
				next.PerformClick();
				Assert.Equal("Select * From dept", sql.Text);
				Assert.True(prev.Enabled && ! next.Enabled);
			}
		}

		[Fact]
		public void CodeGenerationWritesXmlTemplateOrOneTable()
		{
			using( frmDBDesigner2 frm = UI.Show(UI.Demo) ) 
			{
				DesignDBDocument doc = UI.Doc(frm);
				UI.Field<TabControl>(frm, "myTab").SelectedIndex = 1;
				Panel panel = UI.Field<Panel>(frm, "pnlCreateCode");
				TextEditorControl code = UI.Field<TextEditorControl>(frm, "txtCode");
				// salary is switched to float, so the default XML template must mark it isfloat 1
				// with isstring and isinteger 0.
				doc.GetField("emp.salary").FType = "float";
				UI.Click(panel, "生成代码");
				Assert.Contains("fname=\"salary\" isstring=\"0\" isinteger=\"0\" isfloat=\"1\"", code.Text);
				Assert.StartsWith("<?xml", code.Text);
				Assert.Contains("tname=\"log\"", code.Text);
				Assert.Contains("isstring=\"1\"", code.Text);
				// The template flags must appear only in the generated text, not in the document's
				// own XML.
				Assert.DoesNotContain("isstring", doc.ToXMLDocument().OuterXml);
				Assert.True(UI.Field<Button>(frm, "cmdSaveCode").Enabled);
				// Application.StartupPath is the test host's folder: the template is listed by its full path.
				ComboBox templates = UI.Field<ComboBox>(frm, "cboTemplate");
				templates.SelectedIndex = templates.Items.Add(Path.Combine(UI.Bin, "db_sql"));
				UI.Click(panel, "生成代码");
				Assert.StartsWith("CREATE TABLE dept (", code.Text);
				Assert.Contains("    PRIMARY KEY (empno)\n);\n\nCREATE TABLE log (", code.Text);
				UI.Field<CheckBox>(frm, "chkSingleTable").Checked = true;
				UI.Click(panel, "生成代码");
				Assert.DoesNotContain("isstring", doc.ToXMLDocument().OuterXml);
				// In single-table mode a current field stands for its table, so only emp is
				// generated.
				doc.SetCurrentObject(doc.GetField("emp.ename"));
				UI.Click(panel, "生成代码");
				Assert.StartsWith("CREATE TABLE emp (", code.Text);
				Assert.DoesNotContain("CREATE TABLE dept", code.Text);
				templates.SelectedIndex = templates.Items.Add(Path.Combine(UI.Bin, "nosuch"));
				UI.Click(panel, "生成代码");
				Assert.Equal("", code.Text);
				Assert.False(UI.Field<Button>(frm, "cmdSaveCode").Enabled);
			}
		}

		[Fact]
		public void MacroCallsPromptConnection()
		{
			using( frmDBDesigner2 frm = UI.Show(null) ) 
			{
				List<string> seen = new List<string>();
				using( UI.Answer(f => 
				{
					if( f is MacroHost.MacroHostForm ) 
					{
						UI.Click(f, "运行");
						seen.Add(f.Controls.OfType<Label>().First().Text);
						f.Close();
					}
					else UI.Fill(f, true, UI.Conn);
				}) ) frm.HandleCommand("vba", null, null, null);
				// Exactly one result is expected: the connection's type name and connection
				// string. That string must equal the entered one without its first 18 characters,
				// plus a trailing semicolon.
				Assert.Equal(new[] { "SqlConnection: " + UI.Conn.Substring(18) + ";" }, seen);
			}
		}

		[Fact]
		public void StringPropertyListAddsEditsAndDeletes()
		{
			using( Form host = new Form() ) 
			{
				StringPropertyList list = new StringPropertyList();
				host.Controls.Add(list);
				host.Show();
				// The list starts from a=1;b=2. c=3 is added with true and kept, and d=4 is
				// answered with false and not kept. The edit dialog must open with a and 1 before
				// a becomes 10. Row 1 is b, so deleting it leaves a=10;c=3.
				XDesignerCommon.StringValueItemCollection values = new XDesignerCommon.StringValueItemCollection();
				values.ParseString("a=1;b=2");
				list.Fill(values);
				ListView rows = UI.Field<ListView>(list, "lvwItem");
				using( UI.Answer(f => UI.Fill(f, true, "c", "3")) ) UI.Click(list, "新增");
				using( UI.Answer(f => UI.Fill(f, false, "d", "4")) ) UI.Click(list, "新增");
				rows.FocusedItem = rows.Items[0];
				List<string> shown = new List<string>();
				using( UI.Answer(f => { shown.AddRange(f.Controls.OfType<TextBox>().Select(t => t.Text)); UI.Fill(f, true, "a", "10"); }) ) UI.Click(list, "修改");
				Assert.Equal(new[] { "a", "1" }, shown);
				rows.Items[1].Selected = true;
				UI.Click(list, "删除");
				list.ReadValue(values);
				Assert.Equal("a=10;c=3", values.ToString());
			}
		}
	}
}
