using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace XDesignerCommon
{
	/// <summary>
	/// 字符串格式处理
	/// </summary>
	public sealed class StringFormatHelper
	{
		public static bool IsBlankString(string strText)
		{
			return strText == null || strText.Trim().Length == 0;
		}
		public static bool HasContent(string strText)
		{
			return !IsBlankString(strText);
		}
		/// <summary>
		/// Pads every string in place to the longest byte length (code page 936, a CJK character
		/// counts 2) plus intExtra, and returns that length.
		/// </summary>
		public static int FixStringByteLength(ArrayList myList, int intExtra, char Fill)
		{
			Encoding myEncoding = Encoding.GetEncoding(936);
			int intMax = 0;
			foreach( string strItem in myList ) 
			{
				int intLen = strItem == null ? 0 : myEncoding.GetByteCount(strItem);
				if( intLen > intMax ) intMax = intLen;
			}
			intMax += intExtra;
			for( int iCount = 0 ; iCount < myList.Count ; iCount ++ ) 
			{
				string strItem = (string)myList[iCount] ?? "";
				myList[iCount] = strItem + new string(Fill, intMax - myEncoding.GetByteCount(strItem));
			}
			return intMax;
		}
	}

	/// <summary>
	/// 字符串分析
	/// </summary>
	public sealed class StringAnalyseHelper
	{
		/// <summary>
		/// "a=1;b=2" to a name/value list; names and values are trimmed and empty items skipped.
		/// </summary>
		public static NameValueCollection AnalyseNameValueList(string strText, char ItemSep, char ValueSep, bool KeyToLower)
		{
			if( strText == null ) return null;
			NameValueCollection myList = new NameValueCollection();
			foreach( string strItem in strText.Split(ItemSep) ) 
			{
				if( StringFormatHelper.IsBlankString(strItem) ) continue;
				int index = strItem.IndexOf(ValueSep);
				string strName = ( index < 0 ? strItem : strItem.Substring(0, index) ).Trim();
				if( KeyToLower ) strName = strName.ToLower();
				myList[strName] = index < 0 ? "" : strItem.Substring(index + 1).Trim();
			}
			return myList;
		}
	}

	/// <summary>
	/// 字符串转换
	/// </summary>
	public sealed class StringConvertHelper
	{
		/// <summary>
		/// "x,y,w,h" to a rectangle; a missing or bad part counts 0.
		/// </summary>
		public static Rectangle AnalyseRectString(string strText)
		{
			int[] values = new int[4];
			string[] items = strText.Split(',');
			for( int iCount = 0 ; iCount < 4 && iCount < items.Length ; iCount ++ ) 
				values[iCount] = (int)ToDoubleValue(items[iCount], 0);
			return new Rectangle(values[0], values[1], values[2], values[3]);
		}
		public static double ToDoubleValue(string strText, double DefaultValue)
		{
			double dblValue;
			if( strText != null && double.TryParse(strText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dblValue) ) return dblValue;
			return DefaultValue;
		}
	}

	/// <summary>
	/// 以分隔符分为前缀和值的字符串
	/// </summary>
	public class PrefixString
	{
		public readonly string Prefix;
		public readonly string Value;
		public PrefixString(string strText, char Sep)
		{
			int index = strText.IndexOf(Sep);
			Prefix = index < 0 ? strText : strText.Substring(0, index);
			Value = index < 0 ? null : strText.Substring(index + 1);
		}
	}
}
