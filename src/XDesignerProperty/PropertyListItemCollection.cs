/*
 * Holds an ordered list of named string values, each with a default and a Modified flag, read and
 * written as text, integers, booleans or colours. Every typed setter turns its value into
 * invariant text and goes through SetValue. Every typed getter reads the text back and returns the
 * caller's default when the item is missing or the text won't parse.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;

namespace XDesignerProperty
{
	/// <summary>
	/// 字符串形式的属性项目
	/// </summary>
	public class PropertyStringItem
	{
		public string Name;
		public string Value;
		public string DefaultValue;
		/// <summary>
		/// Set for a value read from a file, or edited in the property list.
		/// </summary>
		public bool Modified;
		/// <summary>
		/// Values the property list offers for this item; null for none.
		/// </summary>
		public string[] ListItems;
	}

	/// <summary>
	/// 有序的属性项目列表，值都以字符串保存
	/// </summary>
	public class PropertyListItemCollection : CollectionBase, IPropertyPackage
	{
		private bool bolFromUI = false;
		public bool FromUI
		{
			get { return bolFromUI; }
			set { bolFromUI = value; }
		}
		public PropertyStringItem this[int index]
		{
			get { return (PropertyStringItem)InnerList[index]; }
		}
		/// <summary>
		/// Case-insensitive linear search that returns the first match, or null. SetValue relies on
		/// it, so names that differ only in case share one item.
		/// </summary>
		public PropertyStringItem this[string strName]
		{
			get
			{
				foreach( PropertyStringItem myItem in InnerList ) 
					if( string.Compare(myItem.Name, strName, true) == 0 ) return myItem;
				return null;
			}
		}
		/// <summary>
		/// Sets the value of the named item, adding an unmodified item when there is none.
		/// </summary>
		public PropertyStringItem SetValue(string strName, string strValue, string DefaultValue)
		{
			// An existing item keeps its place in the list and its Modified flag.
			PropertyStringItem myItem = this[strName];
			if( myItem == null ) 
			{
				myItem = new PropertyStringItem();
				myItem.Name = strName;
				InnerList.Add(myItem);
			}
			myItem.Value = strValue;
			myItem.DefaultValue = DefaultValue;
			return myItem;
		}
		public bool HasModified(string strName)
		{
			PropertyStringItem myItem = this[strName];
			return myItem != null && myItem.Modified;
		}
		public string GetString(string strName)
		{
			PropertyStringItem myItem = this[strName];
			return myItem == null ? null : myItem.Value;
		}
		public int GetInteger(string strName, int DefaultValue)
		{
			int intValue;
			if( int.TryParse(GetString(strName), NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue) ) return intValue;
			return DefaultValue;
		}
		public bool GetBoolean(string strName, bool DefaultValue)
		{
			bool bolValue;
			// bool.TryParse ignores case and surrounding spaces, so "True" reads the same as the
			// "true" that SetBoolean writes.
			if( bool.TryParse(GetString(strName), out bolValue) ) return bolValue;
			return DefaultValue;
		}
		public Color GetColor(string strName, Color DefaultValue)
		{
			try 
			{
				string strValue = GetString(strName);
				// FromHtml reads "#RRGGBB" and colour names. Text it rejects throws, and the empty
				// catch turns that into DefaultValue.
				if( strValue != null && strValue.Trim().Length > 0 ) return ColorTranslator.FromHtml(strValue.Trim());
			}
			catch( Exception ) 
			{
			}
			return DefaultValue;
		}
		public void SetString(string strName, string strValue)
		{
			SetValue(strName, strValue, null);
		}
		public void SetInteger(string strName, int intValue, int DefaultValue)
		{
			SetValue(strName, intValue.ToString(CultureInfo.InvariantCulture), DefaultValue.ToString(CultureInfo.InvariantCulture));
		}
		public void SetBoolean(string strName, bool bolValue, bool DefaultValue)
		{
			SetValue(strName, bolValue ? "true" : "false", DefaultValue ? "true" : "false");
		}
		public void SetColor(string strName, Color Value, Color DefaultValue)
		{
			// ToHtml writes known colours by name and others as #RRGGBB, and GetColor can read
			// both forms back. The alpha channel is not kept.
			SetValue(strName, ColorTranslator.ToHtml(Value), ColorTranslator.ToHtml(DefaultValue));
		}
	}
}
