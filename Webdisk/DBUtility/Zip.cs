/*
 * Compresses chosen items of one folder into a new zip and extracts a zip into a fresh folder
 * beside it, using System.IO.Compression. ServerDir must be set first, since both public methods
 * build every disk path by appending to it and its setter guarantees the trailing slash. ZipFile
 * walks folders through AddFolder and AddFile, naming entries relative to ServerDir. UnZipFile
 * picks an unused folder name, skips entries whose resolved path lies outside that folder, and
 * filters files by extension through Allowed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Webdisk.DBUtility
{
	/// <summary>
	/// 在线压缩/解压（当前目录 ServerDir 下）
	/// </summary>
	public class Zip
	{
		private string serverDir = "";

		/// <summary>
		/// 当前目录的磁盘全路径（以 / 结尾）
		/// </summary>
		public string ServerDir
		{
			get { return serverDir; }
			set
			{
				// A null value becomes "", which the suffix check then turns into "/".
				serverDir = value == null ? "" : value.Replace('\\', '/');
				if (!serverDir.EndsWith("/"))
					serverDir += "/";
			}
		}

		/// <summary>
		/// tempfiles = "名1^名2^...^压缩包名.zip"：把 ServerDir 下选中的文件、文件夹（含子目录）压进最后一项所给的压缩包
		/// </summary>
		public void ZipFile(string tempfiles)
		{
			string[] names = tempfiles.Replace('\\', '/').Split('^');
			// The last item names the archive, and FileMode.CreateNew throws if that file already
			// exists, so no archive is overwritten.
			string zipPath = serverDir + names[names.Length - 1];
			using (FileStream stream = new FileStream(zipPath, FileMode.CreateNew))
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
			{
				for (int i = 0; i < names.Length - 1; i++)
				{
					// Slashes are trimmed so entry names stay relative, and names that are neither
					// a folder nor a file are skipped.
					string name = names[i].Trim('/');
					if (name == "")
						continue;
					string full = serverDir + name;
					if (Directory.Exists(full))
						AddFolder(zip, full, name);
					else if (File.Exists(full))
						AddFile(zip, full, name);
				}
			}
		}

		private void AddFolder(ZipArchive zip, string folder, string entryName)
		{
			string[] files = Directory.GetFiles(folder);
			string[] dirs = Directory.GetDirectories(folder);
			// An empty folder gets an explicit "name/" entry, since it would otherwise leave no
			// trace in the archive.
			if (files.Length == 0 && dirs.Length == 0)
				zip.CreateEntry(entryName + "/");
			foreach (string file in files)
				AddFile(zip, file, entryName + "/" + Path.GetFileName(file));
			foreach (string dir in dirs)
				AddFolder(zip, dir, entryName + "/" + Path.GetFileName(dir));
		}

		private void AddFile(ZipArchive zip, string file, string entryName)
		{
			ZipArchiveEntry entry = zip.CreateEntry(entryName, CompressionLevel.Optimal);
			DateTime time = File.GetLastWriteTime(file);
			// Zip timestamps only hold years 1980 to 2107; outside that range the entry keeps its
			// default time.
			if (time.Year >= 1980 && time.Year <= 2107)
				entry.LastWriteTime = time;
			using (Stream output = entry.Open())
			using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				input.CopyTo(output);
			}
		}

		/// <summary>
		/// 把 ServerDir 下的压缩包 zipName 解到同目录下以包名命名的新文件夹（重名时加 (1)、(2)…）。
		/// mode "1"：types 是禁止的扩展名列表；"2"：types 是允许的扩展名列表；不合要求的文件跳过。
		/// 返回新文件夹的全路径（调用方在空间不足时删除它），压缩包不存在时返回 ""
		/// </summary>
		public string UnZipFile(string zipName, string mode, string types)
		{
			string zipPath = serverDir + zipName.Replace('\\', '/').TrimStart('/');
			if (!File.Exists(zipPath))
				return "";
			string baseName = Path.GetFileNameWithoutExtension(zipPath);
			string target = serverDir + baseName;
			int n = 1;
			// Example: extracting "pics.zip" when "pics" and "pics(1)" exist creates "pics(2)".
			while (Directory.Exists(target) || File.Exists(target))
			{
				target = serverDir + baseName + "(" + n + ")";
				n++;
			}
			Directory.CreateDirectory(target);
			string root = Path.GetFullPath(target).TrimEnd('/') + "/";

			// 没有 UTF-8 标志的文件名按 GB2312 读（中文 Windows 打的包）
			using (FileStream stream = new FileStream(zipPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, false, Encoding.GetEncoding("gb2312")))
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					string name = entry.FullName.Replace('\\', '/');
					string dest = Path.GetFullPath(root + name.TrimStart('/'));
					// Path.GetFullPath collapses "..", so an entry like "../x" resolves outside
					// root and is skipped, as is an entry resolving to root itself.
					if (!(dest + "/").StartsWith(root) || dest + "/" == root)
						continue;
					// Folder entries are created even when empty and are never filtered by
					// extension.
					if (name.EndsWith("/"))
					{
						Directory.CreateDirectory(dest);
						continue;
					}
					if (!Allowed(Path.GetExtension(name), mode, types))
						continue;
					Directory.CreateDirectory(Path.GetDirectoryName(dest));
					using (Stream input = entry.Open())
					using (FileStream output = new FileStream(dest, FileMode.Create))
					{
						input.CopyTo(output);
					}
					// The extracted file gets the timestamp stored in the archive.
					File.SetLastWriteTime(dest, entry.LastWriteTime.DateTime);
				}
			}
			return target;
		}

		// 扩展名是否允许；types 为以 , | ; 或空格分隔的扩展名（可带点）
		private bool Allowed(string extension, string mode, string types)
		{
			// Matching ignores case and a leading dot, so ".JPG" matches a listed "jpg".
			string ext = extension.TrimStart('.').ToLower();
			bool listed = false;
			foreach (string t in (types == null ? "" : types).Split(new char[] { ',', '|', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// An empty extension never matches, so a file without one passes unless mode is
				// "2".
				if (t.Trim().TrimStart('.').ToLower() == ext && ext != "")
				{
					listed = true;
					break;
				}
			}
			if (mode == "2")
				return listed;
			return !listed;
		}
	}
}
