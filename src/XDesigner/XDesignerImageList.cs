/*
 * Loads images by name from resources embedded in the assembly, prefixing each name with RootPath.
 * For example, "table.bmp" is read from "XDesigner.image.table.bmp".
 */
using XDesignerGUI;
using System.Collections;

namespace XDesigner
{
	/// <summary>
	///XDesignerImageList 的摘要说明。
	/// </summary>
	public class XDesignerImageList : XImageList
	{
		/// <summary>
		/// The field is static and writable, so changing it redirects every later lookup in every
		/// instance.
		/// </summary>
		public static string RootPath="XDesigner.image.";
		public override int Add( string vName ) 
		{
			return base.Add(vName,GetType().Assembly.GetManifestResourceStream(RootPath+vName));
		}
		public void AddRange(ICollection vNames) 
		{
			foreach( string e in vNames ) base.Add(e,GetType().Assembly.GetManifestResourceStream(RootPath+e));
		}
		public XDesignerImageList() 
		{
		}
		public XDesignerImageList(ICollection vNames) 
		{
			AddRange(vNames);
		}
	}
}
