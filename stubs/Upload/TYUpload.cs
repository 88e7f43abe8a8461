// Stand-in for Mytaoyuan.Com.Upload (TYUpload large-file upload component): gathers the files posted under a form field
// name from HttpContext.Current.Request.Files and saves them; no progress bar is drawn.
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

namespace Mytaoyuan.Com.Upload
{
	public class UploadFile
	{
		private HttpPostedFile posted;

		public UploadFile(HttpPostedFile posted)
		{
			this.posted = posted;
		}

		// 客户端提交的文件名（IE 会带完整路径）
		public string FullPathOnClient
		{
			get { return posted.FileName; }
		}

		public void SaveAs(string path, bool overwrite)
		{
			path = path.Replace('\\', '/');
			if (!overwrite && File.Exists(path))
				throw new IOException("File already exists: " + path);
			Stream input = posted.InputStream;
			input.Position = 0;
			using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				input.CopyTo(output);
			}
		}
	}

	public class UploadFileCollection : IEnumerable
	{
		private ArrayList list = new ArrayList();

		public void Add(UploadFile file)
		{
			list.Add(file);
		}

		public int Count
		{
			get { return list.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class TYUpload
	{
		// 取出以该表单字段名提交的所有文件（可多个同名）
		public UploadFileCollection GetUploadedFileCollection(string fieldName)
		{
			UploadFileCollection result = new UploadFileCollection();
			HttpFileCollection files = HttpContext.Current.Request.Files;
			for (int i = 0; i < files.Count; i++)
			{
				string key = files.GetKey(i);
				if (key == fieldName || (key != null && key.EndsWith("$" + fieldName)))
					result.Add(new UploadFile(files.Get(i)));
			}
			return result;
		}

		// 没有进度条；按钮点击时会被页面禁用（this.disabled=true），禁用的提交按钮不会随表单提交，
		// 所以改为以 __doPostBack 回发，使按钮的 Click 事件仍能触发。
		public void RegisterProgressBar(Button btn, bool showCancel)
		{
			if (btn != null)
				btn.UseSubmitBehavior = false;
		}
	}
}
