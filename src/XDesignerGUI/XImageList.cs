using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace XDesignerGUI
{
	/// <summary>
	/// 图片列表，同时提供给树状列表使用的ImageList
	/// </summary>
	public class XImageList
	{
		private ArrayList myImages = new ArrayList();
		private ImageList myImageList = new ImageList();
		/// <summary>
		/// Adds the image of a file, named by its file name.
		/// </summary>
		public virtual int Add(string strFileName)
		{
			using( Stream myStream = File.OpenRead(strFileName) ) 
				return Add(Path.GetFileName(strFileName), myStream);
		}
		public int Add(string strName, Stream myStream)
		{
			Image myImage = new Bitmap(Image.FromStream(myStream));
			myImageList.Images.Add(strName, myImage);
			return myImages.Add(myImage);
		}
		public Image this[int index]
		{
			get { return (Image)myImages[index]; }
		}
		/// <summary>
		/// The same images for a tree view.
		/// </summary>
		public ImageList ImageList
		{
			get { return myImageList; }
		}
	}

	/// <summary>
	/// 图片列表加载信息
	/// </summary>
	public class ImageListLoadInfo
	{
		/// <summary>
		/// True: the images are embedded resources named RootPath + file name; false: files in the
		/// folder RootPath.
		/// </summary>
		public bool UseResource = false;
		public string RootPath = null;
		public string[] FileNames = null;
	}
}
