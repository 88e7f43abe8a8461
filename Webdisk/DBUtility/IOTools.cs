/*
 * Disk helpers for a web file manager: they measure file and folder sizes, compute a parent path,
 * rename files and folders, and stream files to the browser. Each public method first passes its
 * path through Norm, so later suffix checks and string comparisons see only forward slashes.
 * CountLength recurses through subfolders and adds to the static Filecount and Dircount counters,
 * which persist between calls. Both download methods set headers, send the body and finish with
 * HttpResponse.End. ResponseFile also honours a single-range Range header and throttles by
 * sleeping until elapsed time matches the bytes sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web;

namespace Webdisk.DBUtility
{
	/// <summary>
	/// 磁盘相关的工具：目录大小、改名、下载
	/// </summary>
	public class IOTools
	{
		// CountLength 统计到的文件数、子目录数（调用前由调用方清零）
		public static int Dircount = 0;
		/// <summary>
		/// Both counters are static, so they are shared across all callers in the process; Dircount
		/// counts only subfolders, never the folder passed in.
		/// </summary>
		public static int Filecount = 0;

		private static string Norm(string path)
		{
			return path.Replace('\\', '/');
		}

		/// <summary>
		/// 目录（含所有子目录）里文件的总字节数；同时累加 Filecount、Dircount
		/// </summary>
		public static long CountLength(string path)
		{
			path = Norm(path);
			// A path naming a file counts as one file, and a path that exists as neither file nor
			// folder returns 0 without touching the counters.
			if (File.Exists(path))
			{
				Filecount++;
				return new FileInfo(path).Length;
			}
			if (!Directory.Exists(path))
				return 0;
			long length = 0;
			DirectoryInfo dir = new DirectoryInfo(path);
			foreach (FileInfo file in dir.GetFiles())
			{
				Filecount++;
				length += file.Length;
			}
			foreach (DirectoryInfo sub in dir.GetDirectories())
			{
				Dircount++;
				length += CountLength(sub.FullName);
			}
			return length;
		}

		/// <summary>
		/// 文件的字节数；给的是目录时，为该目录下（不含子目录）文件的总字节数
		/// </summary>
		public static long CountLengthFile(string path)
		{
			path = Norm(path);
			if (File.Exists(path))
				return new FileInfo(path).Length;
			if (!Directory.Exists(path))
				return 0;
			long length = 0;
			// Only files directly in the folder are summed, and the counters stay unchanged.
			foreach (FileInfo file in new DirectoryInfo(path).GetFiles())
				length += file.Length;
			return length;
		}

		/// <summary>
		/// 上一级目录："/a/b/" -> "/a/"，"user/a/" -> "user/"，"/" -> "/"
		/// </summary>
		public static string getParentDirectory(string path)
		{
			path = Norm(path);
			if (path.EndsWith("/"))
				path = path.Substring(0, path.Length - 1);
			// Example: "/a/b/" is trimmed to "/a/b", the last slash is at index 2, and the result
			// is "/a/"; "abc" and "/" (trimmed to "") have no slash and give "/".
			int i = path.LastIndexOf("/");
			if (i == -1)
				return "/";
			return path.Substring(0, i + 1);
		}

		/// <summary>
		/// 文件改名：oldPath 原文件全路径，dirPath 所在目录全路径，newName 新名（不含扩展名，沿用原扩展名），path1 当前虚拟目录（未用）
		/// </summary>
		public static void renameFile(string oldPath, string dirPath, string newName, string path1)
		{
			oldPath = Norm(oldPath).TrimEnd('/');
			string dir = Norm(dirPath);
			if (!dir.EndsWith("/"))
				dir += "/";
			string oldName = Path.GetFileName(oldPath);
			// The extension starts at the last dot, so renaming "report.tar.gz" to "x" gives
			// "x.gz", and a name with no dot gets no extension.
			string extension = oldName.LastIndexOf(".") != -1 ? oldName.Substring(oldName.LastIndexOf(".")) : "";
			string newPath = dir + newName + extension;
			// The move happens only when the new path differs and is free of both a file and a
			// folder; otherwise the method returns without any signal.
			if (newPath != oldPath && File.Exists(oldPath) && !File.Exists(newPath) && !Directory.Exists(newPath))
				File.Move(oldPath, newPath);
		}

		/// <summary>
		/// 文件夹改名：oldPath 原文件夹全路径，dirPath 所在目录全路径，newName 新名，path1 当前虚拟目录（未用）
		/// </summary>
		public static void renameFolder(string oldPath, string dirPath, string newName, string path1)
		{
			oldPath = Norm(oldPath).TrimEnd('/');
			string dir = Norm(dirPath);
			if (!dir.EndsWith("/"))
				dir += "/";
			string newPath = dir + newName;
			// The same guard as for files, checked against both a folder and a file of the new
			// name.
			if (newPath != oldPath && Directory.Exists(oldPath) && !Directory.Exists(newPath) && !File.Exists(newPath))
				Directory.Move(oldPath, newPath);
		}

		private static string Disposition(string fileName)
		{
			// The percent-encoded name (a space becomes %20) goes into both the plain filename and
			// the UTF-8 filename* parameter.
			string name = Uri.EscapeDataString(Path.GetFileName(Norm(fileName)));
			return "attachment; filename=\"" + name + "\"; filename*=UTF-8''" + name;
		}

		/// <summary>
		/// 把文件作为附件整个发给浏览器，然后结束响应
		/// </summary>
		public static void DownFile(string path)
		{
			path = Norm(path);
			// HttpContext.Current is used, so the call must run on a request thread.
			HttpResponse response = HttpContext.Current.Response;
			FileInfo file = new FileInfo(path);
			response.Clear();
			response.ContentType = "application/octet-stream";
			response.AddHeader("Content-Disposition", Disposition(file.Name));
			response.AddHeader("Content-Length", file.Length.ToString());
			// TransmitFile lets the server send the file without loading it into memory, and End
			// stops any further page processing.
			response.TransmitFile(path);
			response.End();
		}

		/// <summary>
		/// 以附件下载文件（支持单段 Range 续传），限速 rate KB/秒（rate&lt;=0 不限速），然后结束响应。
		/// fileName 为给浏览器的文件名（可带路径，只取文件名），fullPath 为磁盘上的全路径
		/// </summary>
		public static void ResponseFile(HttpRequest request, HttpResponse response, string fileName, string fullPath, long rate)
		{
			fullPath = Norm(fullPath);
			// FileShare.ReadWrite lets the file be downloaded while another process writes to it.
			using (FileStream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				long length = stream.Length;
				long start = 0;
				long end = length - 1;
				bool partial = false;
				string range = request.Headers["Range"];
				// Multi-range headers, unknown units and empty files skip this block and get the
				// whole file with status 200.
				if (range != null && range.StartsWith("bytes=") && range.IndexOf(",") == -1 && length > 0)
				{
					string[] parts = range.Substring(6).Split('-');
					long a, b;
					if (parts.Length == 2)
					{
						// A suffix range "bytes=-500" on a 2000-byte file gives start 1500 and end
						// 1999; a suffix longer than the file starts at 0.
						if (parts[0].Trim() == "" && long.TryParse(parts[1], out b) && b > 0)
						{
							start = Math.Max(0, length - b);
							partial = true;
						}
						else if (long.TryParse(parts[0], out a) && a < length)
						{
							// "bytes=100-199" sends 200 bytes, while "bytes=100-" or an end past
							// the file or before the start keeps end at length-1; a start at or
							// past the length leaves the full 200 response.
							start = a;
							if (parts[1].Trim() != "" && long.TryParse(parts[1], out b) && b >= a && b < length)
								end = b;
							partial = true;
						}
					}
				}

				// For an empty file end is -1, so count is 0 and no body is sent.
				long count = end - start + 1;
				response.Clear();
				// With buffering off, each Flush goes to the client at once, which the throttle
				// depends on.
				response.Buffer = false;
				response.ContentType = "application/octet-stream";
				response.AddHeader("Accept-Ranges", "bytes");
				response.AddHeader("Content-Disposition", Disposition(fileName));
				if (partial)
				{
					response.StatusCode = 206;
					response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + length);
				}
				response.AddHeader("Content-Length", count.ToString());

				long bytesPerSecond = rate > 0 ? rate * 1024 : 0;
				if (bytesPerSecond > 0)
				{
					// 限速下载可能很久，放宽脚本超时
					long seconds = count / bytesPerSecond + 60;
					if (seconds > HttpContext.Current.Server.ScriptTimeout)
						HttpContext.Current.Server.ScriptTimeout = (int)Math.Min(seconds, int.MaxValue);
				}

				stream.Position = start;
				byte[] buffer = new byte[10240];
				long sent = 0;
				Stopwatch watch = Stopwatch.StartNew();
				while (sent < count && response.IsClientConnected)
				{
					// The cast is in range because the read size never exceeds the 10240-byte
					// buffer or the bytes still owed.
					int n = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count - sent));
					if (n <= 0)
						break;
					response.OutputStream.Write(buffer, 0, n);
					response.Flush();
					sent += n;
					if (bytesPerSecond > 0)
					{
						// due is the millisecond mark the bytes sent so far should take; after
						// 51200 bytes at 102400 bytes/second it is 500, so at 200 ms elapsed the
						// loop sleeps 300 ms.
						long due = sent * 1000 / bytesPerSecond;
						long wait = due - watch.ElapsedMilliseconds;
						if (wait > 0)
							Thread.Sleep((int)wait);
					}
				}
			}
			response.End();
		}
	}
}
