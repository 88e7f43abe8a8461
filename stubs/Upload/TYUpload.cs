// Stand-in for Mytaoyuan.Com.Upload (TYUpload large-file upload component): gathers the files posted under a form field
// name from HttpContext.Current.Request.Files and saves them, refusing the types and sizes that the page hands it in the
// "cook" cookie; no progress bar is drawn.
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

		internal long Length
		{
			get { return posted.ContentLength; }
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
			Check(result);
			return result;
		}

		// 页面（upload.aspx）在 Cookie "cook" 里交给组件的上传设置，以 "YOUR_KEY" 加密：
		// "方式|类型|类型...||最大字节数|保存目录|临时目录|"；方式 1：所列为禁止上传的类型，2：所列为允许上传的类型；
		// 最大字节数为本次上传的文件总大小上限，0 不限。不合规定时整批拒收，抛出 UnauthorizedAccessException（页面报“上传失败”）
		private static void Check(UploadFileCollection files)
		{
			HttpCookie cook = HttpContext.Current.Request.Cookies["cook"];
			if (cook == null || cook.Value == "")
				return;
			string[] parts = Webdisk.DBUtility.Tools.Decrypt(cook.Value, "YOUR_KEY").Split('|');
			int n = parts.Length;
			if (n < 6)
				return;
			string mode = parts[0];
			long max;
			long.TryParse(parts[n - 4], out max);
			ArrayList types = new ArrayList();
			for (int i = 1; i < n - 5; i++)
			{
				if (parts[i].Trim() != "")
					types.Add(parts[i].Trim().ToLower());
			}
			long total = 0;
			foreach (UploadFile file in files)
			{
				string name = file.FullPathOnClient;
				if (name == null || name == "")
					continue;
				name = name.Substring(name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
				string ext = name.LastIndexOf('.') == -1 ? "" : name.Substring(name.LastIndexOf('.') + 1).ToLower();
				bool listed = types.Contains(ext);
				if ((mode == "1" && listed) || (mode == "2" && !listed))
					throw new UnauthorizedAccessException("不允许上传此类型的文件：" + name);
				total += file.Length;
			}
			if (max > 0 && total > max)
				throw new UnauthorizedAccessException("上传的文件超过大小限制：" + (max / 1024) + " KB");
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
