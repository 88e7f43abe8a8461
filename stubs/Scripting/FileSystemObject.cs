// Stand-in for Scripting (Windows Script Runtime scrrun.dll, COM FileSystemObject): CreateFolder, FolderExists, MoveFolder done with System.IO.
// FileSystemObject is a plain class here (callers only create and use it as an object); FileSystemObjectClass derives from it.
using System;
using System.IO;

namespace Scripting
{
	public class FileSystemObject
	{
		// 路径里的 '\' 换成 '/'（Mono 运行在 Linux 上）
		private static string Norm(string path)
		{
			path = path.Replace('\\', '/');
			if (path.Length > 1 && path.EndsWith("/"))
				path = path.TrimEnd('/');
			return path;
		}

		public void CreateFolder(string path)
		{
			Directory.CreateDirectory(Norm(path));
		}

		public bool FolderExists(string path)
		{
			return Directory.Exists(Norm(path));
		}

		public void MoveFolder(string source, string destination)
		{
			Directory.Move(Norm(source), Norm(destination));
		}
	}

	public class FileSystemObjectClass : FileSystemObject
	{
	}
}
