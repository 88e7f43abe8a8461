/*
 * Keeps the AllPath table's folder and file records in step with user actions. Each public method
 * first normalises the folder through Folder, then finds rows by user name, Postion and DirName or
 * FileName, and inserts, updates or deletes them through SQLHelperSQL with positional OleDb
 * parameters. New rows go through Insert, which builds the statement from parallel column and
 * value lists, and the ids that callers get back are read afterwards with LastId. Folder-wide
 * copy, move and delete act on every row whose Postion starts with the folder path, as collected
 * by Children. The pick-code and mail-code methods stamp codes and times on file rows, and the
 * IsExist… checks later test them against count and day limits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
	/// <summary>
	/// 文件操作在 AllPath 表里的记录：新建、上传、复制、移动、提取码、邮件转发、查询。
	/// 磁盘上的文件由调用方处理，这里只改记录。
	/// </summary>
	public class FileOpr
	{
		public FileOpr()
		{
		}

		#region 内部工具

		/// <summary>
		/// The name is only a label: the SQL uses positional ? markers, so values bind in the order
		/// of the parameter array.
		/// </summary>
		private static OleDbParameter P(string name, object value)
		{
			return AllPath.P(name, value);
		}

		private static string Folder(string path)
		{
			return AllPath.Folder(path);
		}

		private static string Ext(string filename)
		{
			// Takes the text after the last dot, without the dot: "a.tar.gz" gives "gz", while
			// "readme" and "x." both give "".
			int i = filename.LastIndexOf(".");
			return i == -1 ? "" : filename.Substring(i + 1);
		}

		/// <summary>
		/// Turns a column value or a caller's string into a DateTime. Null and DBNull give null,
		/// and DateTime values pass through. Anything else is parsed from its text with the current
		/// culture, and text that cannot be parsed gives null, so callers can fall back to
		/// DateTime.Now.
		/// </summary>
		private static DateTime? ToDate(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return null;
			}
			if (value is DateTime)
			{
				return (DateTime)value;
			}
			DateTime d;
			if (DateTime.TryParse(value.ToString(), out d))
			{
				return d;
			}
			return null;
		}

		/// <summary>
		/// cols[i] is paired with vals[i], so both lists need the same length and order. For
		/// example, cols {UserName, Postion} give "insert into AllPath (UserName,Postion) values
		/// (?,?)" with the two values bound in that order.
		/// </summary>
		private static void Insert(List<string> cols, List<object> vals)
		{
			string names = "";
			string marks = "";
			OleDbParameter[] parms = new OleDbParameter[cols.Count];
			for (int i = 0; i < cols.Count; i++)
			{
				names += (i > 0 ? "," : "") + cols[i];
				marks += (i > 0 ? "," : "") + "?";
				parms[i] = P(cols[i], vals[i]);
			}
			SQLHelperSQL.ExecuteSql("insert into AllPath (" + names + ") values (" + marks + ")", parms);
		}

		/// <summary>
		/// 新记录带上所在目录的共享设置（目录已共享时）
		/// </summary>
		private static void AddInherit(List<string> cols, List<object> vals, string username, string folder)
		{
			DataRow parent = AllPath.GetFolderRow(username, folder);
			// With no record for the folder there is nothing to inherit, and the new row keeps
			// only the caller's columns.
			if (parent == null)
			{
				return;
			}
			string share = SQLHelperSQL.Str(parent, "Share");
			// An empty Share or "0" counts as not shared. Then nothing is appended, not even a
			// Root column.
			if (share == "" || share == "0")
			{
				return;
			}
			// These settings are read from the parent row as strings and appended after the
			// caller's columns in this fixed order.
			string[] names = { "Share", "OpenPass", "ShareSee", "ShareAdd", "ShareEdit", "ShareDel", "AddFile", "EditFile", "DelFile" };
			foreach (string name in names)
			{
				cols.Add(name);
				vals.Add(SQLHelperSQL.Str(parent, name));
			}
			cols.Add("Kind");
			// An empty Kind on the parent becomes 0; otherwise the value is converted to an
			// integer.
			vals.Add(SQLHelperSQL.Str(parent, "Kind") == "" ? 0 : Convert.ToInt32(parent["Kind"]));
			cols.Add("Root");
			// Inherited rows get Root "" rather than the "1" that InsertDir writes for folders
			// created without inheritance.
			vals.Add("");
		}

		private static string LastId(string username, string postion, string column, string name)
		{
			// Returns the highest matching id, which is the newest record when a name appears more
			// than once, or "" when nothing matches. column is placed into the SQL text, and
			// callers here pass DirName or FileName.
			object id = SQLHelperSQL.GetSingle("select max(id) from AllPath where UserName=? and Postion=? and " + column + "=?",
				P("UserName", username), P("Postion", postion), P(column, name));
			return id == null || id == DBNull.Value ? "" : id.ToString();
		}

		/// <summary>
		/// 新建文件夹记录（已有记录时不重复），返回记录 id
		/// </summary>
		internal static string InsertDir(string username, string postion, string dirname, string note, bool inherit)
		{
			// Normalise once so the existence check, the insert and LastId all compare the same
			// Postion text.
			postion = Folder(postion);
			// If a folder record already exists nothing is written and its id is returned; note
			// and inherit are then ignored.
			if (!Exists(username, postion, "DirName", dirname))
			{
				List<string> cols = new List<string>();
				List<object> vals = new List<object>();
				cols.Add("UserName"); vals.Add(username);
				cols.Add("Postion"); vals.Add(postion);
				cols.Add("DirName"); vals.Add(dirname);
				cols.Add("LastTime"); vals.Add(DateTime.Now);
				cols.Add("DownCount"); vals.Add(0);
				if (note != null && note != "")
				{
					cols.Add("Note"); vals.Add(note);
				}
				if (inherit)
				{
					AddInherit(cols, vals, username, postion);
				}
				else
				{
					// 新建的文件夹记录带 Root='1'（ftpupload 也这样写）：share.aspx 只给没有记录的目录补 Root='1'，allfolder、homeapply 按它列出共享目录
					cols.Add("Root"); vals.Add("1");
				}
				Insert(cols, vals);
			}
			// The id is read back after the insert, because Insert returns nothing.
			return LastId(username, postion, "DirName", dirname);
		}

		/// <summary>
		/// 文件记录：没有就新建，已有（覆盖上传）就更新大小和时间，返回记录 id
		/// </summary>
		internal static string SaveFileRow(string username, string postion, string filename, long filesize, string uploadperson, string note, bool inherit)
		{
			postion = Folder(postion);
			if (uploadperson == null)
			{
				uploadperson = "";
			}
			// An existing record means an overwrite upload. If several rows share the name, only
			// the one with the highest id is updated.
			string id = LastId(username, postion, "FileName", filename);
			if (id != "")
			{
				string sql = "update AllPath set FileSize=?,FileExt=?,LastTime=?,uploadperson=?";
				List<OleDbParameter> parms = new List<OleDbParameter>();
				parms.Add(P("FileSize", filesize));
				parms.Add(P("FileExt", Ext(filename)));
				parms.Add(P("LastTime", DateTime.Now));
				parms.Add(P("uploadperson", uploadperson));
				// Note is replaced only when a non-empty note is given; an empty note keeps the
				// stored one.
				if (note != null && note != "")
				{
					sql += ",Note=?";
					parms.Add(P("Note", note));
				}
				// The id parameter goes last to match the trailing "where id=?" marker.
				parms.Add(P("id", Convert.ToInt64(id)));
				SQLHelperSQL.ExecuteSql(sql + " where id=?", parms.ToArray());
				return id;
			}
			List<string> cols = new List<string>();
			List<object> vals = new List<object>();
			cols.Add("UserName"); vals.Add(username);
			cols.Add("Postion"); vals.Add(postion);
			cols.Add("FileName"); vals.Add(filename);
			cols.Add("FileSize"); vals.Add(filesize);
			cols.Add("FileExt"); vals.Add(Ext(filename));
			cols.Add("LastTime"); vals.Add(DateTime.Now);
			cols.Add("DownCount"); vals.Add(0);
			cols.Add("uploadperson"); vals.Add(uploadperson);
			if (note != null && note != "")
			{
				cols.Add("Note"); vals.Add(note);
			}
			// Unlike InsertDir, a file saved without inheritance gets no Root column at all.
			if (inherit)
			{
				AddInherit(cols, vals, username, postion);
			}
			Insert(cols, vals);
			return LastId(username, postion, "FileName", filename);
		}

		private static bool Exists(string username, string postion, string column, string name)
		{
			// Postion goes through Folder here, so callers of IsExist and IsExist1 need not
			// normalise it. The result is true when a row with that name exists in the folder.
			return SQLHelperSQL.Exists("select count(id) from AllPath where UserName=? and Postion=? and " + column + "=?",
				P("UserName", username), P("Postion", Folder(postion)), P(column, name));
		}

		/// <summary>
		/// 复制一条记录到 username 的目录 postion 下（不带共享设置、提取码等）
		/// </summary>
		private static void CopyRow(DataRow row, string username, string postion)
		{
			// Copies only the listed columns that exist in the source table and are not null. The
			// source LastTime is kept and DownCount restarts at 0; share flags, codes and the id
			// are not written.
			List<string> cols = new List<string>();
			List<object> vals = new List<object>();
			cols.Add("UserName"); vals.Add(username);
			cols.Add("Postion"); vals.Add(postion);
			string[] names = { "DirName", "FileName", "FileSize", "FileExt", "LastTime", "Note" };
			foreach (string name in names)
			{
				if (row.Table.Columns.Contains(name) && !row.IsNull(name))
				{
					cols.Add(name);
					vals.Add(row[name]);
				}
			}
			cols.Add("DownCount"); vals.Add(0);
			Insert(cols, vals);
		}

		/// <summary>
		/// 目录 oldFolder（如 "/a/b/"）下所有层级的记录
		/// </summary>
		private static DataRow[] Children(string username, string oldFolder)
		{
			// The LIKE on oldFolder + "%" narrows the rows, returned in id order. The loop then
			// keeps only rows whose Postion begins with oldFolder under an ordinal, case-sensitive
			// test, so a looser LIKE match is not treated as a child. The folder's own row sits in
			// the parent Postion and is not included.
			DataSet ds = SQLHelperSQL.Query("select * from AllPath where UserName=? and Postion like ? order by id",
				P("UserName", username), P("Postion", oldFolder + "%"));
			List<DataRow> rows = new List<DataRow>();
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				if (SQLHelperSQL.Str(row, "Postion").StartsWith(oldFolder, StringComparison.Ordinal))
				{
					rows.Add(row);
				}
			}
			return rows.ToArray();
		}

		/// <summary>
		/// 把目录 oldFolder 下所有层级的记录移到 user2 的目录 newFolder 下
		/// </summary>
		internal static void MoveChildren(string user1, string oldFolder, string user2, string newFolder)
		{
			foreach (DataRow row in Children(user1, oldFolder))
			{
				// Swaps the old prefix for the new one: with oldFolder "/a/b/" and newFolder
				// "/x/b/", Postion "/a/b/c/" becomes "/x/b/c/".
				string postion = newFolder + SQLHelperSQL.Str(row, "Postion").Substring(oldFolder.Length);
				SQLHelperSQL.ExecuteSql("update AllPath set UserName=?,Postion=? where id=?",
					P("UserName", user2), P("Postion", postion), P("id", Convert.ToInt64(row["id"])));
			}
		}

		/// <summary>
		/// 删除目录 folder 下所有层级的记录
		/// </summary>
		internal static void DeleteChildren(string username, string folder)
		{
			foreach (DataRow row in Children(username, folder))
			{
				// Deletes one row at a time by id from the list collected first, covering every
				// level under the folder but not the folder's own record.
				SQLHelperSQL.ExecuteSql("delete from AllPath where id=?", P("id", Convert.ToInt64(row["id"])));
			}
		}

		#endregion

		#region 新建文件夹、文件

		public void AddDir(string username, string path1, string dirname)
		{
			InsertDir(username, path1, dirname, "", false);
		}

		public void AddDir(string username, string path1, string dirname, string note)
		{
			InsertDir(username, path1, dirname, note, false);
		}

		/// <summary>
		/// 新建文件夹记录，返回记录 id（isrefre 未用）
		/// </summary>
		public string AddDir(string username, string postion, string dirname, string note, bool isrefre)
		{
			return InsertDir(username, postion, dirname, note, false);
		}

		/// <summary>
		/// 上传后记录文件，带上所在目录的共享设置（目录已共享时）。uploadperson：在别人的共享目录上传时的上传人
		/// </summary>
		public void AddFile(string username, string path1, string filename, long filesize, string uploadperson)
		{
			// inherit is true, so the file takes the folder's share settings when that folder is
			// shared.
			SaveFileRow(username, path1, filename, filesize, uploadperson, "", true);
		}

		/// <summary>
		/// 上传后记录文件，返回记录 id（isrefre 未用）
		/// </summary>
		public string AddFile(string username, string postion, string filename, long filesize, string uploadperson, string note, bool isrefre)
		{
			// This overload never inherits share settings, unlike the five-argument AddFile.
			return SaveFileRow(username, postion, filename, filesize, uploadperson, note, false);
		}

		/// <summary>
		/// 访客在共享目录上传：与 AddFile 相同，记录带上所在目录的共享设置
		/// </summary>
		public void AddFileShare(string username, string path1, string filename, long filesize, string uploadperson)
		{
			AddFile(username, path1, filename, filesize, uploadperson);
		}

		/// <summary>
		/// 另存为：记录新文件（file 以 "/" 开头时调用方把文件存在用户根目录）
		/// </summary>
		public void SaveAsFile(string username, string file, string path1, string newname)
		{
			// A file value starting with "/" puts the record in the root folder "/"; anything else
			// uses path1's folder.
			string postion = (file != null && file.StartsWith("/")) ? "/" : Folder(path1);
			string disk = Other.GetPath(username + postion + newname);
			// The size is read from disk; if no file is there yet, the record is saved with size
			// 0.
			long size = File.Exists(disk) ? new FileInfo(disk).Length : 0;
			SaveFileRow(username, postion, newname, size, "", "", false);
		}

		/// <summary>
		/// 把磁盘上 path 目录下（所有层级）还没有记录的文件夹和文件记入 AllPath
		/// </summary>
		public void readpath(string username, string path)
		{
			string folder = Folder(path);
			string disk = Other.GetPath(username + folder);
			// A folder missing on disk means there is nothing to scan.
			if (!Directory.Exists(disk))
			{
				return;
			}
			DirectoryInfo thisdir = new DirectoryInfo(disk);
			foreach (DirectoryInfo dir in thisdir.GetDirectories())
			{
				// New folder rows get the disk's last write time and no share settings or Root.
				// Folders that already have records are left unchanged.
				if (!IsExist(username, folder, dir.Name))
				{
					List<string> cols = new List<string>();
					List<object> vals = new List<object>();
					cols.Add("UserName"); vals.Add(username);
					cols.Add("Postion"); vals.Add(folder);
					cols.Add("DirName"); vals.Add(dir.Name);
					cols.Add("LastTime"); vals.Add(dir.LastWriteTime);
					cols.Add("DownCount"); vals.Add(0);
					Insert(cols, vals);
				}
				// Recurses into every sub-folder, recorded before or not, so deeper files are
				// found too. For example, folder "/a/" with sub-folder "b" recurses into "/a/b/".
				readpath(username, folder + dir.Name + "/");
			}
			foreach (FileInfo fl in thisdir.GetFiles())
			{
				// Skips files of 2069064448 bytes or more, and files that already have a record.
				if (fl.Length >= 2069064448 || IsExist1(username, folder, fl.Name))
				{
					continue;
				}
				List<string> cols = new List<string>();
				List<object> vals = new List<object>();
				cols.Add("UserName"); vals.Add(username);
				cols.Add("Postion"); vals.Add(folder);
				cols.Add("FileName"); vals.Add(fl.Name);
				cols.Add("FileSize"); vals.Add(fl.Length);
				// FileInfo.Extension includes the dot, so it is dropped: ".txt" becomes "txt", and
				// no extension gives "".
				cols.Add("FileExt"); vals.Add(fl.Extension.Length > 0 ? fl.Extension.Substring(1) : "");
				cols.Add("LastTime"); vals.Add(fl.LastWriteTime);
				cols.Add("DownCount"); vals.Add(0);
				Insert(cols, vals);
			}
		}

		#endregion

		#region 复制、移动

		/// <summary>
		/// 复制文件夹的记录（含所有子记录）：Fuser1 的 oldpath 下的 oldname 复制到 Fuser2 的 path1 下
		/// </summary>
		public void DupDir(string Fuser1, string path1, string oldpath, string oldname, string Fuser2)
		{
			string np = Folder(path1);
			string op = Folder(oldpath);
			// Copying onto the same user and the same folder does nothing.
			if (Fuser1 == Fuser2 && np == op)
			{
				return;
			}
			string oldFolder = op + oldname + "/";
			string newFolder = np + oldname + "/";
			DataRow top = AllPath.GetItemRow(Fuser1, op, oldname, "1");
			// Children are read before anything is inserted. When the target lies inside the
			// source ("/a/" item "b" copied into "/a/b/", giving "/a/b/b/"), the new rows are
			// therefore not picked up and copied again.
			DataRow[] children = Children(Fuser1, oldFolder);
			// The top folder row is copied only if the source has one and the target has no folder
			// of that name. The children are copied even when that top row is missing.
			if (top != null && !IsExist(Fuser2, np, oldname))
			{
				CopyRow(top, Fuser2, np);
			}
			foreach (DataRow row in children)
			{
				// Maps the child's Postion under the new folder, e.g. "/a/b/c/" becomes "/x/b/c/"
				// when copying "/a/b/" to "/x/b/".
				string postion = newFolder + SQLHelperSQL.Str(row, "Postion").Substring(oldFolder.Length);
				// Folder rows are checked by DirName and file rows by FileName, so an item of the
				// same name already at the target is kept, not duplicated.
				bool exist = SQLHelperSQL.Str(row, "DirName") != ""
					? IsExist(Fuser2, postion, SQLHelperSQL.Str(row, "DirName"))
					: (SQLHelperSQL.Str(row, "FileName") != "" && IsExist1(Fuser2, postion, SQLHelperSQL.Str(row, "FileName")));
				if (!exist)
				{
					CopyRow(row, Fuser2, postion);
				}
			}
		}

		/// <summary>
		/// 复制文件的记录：Fuser1 的 oldpath 下的 name 复制到 Fuser2 的 path1 下
		/// </summary>
		public void DupFile(string Fuser1, string oldpath, string name, string path1, string Fuser2)
		{
			string op = Folder(oldpath);
			string np = Folder(path1);
			if (Fuser1 == Fuser2 && np == op)
			{
				return;
			}
			// Type "2" looks up a file row. Nothing happens if the source has no record or the
			// target already has a file of that name.
			DataRow row = AllPath.GetItemRow(Fuser1, op, name, "2");
			if (row != null && !IsExist1(Fuser2, np, name))
			{
				CopyRow(row, Fuser2, np);
			}
		}

		/// <summary>
		/// 移动文件夹的记录（含所有子记录）：Fuser1 的 oldpath 下的 oldname 移到 Fuser2 的 path1 下。
		/// 调用方先在磁盘上移动（目标已有同名文件夹时不移动），文件夹还在原处时记录也不动
		/// </summary>
		public void MoveDir(string Fuser1, string path1, string oldpath, string oldname, string Fuser2)
		{
			string np = Folder(path1);
			string op = Folder(oldpath);
			if (Fuser1 == Fuser2 && np == op)
			{
				return;
			}
			// The folder still being at its old place on disk means the disk move did not happen,
			// so the records stay.
			if (Directory.Exists(Other.GetPath(Fuser1 + op + oldname)))
			{
				return;
			}
			// Deletes the target's same-name folder record before moving the source row, so only
			// one remains; deleting after the update would remove the moved row too. Only that top
			// row is deleted, not rows under it.
			SQLHelperSQL.ExecuteSql("delete from AllPath where UserName=? and Postion=? and DirName=?",
				P("UserName", Fuser2), P("Postion", np), P("DirName", oldname));
			SQLHelperSQL.ExecuteSql("update AllPath set UserName=?,Postion=? where UserName=? and Postion=? and DirName=?",
				P("UserName", Fuser2), P("Postion", np), P("UserName1", Fuser1), P("Postion1", op), P("DirName", oldname));
			// Finally, every row under the old folder gets the new user and path.
			MoveChildren(Fuser1, op + oldname + "/", Fuser2, np + oldname + "/");
		}

		/// <summary>
		/// 移动文件的记录：Fuser1 的 oldpath 下的 name 移到 Fuser2 的 path1 下（start 未用）。
		/// 调用方随后在磁盘上移动，目标已有同名文件时不移动，记录也不动
		/// </summary>
		public void MoveFile(string Fuser1, string path1, string oldpath, int start, string name, string Fuser2)
		{
			string np = Folder(path1);
			string op = Folder(oldpath);
			if (Fuser1 == Fuser2 && np == op)
			{
				return;
			}
			// This runs before the disk move: a file already at the target on disk means there
			// will be no move, so the records stay.
			if (File.Exists(Other.GetPath(Fuser2 + np + name)))
			{
				return;
			}
			// Without a source record nothing changes, so the target's record is not deleted
			// either.
			if (AllPath.GetItemRow(Fuser1, op, name, "2") == null)
			{
				return;
			}
			// Same order as in MoveDir: clear the target's same-name row, then move the source row
			// onto it.
			SQLHelperSQL.ExecuteSql("delete from AllPath where UserName=? and Postion=? and FileName=?",
				P("UserName", Fuser2), P("Postion", np), P("FileName", name));
			SQLHelperSQL.ExecuteSql("update AllPath set UserName=?,Postion=? where UserName=? and Postion=? and FileName=?",
				P("UserName", Fuser2), P("Postion", np), P("UserName1", Fuser1), P("Postion1", op), P("FileName", name));
		}

		#endregion

		#region 是否存在

		/// <summary>
		/// 目录 Path 下是否有文件夹 Name 的记录
		/// </summary>
		public bool IsExist(string username, string Path, string Name)
		{
			return Exists(username, Path, "DirName", Name);
		}

		/// <summary>
		/// 目录 Path 下是否有文件 Name 的记录
		/// </summary>
		public bool IsExist1(string username, string Path, string Name)
		{
			return Exists(username, Path, "FileName", Name);
		}

		/// <summary>
		/// 文件夹（完整路径，如 "/a/b/" 或 "/a/b"，"/" 为根目录）是否有记录
		/// </summary>
		public bool IsExistDir1(string username, string path)
		{
			return AllPath.GetFolderRow(username, path) != null;
		}

		#endregion

		#region 提取码、邮件转发

		/// <summary>
		/// 设置文件的提取码（没有记录时新建）
		/// </summary>
		public void AddPickCodeFile(string username, string path, string filename, long filesize, string extension, string lasttime, string pickcode)
		{
			string postion = Folder(path);
			DataRow row = AllPath.GetItemRow(username, postion, filename, "2");
			// An existing file record gets the new code, PickTime set to now and pickcount reset
			// to 0. filesize, extension and lasttime are used only for a new record.
			if (row != null)
			{
				SQLHelperSQL.ExecuteSql("update AllPath set PickCode=?,PickTime=?,pickcount=0 where id=?",
					P("PickCode", pickcode), P("PickTime", DateTime.Now), P("id", Convert.ToInt64(row["id"])));
				return;
			}
			DateTime? time = ToDate(lasttime);
			List<string> cols = new List<string>();
			List<object> vals = new List<object>();
			cols.Add("UserName"); vals.Add(username);
			cols.Add("Postion"); vals.Add(postion);
			cols.Add("FileName"); vals.Add(filename);
			cols.Add("FileSize"); vals.Add(filesize);
			cols.Add("FileExt"); vals.Add(extension);
			// A lasttime that is missing or cannot be parsed falls back to now.
			cols.Add("LastTime"); vals.Add(time == null ? DateTime.Now : time.Value);
			cols.Add("DownCount"); vals.Add(0);
			cols.Add("PickCode"); vals.Add(pickcode);
			cols.Add("PickTime"); vals.Add(DateTime.Now);
			cols.Add("pickcount"); vals.Add(0);
			Insert(cols, vals);
		}

		/// <summary>
		/// 设置文件的邮件下载码（没有记录时新建），sendtime 发送时间
		/// </summary>
		public void AddMailCodeFile(string username, string path, string filename, long filesize, string extension, string sendtime, string mailcode)
		{
			string postion = Folder(path);
			// sendtime, or now when it is missing or cannot be parsed, becomes MailTime on both
			// update and insert, and also LastTime of a new record.
			DateTime? time = ToDate(sendtime);
			DateTime mailtime = time == null ? DateTime.Now : time.Value;
			DataRow row = AllPath.GetItemRow(username, postion, filename, "2");
			if (row != null)
			{
				// MailCodecount is reset to 0, so the download count limit starts again.
				SQLHelperSQL.ExecuteSql("update AllPath set MailCode=?,MailTime=?,MailCodecount=0 where id=?",
					P("MailCode", mailcode), P("MailTime", mailtime), P("id", Convert.ToInt64(row["id"])));
				return;
			}
			List<string> cols = new List<string>();
			List<object> vals = new List<object>();
			cols.Add("UserName"); vals.Add(username);
			cols.Add("Postion"); vals.Add(postion);
			cols.Add("FileName"); vals.Add(filename);
			cols.Add("FileSize"); vals.Add(filesize);
			cols.Add("FileExt"); vals.Add(extension);
			cols.Add("LastTime"); vals.Add(mailtime);
			cols.Add("DownCount"); vals.Add(0);
			cols.Add("MailCode"); vals.Add(mailcode);
			cols.Add("MailTime"); vals.Add(mailtime);
			cols.Add("MailCodecount"); vals.Add(0);
			Insert(cols, vals);
		}

		/// <summary>
		/// 下载码 code 是否对应文件 downpath（用户名+目录+文件名）
		/// </summary>
		public bool IsExistMailPick(string code, string downpath)
		{
			// MailCode<>'' keeps rows with an empty code out, so an empty code never matches. The
			// stored user name, Postion and FileName are joined and compared with downpath
			// ignoring case; e.g. "bob", "/docs/", "a.txt" match "BOB/docs/A.TXT".
			DataSet ds = SQLHelperSQL.Query("select UserName,Postion,FileName from AllPath where MailCode=? and MailCode<>''", P("MailCode", code));
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				if (string.Equals(SQLHelperSQL.Str(row, "UserName") + SQLHelperSQL.Str(row, "Postion") + SQLHelperSQL.Str(row, "FileName"), downpath, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 下载码的下载次数是否还没到 maildowncount
		/// </summary>
		public bool IsExistMailPickCount(string code, string maildowncount)
		{
			// True when some row with this code has a null count or a count below the limit. A
			// non-numeric maildowncount makes Convert.ToInt32 throw a FormatException.
			return SQLHelperSQL.Exists("select count(id) from AllPath where MailCode=? and MailCode<>'' and (MailCodecount is null or MailCodecount<?)",
				P("MailCode", code), P("MailCodecount", Convert.ToInt32(maildowncount)));
		}

		/// <summary>
		/// 下载码是否还在 maildowntime 天的有效期内
		/// </summary>
		public bool IsExistMailPickPass(string code, string maildowntime)
		{
			return InTime("MailCode", "MailTime", code, maildowntime);
		}

		/// <summary>
		/// 提取码的提取次数是否还没到 pickcount
		/// </summary>
		public bool IsExistPickCount(string code, string pickcount)
		{
			// Same rule as IsExistMailPickCount, applied to PickCode and pickcount.
			return SQLHelperSQL.Exists("select count(id) from AllPath where PickCode=? and PickCode<>'' and (pickcount is null or pickcount<?)",
				P("PickCode", code), P("pickcount", Convert.ToInt32(pickcount)));
		}

		/// <summary>
		/// 提取码是否还在 pickday 天的有效期内
		/// </summary>
		public bool IsExistPickPass(string code, string pickday)
		{
			return InTime("PickCode", "PickTime", code, pickday);
		}

		private static bool InTime(string codeColumn, string timeColumn, string code, string days)
		{
			// True as soon as one row with the code is inside its window. A null or unreadable
			// time counts as valid; otherwise the time plus days must be at or after now. days is
			// parsed as a double, so "3" allows 72 hours and "0.5" allows 12, and non-numeric text
			// throws.
			DataSet ds = SQLHelperSQL.Query("select " + timeColumn + " from AllPath where " + codeColumn + "=? and " + codeColumn + "<>''", P(codeColumn, code));
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				DateTime? time = ToDate(row[0]);
				if (time == null || time.Value.AddDays(Convert.ToDouble(days)) >= DateTime.Now)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region 查询

		/// <summary>
		/// 执行调用方给出的查询语句
		/// </summary>
		public DataSet SearchFiles(string sql)
		{
			// Runs the SQL text exactly as given, with no parameters.
			return SQLHelperSQL.Query(sql);
		}

		/// <summary>
		/// 用户目录 path 下的文件夹（type "1"）或文件（type "2"），不含回收站里的
		/// </summary>
		public DataSet GetUserAllFiles(string user, string path, string type, string user2)
		{
			// Leaves out rows flagged isdel='1' or userdel='1'; a null flag counts as not deleted.
			string sql = "select * from AllPath where UserName=? and Postion=? and (isdel is null or isdel<>'1') and (userdel is null or userdel<>'1')";
			// Only "1" selects folders; any other type lists files.
			if (type == "1")
			{
				sql += " and DirName<>'' order by DirName";
			}
			else
			{
				sql += " and FileName<>'' order by FileName";
			}
			return SQLHelperSQL.Query(sql, P("UserName", user), P("Postion", Folder(path)));
		}

		/// <summary>
		/// 用户目录 path 下对所有人共享（Share='2'）的文件夹（type "1"）或文件（type "2"）
		/// </summary>
		public DataSet GetUserAllFilesShare(string username, string path, string type)
		{
			string sql = "select * from AllPath where UserName=? and Postion=? and Share='2' and (isdel is null or isdel<>'1') and (userdel is null or userdel<>'1')";
			if (type == "1")
			{
				// Sorted by usertop and then usergood, highest first, then by name.
				sql += " and DirName<>'' order by usertop desc,usergood desc,DirName";
			}
			else
			{
				sql += " and FileName<>'' order by usertop desc,usergood desc,FileName";
			}
			return SQLHelperSQL.Query(sql, P("UserName", username), P("Postion", Folder(path)));
		}

		/// <summary>
		/// 执行调用方给出的 SQL，返回影响的行数
		/// </summary>
		public int ExeSql(string sql)
		{
			// Runs the text as given and returns SQLHelperSQL's count of affected rows.
			return SQLHelperSQL.ExecuteSql(sql);
		}

		#endregion
	}
}
