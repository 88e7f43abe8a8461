/*
 * Serves a web disk as an ASMX web service. UserLogin checks credentials, stores the name in
 * Session["username"] and sets the tyusername and typassword cookies. The file methods then reject
 * paths whose first segment is not that name, or that hold an all-dots segment. For sessions with
 * a LoginOther entry they splice in the login path that Login.GetUserLoginPath returns for the
 * decrypted cookie password. Disk changes are mirrored into the AllPath table. An upload runs
 * fileCreate, which inserts a UPTasks row and returns its ID, then fileUPLoad chunks per thread,
 * joined once Loaded reaches Size; the static TaskLock serializes this bookkeeping.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.Services;
using Scripting;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Webdisk.Model;


namespace Webdisk
{
    /// <summary>
    /// WebDisk 的摘要说明
    /// </summary>
    [WebService(Namespace = "webdisk Service",
    Description = "《云舟企业文件管理系统》 提供文件的基于 Http 协议的在线文件传输服务。"
        )]
    public class Service : System.Web.Services.WebService
    {
        /// <summary>
        /// 保存文件操作对象
        /// </summary>
        FileOpr FileOpr = new FileOpr();

        /// <summary>
        /// 上传任务的新建（取最大编号）与合并各线程数据时加锁
        /// </summary>
        static readonly object TaskLock = new object();

        #region 文件上传

        /// <summary>
        /// 描述信息:上传文件数据到服务器。
        /// </summary>
        /// <param name="fileid">所续传文件在数据中的id编号</param>
        /// <param name="position">文件读取位置</param>
        /// <param name="threadid">线程ID编号</param>
        /// <param name="buffer">文件数据</param>
        /// <returns>返回：返回为0表示成功,-1：任务不存在或不属于当前用户</returns>
        [WebMethod(Description = "描述信息:上传文件数据到服务器。",
                BufferResponse = true,
                EnableSession = true)]
        public int fileUPLoad(int fileid, int position, int threadid, byte[] buffer)
        {
            // Each chunk is written into a per-thread part file, named after the task's target
            // path plus ".thd" and the thread ID, at the given offset inside that part file, so
            // threads never share a file. The task row only counts bytes. The full file is written
            // once, by whichever call finds Loaded at or above Size. Returns -1 for a missing or
            // foreign task and 0 otherwise, including for chunks that do not finish the file.
            string sql;
            Webdisk.DAL.User.GetLoginInfo();
            FileOpr FileOpr = new FileOpr();
            // GetTasksPath yields the stored Virual path, or "0" when no task row has this ID; "0"
            // has no slash, so IsOwnPath compares it whole against the session user name.
            string path = GetTasksPath(fileid);
            if (path == null || path.Trim() == "" || !IsOwnPath(path))
            {
                return -1;
            }

            // Only paths holding a slash are written to disk; for any other path nothing is stored
            // and 0 is still returned.
            if (path.LastIndexOf("/") != -1)
            {
                string name = path.Substring(path.LastIndexOf("/"), path.Length - path.LastIndexOf("/"));
                // Example: for Virual alice/docs/a.txt and threadid 2, the chunk lands in the disk
                // path of alice/docs/a.txt with ".thd2" appended. OpenOrCreate keeps chunks
                // written earlier, and writing past the current end grows the part file.
                FileStream readStream = new FileStream(Other.GetPath(path) + ".thd" + threadid, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                readStream.Position = position;
                readStream.Write(buffer, 0, buffer.Length);
                readStream.Close();
                // The counter update, the completion check and the join must run as one step.
                // Otherwise two threads finishing together could both see Loaded at or above Size
                // and assemble the file twice. Loaded grows by buffer.Length on every call, so a
                // chunk sent twice is counted twice.
                lock (TaskLock)
                {
                    sql = "Update UPTasks Set [Loaded]=[Loaded]+" + buffer.Length + " Where ID=" + fileid;
                    FileOpr.ExeSql(sql);
                    sql = "Select Count(ID) From UPTasks Where ID=" + fileid + " and Loaded>=[Size]";
                    //没有传的个数
                    int Ids = GetTasksIDS(fileid);
                    if (Ids > 0)
                    {
                        //文件大小 线程数
                        DataSet dtadd = GetUPTasks(fileid);
                        // GetUPTasks selects the size first and the thread count second, and these
                        // two indexes depend on that order.
                        int fileSize = System.Convert.ToInt32(dtadd.Tables[0].Rows[0].ItemArray[0]);
                        int threadCount = System.Convert.ToInt32(dtadd.Tables[0].Rows[0].ItemArray[1]);
                        int leftsize = 0;
                        // The whole file is assembled in memory, so its size must fit an int, and
                        // the joined parts must not exceed it or Read throws.
                        byte[] buffertemp = new byte[fileSize];
                        // Parts are concatenated by thread number, each placed right after the
                        // bytes of the ones before it. Continuing the example, part 0 fills bytes
                        // 0 to 599 and part 1 fills 600 to 999. A thread number that never sent
                        // data gets an empty part from OpenOrCreate and adds nothing.
                        for (int i = 0; i < threadCount; i++)
                        {
                            FileStream readStreamz = new FileStream(Other.GetPath(path) + ".thd" + i, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                            readStreamz.Position = 0;
                            readStreamz.Read(buffertemp, leftsize, System.Convert.ToInt32(readStreamz.Length));
                            leftsize += System.Convert.ToInt32(readStreamz.Length);
                            readStreamz.Close();
                            // Each part file is deleted as soon as its bytes have been copied into
                            // the buffer.
                            File.Delete(Other.GetPath(path) + ".thd" + i);
                        }
                        // GetUPTasksShow ends the response when the row is gone, so the task row
                        // must still exist here; it is deleted only after AddFile.
                        DataRow dr = GetUPTasksShow(fileid.ToString());
                        // Virual is split at its first slash into owner and rest. Example:
                        // alice/docs/a.txt gives owner alice and folder /docs/ (up to and
                        // including the last slash, with doubled slashes collapsed). AddFile
                        // receives these together with the task's name and size.
                        string virualpath = dr["Virual"].ToString().Substring(dr["Virual"].ToString().IndexOf("/"));
                        FileOpr.AddFile(dr["Virual"].ToString().Substring(0, dr["Virual"].ToString().IndexOf("/")),
                            virualpath.Substring(0, virualpath.LastIndexOf("/") + 1).Replace("//", "/"),
                            dr["name"].ToString(), long.Parse(dr["size"].ToString()), "", "", false);
                        // With the task row gone, a later chunk sent for this ID finds no path and
                        // gets -1.
                        sql = "Delete From UPTasks Where ID=" + fileid;
                        FileOpr.ExeSql(sql);
                        // The joined bytes are written from offset 0 of the final path, after the
                        // task row and part files are already gone.
                        readStream = new FileStream(Other.GetPath(path), FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        readStream.Position = 0;
                        readStream.Write(buffertemp, 0, buffertemp.Length);
                        readStream.Close();
                    }
                }
            }

            return 0;
        }

        #endregion

        #region 文件操作

        /// <summary>
        /// 描述信息:创建文件上传任务对象。
        /// </summary>
        /// <param name="path">创建的文件路径</param>
        /// <param name="name">名称</param>
        /// <param name="suffix">文件后缀</param>
        /// <param name="size">需要储存文件的大小</param>
        /// <returns>文件传输服务器返回数据对象</returns>
        [WebMethod(Description = "描述信息:创建文件上传任务对象。",
                BufferResponse = true,
                EnableSession = true)]
        public FileResult fileCreate(string path, int threads, string name, string suffix, int size, bool covert)
        {
            // Builds the target path from path, name and suffix, and creates its folders. It then
            // records an upload task with Loaded 0 and returns the new task ID in both Ending and
            // ResultElement.ID; the client passes that ID to fileUPLoad as fileid. Ending is -1
            // when the path is rejected or the insert affects no rows.
            Webdisk.DAL.User.GetLoginInfo();
            FileResult result = new FileResult();
            // Backslashes become slashes, so the checks and the folder walk in CPath see only one
            // separator.
            path = path.Replace("\\", "/");

            string desttemp;
            // The suffix is appended only when the name does not already end with it, compared
            // without case and including the dot. Example: name report.PDF with suffix .pdf gives
            // dir/report.PDF, while name report gives dir/report.pdf.
            if (name.LastIndexOf(".") != -1 && name.Substring(name.LastIndexOf("."), name.Length - name.LastIndexOf(".")).ToLower() == suffix.ToLower())
            {
                desttemp = path + "/" + name;
            }
            else
            {
                desttemp = path + "/" + name + suffix;
            }
            // Joining with a slash doubles it when path already ends in one; a single Replace pass
            // turns dir//a.txt into dir/a.txt.
            desttemp = desttemp.Replace("//", "/");
            if (HasParentSegment(desttemp) || !IsOwnPath(desttemp))
            {
                result.Ending = -1;
                return result;
            }
            // CPath creates each folder of the target path, so fileUPLoad can later write the
            // final file and its part files there.
            CPath(desttemp);
            string sql = "Insert Into UPTasks ([Name], [Virual], [Suffix], [Size], [Loaded], [threads]) ";

            // For LoginOther sessions the stored Virual swaps the leading user name for the user
            // name plus the login path.
            if (Session["LoginOther" + Session["username"].ToString()] != null)
            {
                Login logins = new Login();//登陆用户
                desttemp = desttemp.Remove(0, Session["username"].ToString().Length);
                // Text values go through SqlText before being concatenated; size and threads are
                // ints and go in as plain digits.
                sql = sql + "values('" + SqlText(name) + "', '" + SqlText((string)Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + desttemp) + "', '" + SqlText(suffix) + "', " + size + ", 0, " + threads + ")";
            }
            else
            {
                sql = sql + "values('" + SqlText(name) + "', '" + SqlText(desttemp) + "', '" + SqlText(suffix) + "', " + size + ", 0, " + threads + ")";
            }

            FileOpr FileOpr = new FileOpr();
            // Insert and GetMaxID run under TaskLock so that, among requests in this application
            // domain, no other task is inserted in between and the ID read back belongs to this
            // insert.
            lock (TaskLock)
            {
                if (FileOpr.ExeSql(sql) > 0)
                {
                    // GetMaxID reads the highest ID in UPTasks, which at this point is the row
                    // just inserted.
                    int ids = this.GetMaxID();
                    result.Ending = ids;
                    result.ResultElement.ID = ids;
                }
                else
                {
                    result.Ending = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// 描述信息:返回指定用户目录下的全部文件记录。
        /// </summary>
        /// <param name="path">指定目录路径(如：Sid1/文档，多个值用“,”分开)</param>
        /// <returns>文件查询返回数据对象</returns>
        [WebMethod(Description = "描述信息:返回指定用户目录下的全部文件记录。",
                BufferResponse = true,
                EnableSession = true)]
        public FileQuery fileSummary(string path)
        {
            // Lists the folder entries and then the file entries that FileOpr.GetUserAllFiles
            // returns for types "1" and "2" under the given folder, and copies them into
            // FileDetail records. The trailing slash is added first, so the folder part taken
            // later always ends in a slash.
            if (!path.EndsWith("/"))
                path = path + "/";

            Webdisk.DAL.User.GetLoginInfo();
            // The owner handed to GetUserAllFiles is the session user, not the first segment of
            // path.
            string user = Session["username"].ToString();

            // For a LoginOther session the user name is removed, the user name plus the login path
            // is put in front, and doubled slashes are collapsed.
            if (Session["LoginOther" + (string)Session["username"]] != null)
                {
                    Login logins = new Login();//登陆用户
                    path = path.Remove(0, Session["username"].ToString().Length);
                    path = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + path;
                    path = path.Replace("//", "/");
                }

            // A DataTable collects both kinds of entries first. Only size is given a type, Int64;
            // the other columns stay untyped.
            FileQuery result = new FileQuery();
            DataTable dt = new DataTable("MyDataTable");
            DataColumn dtCol;
            dtCol = new DataColumn();
            dtCol.ColumnName = "name";
            dt.Columns.Add(dtCol);
            dtCol = new DataColumn();
            dtCol.ColumnName = "pic";
            dt.Columns.Add(dtCol);
            dtCol = new DataColumn();
            dtCol.ColumnName = "size";
            dtCol.DataType = System.Type.GetType("System.Int64");
            dt.Columns.Add(dtCol);
            dtCol = new DataColumn();
            dtCol.ColumnName = "Cupdate";
            dt.Columns.Add(dtCol);
            dtCol = new DataColumn();
            dtCol.ColumnName = "Mupdate";
            dt.Columns.Add(dtCol);
            dtCol = new DataColumn();
            dtCol.ColumnName = "Aupdate";
            dt.Columns.Add(dtCol);
            dt.Clear();
            DataRow dr;

            //加入目录
            DataSet ds = FileOpr.GetUserAllFiles(user, path.Substring(path.IndexOf("/")), "1", user);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                dr = dt.NewRow();
                dr["name"] = ds.Tables[0].Rows[i]["DirName"].ToString();
                dr["pic"] = "";
                // Folder rows carry this fixed size value, not a measured size, together with an
                // empty pic.
                dr["size"] = "1111111111";
                dr["Mupdate"] = ds.Tables[0].Rows[i]["LastTime"].ToString();
                dr["Cupdate"] = ds.Tables[0].Rows[i]["LastTime"].ToString();
                dr["Aupdate"] = ds.Tables[0].Rows[i]["LastTime"].ToString();
                dt.Rows.Add(dr);
            }

            //加入文件
            ds = FileOpr.GetUserAllFiles(user, path.Substring(path.IndexOf("/")), "2", user);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                dr = dt.NewRow();
                dr["name"] = ds.Tables[0].Rows[i]["FileName"].ToString();
                dr["pic"] = "." + ds.Tables[0].Rows[i]["FileExt"].ToString();
                dr["size"] = ds.Tables[0].Rows[i]["FileSize"].ToString();
                dr["Mupdate"] = ds.Tables[0].Rows[i]["LastTime"].ToString();
                dr["Cupdate"] = ds.Tables[0].Rows[i]["LastTime"].ToString();
                dr["Aupdate"] = ds.Tables[0].Rows[i]["LastTime"].ToString();
                dt.Rows.Add(dr);
            }

            // Rows are copied in table order, so folders come before files. Columns are read by
            // position; all three date columns hold the same LastTime, so the order of Cupdate and
            // Mupdate does not change the values.
            FileDetail[] temp = new FileDetail[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                temp[i].FileName = System.Convert.ToString(dt.Rows[i].ItemArray[0]);
                temp[i].Ext = System.Convert.ToString(dt.Rows[i].ItemArray[1]);
                // Size is parsed from text, so a FileSize that does not parse as a 64-bit number
                // throws here.
                temp[i].Size = System.Convert.ToInt64(dt.Rows[i].ItemArray[2].ToString());
                temp[i].Mdate = System.Convert.ToString(dt.Rows[i].ItemArray[3]);
                temp[i].Cdate = System.Convert.ToString(dt.Rows[i].ItemArray[4]);
                temp[i].Adate = System.Convert.ToString(dt.Rows[i].ItemArray[5]);
            }
            // Ending is 0 and ResultCount equals the array length, which is 0 for an empty folder.
            result.Ending = 0;
            result.ResultCount = dt.Rows.Count;
            result.ResultElements = temp;
            dt.Dispose();

            return result;
        }

        /// <summary>
        /// 描述信息:批量删除文件。
        /// </summary>
        /// <param name="filesid">删除的文件路径（多个值用“，”分开）</param>
        /// <returns>删除操作服务器返回数据</returns>
        [WebMethod(Description = "描述信息:批量删除文件。",
                BufferResponse = true,
                EnableSession = true)]
        public long filesDelete(string filesid)
        {
            // Deletes each comma-separated path, skips entries that fail the path checks, and
            // returns what IOTools.CountLength reports for the user's root folder afterwards. When
            // GetUserTrash is true, the AllPath rows get isdel='1' and the disk entry is hidden.
            // Otherwise, with Config.userdel "1", the rows get userdel='1' and the disk entry
            // stays. In every other case both the rows and the disk entry are removed.
            Webdisk.DAL.User.GetLoginInfo();
            User u = new User();
            // An empty filesid splits into one empty entry, which IsOwnPath rejects for any
            // non-empty user name.
            string[] ids = filesid.Split(',');
            string user = Session["username"].ToString();
            string path = "";
            // LoginOther sessions rewrite each entry with the login path before the disk is
            // tested, as the other methods do.
            if (Session["LoginOther" + (string)Session["username"]] != null)
            {
                Login logins = new Login();//登陆用户
                for (int i = 0; i < ids.Length; i++)
                {
                    if (HasParentSegment(ids[i]) || !IsOwnPath(ids[i]))
                        continue;
                    path = ids[i];
                    path = path.Remove(0, Session["username"].ToString().Length);
                    path = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + path;
                    path = path.Replace("//", "/");
                    // An entry counts as a file when it holds a dot and that file exists. Anything
                    // else is tried as a folder, and entries matching neither are left alone.
                    if (path.IndexOf(".") != -1 && File.Exists(Other.GetPath(path)))
                    {
                        if (!u.GetUserTrash(user))
                        {
                            if (Config.userdel == "1")
                            {
                                // AllPath rows store the owner, the folder with a trailing slash
                                // in Postion and the last segment in FileName. Example:
                                // alice/docs/a.txt becomes user alice, Postion /docs/ and FileName
                                // a.txt.
                                path = path.Remove(0, user.Length);
                                u.ExeSql("update AllPath set userdel='1' where username='" + SqlText(user) + "' and Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and FileName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "'");
                            }
                            else
                            {
                                // The hard delete matches the full path by joining username,
                                // Postion and FileName, so here path keeps its user prefix.
                                u.ExeSql("delete from AllPath where username+Postion+FileName='" + SqlText(path) + "'");
                                File.Delete(Other.GetPath(path));
                            }
                        }
                        else
                        {
                            path = path.Remove(0, user.Length);
                            u.ExeSql("update AllPath set isdel='1' where username='" + SqlText(user) + "' and Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and FileName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "'");

                            // path lost its user prefix above, so the prefix is put back before
                            // mapping to disk.
                            File.SetAttributes(Other.GetPath(user + path), FileAttributes.Hidden);
                        }
                    }
                    else
                    {
                        if (Directory.Exists(Other.GetPath(path)))
                        {
                            if (!u.GetUserTrash(user))
                            {
                                if (Config.userdel == "1")
                                {
                                    AllPath ap = new AllPath();
                                    path = path.Remove(0, user.Length);
                                    u.ExeSql("update AllPath set userdel='1' where username='" + SqlText(user) + "' and Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and DirName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "'");
                                }
                                else
                                {
                                    // Besides the folder's own row, every row whose owner plus
                                    // Postion starts with the folder path and a slash is removed,
                                    // covering everything below it. Directory.Delete with true
                                    // then removes the tree on disk.
                                    u.ExeSql("delete from AllPath where username+Postion+DirName='" + SqlText(path) + "'");
                                    u.ExeSql("delete from AllPath where username+Postion like '" + SqlText(path) + "/%'");
                                    Directory.Delete(Other.GetPath(path), true);
                                }
                            }
                            else
                            {
                                path = path.Remove(0, user.Length);
                                // In trash mode the folder row and all rows below it are flagged
                                // isdel, and only the folder itself is hidden on disk.
                                u.ExeSql("update AllPath set isdel='1' where username='" + SqlText(user) + "' and ((Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and DirName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "') or (Postion like '" + SqlText(path) + "/%'))");
                                File.SetAttributes(Other.GetPath(user + path), FileAttributes.Hidden);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same three modes without the login path rewrite. The entry's own text keeps the
                // user prefix for hard deletes and disk calls, while path holds the stripped copy
                // for the flag updates.
                for (int i = 0; i < ids.Length; i++)
                {
                    if (HasParentSegment(ids[i]) || !IsOwnPath(ids[i]))
                        continue;
                    if (filesid.IndexOf(".") != -1 && File.Exists(Other.GetPath(ids[i])))
                    {
                        path = ids[i];
                        path = path.Remove(0, user.Length);
                        if (!u.GetUserTrash(user))
                        {
                            if (Config.userdel == "1")
                            {
                                u.ExeSql("update AllPath set userdel='1' where username='" + SqlText(user) + "' and Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and FileName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "'");
                            }
                            else
                            {
                                u.ExeSql("delete from AllPath where username+Postion+FileName='" + SqlText(ids[i]) + "'");
                                File.Delete(Other.GetPath(ids[i]));
                            }
                        }
                        else
                        {
                            u.ExeSql("update AllPath set isdel='1' where username='" + SqlText(user) + "' and Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and FileName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "'");

                            File.SetAttributes(Other.GetPath(ids[i]), FileAttributes.Hidden);
                        }
                    }
                    else
                    {
                        if (Directory.Exists(Other.GetPath(ids[i])))
                        {
                            path = ids[i];
                            path = path.Remove(0, user.Length);
                            if (!u.GetUserTrash(user))
                            {
                                if (Config.userdel == "1")
                                {
                                    AllPath ap = new AllPath();
                                    u.ExeSql("update AllPath set userdel='1' where username='" + SqlText(user) + "' and Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and DirName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "'");
                                }
                                else
                                {
                                    u.ExeSql("delete from AllPath where username+Postion+DirName='" + SqlText(ids[i]) + "'");
                                    u.ExeSql("delete from AllPath where username+Postion like '" + SqlText(ids[i]) + "/%'");
                                    Directory.Delete(Other.GetPath(ids[i]), true);
                                }
                            }
                            else
                            {
                                u.ExeSql("update AllPath set isdel='1' where username='" + SqlText(user) + "' and ((Postion='" + SqlText(path.Substring(0, path.LastIndexOf("/") + 1)) + "' and DirName='" + SqlText(path.Substring(path.LastIndexOf("/") + 1)) + "') or (Postion like '" + SqlText(path) + "/%'))");

                                File.SetAttributes(Other.GetPath(ids[i]), FileAttributes.Hidden);
                            }
                        }
                    }
                }
            }
            Webdisk.DAL.User.GetLoginInfo();
            // This is the same IOTools.CountLength call on the user's root folder that UserLogin
            // uses for its used-space field.
            return IOTools.CountLength(Webdisk.DAL.Other.GetPath(user));
        }

        /// <summary>
        /// 描述信息:下载文件到计算机。
        /// </summary>
        /// <param name="fileid">文件路径</param>
        /// <param name="position">文件读取位置</param>
        /// <param name="length">文件读取长度</param>
        /// <returns>文件数据</returns>
        [WebMethod(Description = "描述信息:下载文件到计算机。",
                BufferResponse = true,
                EnableSession = true)]
        public Byte[] fileDownload(string fileid, int position, int length)
        {
            // Returns up to length bytes starting at position, or an empty array when the path is
            // rejected or the file is missing. The array is sized to length before reading, so
            // when fewer bytes remain the extra elements stay zero. Example: a 100-byte file read
            // at position 90 with length 20 gives 10 file bytes and then 10 zeros.
            Webdisk.DAL.User.GetLoginInfo();
            if (HasParentSegment(fileid) || !IsOwnPath(fileid))
                return new byte[0];
            if (Session["LoginOther" + Session["username"].ToString()] != null)
            {
                Login logins = new Login();//登陆用户
                fileid = fileid.Remove(0, Session["username"].ToString().Length);
                fileid = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + fileid;
            }

            byte[] result;
            if (File.Exists(Other.GetPath(fileid)))
            {
                result = new byte[length];
                FileStream readStream = new FileStream(Other.GetPath(fileid), FileMode.Open, FileAccess.ReadWrite);
                // position counts from the start of the file, so a client fetches a large file by
                // calling again with position advanced by length.
                readStream.Position = position;
                readStream.Read(result, 0, length);
                readStream.Close();
            }
            else
            {
                result = new byte[0];
            }
            return result;
        }

        /// <summary>
        /// 描述信息:新建目录。
        /// </summary>
        /// <param name="path">目录要建立的路径</param>
        /// <returns>返回：0表示成功,-1：创建失败</returns>
        [WebMethod(Description = "描述信息:新建目录。",
                BufferResponse = true,
                EnableSession = true)]
        public int NewDir(string path, string name)
        {
            // Creates folder name inside path and registers it through FileOpr.AddDir. path must
            // end with a slash, because the folder path is built by plain concatenation:
            // alice/docs/ with name new gives alice/docs/new. Returns 0 on success and also when
            // the folder already exists, in which case AddDir is not called. Returns -1 for
            // rejected input or when creation throws.
            path = path.Replace("//", "/");
            Webdisk.DAL.User.GetLoginInfo();
            if (HasParentSegment(path) || HasParentSegment(name) || !IsOwnPath(path + name))
                return -1;
            if (Session["LoginOther" + Session["username"].ToString()] != null)
            {
                Login logins = new Login();//登陆用户
                path = path.Remove(0, Session["username"].ToString().Length);
                // For LoginOther sessions the user name and the next character are dropped, then
                // the user name and login path are put in front. Example: alice/docs/ becomes
                // docs/, which is then prefixed with alice and the login path.
                path = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + path.Remove(0, 1);
            }
            int result = 0;
            if (!Directory.Exists(Other.GetPath(path + name)))
            {
                try
                {
                    FileSystemObjectClass fs = new FileSystemObjectClass();
                    {
                        if (!fs.FolderExists(Other.GetPath(path + name)))
                            fs.CreateFolder(Other.GetPath(path + name));
                        fs = null;
                        // AddDir receives the owner (text before the first slash), the parent
                        // folder from the first slash on, and the new name; for alice/docs/ and
                        // new that is alice, /docs/ and new.
                        FileOpr.AddDir(path.Substring(0, path.IndexOf("/")), path.Substring(path.IndexOf("/")), name, "");
                    }
                    result = 0;
                }
                catch
                {
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// 描述信息:批量移动目录或文件。
        /// </summary>
        /// <param name="src">移动的源路径</param>
        /// <param name="obj">移动到的目标路径</param>
        /// <returns>返回：0表示成功,-1失败</returns>
        [WebMethod(Description = "描述信息:批量移动目录或文件。",
                BufferResponse = true,
                EnableSession = true)]
        public int MoveFile(string src, string obj)
        {
            // Moves each comma-separated source into obj and updates AllPath through
            // FileOpr.MoveDir or FileOpr.MoveFile. The sources and the target must all pass the
            // path checks, or nothing is moved and -1 comes back. Any exception ends the loop with
            // -1, and sources handled before it stay moved.
            Webdisk.DAL.User.GetLoginInfo();
            if (HasParentSegment(src) || HasParentSegment(obj) || !Array.TrueForAll(src.Split(','), IsOwnPath) || !IsOwnPath(obj))
                return -1;
            int result = 0;
            string[] srclist = null;

            srclist = src.Split(',');
            try
            {
                
                if (Session["LoginOther" + Session["username"].ToString()] != null)
                {
                    Login logins = new Login();//登陆用户
                    obj = obj.Remove(0, Session["username"].ToString().Length);
                    obj = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + obj;
                    string mysrc = "";
                    for (int i = 0; i <= srclist.Length - 1; i++)
                    {
                        mysrc = srclist[i];
                        mysrc = mysrc.Remove(0, Session["username"].ToString().Length);
                        mysrc = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + mysrc;
                        // Filetemp is the last segment with its leading slash; Fuser1 and Fuser2
                        // are the owners of the source and the target.
                        string Filetemp = mysrc.Substring(mysrc.LastIndexOf("/"), mysrc.Length - mysrc.LastIndexOf("/"));
                        string Fuser1 = mysrc.Substring(0, mysrc.IndexOf("/"));
                        string Fuser2 = obj.Substring(0, obj.IndexOf("/"));
                        // oldpath drops the last character, then everything after the last slash
                        // that remains, then keeps the part from the first slash. Example:
                        // alice/docs/sub gives alice/docs/su, then alice/docs/, then /docs/, with
                        // oldname sub. A top-level source such as alice/a.txt ends with oldpath /.
                        string oldpath = mysrc.Remove(mysrc.Length - 1, 1);
                        oldpath = oldpath.Remove(oldpath.LastIndexOf("/") + 1, oldpath.Length - (oldpath.LastIndexOf("/") + 1));
                        string oldname = mysrc.Substring(mysrc.LastIndexOf("/") + 1, mysrc.Length - (mysrc.LastIndexOf("/") + 1));
                        if (oldpath != "/")
                            oldpath = oldpath.Substring(oldpath.IndexOf("/"));
                        string path1 = Other.GetPath(mysrc).Remove(Other.GetPath(mysrc).Length - 1, 1);
                        string path2 = Other.GetPath(obj).Remove(Other.GetPath(obj).Length - 1, 1);
                        // A source without a dot is treated as a folder. It is moved to obj plus
                        // its own name only when that target folder does not exist yet, and
                        // MoveDir is called after the check either way.
                        if (mysrc.IndexOf(".") == -1)
                        {
                            FileSystemObjectClass fs = new FileSystemObjectClass();
                            if (!fs.FolderExists(Other.GetPath(obj + Filetemp)))
                                fs.MoveFolder(Other.GetPath(mysrc), Other.GetPath(obj + Filetemp));
                            fs = null;
                            FileOpr.MoveDir(Fuser1, obj.Substring(obj.IndexOf("/")) + "/", oldpath, oldname, Fuser2);
                        }
                        else
                        {
                            // For files, obj is cut back to its last slash; since obj is
                            // reassigned, later sources in the same call use the shortened value.
                            // The AllPath update runs before the disk move, which happens only
                            // when the source exists and the target name is free.
                            obj = obj.Substring(0, obj.LastIndexOf("/") + 1);
                            FileOpr.MoveFile(Fuser1, obj.Substring(obj.IndexOf("/")), oldpath, oldpath.Length + 1, Path.GetFileName(mysrc), Fuser2);
                            if (File.Exists(Other.GetPath(mysrc)) && !File.Exists(Other.GetPath(obj + Filetemp)))
                                File.Move(Other.GetPath(mysrc), Other.GetPath(obj + Filetemp));
                        }
                    }
                }
                else
                {
                    // Same steps as above, with the sources used as sent.
                    for (int i = 0; i <= srclist.Length - 1; i++)
                    {
                        string Filetemp = srclist[i].Substring(srclist[i].LastIndexOf("/"), srclist[i].Length - srclist[i].LastIndexOf("/"));
                        string Fuser1 = srclist[i].Substring(0, srclist[i].IndexOf("/"));
                        string Fuser2 = obj.Substring(0, obj.IndexOf("/"));
                        string oldpath = srclist[i].Remove(srclist[i].Length - 1, 1);
                        oldpath = oldpath.Remove(oldpath.LastIndexOf("/") + 1, oldpath.Length - (oldpath.LastIndexOf("/") + 1));
                        string oldname = srclist[i].Substring(srclist[i].LastIndexOf("/") + 1, srclist[i].Length - (srclist[i].LastIndexOf("/") + 1));
                        if (oldpath != "/")
                            oldpath = oldpath.Substring(oldpath.IndexOf("/"));
                        string path1 = Other.GetPath(srclist[i]).Remove(Other.GetPath(srclist[i]).Length - 1, 1);
                        string path2 = Other.GetPath(obj).Remove(Other.GetPath(obj).Length - 1, 1);
                        if (srclist[i].IndexOf(".") == -1)
                        {
                            FileSystemObjectClass fs = new FileSystemObjectClass();
                            if (!fs.FolderExists(Other.GetPath(obj + Filetemp)))
                                fs.MoveFolder(Other.GetPath(srclist[i]), Other.GetPath(obj + Filetemp));
                            fs = null;
                            FileOpr.MoveDir(Fuser1, obj.Substring(obj.IndexOf("/")) + "/", oldpath, oldname, Fuser2);
                        }
                        else
                        {
                            obj = obj.Substring(0, obj.LastIndexOf("/") + 1);
                            FileOpr.MoveFile(Fuser1, obj.Substring(obj.IndexOf("/")), oldpath, oldpath.Length + 1, Path.GetFileName(srclist[i]), Fuser2);
                            if (File.Exists(Other.GetPath(srclist[i])) && !File.Exists(Other.GetPath(obj + Filetemp)))
                                File.Move(Other.GetPath(srclist[i]), Other.GetPath(obj + Filetemp));
                        }
                    }
                }
                result = 0;
            }
            catch
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 描述信息:批量复制目录或文件。
        /// </summary>
        /// <param name="src">复制的源路径</param>
        /// <param name="obj">复制到的目标路径</param>
        /// <returns>返回：0表示成功,-1失败</returns>
        [WebMethod(Description = "描述信息:批量复制目录或文件。",
                BufferResponse = true,
                EnableSession = true)]
        public int CopyFile(string src, string obj)
        {
            // Copies each comma-separated source into obj: folders through copydir and
            // FileOpr.DupDir, files through FileOpr.DupFile and File.Copy. Sources missing on disk
            // are skipped without error. Path checks and error handling match MoveFile: -1 on
            // rejected input or on the first exception, and earlier copies are kept.
            Webdisk.DAL.User.GetLoginInfo();
            if (HasParentSegment(src) || HasParentSegment(obj) || !Array.TrueForAll(src.Split(','), IsOwnPath) || !IsOwnPath(obj))
                return -1;
           
            int result = 0;
            string[] srclist = null;
            srclist = src.Split(',');
            try
            {
                
                if (Session["LoginOther" + Session["username"].ToString()] != null)
                {
                    Login logins = new Login();//登陆用户
                    obj = obj.Remove(0, Session["username"].ToString().Length);
                    obj = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + obj;
                    string mysrc = "";
                    for (int i = 0; i <= srclist.Length - 1; i++)
                    {
                        mysrc = srclist[i];
                        mysrc = mysrc.Remove(0, Session["username"].ToString().Length);
                        mysrc = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + mysrc;
                        string Filetemp = mysrc.Substring(mysrc.LastIndexOf("/"), mysrc.Length - mysrc.LastIndexOf("/"));
                        string Fuser1 = mysrc.Substring(0, mysrc.IndexOf("/"));
                        string Fuser2 = obj.Substring(0, obj.IndexOf("/"));
                        string oldpath = mysrc.Remove(mysrc.Length - 1, 1);
                        oldpath = oldpath.Remove(oldpath.LastIndexOf("/") + 1, oldpath.Length - (oldpath.LastIndexOf("/") + 1));
                        string oldname = mysrc.Substring(mysrc.LastIndexOf("/") + 1, mysrc.Length - (mysrc.LastIndexOf("/") + 1));
                        if (oldpath != "/")
                            oldpath = oldpath.Substring(oldpath.IndexOf("/"));
                        // Folders are copied to obj plus the source's last segment, so
                        // alice/docs/sub into alice/dest gives alice/dest/sub; copydir overwrites
                        // files already there.
                        if (mysrc.IndexOf(".") == -1)
                        {
                            if (Directory.Exists(Other.GetPath(mysrc)))
                            {
                                copydir(Other.GetPath(mysrc), Other.GetPath(obj + Filetemp));
                                FileOpr.DupDir(Fuser1, obj.Substring(obj.IndexOf("/")) + "/", oldpath, oldname, Fuser2);
                            }
                        }
                        else
                        {
                            if (File.Exists(Other.GetPath(mysrc)))
                            {
                                // oldpath already starts with a slash here, so IndexOf returns 0
                                // and leaves it unchanged. The file lands in obj cut back to its
                                // last slash plus the file name, overwriting any file there;
                                // unlike MoveFile, obj itself is not reassigned.
                                string destpath = obj.Substring(obj.IndexOf("/"));
                                FileOpr.DupFile(Fuser1, oldpath.Substring(oldpath.IndexOf("/")), Path.GetFileName(mysrc), destpath.Substring(0, destpath.LastIndexOf("/") + 1), Fuser2);
                                File.Copy(Other.GetPath(mysrc), Other.GetPath(obj.Substring(0, obj.LastIndexOf("/") + 1) + Filetemp), true);
                            }
                        }
                    }
                }
                else
                {
                    // Same steps without the login path rewrite.
                    for (int i = 0; i <= srclist.Length - 1; i++)
                    {
                        string Filetemp = srclist[i].Substring(srclist[i].LastIndexOf("/"), srclist[i].Length - srclist[i].LastIndexOf("/"));
                        string Fuser1 = srclist[i].Substring(0, srclist[i].IndexOf("/"));
                        string Fuser2 = obj.Substring(0, obj.IndexOf("/"));
                        string oldpath = srclist[i].Remove(srclist[i].Length - 1, 1);
                        oldpath = oldpath.Remove(oldpath.LastIndexOf("/") + 1, oldpath.Length - (oldpath.LastIndexOf("/") + 1));
                        string oldname = srclist[i].Substring(srclist[i].LastIndexOf("/") + 1, srclist[i].Length - (srclist[i].LastIndexOf("/") + 1));
                        if (oldpath != "/")
                            oldpath = oldpath.Substring(oldpath.IndexOf("/"));
                        if (srclist[i].IndexOf(".") == -1)
                        {
                            if (Directory.Exists(Other.GetPath(srclist[i])))
                            {
                                copydir(Other.GetPath(srclist[i]), Other.GetPath(obj + Filetemp));
                                FileOpr.DupDir(Fuser1, obj.Substring(obj.IndexOf("/")) + "/", oldpath, oldname, Fuser2);
                            }
                        }
                        else
                        {
                            if (File.Exists(Other.GetPath(srclist[i])))
                            {
                                string destpath = obj.Substring(obj.IndexOf("/"));
                                FileOpr.DupFile(Fuser1, oldpath.Substring(oldpath.IndexOf("/")), Path.GetFileName(srclist[i]), destpath.Substring(0, destpath.LastIndexOf("/") + 1), Fuser2);
                                File.Copy(Other.GetPath(srclist[i]), Other.GetPath(obj.Substring(0, obj.LastIndexOf("/") + 1) + Filetemp), true);
                            }
                        }
                    }
                }
                result = 0;
            }
            catch
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 描述信息:重命名目录或文件名。
        /// </summary>
        /// <param name="src">源名称（如：Sid1/新目录/文件名.txt）</param>
        /// <param name="obj">目标名称（如：Sid1/新目录/文件名1.txt）</param>
        /// <returns>返回：0表示成功,-1:失败</returns>
        [WebMethod(Description = "描述信息:重命名目录或文件名。",
                BufferResponse = true,
                EnableSession = true)]
        public int RenameFile(string src, string obj)
        {
            // Renames one file or folder on disk and then updates its AllPath row. Returns 0, or
            // -1 when the checks fail or any step throws. Two Replace passes collapse runs of up
            // to four slashes: a///b becomes a//b and then a/b.
            src = src.Replace("//", "/");
            src = src.Replace("//", "/");
            obj = obj.Replace("//", "/");
            obj = obj.Replace("//", "/");
            Webdisk.DAL.User.GetLoginInfo();
            if (HasParentSegment(src) || HasParentSegment(obj) || !IsOwnPath(src) || !IsOwnPath(obj))
                return -1;
            if (Session["LoginOther" + Session["username"].ToString()] != null)
            {
                Login logins = new Login();//登陆用户
                src = src.Remove(0, Session["username"].ToString().Length);
                src = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + src;
                obj = obj.Remove(0, Session["username"].ToString().Length);
                obj = Session["username"] + logins.GetUserLoginPath((string)Session["username"], Tools.Decrypt(HttpContext.Current.Request.Cookies["typassword"].Value, Tools.Key)) + obj;
            }
            int result = 0;
            try
            {
                // A dot anywhere in src, folder parts included, selects the file branch.
                if (src.IndexOf(".") != -1)
                {
                    FileInfo f = new FileInfo(Other.GetPath(src));
                    // The disk rename comes first; if MoveTo throws, for example because obj
                    // already exists, the row is left unchanged.
                    f.MoveTo(Other.GetPath(obj));
                    string oldname = src.Substring(src.IndexOf("/"));
                    // The row is found by owner, by Postion (the folder part with a trailing
                    // slash) and by the old file name. Example: renaming alice/docs/a.txt to
                    // alice/docs/b.txt sets FileName b.txt where the user is alice, Postion is
                    // /docs/ and FileName is a.txt.
                    FileOpr.ExeSql("update AllPath set FileName='" + SqlText(Path.GetFileName(obj)) + "' where username='" + SqlText(src.Substring(0, src.IndexOf("/"))) + "' and Postion='" + SqlText(oldname.Substring(0, oldname.LastIndexOf("/") + 1)) + "' and FileName='" + SqlText(Path.GetFileName(src)) + "'");
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(Other.GetPath(src));
                    d.MoveTo(Other.GetPath(obj));
                    string oldname = src.Substring(src.IndexOf("/"));
                    // The folder's own row gets the new last segment as its DirName.
                    FileOpr.ExeSql("update AllPath set DirName='" + SqlText(obj.Substring(obj.LastIndexOf("/") + 1)) + "' where username='" + SqlText(src.Substring(0, src.IndexOf("/"))) + "' and Postion='" + SqlText(oldname.Substring(0, oldname.LastIndexOf("/") + 1)) + "' and DirName='" + SqlText(src.Substring(src.LastIndexOf("/") + 1)) + "'");
                    AllPath ap = new AllPath();
                    // RenameDir is given the new path from the first slash, the length of the old
                    // path from the first slash plus two, the owner and the old path. Example:
                    // alice/docs renamed to alice/files passes /files, 7, alice and /docs.
                    ap.RenameDir(obj.Substring(obj.IndexOf("/")), src.Substring(src.IndexOf("/")).Length + 2, src.Substring(0, src.IndexOf("/")), src.Substring(src.IndexOf("/")));
                }
                result = 0;
            }
            catch
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 描述信息:返回指定目录大小。
        /// </summary>
        /// <param name="path">指定目录路径</param>
        /// <returns>服务器返回数据（目录大小）</returns>
        [WebMethod(Description = "描述信息:返回指定目录大小。",
                BufferResponse = true,
                EnableSession = true)]
        public Int64 GetDirSize(string path)
        {
            // Returns the figure IOTools.CountLength gives for the folder, or 0 when the path is
            // rejected or no such folder exists, so 0 alone does not tell an empty folder from a
            // missing one.
            Webdisk.DAL.User.GetLoginInfo();
            if (HasParentSegment(path) || !IsOwnPath(path))
                return 0;
            if (Directory.Exists(Webdisk.DAL.Other.GetPath(path)))
                return IOTools.CountLength(Webdisk.DAL.Other.GetPath(path));
            else
                return 0;
        }

        #endregion

        /// <summary>
        /// 描述信息:检查版本更新。
        /// </summary>
        /// <returns>当前程序版本号</returns>
        [WebMethod(Description = "描述信息:检查版本更新。",
                BufferResponse = true, CacheDuration = 1000,
                EnableSession = true)]
        public string CheckVer()
        {
            // The CacheDuration on the attribute lets ASP.NET serve this constant from its output
            // cache for up to 1000 seconds.
            return "1.4";
        }

        /// <summary>
        /// 描述信息:验证用户名和密码，并返回用户信息。
        /// </summary>
        /// <param name="user">用户名</param>
        /// <param name="pass">密码</param>
        /// <returns>验证状态</returns>
        [WebMethod(Description = "描述信息:验证用户名和密码，并返回用户信息。",
                BufferResponse = true,
                EnableSession = true)]
        public string UserLogin(string user, string pass)
        {
            // Returns "0" for bad credentials, "1" for a locked account, "2" when Mark is "0", "3"
            // when the end date has passed, and otherwise a backtick-separated string of account
            // fields. The user's root folder is created before the status checks, so it exists
            // even when a status code comes back.
            Webdisk.DAL.User u = new User();
            // A name known to IsExist1 is used as given. Otherwise, if IsExist2 knows it,
            // GetRealName replaces it, and every later step uses that name.
            if (u.IsExist1(user))
                user = user;
            else
            {
                if (u.IsExist2(user))
                {
                    user = u.GetRealName(user);
                }
            }

            // The user is let in when either Login or LoginOther accepts the pair.
            if (u.Login(user, pass) || u.LoginOther(user, pass))
            {
                Model.reg r = u.GetUserInfo(user);
                FileSystemObjectClass fs = new FileSystemObjectClass();
                string teamname = user;
                Team t = new Team();
                team tm = t.GetTeamInfo(r.Team);
                // Folder creation depends on the team path from GetUserPathInfo. Without one, the
                // user folder is made under the mapped Config.Userpath; with one, it is made at
                // the disk path Other.GetPath gives for the user.
                tm = u.GetUserPathInfo(user);
                if (null == tm || tm.TeamPath == "")
                {
                    if (!fs.FolderExists(Server.MapPath(Config.Userpath)))
                        fs.CreateFolder(Server.MapPath(Config.Userpath));
                    if (!fs.FolderExists(Server.MapPath(Config.Userpath + user)))
                        fs.CreateFolder(Server.MapPath(Config.Userpath + user));
                }
                else
                {
                    if (!fs.FolderExists(Other.GetPath(user)))
                        fs.CreateFolder(Other.GetPath(user));
                }
                fs = null;

                if (r.Lock == "1") return "1";
                if (r.Mark == "0") return "2";
                // The end date counts as expired only when it lies before now and is neither of
                // the two fixed dates treated as no end date. Those same two values produce the
                // unlimited marker in the reply.
                if (r.Enddate.ToString().Length > 0)
                {
                    if (r.Enddate < DateTime.Now && Convert.ToDateTime(r.Enddate).ToString("yyyy-MM-dd") != "1900-01-01" && Convert.ToDateTime(r.Enddate).ToString("yyyy-MM-dd") != "0001-01-01")
                        return "3";
                }

                // Field order: user name, an empty field, Spacesize, 0, used bytes, end date or
                // the unlimited marker, Config.Uploadmode, Config.NoType and Config.AllowType.
                // Then come three empty fields and 0 and 0; LoginOther sessions also get the login
                // path and limit1 to limit6. Every field ends with a backtick.
                string str = user + "`";
                str += "`";
                str += r.Spacesize + "`";
                str += "0`";
                str = str + Convert.ToString(IOTools.CountLength(Other.GetPath(user))) + "`";
                if (Convert.ToDateTime(r.Enddate).ToString("yyyy-MM-dd") != "1900-01-01" && Convert.ToDateTime(r.Enddate).ToString("yyyy-MM-dd") != "0001-01-01")
                    str = str + Convert.ToDateTime(r.Enddate).ToString("yyyy-MM-dd") + "`";
                else
                    str = str + "不限" + "`";
                str = str + Config.Uploadmode + "`";
                str = str + Config.NoType + "`";
                str = str + Config.AllowType + "`";
                // The password cookie holds pass encrypted with Tools.Key. The file methods
                // decrypt it with the same key to rebuild the login path, so LoginOther sessions
                // need this cookie. Both cookies expire one day from now.
                HttpContext.Current.Response.Cookies["tyusername"].Value = Server.UrlEncode(user);
                HttpContext.Current.Response.Cookies["typassword"].Value = Tools.Encrypt(pass, Tools.Key);
                HttpContext.Current.Response.Cookies["tyusername"].Expires = System.DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies["typassword"].Expires = System.DateTime.Now.AddDays(1);
                // Session["username"] is what IsOwnPath compares path owners against, and it is
                // set only after the status checks have passed.
                Session["username"] = user;
                str += "```0`0`";
                if (Session["LoginOther" + user] != null)
                {
                    Login logins = new Login();//登陆用户
                    str = str + logins.GetUserLoginPath(user, pass) + "`";
                    DataRow shows = logins.GetShow(user, pass);
                    str = str + shows["limit1"].ToString() + "`" + shows["limit2"].ToString() + "`" + shows["limit3"].ToString() + "`" + shows["limit4"].ToString() + "`" + shows["limit5"].ToString() + "`" + shows["limit6"].ToString() + "`";
                }
                return str;
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// 描述信息:退出登录。
        /// </summary>
        /// <returns>退出状态</returns>
        [WebMethod(Description = "描述信息:退出登录。",
                BufferResponse = true,
                EnableSession = true)]
        public string Exit()
        {
            // An expiry ten days in the past makes the browser drop both cookies, and clearing the
            // session removes the user name that IsOwnPath relies on. The method always returns
            // "1".
            HttpContext.Current.Response.Cookies["tyusername"].Expires = System.DateTime.Now.AddDays(-10);
            HttpContext.Current.Response.Cookies["typassword"].Expires = System.DateTime.Now.AddDays(-10);
            HttpContext.Current.Session.Clear();
            return "1";
        }

        #region 自定义函数
        /// <summary>
        /// 拷贝目录方法
        /// </summary>
        /// <param name="srcPath">原目录</param>
        /// <param name="aimPath">目标目录</param>
        public void copydir(string srcPath, string aimPath)
        {
            // Recursively copies srcPath into aimPath, creating aimPath when needed and
            // overwriting files that already exist. The trailing separator is added so names can
            // be appended directly: a target ending in dest gets the separator, and a.txt is then
            // copied to dest, the separator and a.txt.
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                aimPath += Path.DirectorySeparatorChar;
            if (!Directory.Exists(aimPath))
            {
                FileSystemObjectClass fs = new FileSystemObjectClass();
                fs.CreateFolder(aimPath);
                fs = null;
            }
            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            foreach (string file in fileList)
            {
                // Folder entries recurse with the same name under aimPath; all other entries are
                // copied with overwrite.
                if (Directory.Exists(file))
                    copydir(file, aimPath + Path.GetFileName(file));
                else
                    File.Copy(file, aimPath + Path.GetFileName(file), true);
            }
        }

        /// <summary>
        /// 创建文件所在的路径
        /// </summary>
        /// <param name="str">文件路径（最后一段为文件名）</param>
        public void CPath(string str)
        {
            // Creates every folder on the way to a file path, one segment at a time, and skips the
            // last segment as the file name. Example: alice/docs/a.txt creates alice/ and then
            // alice/docs/ when they are missing. Segments holding a dot are not treated as
            // folders: they are neither created nor added to dirPath.
            string dirPath = "";
            string[] parts = str.Split('/');
            for (int i = 0; i <= parts.Length - 1; i++)
            {
                if (i < parts.Length - 1 && parts[i].IndexOf(".") == -1)
                {
                    dirPath = dirPath + parts[i] + "/";
                    if (!Directory.Exists(Other.GetPath(dirPath)))
                    {
                        FileSystemObjectClass fs = new FileSystemObjectClass();
                        fs.CreateFolder(Other.GetPath(dirPath));
                        fs = null;
                    }
                }
            }
        }

        /// <summary>
        /// 得到相应ID的文件信息
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns>DataRow</returns>
        public DataRow GetUPTasksShow(string id)
        {
            // Returns the whole UPTasks row for id. When there is none, it writes a message and
            // ends the response. Response.End raises a ThreadAbortException, so the null return is
            // not reached in a normal request and the calling web method stops there.
            string strSql = "select * from UPTasks where id=" + id;
            DataSet ds = SQLHelperSQL.Query(strSql);
            if (ds.Tables[0].Rows.Count == 0)
            {
                HttpContext context = HttpContext.Current;
                context.Response.Write("不存在");
                context.Response.End();
                return null;
            }
            else
                return ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// 取最大任务的索引
        /// </summary>
        /// <returns></returns>
        public int GetMaxID()
        {
            // A Max query over the table yields one row; called right after a successful insert in
            // fileCreate, it holds that insert's ID.
            DataSet dt = SQLHelperSQL.Query("Select Max(ID) From UPTasks");
            if (dt.Tables[0].Rows.Count > 0)
            {
                return int.Parse(dt.Tables[0].Rows[0][0].ToString());
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 根据ID返回任务文件块数
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <returns></returns>
        public int GetTasksIDS(int fileid)
        {
            // Counts the rows with this ID whose Loaded has reached Size; fileUPLoad treats any
            // count above 0 as a finished upload.
            DataSet dt = SQLHelperSQL.Query("Select Count(ID) From UPTasks Where ID=" + fileid + " and Loaded>=[Size]");
            if (dt.Tables[0].Rows.Count > 0)
            {
                return int.Parse(dt.Tables[0].Rows[0][0].ToString());
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 根据ID返回任务文件路径
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <returns></returns>
        public string GetTasksPath(int fileid)
        {
            // Returns the task's Virual path, or "0" when no row has this ID.
            DataSet dt = SQLHelperSQL.Query("Select Virual From UPTasks Where ID=" + fileid);
            if (dt.Tables[0].Rows.Count > 0)
            {
                return dt.Tables[0].Rows[0][0].ToString();
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// 得到文件相应的信息
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <returns>DataSet</returns>
        public DataSet GetUPTasks(int fileid)
        {
            // Size comes first and Threads second, and fileUPLoad reads the two by those
            // positions.
            return SQLHelperSQL.Query("Select " + SQLHelperSQL.ostr("[Size]") + ", Threads From UPTasks Where ID=" + fileid);
        }

        /// <summary>
        /// 转义 SQL 字符串常量中的单引号
        /// </summary>
        /// <param name="value">原字符串</param>
        /// <returns>转义后的字符串</returns>
        private static string SqlText(string value)
        {
            // Doubles every single quote so the text stays inside a quoted SQL literal: it's
            // becomes it''s. null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 判断路径中是否含有指向上级目录的部分
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>含有时返回 true</returns>
        private static bool HasParentSegment(string path)
        {
            // null counts as having no parent segment.
            if (path == null)
                return false;
            // Both separators are checked, and each segment is trimmed first. A segment of two or
            // more dots and nothing else counts, so .., ... and " .. " return true, while a single
            // dot or a..b does not.
            foreach (string part in path.Split('/', '\\'))
            {
                string s = part.Trim();
                if (s.Length > 1 && s.Trim('.').Length == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 判断路径是否在当前登录用户自己的目录内（第一段为 Session["username"]）
        /// </summary>
        /// <param name="path">路径（如：Sid1/文档/文件名.txt）</param>
        /// <returns>是当前用户的路径时返回 true</returns>
        private bool IsOwnPath(string path)
        {
            // null never counts as the user's own path.
            if (path == null)
                return false;
            string p = path.Replace("\\", "/");
            // Compares the first segment, or the whole string when it has no slash, with
            // Session["username"], ignoring case. Example: Alice/docs/a.txt matches user alice,
            // while alice2/docs does not. Only the owner is checked, so callers pair this test
            // with HasParentSegment.
            return string.Compare(p.IndexOf("/") == -1 ? p : p.Substring(0, p.IndexOf("/")), Session["username"].ToString(), true) == 0;
        }
        #endregion
    }
}
