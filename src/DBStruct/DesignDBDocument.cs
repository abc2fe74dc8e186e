/*
 * Holds a database structure diagram of tables, table groups, fields and field links. It is filled
 * either from saved XML through DBDesignDocumentReader or from a live database through
 * DBStructInformation. The database loaders clear the document and rebuild ungrouped tables with
 * their fields. AfterLoad then stacks table groups for converted PDM or ERWin4 input, or shifts
 * native content so it starts at the origin. Name lookups search top-level tables and the tables
 * inside groups. Unite merges another document in, tagging added items new and leaving unmatched
 * old tables tagged delete.
 */
using System;
using System.Xml;
using XDesignerGUI;
using System.Drawing;
using System.Collections;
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
	/// DesignDBDocument 的摘要说明。
	/// </summary>
	public class DesignDBDocument : DesignDocument
	{
		public bool ShowObjectName = true;
		public bool ShowObjectDesc = false;
		public int LabelEditMode = LabelEditModeConst.Name;
		/// <summary>
		/// Remembered by OpenConnection, so the next prompt starts from the last chosen connection.
		/// </summary>
		public string ConnectionString = null;
		

		public DesignDBDocument()
		{
		}
		/// <summary>
		/// PDMStyle and ERWin4 have no fields of their own; they are kept in Flag1 and Flag2 of the
		/// style object.
		/// </summary>
		public bool PDMStyle 
		{
			get { return myStyles.Flag1; }
			set { myStyles.Flag1 = value; }
		}
		public bool ERWin4 
		{
			get { return myStyles.Flag2; }
			set { myStyles.Flag2 = value; }
		}
		public override DesignDocumentReader CreateReader() 
		{
			DesignDocumentReader myReader = new DBDesignDocumentReader();
			myReader.Document = this;
			return myReader;
		}
		
		/// <summary>
		/// Every link with an end at the moved element, or inside it, is redrawn. The old area is
		/// invalidated, bounds are recomputed from the new end positions, and then the new area is
		/// invalidated.
		/// </summary>
		public override void ElementLocationChange(DesignElement element) 
		{
			foreach( object myItem in myItems ) if( myItem is DesignLinkElement ) 
			{
				DesignLinkElement myLink = (DesignLinkElement)myItem;
				if( element.EqualsOrContains(myLink.Element1) || element.EqualsOrContains(myLink.Element2) ) 
				{
					myLink.Invalidate();
					myLink.RefreshBounds();
					myLink.Invalidate();
				}
			}
		}
		
		public override string TagName 
		{
			get { return "dbstruct"; }
		}
		
		/// <summary>
		/// Nesting rules: table groups and field links go only at document level, tables at
		/// document level or inside a group, and fields only inside tables. Any other tag is
		/// refused.
		/// </summary>
		public override bool CanCreateElement(DesignElementContainer vParent, string vTagName) 
		{
			switch( vTagName ) 
			{
				case "tablegroup" : return vParent is DesignDBDocument;
				case "table" : return vParent is DesignDBDocument || vParent is DesignTableGroupElement;
				case "field" : return vParent is DesignDBTableElement;
				case "fieldlink" : return vParent is DesignDBDocument;
				default : return false;
			}
		}
		/// <summary>
		/// 重新计算设计文档中所有对象显示名称的大小
		/// </summary>
		public void RefreshSize2( )
		{
			RefreshSize2(myItems);
			FixBounds(true);
			base.VirtualControl.Refresh();
		}
		/// <summary>
		/// Tables get their preferred width recomputed and are resized. Groups hand off to their
		/// own RefreshSize2. Links and other items are left alone.
		/// </summary>
		private void RefreshSize2(DesignElementList myList) 
		{
			foreach(object item in myList)
			{
				if(item is DesignDBTableElement) 
				{
					DesignDBTableElement element=(DesignDBTableElement)item;
					element.RefreshPreferredWidth();
					element.Resize();
				}
				else if(item is DesignTableGroupElement) 
				{
					DesignTableGroupElement dtge=(DesignTableGroupElement)item;
					dtge.RefreshSize2();
				}
			}
		}
		public override int GetImageIndex(DesignElement element) 
		{
			if( element is DesignDBDocument ) return 0;
			else if( element is DesignTableGroupElement ) return 1;
			else if( element is DesignDBTableElement ) return 2;
			else if( element is DesignDBFieldElement ) 
			{
				DesignDBFieldElement df = (DesignDBFieldElement)element;
				if(df.PrimaryKey)
					return 4;
				else
					return 3;
			}
			else if( element is DesignDBFieldLinkElement ) return 5;
			else return -1;
		}
		
		/// <summary>
		/// Each database loader replaces the whole document with the tables found and returns the
		/// number of columns read.
		/// </summary>
		public int LoadFromJet40(IDbConnection myConn) 
		{
			XDesignerData.DBStructInformation myInfo = new XDesignerData.DBStructInformation();
			int i = myInfo.LoadFromJet40(myConn);
			LoadFromDBStructInformation(myInfo);
			return i;
		}
		public int LoadFromOracle(IDbConnection myConn) 
		{
			XDesignerData.DBStructInformation myInfo = new XDesignerData.DBStructInformation();
			int i = myInfo.LoadFromOracle(myConn);
			LoadFromDBStructInformation(myInfo);
			return i;
		}
		public int LoadFromSQLServer(IDbConnection myConn) 
		{
			XDesignerData.DBStructInformation myInfo = new XDesignerData.DBStructInformation();
			int i = myInfo.LoadFromSQLServer(myConn);
			LoadFromDBStructInformation(myInfo);
			return i;
		}
		/// <summary>
		/// Clear runs first, so existing diagram content, links included, is discarded. Every table
		/// lands at top level with its name used as its description.
		/// </summary>
		private void LoadFromDBStructInformation(XDesignerData.DBStructInformation info) 
		{
			this.Clear();
			foreach( XDesignerData.DBStructInformation.TableInformation tbl in info ) 
			{
				DesignDBTableElement t = new DesignDBTableElement();
				t.TName = tbl.Name;
				t.Desc = tbl.Name;
				Add( t );
				foreach( XDesignerData.DBStructInformation.FieldInformation fld in tbl ) 
				{
					DesignDBFieldElement f = new DesignDBFieldElement();
					f.FName = fld.Name;
					f.FType = fld.FieldType;
					f.FWidth = fld.FieldWidth;
					f.Nullable = fld.Nullable;
					f.Indexed = fld.Indexed;
					f.PrimaryKey = fld.PrimaryKey;
					f.Desc = fld.Description;
					// A column without a description shows its name instead.
					if( f.Desc == null ) f.Desc = f.FName;
					t.Add( f );
				}
			}
		}
		/// <summary>
		/// 加载后调整对象位置及文档大小
		/// </summary>
		public override void AfterLoad() 
		{
			base.AfterLoad();
			// Converted input stacks each table group at x=10 with 10 pixels between groups. For
			// example, groups 100 and 200 high sit at tops 10 and 120, and the client height
			// becomes 330+20=350. Other elements keep their place but still count toward the
			// widest width.
			if( PDMStyle || ERWin4 ) 
			{
				int top = 10;
				int maxWidth = 0;
				foreach( DesignElement element in myItems ) 
				{
					if( element is DesignTableGroupElement ) 
					{
						element.Left = 10;
						element.Top = top;
						top = top + element.Height + 10;
					}
					if( maxWidth < element.Width ) maxWidth = element.Width;
				}
				this.SetClientSize(maxWidth + 20, top + 20);
			}
			else
			{
				// Native files are shifted so the content bounds start at 0,0. For example, with
				// content starting at (50,30), a table at (70,40) moves to (20,10). The client
				// area then equals the content size.
				Rectangle bounds = this.GetContentBounds(false);
				foreach( DesignElement element in myItems ) 
				{
					element.Left = element.Left - bounds.Left;
					element.Top = element.Top - bounds.Top;
				}
				this.SetClientSize(bounds.Width, bounds.Height);
			}
		}
		/// <summary>
		/// 从XML的结点中读数据
		/// </summary>
		/// <param name="RootElement">情况数据的结点</param>
		/// <returns>
		/// 如果成功，则返回true；否则返回false
		/// </returns>
		public override bool FromXML(XmlElement RootElement)
		{
			base.FromXML(RootElement);
			// Bounds are recomputed once every element has been read from the XML.
			FixDocument();
			return true;
		}
		/// <summary>
		/// 修正所有对象的位置等信息
		/// </summary>
		public void FixDocument() 
		{
			FixBounds(false);
		}
		public override DesignElement CreateElement(string vTagName) 
		{
			if( vTagName == "table" ) return new DesignDBTableElement();
			else if( vTagName == "field" ) return new DesignDBFieldElement();
			else if( vTagName == "tablegroup" ) return new DesignTableGroupElement();
			else if( vTagName == "fieldlink" ) return new DesignDBFieldLinkElement();
			else return null; 
		}
		
		/// <summary>
		/// A selected field resolves to its parent table. The cast holds because CanCreateElement
		/// places fields only inside tables.
		/// </summary>
		public DesignDBTableElement CurrentTable 
		{
			get 
			{
				if( CurrentObject is DesignDBTableElement ) return (DesignDBTableElement)CurrentObject;
				else if( CurrentObject is DesignDBFieldElement ) return (DesignDBTableElement)CurrentObject.Parent;
				else return null;
			}
		}
		
		/// <summary>
		/// Collects top-level tables plus every item of each table group, in document order.
		/// </summary>
		public ArrayList AllTables 
		{
			get 
			{
				ArrayList myList = new ArrayList();
				foreach( object myItem in myItems ) if( myItem is DesignDBTableElement ) myList.Add( myItem );
				else if( myItem is DesignTableGroupElement ) myList.AddRange( ((DesignTableGroupElement)myItem).Items );
				return myList;
			}
		}
		
		/// <summary>
		/// Matches case-insensitively in document order, descending into groups, so the first match
		/// wins. A blank name gives null.
		/// </summary>
		public DesignDBTableElement GetTable(string TableName) 
		{
			if( StringFormatHelper.IsBlankString(TableName) ) return null;
			foreach( object myItem in myItems ) if( myItem is DesignDBTableElement ) 
			{
				if( String.Compare(((DesignDBTableElement)myItem).TName,TableName,true) == 0 ) return myItem as DesignDBTableElement;
			}
			else if( myItem is DesignTableGroupElement ) 
			{
				DesignDBTableElement t = ((DesignTableGroupElement)myItem).GetTable(TableName);
				if( t != null ) return t;
			}
			return null;
		}
		/// <summary>
		/// Expects a table-qualified name split at the dot by PrefixString. For example,
		/// "Orders.Id" looks up table Orders and asks it for Id. A name with no table part, or with
		/// an unknown table, gives null.
		/// </summary>
		public DesignDBFieldElement GetField(string FieldName) 
		{
			if( FieldName == null ) return null;
			int p = FieldName.IndexOf('.');
			if( p > 0 ) 
			{
				PrefixString prefix = new PrefixString(FieldName,'.');
				DesignDBTableElement t = GetTable(prefix.Prefix);
				if( t != null ) return t.GetField(prefix.Value);
			}
			return null;
		}
		public DesignDBTableElement Table 
		{
			get 
			{
				if( CurrentObject is DesignDBTableElement ) return (DesignDBTableElement)CurrentObject;
				else if( CurrentObject is DesignDBFieldElement ) return (DesignDBTableElement)CurrentObject.Parent;
				else return null;
			}
		}
		public DesignDBFieldElement Field 
		{
			get { return CurrentObject as DesignDBFieldElement; }
		}
		/// <summary>
		/// Every current table is first tagged delete. Each incoming table is then either added and
		/// tagged new along with all its fields, or merged into the same-named table, which has its
		/// tag cleared. Tables still tagged delete were absent from vStruct. Layout is redone from
		/// 10,10 afterwards, and the result is always 1.
		/// </summary>
		public int Unite(DesignDBDocument vStruct) 
		{
			if(StringFormatHelper.IsBlankString(Desc)) Desc = vStruct.Desc;
			foreach( DesignDBTableElement t in AllTables ) t.Tag = "delete";
			foreach( DesignDBTableElement t in vStruct.AllTables ) 
			{
				DesignDBTableElement t1 = GetTable(t.TName);
				if( t1 == null ) 
				{
					Add(t);
					t.RefreshPreferredWidth();
					t.Resize();
					t.Tag = "new";
					foreach( DesignDBFieldElement f in t.Items ) f.Tag = "new";
					t.FixDocument();
				}
				else 
				{
					t1.Unite(t);
					t1.PreferredWidth = 0;
					t1.RefreshPreferredWidth();
					t1.Resize();
					t1.Tag = null;
					t1.FixDocument();
				}
			}
			InitChildLocation(10,10,1500);
			FixDocument();
			return 1;
		}
		
		/// <summary>
		/// Offers Oracle, ODBC and Jet connections. On OK the chosen string is stored back and the
		/// document is rebuilt from the database. The method returns false when the user cancels.
		/// </summary>
		public static bool OpenConnection(DesignDBDocument doc) 
		{
			using( dlgOpenConnection myDlg = new dlgOpenConnection() ) 
			{
				myDlg.ConnectionString = doc.ConnectionString;
				myDlg.AutoCreateConnection = true;
				myDlg.SuppertDBType = XDesignerGUI.dlgOpenConnection.SuppertDBTypeConst.Oracle | XDesignerGUI.dlgOpenConnection.SuppertDBTypeConst.ODBC | XDesignerGUI.dlgOpenConnection.SuppertDBTypeConst.Jet40;
				if( myDlg.ShowDialog() == DialogResult.OK ) 
				{
					doc.ConnectionString = myDlg.ConnectionString;
					IDbConnection myConn = myDlg.CreatedConnection;
					// The dialog's connection is opened here and disposed after loading, even when
					// loading fails. Anything not Oracle or Jet is read as SQL Server.
					try 
					{
						myConn.Open();
						if( ConnectionHelper.IsOracle(myConn) ) doc.LoadFromOracle(myConn);
						else if( ConnectionHelper.IsJet40(myConn) ) doc.LoadFromJet40(myConn);
						else doc.LoadFromSQLServer(myConn);
					}
					finally 
					{
						myConn.Dispose();
					}
					return true;
				}
			}
			return false;
		}
	}
}
