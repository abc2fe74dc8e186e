using System;
using System.Drawing;

namespace XDesignerProperty
{
	/// <summary>
	/// 对象属性的读写接口，用于XML文件和属性列表
	/// </summary>
	public interface IPropertyPackage
	{
		/// <summary>
		/// True when the values come from the property list the user edits.
		/// </summary>
		bool FromUI { get; }
		bool HasModified(string strName);
		string GetString(string strName);
		int GetInteger(string strName, int DefaultValue);
		bool GetBoolean(string strName, bool DefaultValue);
		Color GetColor(string strName, Color DefaultValue);
		void SetString(string strName, string strValue);
		void SetInteger(string strName, int intValue, int DefaultValue);
		void SetBoolean(string strName, bool bolValue, bool DefaultValue);
		void SetColor(string strName, Color Value, Color DefaultValue);
	}
}
