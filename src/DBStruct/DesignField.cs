/*
 * Models one column of a table in the database-structure designer, plus the link element drawn
 * between fields. A field keeps its column settings in plain properties and moves them to and from
 * property packages and XML child elements. For XSLT export it also sorts its type into groups by
 * substring tests. Edits made through the label editor or the UI property grid ask the parent
 * DesignDBTableElement to recompute its preferred width, and to resize and repaint when that width
 * changes. The table's Unite sets the Tag that TextColor turns into blue or red text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using Microsoft.Win32;
using XDesignerCommon;
using XDesignerProperty;
using XDesignerDom;

namespace DBStruct{
	//##################################### Table-Field ↑ #####################################

	public class DesignDBFieldElement : DesignLabelElement{

		/// <summary>
		/// Plain backing stores for the properties below. Their setters do no redraw or parent
		/// resize, so callers such as LoadProperties and EditLabelValue have to do that themselves.
		/// </summary>
		private string strDesc = null;
		private string strRemark = null;
		private string strFType = null;
		private string strFWidth = null;
		private string strFFormat = null;
		private bool bolNullable = true;
		private bool bolPrimaryKey = false;
		private bool bolIndexed = false;
		private bool bolHasDefaultValue = false;
		private string strDefaultValue = null;
		private bool bolIsBoolean = false;
		private string strTrueValue = null;
		private string strFalseValue = null;
		/// <summary>
		/// Pairs of from/to values. They are written as "convert" child elements in ToXML and as a
		/// single string under "convertlist" in property packages.
		/// </summary>
		public StringValueItemCollection ConvertList = new StringValueItemCollection();
		/// <summary>
		/// Pairs of name/value. They are written as "property" child elements in ToXML and under
		/// "customproperties" in property packages.
		/// </summary>
		public StringValueItemCollection CustomProperties = new StringValueItemCollection();

		/// <summary>
		/// The table's Unite sets this to "new", "delete" or null, and TextColor reads it to colour
		/// the field.
		/// </summary>
		public object Tag = null;

		public static SolidBrush BackBrush = new SolidBrush(Color.FromArgb(255,169,210,254));	// Fields

		#region [[ Label Edit Features ]]
		protected override string EditLabelValue{
			get{
				// LabelEditModeConst.Desc edits the description; any other value edits the field
				// name. The table tests for LabelEditModeConst.Name, so the two classes read the
				// mode differently.
				if( ((DesignDBDocument)myOwnerDocument).LabelEditMode == LabelEditModeConst.Desc ) return Desc;
				else return FName;
			}
			// After the value changes, the parent table recomputes the width of every field's
			// text. Resize and Invalidate run only when the width actually changed; otherwise only
			// this field's text is rebuilt.
			set{
				if( ((DesignDBDocument)myOwnerDocument).LabelEditMode == LabelEditModeConst.Desc ) Desc = value;
				else FName = value;
				if( ((DesignDBTableElement)myParent).RefreshPreferredWidth(this) ){
					myParent.Resize();
					myParent.Invalidate();
				}
			}
		}
		/// <summary>
		/// 文本内容
		/// </summary>
		public override string LabelText{
			// Shows the description, the name, or both, depending on the document flags. With both
			// shown it gives the name then the description, e.g. "id" and "key" give "id key".
			get{
				DesignDBDocument doc = (DesignDBDocument)myOwnerDocument;
				if( doc.ShowObjectDesc ){
					if( doc.ShowObjectName ) return strID + " " + strDesc;
					else return strDesc;
				}else return strID;
			}
		}
		#endregion
		/// <summary>
		/// 刷新整体视图
		/// </summary>
		/// <param name="e"></param>
		public override bool RefreshView(DesignPaintEventArgs e){
			// Below 10% zoom nothing is drawn, but the method still returns true as if it had
			// painted.
			if( myOwnerDocument.RuntimeScaleRate < 0.1) return true;
			int imageIndex = myOwnerDocument.GetImageIndex(this);
			if( imageIndex >= 0 ) base.Icon = myOwnerDocument.ImageList[imageIndex];
			// A link highlight takes precedence over the current-row background.
			if( LinkHightlight ) e.FillDrawRects( SystemBrushes.Highlight, e.ViewBounds);
			else if( IsCurrent ) e.FillDrawRects( SystemBrushes.Info, e.ViewBounds);
			base.CustomDraw(e);
			return true;
		}

		public override Color TextColor{
			get{
				// Highlight wins over the Unite tags, so a tagged field shows highlight text while
				// it is linked.
				if( LinkHightlight ) return SystemColors.HighlightText;
				else if( "new".Equals(Tag) ) return Color.Blue;										//just blue
				else if( "delete".Equals(Tag) ) return Color.Red;									//just red
				else return SystemColors.WindowText;
			}
			set{
				base.TextColor = value;
			}
		}

		#region [[ Ui and Datafile convert ]]
		/// <summary>
		/// 从属性Items中读取设置
		/// 一般在UI修改的时候使用，所以对父对象做了调整性的操作
		/// </summary>
		/// <param name="Loader"></param>
		/// <returns></returns>
		public override bool LoadProperties(IPropertyPackage Loader){
			// Only keys the package marks as modified are applied, so a partial package leaves the
			// other settings as they were.
			if( Loader.HasModified( "customproperties" ) ) CustomProperties.ParseString(Loader.GetString("customproperties"));
			if( Loader.HasModified( "convertlist" ) ) ConvertList.ParseString(Loader.GetString("convertlist"));
			if( Loader.HasModified( "falsevalue" ) ) FalseValue = Loader.GetString("falsevalue");
			if( Loader.HasModified( "truevalue" ) ) TrueValue = Loader.GetString("truevalue");
			if( Loader.HasModified( "isboolean" ) ) IsBoolean = Loader.GetBoolean("isboolean", false);
			if( Loader.HasModified( "defaultvalue" ) ) DefaultValue = Loader.GetString("defaultvalue");
			if( Loader.HasModified( "hasdefaultvalue" ) ) HasDefaultValue = Loader.GetBoolean("hasdefaultvalue", false);
			if( Loader.HasModified( "fformat" ) ) FFormat = Loader.GetString("fformat");
			if( Loader.HasModified( "nullable" ) ) Nullable = Loader.GetBoolean("nullable", true);
			if( Loader.HasModified( "indexed" ) ) Indexed = Loader.GetBoolean("indexed", false);
			if( Loader.HasModified( "key" ) ) PrimaryKey = Loader.GetBoolean("key", false);
			if( Loader.HasModified( "fwidth" ) ) FWidth = Loader.GetString("fwidth");
			if( Loader.HasModified( "ftype" ) ) FType = Loader.GetString("ftype");
			if( Loader.HasModified( "remark" ) ) Remark = Loader.GetString("remark");
			if( Loader.HasModified( "desc" ) ) Desc = Loader.GetString("desc");
			if( Loader.HasModified( "fname" ) ) FName = Loader.GetString("fname");

			// The follow-up work runs only for UI edits. When loading from a file, the table does
			// the sizing itself in FromXML.
			if( Loader.FromUI ){
				if( ((DesignDBTableElement)myParent).RefreshPreferredWidth(this) ){
					myParent.Resize();
					myParent.Invalidate();
				}
				// Turning the key flag on copies this name into the table's KeyField. Turning it
				// off leaves KeyField unchanged.
				if( PrimaryKey ) ((DesignDBTableElement)myParent).KeyField = FName;
				myOwnerDocument.RaiseChangeElement(this);	//其实改变并不大，对整个布局不影响
			}
			return true;
		}
		public override bool SaveProperties(IPropertyPackage Saver){
			Saver.SetString( "convertlist", ConvertList.ToString() );
			Saver.SetString( "customproperties", CustomProperties.ToString() );
			Saver.SetString( "falsevalue", FalseValue);
			Saver.SetString( "truevalue", TrueValue );
			Saver.SetBoolean( "isboolean", IsBoolean, false );
			Saver.SetString( "defaultvalue", DefaultValue );
			Saver.SetBoolean( "hasdefaultvalue", HasDefaultValue, false );
			Saver.SetString( "fformat", FFormat );
			Saver.SetBoolean( "indexed", Indexed, false );
			Saver.SetBoolean( "key", PrimaryKey, false );
			Saver.SetBoolean( "nullable", Nullable, true );
			Saver.SetString( "fwidth", FWidth );
			Saver.SetString( "ftype", FType );
			Saver.SetString( "remark", Remark );
			Saver.SetString( "desc", Desc );
			Saver.SetString( "fname", FName );
			// These extra flags are written only when the document is being saved for an XSLT
			// transform.
			if( myOwnerDocument.ForXSLTFlag ){
				Saver.SetString( "isstring", IsStringField()?"1":"0" );
				Saver.SetString( "isinteger", IsIntegerField()?"1":"0" );
				Saver.SetString( "isfloat", IsFloatField()?"1":"0" );
				Saver.SetString( "isbyte", IsByteField()?"1":"0" );
				int index = myParent.Items.IndexOf(this);
				// Indexes 0 to 9 get a trailing space so they line up with two-digit ones: index 3
				// gives "3 " and index 12 gives "12".
				Saver.SetString( "fixindex", index>9?index.ToString():index.ToString()+" " );
			}

			//加入可以进行自动补齐的选择
			//通知系统进行组合下拉列表
			if( Saver is PropertyListItemCollection ){
				PropertyListItemCollection props = (PropertyListItemCollection)Saver;
				PropertyStringItem pSI = props["fformat"];
				pSI.ListItems = new string[]{
												"String","Integer","Decimal","Double","DateTime","Base64",
												"YYYYMMDDHHMMSS","YYYYMMDDHHMM","YYYYMMDDHH","YYYYMMDD","HHMMSS"
											};
				pSI = props["ftype"];
				pSI.ListItems = new string[]{
												"image","text","uniqueidentifier","tinyint",
												"smallint","int","smalldatetime","real","money","datetime","float",
												"sql_variant","ntext","bit","decimal","numeric","smallmoney",
												"bigint","varbinary","varchar","binary","char","timestamp",
												"nvarchar","nchar","sysname"
											};
			}
			return true;
		}
		public override string TagName{ get{ return "field"; }	}
		/// <summary>
		/// Both lists are cleared first, so an element without convert or property children leaves
		/// them empty rather than keeping old entries.
		/// </summary>
		public override bool FromXML(XmlElement RootElement){
			base.FromXML (RootElement);
			ConvertList.Clear();
			CustomProperties.Clear();
			foreach(XmlNode xNode in RootElement.ChildNodes){
				if( xNode.Name == "convert" ){
					XmlElement element = (XmlElement) xNode;
					ConvertList.Set( element.GetAttribute("from"), element.GetAttribute("to") );
				}
				if( xNode.Name == "property" ){
					XmlElement element = (XmlElement) xNode;
					CustomProperties.Set( element.GetAttribute("name"), element.GetAttribute("value") );
				}
			}
			return true;
		}

		/// <summary>
		/// Property children are appended before convert children. FromXML reads both kinds in any
		/// order.
		/// </summary>
		public override bool ToXML(System.Xml.XmlElement RootElement){
			base.ToXML (RootElement);
			for(int i=0;i<CustomProperties.Count; i++){
				XmlElement element = RootElement.OwnerDocument.CreateElement( "property" );
				RootElement.AppendChild( element );
				element.SetAttribute( "name", CustomProperties.GetKey(i) );
				element.SetAttribute( "value", CustomProperties[i] );
			}
			for(int i=0;i<ConvertList.Count; i++){
				XmlElement element = RootElement.OwnerDocument.CreateElement( "convert" );
				RootElement.AppendChild( element );
				element.SetAttribute( "from", ConvertList.GetKey(i) );
				element.SetAttribute( "to", ConvertList.Get(i) );
			}
			return true;
		}
		#endregion

		#region [[ 对外属性 ]]
		/// <summary>
		/// Fields are drawn as single-line, left-aligned labels.
		/// </summary>
		public DesignDBFieldElement(){
			this.bolMultiline = false;
			this.intAlign = StringAlignment.Near;
		}
		/// <summary>
		/// Gives "TableName.FieldName" when the parent is a table, e.g. "orders.id". Otherwise it
		/// gives the bare field name.
		/// </summary>
		public string FullName{
			get{
				DesignDBTableElement parent = myParent as DesignDBTableElement;
				if( parent == null ) return strID;
				else return parent.TName + "." + strID;
			}
		}
		public string FName{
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
		public string FType{
			get{ return this.strFType; }
			set{ this.strFType = value; }
		}
		public string FWidth{
			get{ return this.strFWidth; }
			set{ this.strFWidth = value; }
		}
		public string FFormat{
			get{ return this.strFFormat; }
			set{ this.strFFormat = value; }
		}
		public bool Nullable{
			get{ return this.bolNullable; }
			set{ this.bolNullable = value; }
		}
		public bool PrimaryKey{
			get{ return this.bolPrimaryKey; }
			set{ this.bolPrimaryKey = value; }
		}
		public bool Indexed{
			get{ return this.bolIndexed; }
			set{ this.bolIndexed = value; }
		}
		public bool HasDefaultValue{
			get{ return this.bolHasDefaultValue; }
			set{ this.bolHasDefaultValue = value; }
		}
		public string DefaultValue{
			get{ return this.strDefaultValue; }
			set{ this.strDefaultValue = value; }
		}
		public bool IsBoolean{
			get{ return this.bolIsBoolean; }
			set{ this.bolIsBoolean = value; }
		}
		public string TrueValue{
			get{ return this.strTrueValue; }
			set{ this.strTrueValue = value; }
		}
		public string FalseValue{
			get{ return this.strFalseValue; }
			set{ this.strFalseValue = value; }
		}
		public string ConvertListString{
			get{ return this.ConvertList.ToString(); }
			set{ this.ConvertList.ParseString(value); }
		}
		#endregion
		/// <summary>
		/// Merges the column definition read from another source. The description is taken only
		/// when this one is blank, and remark, format, default, boolean settings, lists and Tag are
		/// kept.
		/// </summary>
		public void Unite(DesignDBFieldElement vField){
			if( StringFormatHelper.IsBlankString(this.Desc) )	this.Desc = vField.Desc;
			this.FName = vField.FName;
			this.FType = vField.FType;
			this.FWidth = vField.FWidth;
			this.Nullable = vField.Nullable;
			this.PrimaryKey = vField.PrimaryKey;
			this.Indexed = vField.Indexed;
		}
		/// <summary>
		/// Matches by substring after upper-casing. For example, "nvarchar" contains CHAR, and
		/// "LONG" also passes IsByteField, so such a type counts as both.
		/// </summary>
		public bool IsStringField(){
			if( this.FType != null ){
				string ftype = this.FType.ToUpper().Trim();
				return (ftype.IndexOf("CHAR") >= 0 || ftype.IndexOf("LONG") >= 0 || ftype.IndexOf("TEXT") >= 0 );
			}else return false;
		}
		/// <summary>
		/// 判断是否为整数
		/// </summary>
		/// <returns></returns>
		public bool IsIntegerField(){
			if( this.FType != null ){
				string ftype = this.FType.ToUpper().Trim();
				// The "INT" test also matches types such as "BIGINT" and "POINT". Note that
				// "NUMERIC" is in both this test and IsFloatField.
				return ( ftype.IndexOf("NUMBER") >= 0 || ftype.IndexOf("INT") >=0 || ftype.IndexOf("NUMERIC") >= 0 );
			}else return false;
		}
		/// <summary>
		/// 判断是否为实数
		/// </summary>
		/// <returns></returns>
		public bool IsFloatField(){
			// The MONEY test also matches "smallmoney", and REAL matches any type containing that
			// text.
			if( this.FType != null ){
				string ftype = this.FType.ToUpper().Trim();
				return ( ftype.IndexOf("NUMERIC") >= 0 || ftype.IndexOf("FLOAT") >= 0 || ftype.IndexOf("REAL") >=0 || ftype.IndexOf("MONEY") >= 0 || ftype.IndexOf("DECIMAL") >= 0 );
			}else return false;
		}
		public bool IsByteField(){
			if( this.FType != null ){
				string ftype = this.FType.ToUpper().Trim();
				return ( ftype.IndexOf("IMAGE") >= 0 || ftype.IndexOf("LONG") >= 0 );
			}else return false;
		}
		/// <summary>
		/// The copy gets the column data only. Tag, parent and layout are not carried over.
		/// </summary>
		public override object Clone(){
			DesignDBFieldElement field = new DesignDBFieldElement();
			field.CopyDataFrom(this);
			return field;
		}
		public bool CopyDataFrom(DesignDBFieldElement field){
			this.FName = field.FName;
			this.Desc = field.Desc;
			this.Remark = field.Remark;
			this.FType = field.FType;
			this.FWidth = field.FWidth;
			this.FFormat = field.FFormat;	
			this.Nullable = field.Nullable;
			this.PrimaryKey = field.PrimaryKey;
			this.Indexed = field.Indexed;
			this.HasDefaultValue = field.HasDefaultValue;
			this.DefaultValue = field.DefaultValue;
			this.IsBoolean = field.IsBoolean;
			this.TrueValue = field.TrueValue;
			this.FalseValue = field.FalseValue;
			ConvertList.CopyDataFrom(field.ConvertList);
			CustomProperties.CopyDataFrom(field.CustomProperties);
			return true;
		}
	}

	//##################################### Table-Field ↓ #####################################

	public class DesignDBFieldLinkElement : DesignLinkElement{

		public override string TagName{ get{return "fieldlink"; }	}

		#region 新建时默认的名称处理和设置
		/// <summary>
		/// The id and default caption both end in the count the parent reports for this element
		/// type.
		/// </summary>
		public override bool InitDesignProperty(){
			this.strID		= "fieldlink" + myParent.GetElementsCount(this.GetType());
			base.strText	= "字段关系" + myParent.GetElementsCount(this.GetType());
			return true;
		}
		#endregion
		
	}
}
