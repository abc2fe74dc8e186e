/*
 * Reads a design document from a file path, a byte array or a stream and fills the reader's
 * document from the XML root. All three Load overloads end in LoadDocument. A root named Model is
 * first converted with an embedded transform and flagged as PDM style, and both its save name and
 * file name are cleared. Any other root is loaded as is and keeps the given file name.
 */
using System.Xml;
using XDesignerDom;
using System.IO;

namespace DBStruct
{
	public class DBDesignDocumentReader : DesignDocumentReader
	{
		public override string[] FileFilter 
		{
			get { return new string[] {"XML文件,PowerDesigner9的PDM文件","*.xml;*.pdm","所有文件","*.*"}; }
		}
		public override bool Load(string strFileName) 
		{
			XmlDocument myDoc = new XmlDocument();
			// With no resolver, the parser does not fetch external DTDs or entities that the file
			// references.
			myDoc.XmlResolver = null;
			myDoc.Load(strFileName);
			return LoadDocument(myDoc,strFileName);
		}
		public override bool Load(byte[] bs)
		{
			XmlDocument myDoc = base.LoadXMLDocument(bs);
			return LoadDocument(myDoc,null);
		}
		public override bool Load(Stream myStream) 
		{
			XmlDocument myDoc = new XmlDocument();
			myDoc.XmlResolver = null;
			myDoc.Load(myStream);
			return LoadDocument(myDoc,null);
		}
		private bool LoadDocument(XmlDocument myDoc,string strFileName) 
		{
			myDocument.FileName = strFileName;
			if( myDoc.DocumentElement.Name == "Model") 
			{
				strSaveFileName = null;
				myDocument.FileName = null;
				XmlDocument convdoc = new XmlDocument();
				// The conversion rules are an XML resource embedded in this assembly, and the
				// stream is closed once they are parsed.
				System.IO.Stream myStream = GetType().Assembly.GetManifestResourceStream("XDesigner.DBStruct.convert_pdm.xml");
				convdoc.Load(myStream);
				myStream.Close();
				myDoc = base.ConvertXMLDocument(convdoc,myDoc,strFileName);
				((DesignDBDocument)myDocument).PDMStyle = true;//pdm
				((DesignDBDocument)myDocument).ERWin4 = false;
				myDocument.FromXML(myDoc.DocumentElement);
			}
			else
			{
				// Only native files keep a save name. Byte and stream loads pass null here, so
				// they keep none either.
				strSaveFileName = strFileName;
				myDocument.FileName = strFileName;
				((DesignDBDocument)myDocument).PDMStyle = false;
				((DesignDBDocument)myDocument).ERWin4 = false;
				myDocument.FromXML(myDoc.DocumentElement);
			}
			return true;
		}
	}
}
