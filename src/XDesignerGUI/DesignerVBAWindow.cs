/*
 * Wraps a designer form so that derived classes can act on it for macros.
 */
using System;

namespace XDesignerGUI
{
	/// <summary>
	/// 提供给VBA宏的窗体对象，宏可以调用其派生类声明的公开方法
	/// </summary>
	public class DesignerVBAWindow
	{
		protected frmDesignerBase myForm = null;
		protected DesignerVBAWindow(frmDesignerBase frm)
		{
			myForm = frm;
		}
	}
}
