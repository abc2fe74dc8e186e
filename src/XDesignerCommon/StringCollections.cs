using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace XDesignerCommon
{
	/// <summary>
	/// 不重复的字符串历史列表，带有当前位置
	/// </summary>
	public class SingleStringCollection
	{
		private ArrayList myItems = new ArrayList();
		private int intPosition = -1;
		/// <summary>
		/// An equal string already in the list moves to the end; the position goes to the end.
		/// </summary>
		public void Add(string strText)
		{
			myItems.Remove(strText);
			myItems.Add(strText);
			intPosition = myItems.Count - 1;
		}
		public bool CanMovePrevious
		{
			get { return intPosition > 0; }
		}
		public bool CanMoveNext
		{
			get { return intPosition < myItems.Count - 1; }
		}
		public string MovePrevious()
		{
			if( CanMovePrevious ) intPosition --;
			return Current;
		}
		public string MoveNext()
		{
			if( CanMoveNext ) intPosition ++;
			return Current;
		}
		/// <summary>
		/// The string at the position; null while the list is empty.
		/// </summary>
		private string Current
		{
			get { return intPosition < 0 ? null : (string)myItems[intPosition]; }
		}
	}

	/// <summary>
	/// 以"名称=值;名称=值"的形式保存的名称值列表
	/// </summary>
	public class StringValueItemCollection : NameValueCollection
	{
		public void ParseString(string strText)
		{
			this.Clear();
			NameValueCollection myList = StringAnalyseHelper.AnalyseNameValueList(strText, ';', '=', false);
			if( myList != null ) this.Add(myList);
		}
		public override string ToString()
		{
			StringBuilder myStr = new StringBuilder();
			for( int iCount = 0 ; iCount < this.Count ; iCount ++ ) 
			{
				if( iCount > 0 ) myStr.Append(';');
				myStr.Append(this.GetKey(iCount) + "=" + this.Get(iCount));
			}
			return myStr.ToString();
		}
		public void CopyDataFrom(NameValueCollection myList)
		{
			this.Clear();
			this.Add(myList);
		}
	}
}
