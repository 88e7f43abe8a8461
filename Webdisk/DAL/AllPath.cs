/*
 * Reads and maintains the AllPath index, where each user's folders and files are rows keyed by
 * owner, parent folder (Postion) and name. Every path first goes through Folder, which reduces it
 * to the "/a/b/" form; GetFolderRow or GetItemRow then locate rows with that key. Right decides
 * access from only the addressed folder's row, combining its Share mode with a flag column, a
 * Friend lookup or a comma-separated name list. The delete methods remove the disk object first,
 * then the child records through FileOpr, then the row itself.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Web;
using Webdisk.DBUtility;

namespace Webdisk.DAL
{
	/// <summary>
	/// AllPath 表：文件和文件夹的索引（共享设置、权限、备注、提取码）。
	/// 一行一个文件或文件夹：UserName 所有者，Postion 所在目录（"/" 或 "/a/b/"），
	/// 文件夹行 DirName 有值、FileName 为空；文件行 FileName 有值、DirName 为空；
	/// 用户根目录 "/" 本身是 Postion='/'、DirName 和 FileName 都为空的一行（共享根目录时建立）。
	/// </summary>
	public class AllPath
	{
		public AllPath()
		{
		}

		#region 内部工具

		/// <summary>
		/// Null is sent as DBNull.Value because an OleDbParameter whose Value is null does not bind
		/// as SQL NULL; the "@" name is only a label, since placeholders bind by position.
		/// </summary>
		internal static OleDbParameter P(string name, object value)
		{
			return new OleDbParameter("@" + name, value == null ? (object)DBNull.Value : value);
		}

		/// <summary>
		/// 目录统一成 "/a/b/" 的形式；"owner/a/" 形式去掉前面的用户名
		/// </summary>
		internal static string Folder(string path)
		{
			// Null is treated as empty, and an empty path ends up as "/".
			if (path == null)
			{
				path = "";
			}
			path = path.Replace("\\", "/");
			// Any text before the first slash is dropped. For example, "owner/a/b" becomes "/a/b"
			// and then "/a/b/", while a string with no slash at all becomes "/".
			if (!path.StartsWith("/"))
			{
				int i = path.IndexOf("/");
				path = i == -1 ? "/" : path.Substring(i);
			}
			if (!path.EndsWith("/"))
			{
				path += "/";
			}
			// The loop is needed because Replace works on non-overlapping pairs: "///" becomes
			// "//" on the first pass and "/" on the second.
			while (path.IndexOf("//") != -1)
			{
				path = path.Replace("//", "/");
			}
			return path;
		}

		/// <summary>
		/// 取某个文件夹（完整路径，如 "/a/b/"，"/" 为根目录）的记录，没有返回 null
		/// </summary>
		internal static DataRow GetFolderRow(string username, string path)
		{
			// Without an owner there is nothing to match, so the method returns null without a
			// query.
			if (username == null || username == "")
			{
				return null;
			}
			path = Folder(path);
			DataSet ds;
			if (path == "/")
			{
				// The root is the row with Postion "/" and both names null or empty. Ordering by
				// id makes the earliest row win if there are duplicates.
				ds = SQLHelperSQL.Query("select * from AllPath where UserName=? and Postion='/' and (DirName is null or DirName='') and (FileName is null or FileName='') order by id",
					P("UserName", username));
			}
			else
			{
				// For example, with "/a/b/", dir is "/a/b", parent is "/a/" and name is "b"; with
				// "/a/", parent is "/" and name is "a".
				string dir = path.Substring(0, path.Length - 1);
				string parent = dir.Substring(0, dir.LastIndexOf("/") + 1);
				string name = dir.Substring(dir.LastIndexOf("/") + 1);
				ds = SQLHelperSQL.Query("select * from AllPath where UserName=? and Postion=? and DirName=? order by id",
					P("UserName", username), P("Postion", parent), P("DirName", name));
			}
			return SQLHelperSQL.FirstRow(ds);
		}

		/// <summary>
		/// 取目录 path1 下名为 name 的文件夹（type "1"）或文件（type "2"）的记录，没有返回 null
		/// </summary>
		internal static DataRow GetItemRow(string username, string path1, string name, string type)
		{
			DataSet ds;
			// Only "1" searches DirName; any other type value, not just "2", searches FileName.
			if (type == "1")
			{
				ds = SQLHelperSQL.Query("select * from AllPath where UserName=? and Postion=? and DirName=? order by id",
					P("UserName", username), P("Postion", Folder(path1)), P("DirName", name));
			}
			else
			{
				ds = SQLHelperSQL.Query("select * from AllPath where UserName=? and Postion=? and FileName=? order by id",
					P("UserName", username), P("Postion", Folder(path1)), P("FileName", name));
			}
			return SQLHelperSQL.FirstRow(ds);
		}

		/// <summary>
		/// Only the seven share and permission columns are copied; Note, PickCode and the Share
		/// name lists stay in the row.
		/// </summary>
		internal static Webdisk.Model.Allpath ToModel(DataRow row)
		{
			if (row == null)
			{
				return null;
			}
			Webdisk.Model.Allpath model = new Webdisk.Model.Allpath();
			model.Share = SQLHelperSQL.Str(row, "Share");
			model.OpenPass = SQLHelperSQL.Str(row, "OpenPass");
			model.Kind = SQLHelperSQL.Str(row, "Kind");
			model.UploadCode = SQLHelperSQL.Str(row, "UploadCode");
			model.AddFile = SQLHelperSQL.Str(row, "AddFile");
			model.EditFile = SQLHelperSQL.Str(row, "EditFile");
			model.DelFile = SQLHelperSQL.Str(row, "DelFile");
			return model;
		}

		/// <summary>
		/// 用户名是否在 "a,b,c," 形式的名单里
		/// </summary>
		private static bool InList(string list, string user)
		{
			// A null list, or a null or empty user, never matches.
			if (list == null || user == null || user == "")
			{
				return false;
			}
			// The leading comma lets the first entry match and stops partial names from matching.
			// For example, with the list "ann,bob," and the user "bob", ",ann,bob," contains
			// ",bob,", while "ob" finds nothing. An entry without a trailing comma can never
			// match.
			return ("," + list).IndexOf("," + user + ",", StringComparison.OrdinalIgnoreCase) != -1;
		}

		/// <summary>
		/// my 是否是 owner 的好友
		/// </summary>
		private static bool IsFriend(string my, string owner)
		{
			// An anonymous user (empty name) is never anyone's friend.
			if (my == null || my == "")
			{
				return false;
			}
			// Only the direction "owner lists my as a friend" is checked; the reverse row does not
			// count.
			return SQLHelperSQL.Exists("select count(id) from Friend where UserName=? and FriendName=?", P("UserName", owner), P("FriendName", my));
		}

		/// <summary>
		/// 按共享方式判断权限。flag 列：AddFile/EditFile/DelFile（好友、所有人共享时的开放权限）；
		/// list 列：ShareAdd/ShareEdit/ShareDel/ShareSee（指定用户共享时的名单）；flag 为空表示只判断能否查看
		/// </summary>
		private static bool Right(string my, string path, string owner, string flag, string list)
		{
			// Only the exact folder's row is consulted, with no fallback to parent folders, and a
			// folder without a row grants nothing.
			DataRow row = GetFolderRow(owner, path);
			if (row == null)
			{
				return false;
			}
			string share = SQLHelperSQL.Str(row, "Share");
			switch (share)
			{
				// Share "1" (friends): the flag column must be "1" unless flag is empty, and my
				// must be in the owner's Friend rows.
				case "1":
					return (flag == "" || SQLHelperSQL.Str(row, flag) == "1") && IsFriend(my, owner);
				// Share "2" grants access to anyone, including an empty my, subject only to the
				// flag column.
				case "2":
					return flag == "" || SQLHelperSQL.Str(row, flag) == "1";
				// Share "3" ignores the flag columns and checks my against the named list column.
				case "3":
					return InList(SQLHelperSQL.Str(row, list), my);
				// Any other Share value, including "", denies access.
				default:
					return false;
			}
		}

		#endregion

		#region 权限

		/// <summary>
		/// 目录是否对所有人共享（Share='2'）。path 目录，owner 所有者
		/// </summary>
		public bool GetIsReadAll(string path, string owner)
		{
			DataRow row = GetFolderRow(owner, path);
			return row != null && SQLHelperSQL.Str(row, "Share") == "2";
		}

		/// <summary>
		/// my 能否查看 owner 的目录 path
		/// </summary>
		public bool GetRead(string my, string path, string owner)
		{
			// An empty flag skips the flag-column check, so in modes 1 and 2 viewing needs only
			// the Share setting, and mode 3 checks ShareSee.
			return Right(my, path, owner, "", "ShareSee");
		}

		/// <summary>
		/// my 能否在 owner 的目录 path 里添加（新建、上传、粘贴）
		/// </summary>
		public bool GetAdd(string my, string path, string owner)
		{
			// Adding needs AddFile "1" in modes 1 and 2, or the user's name in ShareAdd in mode 3;
			// GetEdit and GetDel follow the same pattern with their own columns.
			return Right(my, path, owner, "AddFile", "ShareAdd");
		}

		/// <summary>
		/// my 能否修改 owner 的目录 path 里的内容
		/// </summary>
		public bool GetEdit(string my, string path, string owner)
		{
			return Right(my, path, owner, "EditFile", "ShareEdit");
		}

		/// <summary>
		/// my 能否删除 owner 的目录 path 里的内容
		/// </summary>
		public bool GetDel(string my, string path, string owner)
		{
			return Right(my, path, owner, "DelFile", "ShareDel");
		}

		#endregion

		#region 共享信息、备注

		/// <summary>
		/// 取文件夹（DirName）或文件（fn）的共享设置；两者都为空时取根目录。没有记录返回 null
		/// </summary>
		public Webdisk.Model.Allpath GetDirShareInfo(string username, string path1, string DirName, string fn)
		{
			// DirName takes priority over fn, so when both are given the folder row is returned.
			if (DirName != null && DirName != "")
			{
				return ToModel(GetItemRow(username, path1, DirName, "1"));
			}
			if (fn != null && fn != "")
			{
				return ToModel(GetItemRow(username, path1, fn, "2"));
			}
			// With both names empty, path1 is ignored and the owner's root row is used.
			return ToModel(GetFolderRow(username, "/"));
		}

		/// <summary>
		/// 取目录 path1（完整路径，如 "/a/b/"）的共享设置和访问密码。没有记录返回 null
		/// </summary>
		public Webdisk.Model.Allpath GetPathSharePass(string username, string path1)
		{
			return ToModel(GetFolderRow(username, path1));
		}

		/// <summary>
		/// 文件夹（type "1"）或文件（type "2"）是否有索引记录（有记录才能写备注）
		/// </summary>
		public bool GetFileShareInfo(string username, string path1, string name, string type)
		{
			return GetItemRow(username, path1, name, type) != null;
		}

		/// <summary>
		/// 备注原文，没有返回 ""
		/// </summary>
		public string GetNote(string username, string path1, string name, string type)
		{
			// The row may be null when nothing matches; GetNote passes it to Str as it is.
			return SQLHelperSQL.Str(GetItemRow(username, path1, name, type), "Note");
		}

		/// <summary>
		/// 列表里名称后面显示的备注（HTML），没有备注返回 ""
		/// </summary>
		public string GetFileNoteInfo(string username, string path1, string name, string type)
		{
			string note = GetNote(username, path1, name, type);
			// A note that is only whitespace counts as no note.
			if (note.Trim() == "")
			{
				return "";
			}
			// The note is HTML-encoded, so markup in a note shows as text inside the grey font
			// tag.
			return "<br><font color=#808080>" + HttpUtility.HtmlEncode(note) + "</font>";
		}

		#endregion

		#region 查询

		/// <summary>
		/// 执行调用方给出的查询语句
		/// </summary>
		public DataSet GetHomeApply(string sql)
		{
			// The text runs exactly as given, with no parameters.
			return SQLHelperSQL.Query(sql);
		}

		/// <summary>
		/// 提取码对应的所有记录
		/// </summary>
		public DataSet GetPickFile(string code)
		{
			// The PickCode<>'' condition stops an empty code, including a null code sent as "",
			// from matching rows that have no code.
			return SQLHelperSQL.Query("select * from AllPath where PickCode=? and PickCode<>'' order by id", P("PickCode", code == null ? "" : code));
		}

		/// <summary>
		/// 上传码是否已被其他用户使用
		/// </summary>
		public bool IsExistPickCode(string username, string uploadcode)
		{
			// The user's own rows are excluded, so reusing one's own code does not count as taken.
			return SQLHelperSQL.Exists("select count(id) from AllPath where UploadCode=? and UserName<>?", P("UploadCode", uploadcode), P("UserName", username));
		}

		/// <summary>
		/// 某个存储组用户的所有记录，LastTime 在 updatedate 与 updatedate1 之间（为空不限）。
		/// id 为空表示文件在站点用户目录（Config.Userpath）下的用户：未分组的，或所在存储组没有存储路径的
		/// </summary>
		public DataSet GetAllTeamFile(string id, string updatedate, string updatedate1)
		{
			string sql;
			System.Collections.Generic.List<OleDbParameter> parms = new System.Collections.Generic.List<OleDbParameter>();
			// A blank id selects users with no team, or with a team whose TeamPath is empty.
			if (id == null || id.Trim() == "")
			{
				sql = "select * from AllPath where UserName in (select uusername from reg where team is null or team='' or team in (select Team from team where TeamPath is null or TeamPath=''))";
			}
			else
			{
				// Convert.ToInt32 throws on a non-numeric id. If no team is found, "" is used,
				// which matches users whose team column is the empty string.
				object team = SQLHelperSQL.GetSingle("select Team from team where id=?", P("id", Convert.ToInt32(id)));
				sql = "select * from AllPath where UserName in (select uusername from reg where team=?)";
				parms.Add(P("team", team == null || team == DBNull.Value ? "" : team.ToString()));
			}
			DateTime d;
			// A null or unparseable date adds no bound.
			if (updatedate != null && DateTime.TryParse(updatedate, out d))
			{
				sql += " and LastTime>=?";
				parms.Add(P("LastTime", d));
			}
			if (updatedate1 != null && DateTime.TryParse(updatedate1, out d))
			{
				// A date with no time part is moved to 23:59:59 of that day, so the whole end day
				// is included.
				if (d.TimeOfDay == TimeSpan.Zero)
				{
					d = d.AddDays(1).AddSeconds(-1);
				}
				sql += " and LastTime<=?";
				// The two LastTime parameters are told apart only by their position, matching the
				// order the conditions were appended.
				parms.Add(P("LastTime1", d));
			}
			return SQLHelperSQL.Query(sql + " order by id", parms.ToArray());
		}

		#endregion

		#region 修改

		/// <summary>
		/// 访客在共享目录里新建文件夹：记录带上所在目录的共享设置
		/// </summary>
		public void AddDirShare(string username, string path1, string newdir)
		{
			// path1 is normalized first, so "owner/a" and "/a" both give the Postion "/a/".
			FileOpr.InsertDir(username, Folder(path1), newdir, "", true);
		}

		/// <summary>
		/// 文件夹改名后，子记录的 Postion 跟着改。newpath 新路径、oldpath 原路径（如 "/a/b"，不带结尾的 "/"），
		/// start 是子记录 Postion 里原路径之后部分的起始位置（从 1 起，即 oldpath 长度+2）
		/// </summary>
		public void RenameDir(string newpath, int start, string username, string oldpath)
		{
			// Both paths are normalized. Renaming to or from the root, or to the same path,
			// changes nothing.
			string oldp = Folder(oldpath);
			string newp = Folder(newpath);
			if (oldp == "/" || newp == "/" || oldp == newp)
			{
				return;
			}
			FileOpr.MoveChildren(username, oldp, username, newp);
		}

		/// <summary>
		/// 删除共享的文件夹：删除磁盘上的文件夹、它的记录和所有子记录
		/// </summary>
		public void DelDir(string id)
		{
			// Convert.ToInt64 throws on a non-numeric id; an unknown id returns without doing
			// anything.
			DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from AllPath where id=?", P("id", Convert.ToInt64(id))));
			if (row == null)
			{
				return;
			}
			string username = SQLHelperSQL.Str(row, "UserName");
			string dirname = SQLHelperSQL.Str(row, "DirName");
			// A row without an owner or a DirName, such as a file row, is left untouched.
			if (username == "" || dirname == "")
			{
				return;
			}
			// For example, Postion "/a/" and DirName "b" give "/a/b/", and the disk path comes
			// from Other.GetPath("owner/a/b/").
			string path = Folder(SQLHelperSQL.Str(row, "Postion")) + dirname + "/";
			string disk = Other.GetPath(username + path);
			// The folder is deleted recursively before any record; if Directory.Delete throws, the
			// child records and the folder's own row remain.
			if (Directory.Exists(disk))
			{
				Directory.Delete(disk, true);
			}
			FileOpr.DeleteChildren(username, path);
			SQLHelperSQL.ExecuteSql("delete from AllPath where id=?", P("id", Convert.ToInt64(id)));
		}

		/// <summary>
		/// 删除文件：删除磁盘上的文件和它的记录
		/// </summary>
		public void DelFile(string id)
		{
			DataRow row = SQLHelperSQL.FirstRow(SQLHelperSQL.Query("select * from AllPath where id=?", P("id", Convert.ToInt64(id))));
			if (row == null)
			{
				return;
			}
			string username = SQLHelperSQL.Str(row, "UserName");
			string filename = SQLHelperSQL.Str(row, "FileName");
			if (username == "" || filename == "")
			{
				// A row without a FileName, such as a folder or root row, is left untouched.
				return;
			}
			// For example, Postion "/a/" and FileName "x.txt" give Other.GetPath("owner/a/x.txt").
			string disk = Other.GetPath(username + Folder(SQLHelperSQL.Str(row, "Postion")) + filename);
			if (File.Exists(disk))
			{
				File.Delete(disk);
			}
			// The row is removed even when the file was not on disk.
			SQLHelperSQL.ExecuteSql("delete from AllPath where id=?", P("id", Convert.ToInt64(id)));
		}

		/// <summary>
		/// 执行调用方给出的 SQL
		/// </summary>
		public void ExeSql(string sql)
		{
			SQLHelperSQL.ExecuteSql(sql);
		}

		#endregion
	}
}
