/*
 * Creates connections from OLE DB style connection strings and tells SQL Server, Oracle and Jet
 * 4.0 connections apart by their class and provider name.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using XDesignerCommon;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace XDesignerData
{
	/// <summary>
	/// ConnectionHelper 的摘要说明。
	/// </summary>
	public sealed class ConnectionHelper
	{
		private ConnectionHelper()
		{
		}
		/// <summary>
		/// Parses the string into name=value pairs split by semicolons. A provider containing SQL
		/// in any case yields a SqlConnection built without the Provider pair, which SqlConnection
		/// does not accept. Any other provider yields an OleDbConnection on the whole string. A
		/// null string or a missing provider gives null.
		/// </summary>
		public static IDbConnection CreateConnection(string strConn) 
		{
			if( strConn == null ) return null;
			NameValueCollection myList = StringAnalyseHelper.AnalyseNameValueList(strConn,';','=',false);
			if( myList != null ) 
			{
				string strProvider = myList["Provider"];
				if( strProvider != null ) 
				{
					strProvider = strProvider.ToUpper();
					if( strProvider.IndexOf("SQL") >= 0 ) 
					{
						myList.Remove("Provider");
						string s = "";
						// Remaining pairs are rejoined each ending with ";". For example,
						// "Provider=SQLOLEDB;Data Source=x" becomes "Data Source=x;".
						for( int index = 0 ; index < myList.Keys.Count ; index ++ ) s = s + myList.Keys[index] + "=" + myList.Get(myList.Keys[index]) + ";";
						return new SqlConnection(s);
					}
					else
					{
						return new OleDbConnection(strConn);
					}
				}
			}
			return null;
		}
		public static string GetProvider(string strConnection) 
		{
			NameValueCollection myList = StringAnalyseHelper.AnalyseNameValueList(strConnection,';','=',false);
			if( myList != null ) return myList["Provider"];
			return null;
		}
		/// <summary>
		/// A SqlConnection counts directly. Over OLE DB the provider must start with SQLOLEDB,
		/// compared case-sensitively.
		/// </summary>
		public static bool IsSQLServer(IDbConnection myConn) 
		{
			if( myConn != null ) 
			{
				if( myConn is SqlConnection ) return true;
				else if( myConn is OleDbConnection ) 
				{
					string s = (myConn as OleDbConnection).Provider;
					return s.StartsWith("SQLOLEDB");
				}
			}
			return false;
		}
		public static bool IsOracle(IDbConnection myConn) 
		{
			if( myConn != null && myConn is OleDbConnection ) 
			{
				string s = (myConn as OleDbConnection).Provider;
				// Either Oracle provider prefix counts, compared case-sensitively, unlike IsJet40,
				// which upper-cases the provider first.
				return s.StartsWith("OraOLEDB.Oracle") || s.StartsWith("MSDAORA");
			}
			return false;
		}
		public static bool IsJet40(IDbConnection myConn) 
		{
			if( myConn != null && myConn is OleDbConnection ) 
			{
				string s = (myConn as OleDbConnection).Provider;
				return s.ToUpper() == @"MICROSOFT.JET.OLEDB.4.0";
			}
			return false;
		}
	}
}
