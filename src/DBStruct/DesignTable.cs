/*
 * Lays out tables of fields and groups of tables on the designer canvas. A table stacks its fields
 * as 20-pixel rows and derives its width from the byte length of each field's name, description
 * and type text. Whenever that width changes, it rebuilds every field's display text. Unite merges
 * another table's field list into this one and tags the fields for colouring. A table group finds
 * tables by name, places its children after loading and grows its client area to fit them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using Microsoft.Win32;
using XDesignerCommon;
using XDesignerProperty;
using XDesignerDom;

namespace DBStruct{
	//##################################### Table ↑ #####################################

	/// <summary>
	/// 数据表
	/// </summary>
	public class DesignDBTableElement : DesignCaptionContainer{

		#region [[ 设计器选用 ]]
		public object Tag = null;
		/// <summary>
		/// Cached width in pixels from RefreshPreferredWidth. Resize applies it, and a value of 0
		/// forces the next refresh to report a change.
		/// </summary>
		protected int intPreferredWidth = 0;		//不进入XML和PropertyLoader
		public static Color DefaultCaptionColor = SystemColors.WindowText;
		public static Color DefaultCaptionBackColor = SystemColors.Window;
		public static Color DefaultBackColor = Color.FromArgb(255,169,210,254);
		private string strDesc = null;
		private string strRemark = null;
		private string strKeyField = null;		
		public DesignDBTableElement(){
			this.intCaptionColor = DefaultCaptionColor;
			this.intCaptionBackColor = DefaultCaptionBackColor;
			this.myBorder.BackColor = DefaultBackColor;
			this.bolMultiSelect = false;
		}
		public DesignElementList Fields{
			get{	return this.myItems; }
		}
		/// <summary>
		/// Always reports locked and ignores assignments.
		/// </summary>
		public override bool Lock{
			get{ return true; }
			set{}
		}
		public override bool InitDesignProperty(){
			int eCount		= myParent.GetElementsCount(this.GetType());
			this.strID		= "table"	+ eCount;
			this.Desc		= "数据表"	+ eCount;
			return true;
		}

		/// <summary>
		/// With fields present the width is set to the preferred width exactly; an empty table only
		/// grows to it. Either way the width is at least 100. Rows are 20 high, so three fields
		/// give a client height of 60.
		/// </summary>
		public override void Resize(){
			int cy = 20;
			if( myItems.Count == 0 ){
				if( myBounds.Width < intPreferredWidth ) myBounds.Width = intPreferredWidth;
			}else myBounds.Width = intPreferredWidth;
			if( myBounds.Width < 100 ) myBounds.Width = 100;

			int yy = 0;
			foreach( DesignDBFieldElement field in myItems ){
				field.Left = 0;
				field.Top = yy;
				field.Width = myBounds.Width;
				field.Height = cy;
				yy += cy;
			}
			SetClientSize( ClientWidth, myItems.Count * cy );
		}
		#endregion

		#region [[ Grid Field Visible Ability ]]
		public int PreferredWidth{
			get{ return intPreferredWidth; }
			set{ intPreferredWidth = value; }
		}
		public bool RefreshPreferredWidth(){ return RefreshPreferredWidth(null); }
		/// <summary>
		/// Builds parallel lists of names, descriptions and type texts, where a width turns "int"
		/// into "int(4)". FixStringByteLength returns their byte widths and the entries read back
		/// below form each field's text, desc then name then type. The total is scaled as
		/// len*7.2+16, so 20 bytes give 160. If that differs from the cache, every field's text is
		/// rebuilt and true is returned. Otherwise only the sender's text is rebuilt and false is
		/// returned.
		/// </summary>
		public bool RefreshPreferredWidth(DesignDBFieldElement sender){
			ArrayList fields = new ArrayList();
			ArrayList descs = new ArrayList();
			ArrayList ftype = new ArrayList();
			foreach( DesignDBFieldElement fieldItem in myItems ){
				fields.Add( fieldItem.FName );
				descs.Add( fieldItem.Desc );
				if( StringFormatHelper.IsBlankString(fieldItem.FWidth) ) ftype.Add( fieldItem.FType );
				else ftype.Add( fieldItem.FType + "(" + fieldItem.FWidth + ")" );
			}
			int len1 = StringFormatHelper.FixStringByteLength( fields, 2, ' ');	// 名称，每个都补充2个空格
			int len2 = StringFormatHelper.FixStringByteLength( descs,  2, ' ');	// 说明，每个都补充2个空格
			int len3 = StringFormatHelper.FixStringByteLength( ftype,  0, ' ');	// 类型
			int len = len3;
			if( ((DesignDBDocument)myOwnerDocument).ShowObjectName ) len += len1 + 2;
			if( ((DesignDBDocument)myOwnerDocument).ShowObjectDesc ) len += len2 + 2;
			// The caption's byte count in code page 936 sets a floor, so a long table title widens
			// the table too.
			int len4 = System.Text.Encoding.GetEncoding(936).GetByteCount( this.Text );
			if( len4 > len ) len = len4;

			//进行亚洲字符宽度调整
			len = (int) (len * 7.2 + 16);

			int i;
			DesignDBFieldElement field;
			string sValue;
			int index;
			string name;
			if( intPreferredWidth != len ){
				for(i=0;i<myItems.Count;i++){
					field = (DesignDBFieldElement) myItems[i];
					sValue = (string) ftype[i];
					if(((DesignDBDocument)myOwnerDocument).ShowObjectName ) sValue = (string)fields[i] + " " + sValue;
					if(((DesignDBDocument)myOwnerDocument).ShowObjectDesc ) sValue = (string)descs[i] + " " + sValue;
					field.Text = sValue;
				}
				intPreferredWidth = len;
				return true;
			}else{
				if( sender != null ){
					index = myItems.IndexOf(sender);
					name  = (string)ftype[index];
					if(((DesignDBDocument)myOwnerDocument).ShowObjectName ) name = (string)fields[index] + " " + name;
					if(((DesignDBDocument)myOwnerDocument).ShowObjectDesc ) name = (string)descs[index] + " " + name;
					sender.Text = name;
				}				
				return false;
			}
		}
		#endregion

		#region [[ 对外属性 ]]
		/// <summary>
		/// 文本内容
		/// </summary>
		public override string LabelText{
			get{
				string text = null;
				DesignDBDocument doc = (DesignDBDocument)myOwnerDocument;
				if( doc.ShowObjectDesc ){
					if( doc.ShowObjectName ) text = strID + " " + strDesc;
					else text = strDesc;
				}else text = strID;
				// A null name or description becomes an empty string here, unlike the field's
				// LabelText.
				if( text == null ) text = "";
				return text;
			}
		}
		/// <summary>
		/// The text always follows the label, and assignments are ignored.
		/// </summary>
		public override string Text{
			get{
				return LabelText;
			}
			set{
			}
		}
		#region [[ Label Edit Features ]]
		public override void EndLabelEdit(LabelEditArgs e){
			base.EndLabelEdit (e);
			// Label edits can change the name or description width, so the field texts and cached
			// width are recomputed.
			RefreshPreferredWidth();
		}
		protected override string EditLabelValue{
			get{
				if( ((DesignDBDocument)myOwnerDocument).LabelEditMode == LabelEditModeConst.Name ) return TName;
				else return Desc;
			}
			set{
				if( ((DesignDBDocument)myOwnerDocument).LabelEditMode == LabelEditModeConst.Name ) TName = value;
				else Desc = value;
			}
		}
		#endregion
		public string[] GetFieldNames(){
			string[] names = new string[myItems.Count];
			for(int i=0; i<myItems.Count;i++) names[i] = ((DesignDBFieldElement)myItems[i]).FName;
			return names;
		}
		/// <summary>
		/// Anything up to the first dot is dropped and the rest is trimmed before a
		/// case-insensitive compare, so "orders.ID " finds field "id". Returns null when no field
		/// matches.
		/// </summary>
		public DesignDBFieldElement GetField(string FieldName){
			int i = FieldName.IndexOf('.');
			if( i >= 0 ) FieldName = FieldName.Substring(i+1);
			FieldName = FieldName.Trim();
			foreach( DesignDBFieldElement field in myItems ) if( string.Compare(field.FName, FieldName, true ) == 0 ) return field;
			return null;
		}
		/// <summary>
		/// 标题文本颜色
		/// </summary>
		public override Color CaptionColor{
			// Unite tags take priority over the stored colour. The setter below ignores
			// assignments.
			get{
				if( "new".Equals(Tag) ) return Color.Blue;
				else if( "delete".Equals(Tag) ) return Color.Red;
				else return this.intCaptionColor; 
			}
			set{
				//由于这个参数会和ListView的行数据选择状态有冲突，故暂时暂停对这个属性的赋值，今后再加以处理
			}
		}
		public string TName{
			get{ return this.strID; }
			set{ this.strID = value; }
		}
		public string Desc{
			get{ return this.strDesc; }
			set{ this.strDesc = value; }
		}
		public string Remark{
			get{ return this.strRemark; }
			set{ this.strRemark = value; }
		}
		public string KeyField{
			get{ return this.strKeyField; }
			set{ this.strKeyField = value; }
		}
		#endregion

		protected override void CustomDraw(DesignPaintEventArgs e){
			// Tables are not drawn below 30% zoom. Above it, the caption is reset to the id before
			// drawing.
			if( myOwnerDocument.RuntimeScaleRate < 0.3) return;
			strText = ID;
			//以下这行的作用是从外部取一个图形设置过来，其实是用事件的形式，比较麻烦
			int imageIndex = myOwnerDocument.GetImageIndex(this);
			if( imageIndex >= 0 ) base.Icon = myOwnerDocument.ImageList[imageIndex];
			base.CustomDraw (e);
		}

		/// <summary>
		/// First every existing field is tagged "delete". Each incoming field with the same name is
		/// merged and untagged, and each new one is added and tagged "new", so fields still tagged
		/// "delete" are missing from vTable. Always returns 1.
		/// </summary>
		public int Unite( DesignDBTableElement vTable ){
			if( StringFormatHelper.HasContent( vTable.Desc ) ) this.Desc = vTable.Desc;
			foreach(DesignDBFieldElement field in this.Items ) field.Tag = "delete";
			DesignDBFieldElement ofield;
			foreach(DesignDBFieldElement field in vTable.Items ){
				ofield = (DesignDBFieldElement) myItems[ field.FName ];
				if( ofield == null ){
					this.Add(field);
					field.Tag = "new";
				}else{
					ofield.Unite(field);
					ofield.Tag = null;
				}
			}
			return 1;
		}

		#region [[ Ui and Datafile convert ]]
		public override bool LoadProperties(IPropertyPackage Loader){
			if(	Loader.HasModified( "left" ) )	myBounds.X = Loader.GetInteger("left", 0);
			if(	Loader.HasModified( "top" ) )	myBounds.Y = Loader.GetInteger("top", 0);
			// Size is not read from the package. It is reset here and rebuilt by Resize, which
			// forces the width to at least 100.
			myBounds.Width = 1;
			myBounds.Height = 1;
			if(	Loader.HasModified( "tname" ) )		TName = Loader.GetString("tname");
			if(	Loader.HasModified( "desc" ) )		Desc = Loader.GetString("desc");
			if(	Loader.HasModified( "remark" ) )	Remark = Loader.GetString("remark");
			if(	Loader.HasModified( "keyfield" ) )	KeyField = Loader.GetString("keyfield");
			intCaptionColor		= Loader.GetColor( "captioncolor", DefaultCaptionColor );
			intCaptionBackColor	= Loader.GetColor( "captionbackcolor", DefaultCaptionBackColor );
			myBorder.BackColor	= Loader.GetColor( "backcolor", DefaultBackColor );
			if( Loader.FromUI ){
				// Zeroing the cache makes the refresh see a change, so every field's text is
				// rebuilt.
				intPreferredWidth = 0;
				RefreshPreferredWidth();
				this.Resize();
				myOwnerDocument.RaiseChangeElement(this);
			}
			return true;
		}
		public override bool SaveProperties(IPropertyPackage Saver){
			Saver.SetInteger("left", this.Left, 0);
			Saver.SetInteger( "top", this.Top, 0);
			Saver.SetString( "remark", Remark);
			Saver.SetString( "desc", Desc);
			Saver.SetString( "tname", TName);
			Saver.SetString( "keyfield", KeyField);
			Saver.SetColor( "captioncolor", intCaptionColor, DefaultCaptionColor );
			Saver.SetColor( "captionbackcolor", intCaptionBackColor, DefaultCaptionBackColor );
			Saver.SetColor( "backcolor", myBorder.BackColor, DefaultBackColor );
			return true;
		}
		public override string TagName{ get{ return "table"; }	}
		public override bool FromXML(XmlElement RootElement){
			DesignDBDocument doc = (DesignDBDocument)myOwnerDocument;
			base.FromXML (RootElement);
			// Imported layouts may carry a rect attribute and an optional zoom factor, e.g.
			// rectzoom 0.5 halves position and size. The PDM style also negates Y.
			if( doc.PDMStyle || doc.ERWin4 ){
				if( RootElement.HasAttribute("rect") ) myBounds = StringConvertHelper.AnalyseRectString( RootElement.GetAttribute("rect") );
				if( RootElement.HasAttribute("rectzoom") ){
					double zoom = StringConvertHelper.ToDoubleValue(RootElement.GetAttribute("rectzoom"),1.0);
					myBounds.X = (int)(myBounds.X*zoom);
					myBounds.Y = (int)(myBounds.Y*zoom);
					myBounds.Width = (int)(myBounds.Width*zoom);
					myBounds.Height = (int)(myBounds.Height*zoom);
				}
				if( doc.PDMStyle ) myBounds.Y = -myBounds.Y;
			}
			this.FixDocument();
			RefreshPreferredWidth();
			Resize();
			return true;
		}
		public void FixDocument(){ }
		#endregion
	}

	//##################################### Table-Group ↓ #####################################
	/// <summary>
	/// 表组，对制定的数据表进行组盛装的界面要素
	/// </summary>
	public class DesignTableGroupElement : DesignCaptionContainer{

		/// <summary>
		/// Case-insensitive match on table name; returns null when no table matches.
		/// </summary>
		public DesignDBTableElement GetTable(string TableName){
			foreach( DesignDBTableElement table in myItems ) if( string.Compare(table.TName,TableName, true) == 0 ) return table;
			return null;
		}

		#region [[ 建立时的默认 ]]
		public override bool InitDesignProperty(){
			int eCount		= myParent.GetElementsCount(this.GetType());
			this.strID		= "tablegroup"+ eCount;
			this.strText	= "数据表组" + eCount;
			return true;
		}

		/// <summary>
		/// 文本内容
		/// </summary>
		public override string LabelText{
			// Unlike tables and fields, the caption comes before the id when both are shown.
			get{
				DesignDBDocument doc = (DesignDBDocument)myOwnerDocument;
				if( doc.ShowObjectDesc ){
					if( doc.ShowObjectName ) return strText + " " + strID;
					else return strText;
				}else return strID;
			}
		}

		#region [[ Label Edit Features ]]
		protected override string EditLabelValue{
			get{
				if( ((DesignDBDocument)myOwnerDocument).LabelEditMode == LabelEditModeConst.Name ) return strID;
				else return strText;
			}
			set{
				if( ((DesignDBDocument)myOwnerDocument).LabelEditMode == LabelEditModeConst.Name ) strID = value;
				else strText = value;
			}
		}
		#endregion

		/// <summary>
		/// The PDM style shrinks the client area and sorts the children. Otherwise the children are
		/// laid out from 20,20 within 800 and the area is set to the content plus a 20 margin.
		/// </summary>
		public override void AfterLoad(){
			if( ((DesignDBDocument)myOwnerDocument).PDMStyle ){
				CompressClientSize(20);
				this.SortChild(true,false);
			}else{
				//这个是针对文件后期的处理。x、y应该是偏移值，但这里把其作为新的起点来处理了。这样做的目的是处理当年dbreger.net那种界面复制的情况
				this.InitChildLocation(20, 20, 800);
				Rectangle rect = this.GetContentBounds(false);
				this.SetClientSize(rect.Right + 20, rect.Bottom+ 20);
			}
		}
		/// <summary>
		/// 变更视图后，刷新整体尺寸的基础处理
		/// <!-- 这个函数是在资源文件被手动修改后才需要执行的，由被修改的开发者调用 -->
		/// </summary>
		internal void RefreshSize2(){
			// Every table recomputes its width before the content bounds are measured, so the
			// bounds reflect the new sizes.
			foreach(DesignDBTableElement tableElement in myItems ){
				tableElement.RefreshPreferredWidth();
				tableElement.Resize();
			}
			Rectangle bound = this.GetContentBounds(false);
			// The client area only grows here and never shrinks.
			if( this.ClientWidth < bound.Right + 20 || this.ClientHeight < bound.Bottom+ 20 ) this.SetClientSize( bound.Right + 20, bound.Bottom+ 20);
		}
		#endregion

		#region [[ 标准图标显示 ]]
		protected override void CustomDraw(DesignPaintEventArgs e){
			base.Icon = myOwnerDocument.ImageList[myOwnerDocument.GetImageIndex(this)];
			base.CustomDraw(e);
		}
		public DesignTableGroupElement(){
			//基本参数
			myBorder.BackColor		= Color.FromArgb(255,132,164,223);
			CaptionBackColor		= System.Drawing.SystemColors.Control;
			CaptionColor			= System.Drawing.SystemColors.WindowText;
			this.CaptionAlign		= StringAlignment.Near;
			this.myFont				= new System.Drawing.Font("宋体", 10, System.Drawing.FontStyle.Bold);
		}
		#endregion
		
		public override string TagName{ get{ return "tablegroup"; }	}
		/// <summary>
		/// Bounds are read through the base helper; id and text are applied only when modified.
		/// </summary>
		public override bool LoadProperties(IPropertyPackage Loader){
			base.ReadBounds(Loader);
			if(	Loader.HasModified( "id" ) )	strID = Loader.GetString("id");
			if(	Loader.HasModified( "text" ) )	strText = Loader.GetString("text");
			return true;
		}
		public override bool SaveProperties(IPropertyPackage Saver){
			base.WriteBounds(Saver);
			Saver.SetString( "id", strID );
			Saver.SetString( "text", strText );
			return true;
		}
		/// <summary>
		/// Reading gives the label text; assigning sets the caption.
		/// </summary>
		public override string Text{
			get{
				return LabelText;
			}
			set{
				strText = value;
			}
		}
	}
}
