/*
 * Extends the shared designer form for database structure diagrams and adds a query page. Toolbar
 * clicks and named commands create tables, fields and field links, sort children, switch label
 * display and editing, import a schema from a chosen connection and open a table's rows. Queries
 * go through ExecuteSQL, which renders result sets as HTML for an embedded browser, and each
 * successful query text joins a history that the Previous and Next buttons step through. Code
 * generation applies an optional template to the whole document or to one table.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using XDesigner;
using XDesignerDom;
using XDesignerGUI;
using ICSharpCode.TextEditor.Document;
using XDesignerCommon;
using System.IO;
using XDesignerData;


namespace DBStruct
{
    internal class frmDBDesigner2 : frmDesignerBase
    {
        #region 代码工具栏控制

        #region Component Designer generated code

        private System.Windows.Forms.TabPage tabQuery;

        private System.Windows.Forms.Panel panel2;

        private ICSharpCode.TextEditor.TextEditorControl txtSQL;

        private AxSHDocVw.AxWebBrowser myQueryWeb;

        private System.Windows.Forms.Button cmdExecuteSQL;

        private System.Windows.Forms.Button cmdPrevious;

        private System.Windows.Forms.Button cmdNext;

        private CheckBox chkSingleTable;

        #endregion

        /// <summary>
        /// Holds the texts of queries that ran successfully; its position decides which of the
        /// Previous and Next buttons are enabled.
        /// </summary>
        SingleStringCollection mySQLStrings = new SingleStringCollection();

        /// <summary>
        /// Connection string of the last query dialog, null until the first run; it is separate
        /// from the document's own ConnectionString used by the "conn" command.
        /// </summary>
        private string strQueryConnection = null;

        /// <summary>
        /// Typed reference to the same object the base class keeps in myDesignDocument; both are
        /// set together in InitDesignDocument.
        /// </summary>
        private DesignDBDocument myDBDesignDocument;

        /// <summary>
        /// Runs after the base constructor, so pnlCreateCode and myTab already exist when the
        /// checkbox and the query tab are added to them.
        /// </summary>
        public frmDBDesigner2()
            : base()
        {
            this.Icon = new System.Drawing.Icon(this.GetType().Assembly.GetManifestResourceStream("XDesigner.DBStruct.DBDesign.ico"));
            this.tabQuery = new System.Windows.Forms.TabPage();
            this.myQueryWeb = new AxSHDocVw.AxWebBrowser();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cmdNext = new System.Windows.Forms.Button();
            this.cmdPrevious = new System.Windows.Forms.Button();
            this.cmdExecuteSQL = new System.Windows.Forms.Button();
            this.txtSQL = new ICSharpCode.TextEditor.TextEditorControl();
            this.chkSingleTable = new CheckBox();

            chkSingleTable.Text = "处理单个表";
            this.pnlCreateCode.Controls.Add(chkSingleTable);
            chkSingleTable.Bounds = new Rectangle(520, 8, 96, 24);


            this.tabQuery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.myQueryWeb)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabQuery
            // 
            this.tabQuery.Controls.Add(this.myQueryWeb);
            this.tabQuery.Controls.Add(this.panel2);
            this.tabQuery.Location = new System.Drawing.Point(4, 21);
            this.tabQuery.Name = "tabQuery";
            this.tabQuery.Size = new System.Drawing.Size(880, 636);
            this.tabQuery.TabIndex = 2;
            this.tabQuery.Text = "查询数据";

            this.myQueryWeb.ContainingControl = this;
            this.myQueryWeb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myQueryWeb.Enabled = true;
            this.myQueryWeb.Location = new System.Drawing.Point(0, 120);
            this.myQueryWeb.Size = new System.Drawing.Size(880, 516);
            this.myQueryWeb.TabIndex = 7;

            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.cmdNext);
            this.panel2.Controls.Add(this.cmdPrevious);
            this.panel2.Controls.Add(this.cmdExecuteSQL);
            this.panel2.Controls.Add(this.txtSQL);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(880, 120);
            this.panel2.TabIndex = 0;

            this.cmdNext.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdNext.Location = new System.Drawing.Point(804, 72);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(64, 23);
            this.cmdNext.TabIndex = 3;
            this.cmdNext.Text = "下一条";
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            this.cmdPrevious.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdPrevious.Location = new System.Drawing.Point(804, 40);
            this.cmdPrevious.Name = "cmdPrevious";
            this.cmdPrevious.Size = new System.Drawing.Size(64, 23);
            this.cmdPrevious.TabIndex = 2;
            this.cmdPrevious.Text = "上一条";
            this.cmdPrevious.Click += new System.EventHandler(this.cmdPrevious_Click);
            this.cmdExecuteSQL.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdExecuteSQL.Location = new System.Drawing.Point(804, 8);
            this.cmdExecuteSQL.Name = "cmdExecuteSQL";
            this.cmdExecuteSQL.Size = new System.Drawing.Size(64, 23);
            this.cmdExecuteSQL.TabIndex = 1;
            this.cmdExecuteSQL.Text = "执行";
            this.cmdExecuteSQL.Click += new System.EventHandler(this.cmdExecuteSQL_Click);

            this.txtSQL.Anchor = AnchorStyles.Top |
                                 AnchorStyles.Left |
                                 AnchorStyles.Right;
            this.txtSQL.BorderStyle = BorderStyle.Fixed3D;
            this.txtSQL.Location = new System.Drawing.Point(4, 4);
            this.txtSQL.Name = "txtSQL";
            this.txtSQL.ShowEOLMarkers = true;
            this.txtSQL.ShowSpaces = true;
            this.txtSQL.ShowTabs = true;
            this.txtSQL.ShowVRuler = true;
            this.txtSQL.Size = new System.Drawing.Size(788, 109);
            this.txtSQL.TabIndex = 4;



            // The settings from here on are the ones in effect, so the Show* flags set true above
            // end up false.
            this.txtSQL.SetHighlighting("TSQL");
            this.txtSQL.Font = System.Windows.Forms.Control.DefaultFont;
            // The editor uses code page 936, the same encoding ExecuteSQL uses when writing the
            // result page.
            this.txtSQL.Encoding = System.Text.Encoding.GetEncoding(936);
            this.txtSQL.IndentStyle = IndentStyle.Auto;
            this.txtSQL.LineViewerStyle = LineViewerStyle.None;
            this.txtSQL.ShowEOLMarkers = false;
            this.txtSQL.ShowInvalidLines = false;
            this.txtSQL.ShowSpaces = false;
            this.txtSQL.ShowTabs = false;
            this.txtSQL.ShowVRuler = false;
            this.txtSQL.ShowHRuler = false;
            this.panel2.ResumeLayout();

            this.myTab.TabPages.Add(tabQuery);
            this.tabQuery.ResumeLayout();
            this.ResumeLayout();
        }

        #endregion

        /// <summary>
        /// Both fields point to one DesignDBDocument, so changes made through either reference
        /// reach the same document.
        /// </summary>
        protected override void InitDesignDocument()
        {
            myDBDesignDocument = new DesignDBDocument();
            this.myDesignDocument = this.myDBDesignDocument;
        }

        protected override string ResAppName
        {
            get
            {
                return "dbstruct";
            }
        }

        protected override string GetDemoFileName()
        {
            return "dbdemo.xml";
        }

        public override void AfterLoad()
        {
            // Fills the template combo box from files matching db_*.xml before the base class
            // finishes loading.
            this.myControl.FillTemplateList(this.cboTemplate, "db_*.xml");
            base.AfterLoad();
        }

        /// <summary>
        /// MouseDragMove is cleared for every button, so drag-moving stays on only while the "move"
        /// button is pushed; "point" ends any pending creation.
        /// </summary>
        protected override void CreateButtonClick(XToolbar toolbar, XToolButton button)
        {
            this.myDesignDocument.MouseDragMove = false;
            if (button.Command == "move")
            {
                this.myDesignDocument.MouseDragMove = button.Pushed;
            }
            else
            {
                if (button.Command == "point")
                {
                    this.myDesignDocument.EndCreateElement();
                }
                else
                {
                    if (button.Command == "field")
                    {
                        // A field is added to the current table, or to the parent of the current
                        // field; with anything else selected nothing happens.
                        DesignDBTableElement ele = null;

                        if (this.myDesignDocument.CurrentObject is DesignDBTableElement)
                        {
                            ele = (DesignDBTableElement)this.myDesignDocument.CurrentObject;
                        }
                        else if (this.myDesignDocument.CurrentObject is DesignDBFieldElement)
                        {
                            ele = (DesignDBTableElement)this.myDesignDocument.CurrentObject.Parent;
                        }
                        if (ele == null) return;
                        DesignDBFieldElement fieldEle = new DesignDBFieldElement();
                        // The default names use the child count before adding, so a table holding
                        // 3 items gets "字段3" and "NewField3".
                        fieldEle.Desc = "字段" + ele.Items.Count;
                        fieldEle.FName = "NewField" + ele.Items.Count;
                        fieldEle.FType = "char";
                        fieldEle.FWidth = "50";
                        ele.Add(fieldEle);
                        ele.FixDocument();
                        // Zeroing PreferredWidth before RefreshPreferredWidth makes the width be
                        // measured again from the new content before the table is resized.
                        ele.PreferredWidth = 0;
                        ele.RefreshPreferredWidth();
                        ele.Resize();
                        this.RefreshView();
                        this.myDesignDocument.SetCurrentObject(fieldEle);
                        fieldEle.ScrollToView();
                        // The field button is released at once, so each click adds exactly one
                        // field.
                        button.Pushed = false;
                    }
                    else if (button.Command == "fieldlink")
                    {
                        myDesignDocument.BeginCreateLineElement("fieldlink", myDesignDocument);
                    }
                    else
                    {
                        // Any other command text is passed on as the kind of element to start
                        // creating.
                        this.myDesignDocument.BeginCreateElement(button.Command);
                    }
                }
            }
        }

        /// <summary>
        /// The base class gets the command first; only commands it declines reach the switch, and
        /// unmatched commands return false.
        /// </summary>
        public override bool HandleCommand(string vCommand, object Arg1, object Arg2, object Arg3)
        {
            if (base.HandleCommand(vCommand, Arg1, Arg2, Arg3))
            {
                return true;
            }
            bool vHandle = false;
            // The target is the current object when it is a container, otherwise that object's
            // parent, or null when nothing is current.
            DesignElementContainer ele = this.myDesignDocument.CurrentObject as DesignElementContainer;
            if (ele == null && myDesignDocument.CurrentObject != null)
            {
                ele = myDesignDocument.CurrentObject.Parent;
            }
            switch (vCommand)
            {
                case "sortposition":
                    vHandle = true;
                    if (ele != null)
                    {
                        ele.SortPostion(10000);
                        myControl.RefreshTreeNode(ele);
                    }
                    break;
                case "sortasc":
                    {
                        vHandle = true;
                        // Sorting needs a table as the target; anything else only raises the
                        // "alert_selecttable" message.
                        DesignDBTableElement table = ele as DesignDBTableElement;
                        if (table == null)
                        {
                            myControl.Alert(GetStringRes("alert_selecttable"), false);
                        }
                        else
                        {
                            table.SortChild(true, false);
                            table.Resize();
                            ele.Invalidate();
                            myControl.RefreshTreeNode(ele);
                        }
                        break;
                    }
                case "sortdesc":
                    {
                        vHandle = true;
                        DesignDBTableElement table = ele as DesignDBTableElement;
                        if (table == null)
                        {
                            myControl.Alert(GetStringRes("alert_selecttable"), false);
                        }
                        else
                        {
                            table.SortChild(false, false);
                            table.Resize();
                            ele.Invalidate();
                            myControl.RefreshTreeNode(ele);
                        }
                        break;
                    }
                case "opentable":
                    {
                        vHandle = true;
                        if (ele is DesignDBTableElement)
                        {
                            // Opening a table goes through the same path as the Execute button, so
                            // it also asks for a connection and, on success, adds the text to the
                            // history.
                            txtSQL.Text = "Select * From " + ((DesignDBTableElement)ele).TName;

                            cmdExecuteSQL_Click(null, null);
                        }
                        else
                        {
                            myControl.Alert(GetStringRes("alert_selecttable"), false);
                        }
                        break;
                    }
                case "editfielddesc":
                    {
                        vHandle = true;
                        // Chooses whether label editing on diagram elements changes the
                        // description or the name.
                        myDBDesignDocument.LabelEditMode = LabelEditModeConst.Desc;
                        break;
                    }
                case "editfieldname":
                    {
                        vHandle = true;
                        myDBDesignDocument.LabelEditMode = LabelEditModeConst.Name;
                        break;
                    }
                case "showfielddesc":
                    {
                        vHandle = true;
                        this.Cursor = Cursors.WaitCursor;
                        // The flag follows the toolbar button's pushed state; the document is
                        // measured again and the preview and tree rebuilt under a wait cursor.
                        myDBDesignDocument.ShowObjectDesc = myToolbar.GetPushed("showfielddesc");
                        myDBDesignDocument.RefreshSize2();
                        myScaleViewer.RefreshView();
                        myControl.RefreshTreeView2();
                        this.Cursor = Cursors.Default;
                        break;
                    }
                case "showfieldname":
                    {
                        vHandle = true;
                        this.Cursor = Cursors.WaitCursor;
                        myDBDesignDocument.ShowObjectName = myToolbar.GetPushed("showfieldname");
                        myDBDesignDocument.RefreshSize2();
                        myScaleViewer.RefreshView();
                        myControl.RefreshTreeView2();
                        this.Cursor = Cursors.Default;
                        break;
                    }
                case "conn":
                    {
                        vHandle = true;
                        // The dialog starts from the document's stored connection string and lets
                        // Oracle, Access or SQL Server be chosen; both the dialog and the
                        // connection are disposed in finally blocks, so an exception from Open or
                        // a loader leaves through them.
                        dlgOpenConnection dlg = new dlgOpenConnection();

                        try
                        {
                            dlg.ConnectionString = myDBDesignDocument.ConnectionString;
                            dlg.AutoCreateConnection = true;
                            dlg.SuppertDBType = dlgOpenConnection.SuppertDBTypeConst.dbOracle | dlgOpenConnection.SuppertDBTypeConst.dbAccess | dlgOpenConnection.SuppertDBTypeConst.dbSQLServer;
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                myDBDesignDocument.ConnectionString = dlg.ConnectionString;
                                IDbConnection Conn = dlg.CreatedConnection;
                                // The schema is read into a separate document and then merged with
                                // Unite; for an unrecognised provider the alert is shown and the
                                // unloaded temporary document is still merged.
                                DesignDBDocument tp = new DesignDBDocument();
                                try
                                {
                                    Conn.Open();
                                    if (ConnectionHelper.IsOracle(Conn))
                                    {
                                        tp.LoadFromOracle(Conn);
                                    }
                                    else if (ConnectionHelper.IsJet40(Conn))
                                    {
                                        tp.LoadFromJet40(Conn);
                                    }
                                    else if (ConnectionHelper.IsSQLServer(Conn))
                                    {
                                        tp.LoadFromSQLServer(Conn);
                                    }
                                    else
                                    {
                                        myControl.Alert("不支持的数据库类型", false);
                                    }
                                }
                                finally
                                {
                                    Conn.Dispose();
                                }
                                myDBDesignDocument.Unite(tp);
                                myDesignDocument.PreviewInvalidate = true;
                                myScaleViewer.RefreshView();
                                RefreshView();
                                // After the merge the root tree node is selected and the document
                                // marked modified, so the import counts as an unsaved change.
                                myTreeView.SelectedNode = myTreeView.Nodes[0];
                                myDesignDocument.Modified = true;
                            }
                        }
                        finally
                        {
                            dlg.Dispose();
                        }
                        break;
                    }
            }
            return vHandle;
        }

        /// <summary>
        /// On change mode 0 the pointer button is pushed again and the toolbar states refreshed; a
        /// change to the document itself also refreshes the window caption.
        /// </summary>
        protected override void myDocument_OnChange(DesignDocument document, DesignElement element, int ChangeMode)
        {
            myScaleViewer.RefreshView();
            if (ChangeMode == 0)
            {
                myToolbar.GetButton("point").Pushed = true;
                myToolbar.UpdateButtonState();
            }
            if (element == document)
            {
                this.Text = myControl.FormCaption;
            }
        }

        protected override void cmdCreateCode_Click(object sender, System.EventArgs e)
        {
            string Template = null;
            // Index 0 in the template list means no template, so null is loaded; otherwise the
            // selected name becomes a file in the startup folder, e.g. "db_x" becomes
            // StartupPath\db_x.xml.
            if (this.cboTemplate.SelectedIndex > 0)
            {
                Template = Path.Combine(Application.StartupPath, this.cboTemplate.Text + ".xml");
            }
            this.myTransform.LoadXSLTDocument(Template);
            // Set before either transform path; the transform clears it, and so does the early
            // return below.
            this.myDesignDocument.ForXSLTFlag = true;

            if (chkSingleTable.Checked)
            {

                // The table comes from the selected tree node: a table node directly, or the
                // parent of a field node.
                DesignDBTableElement table = null;

                if (myTreeView.SelectedNode != null)
                {
                    if(myTreeView.SelectedNode.Tag is DesignDBTableElement )
                    {
                        table  = (DesignDBTableElement) myTreeView.SelectedNode.Tag;
                    }
                    else if(myTreeView.SelectedNode.Tag is DesignDBFieldElement )
                    {
                        table = (DesignDBTableElement)(((DesignDBFieldElement)myTreeView.SelectedNode.Tag).Parent);
                    }
                }
                // With no table or field selected in the tree, nothing is generated or shown. The
                // template load above has already been applied.
                if (null == table)
                {
                    this.myDesignDocument.ForXSLTFlag = false;
                    return;
                }

                this.myTransform.Transform(table);
            }
            else
            {
                this.myTransform.Transform();
            }
            // With no template loaded, the result is shown with format "XML"; a null result shows
            // empty text and disables saving.
            if (this.myTransform.Result != null)
            {
                this.ShowCreatedCode(this.myTransform.Result, this.myTransform.XSLTDocument == null ? "XML" : null);
            }
            else
            {
                this.ShowCreatedCode(this.myTransform.Result, "");
                this.cmdSaveCode.Enabled = false;
            }
        }

        /// <summary>
        /// Six bitmaps are taken from embedded resources whose names start with the given root
        /// prefix.
        /// </summary>
        protected override void GetAppImageListLoadInfo(ImageListLoadInfo info)
        {
            info.UseResource = true;
            info.RootPath = "XDesigner.image.";
            info.FileNames = new string[] {
				"database.bmp",
				"group.bmp",
				"table.bmp",
				"field.bmp",
				"key.bmp",
				"link.bmp"
			};
        }

        /// <summary>
        /// Supplies the database-specific scripting window, bound to this form.
        /// </summary>
        protected override DesignerVBAWindow CreateVBAWindow()
        {
            return new DBVBAWindow(this);
        }

        /// <summary>
        /// Only a query that returns true is added to the history, after which both navigation
        /// buttons follow the history's position.
        /// </summary>
        private void cmdExecuteSQL_Click(object sender, System.EventArgs e)
        {
            if (this.ExecuteSQL(this.txtSQL.Text))
            {
                this.mySQLStrings.Add(this.txtSQL.Text);
                this.cmdPrevious.Enabled = this.mySQLStrings.CanMovePrevious;
                this.cmdNext.Enabled = this.mySQLStrings.CanMoveNext;
            }
        }

        /// <summary>
        /// Moves back in the history and loads that text into the editor without running it.
        /// </summary>
        private void cmdPrevious_Click(object sender, System.EventArgs e)
        {
            this.txtSQL.Text = this.mySQLStrings.MovePrevious();
            this.cmdPrevious.Enabled = this.mySQLStrings.CanMovePrevious;
            this.cmdNext.Enabled = this.mySQLStrings.CanMoveNext;
        }

        /// <summary>
        /// Moves forward in the history and loads that text into the editor without running it.
        /// </summary>
        private void cmdNext_Click(object sender, System.EventArgs e)
        {
            this.txtSQL.Text = this.mySQLStrings.MoveNext();
            this.cmdPrevious.Enabled = this.mySQLStrings.CanMovePrevious;
            this.cmdNext.Enabled = this.mySQLStrings.CanMoveNext;
        }



        /// <summary>
        /// Every run shows the connection dialog seeded with the last query connection; cancelling
        /// returns false with no message. On OK the form repaints before the query runs, then the
        /// reader's result sets are turned into HTML tables written to tempdb.html in the startup
        /// folder, which the browser on the query tab opens. Any exception is shown with its full
        /// text and false is returned.
        /// </summary>
        private bool ExecuteSQL(string strSQL)
        {
            try
            {
                using (dlgOpenConnection dlg = new dlgOpenConnection())
                {
                    dlg.ConnectionString = strQueryConnection;
                    dlg.AutoCreateConnection = true;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        this.Update();
                        strQueryConnection = dlg.ConnectionString;
                        using (IDbConnection Conn = dlg.CreatedConnection)
                        {
                            Conn.Open();
                            using (IDbCommand cmd = Conn.CreateCommand())
                            {
                                cmd.CommandText = strSQL;
                                using (IDataReader Reader = cmd.ExecuteReader())
                                {
                                    StringBuilder sb = new StringBuilder();

                                    sb.Append("<html>\r\n" +
                                              "	<head><title>查询结果</title></head>\r\n" +
                                              "	<style>TD {FONT-FAMILY: 宋体; FONT-SIZE: 9pt}</style>\r\n" +
                                              "	<body topmargin='1' leftmargin='1' rightmargin='1' bottommargin='1' bgcolor='#c3c3c3'>");
                                    bool isLarge = false;
                                    int i;
                                    int j;
                                    int n;


                                    // Each result set becomes one table: a header row of
                                    // HTML-encoded column names, then one row per record with
                                    // database nulls shown as [NULL] and other values converted to
                                    // strings and encoded.
                                    do
                                    {
                                        sb.Append("<p /><table cellspacing='0' rules='all' bordercolor='#999999' border='1'  style='border-color:#CC0066; border-collapse:collapse;  ' bgcolor='#f1f1f1'><tr style='background-color:#c2c2c2;'>");
                                        for (i = 0; i <= Reader.FieldCount - 1; i++)
                                            sb.Append("<td>" + System.Web.HttpUtility.HtmlEncode(Reader.GetName(i)) + "</td>");
                                        sb.Append("</tr>");

                                        // Counts the rows shown for the current result set only,
                                        // for the footer under its table.
                                        j = 0;

                                        while (Reader.Read())
                                        {

                                            sb.Append("\r\n<tr>");
                                            for (n = 0; n <= Reader.FieldCount - 1; n++)
                                            {
                                                sb.Append("\r\n<td>");
                                                if (Reader.IsDBNull(n))
                                                    sb.Append("[NULL]");
                                                else
                                                    sb.Append(System.Web.HttpUtility.HtmlEncode(Convert.ToString(Reader.GetValue(n))));
                                                sb.Append("</td>");
                                            }
                                            sb.Append("\r\n</tr>");
                                            j = j + 1;
                                            // The size is checked after each complete row, so the
                                            // row that crosses the limit is kept: at 51100
                                            // characters a 300-character row makes 51400, which
                                            // passes 51200 and stops reading.
                                            if (sb.Length > 51200)
                                            {
                                                isLarge = true;
                                                break;
                                            }
                                        }
                                        sb.Append("</table>");
                                        sb.Append("共显示 " + Reader.FieldCount + " 个栏目 " + j + " 条记录");

                                        // Once the limit is hit, later result sets are skipped and
                                        // a notice is added after the last table.
                                        if (isLarge)
                                            break;
                                    } while (Reader.NextResult());//多结果集
                                    if (isLarge)
                                        sb.Append("<br/><b>数据量过多,无法全部显示</b>");

                                    sb.Append("</body></html>");
                                    Reader.Close();

                                    string strTempFile = Path.Combine(Application.StartupPath, "tempdb.html");
                                    // The file is overwritten on each run and written with code
                                    // page 936, matching the editor's encoding.
                                    StreamWriter sw = new StreamWriter(strTempFile, false, System.Text.Encoding.GetEncoding(936));
                                    sw.Write(sb.ToString());
                                    sw.Close();
                                    myTab.SelectedTab = this.tabQuery;
                                    myQueryWeb.Navigate(strTempFile);
                                    return true;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {

                // The error message resource is formatted with the exception's full text,
                // including its stack trace.
                myControl.Alert(GetStringRes("queryerr", ex.ToString()), true);
            }
            return false;
        }
    }
  

}
