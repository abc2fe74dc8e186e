/*
 * Reads the table and column layout of a Jet, Oracle or SQL Server database into a list of
 * TableInformation, each holding FieldInformation for its columns. Each loader clears the list and
 * builds tables and fields from a first query. A second pass over index metadata then sets the
 * indexed and primary-key flags on fields found by name. Only these loaders write the internal
 * fields; callers read them through read-only properties.
 */
using System;
using XDesignerCommon;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace XDesignerData
{
	/// <summary>
	/// DBStructInformation 的摘要说明。
	/// </summary>
	public class DBStructInformation : CollectionBase 
	{
		public DBStructInformation()
		{
		}
		
		public TableInformation this[int index] 
		{
			get { return (TableInformation)InnerList[index]; }
		}
		/// <summary>
		/// Linear, case-insensitive search that returns null when no table has the name. The
		/// loaders also use it to find tables while reading index rows.
		/// </summary>
		public TableInformation this[string strTableName] 
		{
			get 
			{
				foreach( TableInformation t in InnerList ) if( String.Compare(t.Name,strTableName,true) == 0 ) return t;
				return null;
			}
		}
		
		public class TableInformation : CollectionBase 
		{
			internal string strName = null;
			public string Name { get { return strName; } }
			
			public FieldInformation this[int index] 
			{
				get { return (FieldInformation)InnerList[index]; }
			}
			public FieldInformation this[string strFieldName] 
			{
				get 
				{
					foreach( FieldInformation t in InnerList ) if( String.Compare(t.Name,strFieldName,true) == 0 ) return t;
					return null;
				}
			}
			internal void Add(FieldInformation info) 
			{
				InnerList.Add(info);
			}
		}
		public class FieldInformation 
		{
			internal string strName = null;
			internal string strFieldType = null;
			/// <summary>
			/// These defaults stand when a loader has no value. The Oracle loader never sets
			/// Nullable or Description, so those keep their defaults there.
			/// </summary>
			internal string strFieldWidth = "0";
			internal bool bolNullable = true;
			internal bool bolPrimaryKey = false;
			internal bool bolIndexed = false;
			internal string strDescription = null;
			public FieldInformation() 
			{
			}
			public string Name { get { return strName; } }
			public string FieldType { get { return strFieldType; } }
			public string FieldWidth { get { return strFieldWidth; } }
			public bool Nullable { get { return bolNullable; } }
			public bool PrimaryKey { get { return bolPrimaryKey; } }
			public bool Indexed { get { return bolIndexed; } }
			public string Description { get { return strDescription; } }
		}
		
		/// <summary>
		/// Column rows from the OLE DB schema are not grouped by table. Each row therefore looks up
		/// its table by name and creates it on first sight. Tables whose names start with MSys are
		/// skipped.
		/// </summary>
		public int LoadFromJet40(IDbConnection myConn) 
		{
			int c = 0;
			Clear();
			OleDbConnection myCon = (OleDbConnection)myConn;
			using( DataTable dt = myCon.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,null) ) 
			{
				foreach( DataRow dr in dt.Rows ) 
				{
					string strTableName = Convert.ToString(dr["TABLE_NAME"]);
					if( strTableName.StartsWith("MSys") ) continue;
					TableInformation myT = this[strTableName];
					if( myT == null ) 
					{
						myT = new TableInformation();
						myT.strName = strTableName;
						InnerList.Add( myT );
					}
					FieldInformation myF = new FieldInformation();
					myT.Add(myF);
					myF.strName = Convert.ToString(dr["COLUMN_NAME"]);
					myF.bolNullable = Convert.ToBoolean(dr["IS_NULLABLE"]);
					// The numeric type is cast to OleDbType and stored by enum name; for example,
					// 130 becomes WChar.
					OleDbType fieldType = (OleDbType)Convert.ToInt32(dr["DATA_TYPE"]);
					if( !System.DBNull.Value.Equals(dr["DESCRIPTION"]) ) myF.strDescription = Convert.ToString(dr["DESCRIPTION"]);
					myF.strFieldType = fieldType.ToString();
					// Non-character columns have DBNull here, which Convert.ToString turns into an
					// empty string, replacing the "0" default.
					myF.strFieldWidth = Convert.ToString(dr["CHARACTER_MAXIMUM_LENGTH"]);
					c ++;
				}
			}
			// Each index row marks its column as indexed, and a column of a primary-key index is
			// also marked as key. Rows for skipped tables or unknown columns are ignored.
			DataTable dt2 = myCon.GetOleDbSchemaTable(OleDbSchemaGuid.Indexes,null);
			try 
			{
				foreach( DataRow dr in dt2.Rows ) 
				{
					string strTableName = Convert.ToString(dr["TABLE_NAME"]);
					TableInformation myT = this[strTableName];
					if( myT != null ) 
					{
						FieldInformation myF = myT[Convert.ToString(dr["COLUMN_NAME"])];
						if( myF != null ) 
						{
							myF.bolIndexed = true;
							if( Convert.ToBoolean(dr["PRIMARY_KEY"]) ) myF.bolPrimaryKey = true;
						}
					}
				}
			}
			finally 
			{
				if( dt2 != null ) dt2.Dispose();
			}
			return c;
		}

		public int LoadFromOracle(IDbConnection myConn) 
		{
			int c =0;
			// Reads names, types and widths from the COL view, sorted by table and then column.
			string strSql = "Select TName,CName,coltype,width  From Col Order by TName,CName";
			Clear();
			using( IDbCommand myCmd = myConn.CreateCommand() ) 
			{
				myCmd.CommandText = strSql;
				IDataReader myReader = myCmd.ExecuteReader();
				TableInformation myT = null;
				while( myReader.Read() ) 
				{
					string tn = myReader.GetString(0).Trim();
					// This grouping relies on the ORDER BY: rows of one table must be adjacent, or
					// that table would be split into several entries.
					if( myT == null || myT.Name != tn ) 
					{
						myT = new TableInformation();
						InnerList.Add( myT );
						myT.strName = tn;
					}
					FieldInformation myF = new FieldInformation();
					myT.Add(myF);
					myF.strName = myReader.GetString(1);
					myF.strFieldType = myReader.GetString(2);
					myF.strFieldWidth = myReader[3].ToString();
					c ++;
				}
				myReader.Close();
				// Any index whose name begins with PK marks its columns as primary key. The test
				// looks only at the name, not at the constraint.
				myCmd.CommandText = "select table_name , column_name , index_name from user_ind_columns order by table_name , column_name ";
				// With CloseConnection, closing this reader also closes the connection, so it is
				// closed when the method returns normally.
				myReader = myCmd.ExecuteReader(CommandBehavior.CloseConnection);
				TableInformation myT2 = null;
				while( myReader.Read() ) 
				{
					myT2 = this[myReader.GetString(0)];
					if( myT2 != null ) 
					{
						string IndexName = myReader.GetString(2);
						string FieldName = myReader.GetString(1);
						FieldInformation myF = myT2[FieldName];
						if( myF != null ) 
						{
							myF.bolIndexed = true;
							if( IndexName.StartsWith("PK") ) myF.bolPrimaryKey = true;
						}
					}
				}
				
				myReader.Close();
			}
			return c;
		}
		
		public int LoadFromSQLServer(IDbConnection myConn) 
		{
			int c = 0;

			// Joins the system tables for user tables (type U) with their column type names,
			// leaving out two type names, sorted by table and column so the same grouping as the
			// Oracle loader applies.
			string strSql = @"	select  sysobjects.name ,syscolumns.name  ,systypes.name ,
								syscolumns.length  , syscolumns.isnullable 
						from syscolumns,sysobjects,systypes 
						where syscolumns.id=sysobjects.id 
							and syscolumns.xtype=systypes.xtype 
							and sysobjects.type='U' 
							and systypes.name <>'_default_' 
							and systypes.name<>'sysname' 
							order by sysobjects.name,syscolumns.name";
			Clear();
			using( IDbCommand myCmd = myConn.CreateCommand() ) 
			{
				myCmd.CommandText = strSql;
				IDataReader myReader = myCmd.ExecuteReader();
				TableInformation myT = null;
				while( myReader.Read() ) 
				{
					string tn = myReader.GetString(0).Trim();
					if( myT == null || myT.Name != tn ) 
					{
						myT = new TableInformation();
						InnerList.Add( myT );
						myT.strName = tn;
					}
					FieldInformation myF = new FieldInformation();
					myT.Add(myF);
					myF.strName = myReader.GetString(1);
					myF.strFieldType = myReader.GetString(2);
					myF.strFieldWidth = myReader[3].ToString();
					// An isnullable of 1 means nullable. A NULL value keeps the default of true.
					if( !myReader.IsDBNull(4) ) myF.bolNullable = myReader.GetInt32(4) == 1;
					c ++;
				}
				myReader.Close();
				foreach( TableInformation t in this ) 
				{
					// Runs once per table found. The name is sent as a Unicode literal with single
					// quotes doubled, so O'Brien becomes N'O''Brien'.
					myCmd.CommandText = "sp_helpindex N'" + t.Name.Replace("'", "''") + "'";
					myReader = myCmd.ExecuteReader();
					while( myReader.Read() ) 
					{
						string strIndexName = myReader.GetString(0);
						string strIndexDesc = myReader.GetString(1);
						string strIndexKeys = myReader.GetString(2);
						// The third column of sp_helpindex lists the keys separated by commas;
						// every key in an index whose description contains "primary key" is flagged
						// as part of the key ("located on PRIMARY" only names the filegroup).
						bool PrimaryKey = strIndexDesc.ToLower().IndexOf("primary key") >= 0;
						foreach( string k in strIndexKeys.Split(',') ) 
						{
							// Trim drops the space that follows each comma, and key names that
							// match no field are ignored.
							FieldInformation myF = t[k.Trim()];
							if( myF != null ) 
							{
								myF.bolIndexed = true;
								if( PrimaryKey ) myF.bolPrimaryKey = true;
							}
						}
					}
					myReader.Close();
				}
			}
			return c;
		}
	}
}
