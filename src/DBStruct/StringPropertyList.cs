/*
 * A user control that edits a list of name and value string pairs shown as rows of a two-column
 * list view. Fill loads a NameValueCollection into the rows. The New, Edit and Delete buttons and
 * a double-click change the rows through the dlgInputItem input dialog. ReadValue writes the rows
 * back into a collection.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DBStruct
{
    public class StringPropertyList : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Button cmdNew;
        private System.Windows.Forms.Button cmdEdit;
        private System.Windows.Forms.Button cmdDelete;
        private System.Windows.Forms.ListView lvwItem;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

        public StringPropertyList()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.cmdNew = new System.Windows.Forms.Button();
            this.cmdEdit = new System.Windows.Forms.Button();
            this.cmdDelete = new System.Windows.Forms.Button();
            this.lvwItem = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // cmdNew
            // 
            this.cmdNew.Location = new System.Drawing.Point(8, 8);
            this.cmdNew.Name = "cmdNew";
            this.cmdNew.Size = new System.Drawing.Size(56, 23);
            this.cmdNew.TabIndex = 0;
            this.cmdNew.Text = "新增";
            this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
            // 
            // cmdEdit
            // 
            this.cmdEdit.Location = new System.Drawing.Point(72, 8);
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new System.Drawing.Size(56, 23);
            this.cmdEdit.TabIndex = 0;
            this.cmdEdit.Text = "修改";
            this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
            // 
            // cmdDelete
            // 
            this.cmdDelete.Location = new System.Drawing.Point(136, 8);
            this.cmdDelete.Name = "cmdDelete";
            this.cmdDelete.Size = new System.Drawing.Size(56, 23);
            this.cmdDelete.TabIndex = 0;
            this.cmdDelete.Text = "删除";
            this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
            // 
            // lvwItem
            // 
            this.lvwItem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lvwItem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                       this.columnHeader1,
                                                                                       this.columnHeader2});
            this.lvwItem.FullRowSelect = true;
            this.lvwItem.GridLines = true;
            this.lvwItem.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwItem.HideSelection = false;
            this.lvwItem.LabelEdit = true;
            this.lvwItem.Location = new System.Drawing.Point(0, 40);
            this.lvwItem.Name = "lvwItem";
            this.lvwItem.Size = new System.Drawing.Size(334, 204);
            this.lvwItem.TabIndex = 1;
            this.lvwItem.View = System.Windows.Forms.View.Details;
            this.lvwItem.DoubleClick += new System.EventHandler(this.lvwItem_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "属性名称";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "属性值";
            this.columnHeader2.Width = 150;
            // 
            // PropertyList
            // 
            this.Controls.Add(this.lvwItem);
            this.Controls.Add(this.cmdNew);
            this.Controls.Add(this.cmdEdit);
            this.Controls.Add(this.cmdDelete);
            this.Name = "PropertyList";
            this.Size = new System.Drawing.Size(336, 248);
            this.ResumeLayout(false);

        }


        #region 事件处理

        /// <summary>
        /// Two empty slots are passed to the dialog; only when InputValues returns true does slot 0
        /// become the name and slot 1 the value of a new row.
        /// </summary>
        private void cmdNew_Click(object sender, System.EventArgs e)
        {
            System.Collections.ArrayList sl = new System.Collections.ArrayList();
            sl.Add("");
            sl.Add("");
            if (dlgInputItem.InputValues("参数名", "参数值", sl))
            {
                lvwItem.Items.Add((string)sl[0]).SubItems.Add((string)sl[1]);
            }
        }

        /// <summary>
        /// Acts on the focused item rather than the selection and does nothing when no item has
        /// focus; the row's current text seeds the dialog and is replaced only when the dialog
        /// returns true.
        /// </summary>
        private void cmdEdit_Click(object sender, System.EventArgs e)
        {
            if (lvwItem.FocusedItem != null)
            {
                System.Collections.ArrayList sl = new System.Collections.ArrayList();
                sl.Add(lvwItem.FocusedItem.Text);
                sl.Add(lvwItem.FocusedItem.SubItems[1].Text);
                if (dlgInputItem.InputValues("参数名", "参数值", sl))
                {
                    lvwItem.FocusedItem.Text = (string)sl[0];
                    lvwItem.FocusedItem.SubItems[1].Text = ((string)sl[1]);
                }
            }
        }

        private void cmdDelete_Click(object sender, System.EventArgs e)
        {
            // Walks from the end so that removing a row never shifts the index of a row not yet
            // visited; every selected row is removed.
            for (int i = lvwItem.Items.Count - 1; i >= 0; i--)
            {
                if (lvwItem.Items[i].Selected)
                    lvwItem.Items.RemoveAt(i);
            }
        }

        #endregion


        /// <summary>
        /// Existing rows are cleared first, so a null collection leaves the list empty; a key
        /// holding several values shows them as one comma-joined string, since Get(i) joins them.
        /// </summary>
        public void Fill(NameValueCollection values)
        {

            this.lvwItem.Items.Clear();
            if (values != null)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    this.lvwItem.Items.Add(values.Keys[i]).SubItems.Add(values.Get(i));
                }
            }
        }

        /// <summary>
        /// The target is cleared first and each row sets its key, so rows sharing a name keep only
        /// the last value: rows a=1 and a=2 give a=2.
        /// </summary>
        public void ReadValue(NameValueCollection values)
        {
            values.Clear();
            foreach (ListViewItem item in this.lvwItem.Items)
            {
                values[item.Text] = item.SubItems[1].Text;
            }
        }
        /// <summary>
        /// Reuses the edit handler, which never reads its sender or arguments.
        /// </summary>
        private void lvwItem_DoubleClick(object sender, EventArgs e)
        {
            this.cmdEdit_Click(null, null);
        }
    }
}
