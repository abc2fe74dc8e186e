/*
 * Shows a collection of string properties as name/value rows. The user changes the selected row's
 * value in a combo box below, by typing and pressing Enter or by picking one of the item's list
 * values. Either way, ApplyValue writes the value into the item, updates the row and raises
 * ValueChanged.
 */
using System;
using System.Windows.Forms;

namespace XDesignerProperty
{
	/// <summary>
	/// 属性列表控件，以名称/值的行显示属性项目，在下方的组合框中修改当前行的值
	/// </summary>
	public class PropertyListControl : UserControl
	{
		private ListView lvwItems = new ListView();
		private ComboBox cboValue = new ComboBox();
		private PropertyListItemCollection myItems = null;
		/// <summary>
		/// Raised after the user changed one value; that item is marked Modified.
		/// </summary>
		public event EventHandler ValueChanged = null;

		public PropertyListControl()
		{
			lvwItems.View = View.Details;
			lvwItems.FullRowSelect = true;
			lvwItems.GridLines = true;
			lvwItems.HideSelection = false;
			lvwItems.MultiSelect = false;
			lvwItems.Dock = DockStyle.Fill;
			lvwItems.Columns.Add("属性", 90);
			lvwItems.Columns.Add("值", 120);
			lvwItems.SelectedIndexChanged += new EventHandler(lvwItems_SelectedIndexChanged);
			cboValue.Dock = DockStyle.Bottom;
			cboValue.KeyDown += new KeyEventHandler(cboValue_KeyDown);
			cboValue.SelectionChangeCommitted += new EventHandler(cboValue_Commit);
			this.Controls.Add(lvwItems);
			// Added last, so the combo box docks at the bottom first and the list fills the space
			// above it.
			this.Controls.Add(cboValue);
		}
		public PropertyListItemCollection Items
		{
			get { return myItems; }
			set
			{
				myItems = value;
				lvwItems.Items.Clear();
				cboValue.Items.Clear();
				cboValue.Text = "";
				// Rows are added in collection order, so row i shows item i; SelectedItem relies
				// on that.
				if( myItems != null ) foreach( PropertyStringItem myItem in myItems ) 
					lvwItems.Items.Add(myItem.Name).SubItems.Add(myItem.Value);
			}
		}
		/// <summary>
		/// The item of the selected row, or null.
		/// </summary>
		private PropertyStringItem SelectedItem
		{
			get { return lvwItems.SelectedIndices.Count == 0 ? null : myItems[lvwItems.SelectedIndices[0]]; }
		}
		private void lvwItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			PropertyStringItem myItem = SelectedItem;
			cboValue.Items.Clear();
			// An item without ListItems gets an empty drop-down, so only typed text can be entered
			// for it.
			if( myItem != null && myItem.ListItems != null ) cboValue.Items.AddRange(myItem.ListItems);
			cboValue.Text = myItem == null ? "" : myItem.Value;
		}
		private void cboValue_KeyDown(object sender, KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Enter ) ApplyValue(cboValue.Text);
		}
		private void cboValue_Commit(object sender, EventArgs e)
		{
			// A commit with no selected entry is ignored.
			if( cboValue.SelectedItem != null ) ApplyValue((string)cboValue.SelectedItem);
		}
		/// <summary>
		/// Writes the value to the selected item and raises ValueChanged.
		/// </summary>
		public void ApplyValue(string strValue)
		{
			PropertyStringItem myItem = SelectedItem;
			if( myItem == null ) return;
			myItem.Value = strValue;
			myItem.Modified = true;
			// The row text is set directly because the rows are not rebuilt here.
			lvwItems.SelectedItems[0].SubItems[1].Text = strValue;
			if( ValueChanged != null ) ValueChanged(this, EventArgs.Empty);
		}
	}
}
