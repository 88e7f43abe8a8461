/*
 * Sits between callers and IndexHtml5DAL for AllPath file and folder records, user registration
 * rows, logs and space figures. Record queries come back from the DAL as DataTables and are copied
 * into new tables by TransData or UpdateFileRole. Both rewrite each row's url against the user's
 * TeamPath or the configured userpath, and UpdateFileRole also fills a role column from the
 * comma-separated share lists. Share writes the AllPath share columns with SQL text built here,
 * passing text values through SqlText. Most other methods hand one call straight to the DAL field,
 * FileOpr or User.
 */
using Webdisk.Model;using Webdisk.DAL;
using Webdisk.DBUtility;
using System;
using System.Data;
namespace BLL
{
   public class IndexHtml5BLL
    {
        /// <summary>
        /// Shared by most methods; GetRootRole, ShowFileURL and GetUserFilepath create their own
        /// IndexHtml5DAL instead.
        /// </summary>
        private IndexHtml5DAL dal = new IndexHtml5DAL();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal, e.g. a'b
        /// becomes a''b; null is returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 获取AllPath的Datatable

        /// <summary>
        /// 获取allpath的112版本的datatable
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataTable GetAllpathDataTable(string strWhere)
        {
            // An empty filter becomes " 1=1 ", which matches every row, so callers may pass null
            // or "" to get all records.
            if (string.IsNullOrEmpty(strWhere)) strWhere = " 1=1 ";
            DataTable dt = dal.GetAllpathDataTable(strWhere);
            dt = TransData(dt);
            return dt;
        }

        /// <summary>
        /// 获取allpath的112版本的datatable
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataTable GetAllpathDataTable(string strWhere, string userName)
        {
            // Same as the one-argument overload, but urls are resolved per user, so a user with a
            // TeamPath gets that prefix instead of the configured userpath.
            if (string.IsNullOrEmpty(strWhere)) strWhere = " 1=1 ";
            DataTable dt = dal.GetAllpathDataTable(strWhere);
            dt = TransData(dt, userName);
            return dt;
        }

        public DataTable GetAllPathDataTable(int page, int pageSize, string strWhere, string sort, out  int totalCount)
        {
            // Paging and sort are passed through unchanged; totalCount is whatever the DAL
            // reports, and only the returned rows get their url rewritten.
            if (string.IsNullOrEmpty(strWhere)) strWhere = " 1=1 ";
            DataTable dt = dal.GetAllPathDataTable(page, pageSize, strWhere, sort, out totalCount);
            dt = TransData(dt);
            return dt;
        }
        public DataTable GetAllPathDataTable(string userName, int page, int pageSize, string strWhere, string sort, out  int totalCount)
        {
            // Uses UpdateFileRole instead of TransData, so rows come back with both a per-user url
            // and a filled role column.
            if (string.IsNullOrEmpty(strWhere)) strWhere = " 1=1 ";
            DataTable dt = dal.GetAllPathDataTable(page, pageSize, strWhere, sort, out totalCount);
            dt = UpdateFileRole(userName, dt);
            return dt;
        }
        #endregion
        #region 改造全局通用方法
        /// <summary>
        /// Returns a copy of dataSource in which each row's url is resolved for the user and its
        /// role is set to "1" to "4". The table must have share1 to share4 company, dept, workgroup
        /// and user columns plus role, since the DataRow indexer throws for a missing column. Roles
        /// are found by wrapping each of the user's ids in commas and looking for it inside the
        /// comma-separated share lists.
        /// </summary>
        public DataTable UpdateFileRole(string userName, DataTable dataSource)
        {
            // When the user has no reg row these ",0," tokens stay, so only lists holding an entry
            // 0 or the user's own name can match.
            string s1company = ",0,";
            string s1dept = ",0,";
            string s2dept = ",0,";
            string s3dept = ",0,";
            string s4dept = ",0,";
            string s5dept = ",0,";
            string s1workgroup = ",0,";
            string s2workgroup = ",0,";
            string s3workgroup = ",0,";
            string s4workgroup = ",0,";
            string s5workgroup = ",0,";

            // The bare name is kept for ShowFileURL before userName is wrapped in commas for
            // matching against the shareNuser lists.
            string s1suser = userName;
            // Clone copies only the schema; rows are added one per loop pass, so newDt.Rows[i]
            // always lines up with dataSource.Rows[i].
            DataTable newDt = dataSource.Clone();
            //获取该用户所在部门以及工作组
            DataTable dt = GetRegDataTable(userName);
            userName = "," + userName + ",";
            // Only the first reg row is read if the DAL returns several.
            if (dt != null && dt.Rows.Count > 0)
            {
                s1company = "," + dt.Rows[0]["company"].ToString() + ",";
                s1dept = "," + dt.Rows[0]["dept"].ToString() + ",";
                s2dept = "," + dt.Rows[0]["dept2"].ToString() + ",";
                s3dept = "," + dt.Rows[0]["dept3"].ToString() + ",";
                s4dept = "," + dt.Rows[0]["dept4"].ToString() + ",";
                s5dept = "," + dt.Rows[0]["dept5"].ToString() + ",";
                s1workgroup = "," + dt.Rows[0]["workgroup"].ToString() + ",";
                s2workgroup = "," + dt.Rows[0]["workgroup2"].ToString() + ",";
                s3workgroup = "," + dt.Rows[0]["workgroup3"].ToString() + ",";
                s4workgroup = "," + dt.Rows[0]["workgroup4"].ToString() + ",";
                s5workgroup = "," + dt.Rows[0]["workgroup5"].ToString() + ",";
            }
            for (int i = 0; i < dataSource.Rows.Count; i++)
            {
                // ItemArray copies the values, so writing url and role into newDt leaves
                // dataSource unchanged. The Rows[0] column check runs only inside the loop, so an
                // empty table returns an empty clone.
                newDt.Rows.Add(dataSource.Rows[i].ItemArray);
                //处理url信息
                if (dataSource.Rows[0].Table.Columns.Contains("url"))
                {
                    newDt.Rows[i]["url"] = ShowFileURL(dataSource.Rows[i]["url"].ToString(), s1suser);
                }
                //权限限制处理
                DataRow p = newDt.Rows[i];
                // A level matches when its company list holds the company token, its dept list
                // holds any of the five dept tokens, its workgroup list holds any of the five
                // workgroup tokens, or its user list holds the user token. Level 1 is tested
                // first, so the lowest matching level wins. Example: dept 7 gives ",7,", which is
                // found in ",3,7," but not in ",17,".
                if (!(p["share1company"].ToString().IndexOf(s1company) == -1 && p["share1dept"].ToString().IndexOf(s1dept) == -1
                   && p["share1dept"].ToString().IndexOf(s2dept) == -1 && p["share1dept"].ToString().IndexOf(s3dept) == -1
                   && p["share1dept"].ToString().IndexOf(s4dept) == -1 && p["share1dept"].ToString().IndexOf(s5dept) == -1
                   && p["share1workgroup"].ToString().IndexOf(s1workgroup) == -1 && p["share1workgroup"].ToString().IndexOf(s2workgroup) == -1
                   && p["share1workgroup"].ToString().IndexOf(s3workgroup) == -1 && p["share1workgroup"].ToString().IndexOf(s4workgroup) == -1
                   && p["share1workgroup"].ToString().IndexOf(s5workgroup) == -1 && p["share1user"].ToString().IndexOf(userName) == -1))
                {
                    p["role"] = "1";
                    continue;
                }
                else
                {
                    // Reached only when no share1 list matched.
                    if (!(p["share2company"].ToString().IndexOf(s1company) == -1 && p["share2dept"].ToString().IndexOf(s1dept) == -1
                          && p["share2dept"].ToString().IndexOf(s2dept) == -1 && p["share2dept"].ToString().IndexOf(s3dept) == -1
                          && p["share2dept"].ToString().IndexOf(s4dept) == -1 && p["share2dept"].ToString().IndexOf(s5dept) == -1
                          && p["share2workgroup"].ToString().IndexOf(s1workgroup) == -1 && p["share2workgroup"].ToString().IndexOf(s2workgroup) == -1
                          && p["share2workgroup"].ToString().IndexOf(s3workgroup) == -1 && p["share2workgroup"].ToString().IndexOf(s4workgroup) == -1
                          && p["share2workgroup"].ToString().IndexOf(s5workgroup) == -1 && p["share2user"].ToString().IndexOf(userName) == -1))
                    {
                        p["role"] = "2";
                        continue;

                    }
                    else
                    {
                        // Share writes its user list into share3user, so those users land here
                        // unless a share1 or share2 list already matched them.
                        if (!(p["share3company"].ToString().IndexOf(s1company) == -1 && p["share3dept"].ToString().IndexOf(s1dept) == -1
                          && p["share3dept"].ToString().IndexOf(s2dept) == -1 && p["share3dept"].ToString().IndexOf(s3dept) == -1
                          && p["share3dept"].ToString().IndexOf(s4dept) == -1 && p["share3dept"].ToString().IndexOf(s5dept) == -1
                          && p["share3workgroup"].ToString().IndexOf(s1workgroup) == -1 && p["share3workgroup"].ToString().IndexOf(s2workgroup) == -1
                          && p["share3workgroup"].ToString().IndexOf(s3workgroup) == -1 && p["share3workgroup"].ToString().IndexOf(s4workgroup) == -1
                          && p["share3workgroup"].ToString().IndexOf(s5workgroup) == -1 && p["share3user"].ToString().IndexOf(userName) == -1))
                        {
                            p["role"] = "3";
                            continue;
                        }
                        else
                        {
                            // A level-4 match and no match at all both end with role "4", so "4"
                            // also marks rows shared with none of the user's tokens.
                            if (!(p["share4company"].ToString().IndexOf(s1company) == -1 && p["share4dept"].ToString().IndexOf(s1dept) == -1
                               && p["share4dept"].ToString().IndexOf(s2dept) == -1 && p["share4dept"].ToString().IndexOf(s3dept) == -1
                               && p["share4dept"].ToString().IndexOf(s4dept) == -1 && p["share4dept"].ToString().IndexOf(s5dept) == -1
                               && p["share4workgroup"].ToString().IndexOf(s1workgroup) == -1 && p["share4workgroup"].ToString().IndexOf(s2workgroup) == -1
                               && p["share4workgroup"].ToString().IndexOf(s3workgroup) == -1 && p["share4workgroup"].ToString().IndexOf(s4workgroup) == -1
                               && p["share4workgroup"].ToString().IndexOf(s5workgroup) == -1 && p["share4user"].ToString().IndexOf(userName) == -1))
                            {
                                p["role"] = "4";
                                continue;
                            }
                            else
                            {
                                p["role"] = "4";
                            }
                        }


                    }


                }

            }
            return newDt;
        }
        public DataTable TransData(DataTable dataSource)
        {
            // Copies the rows and resolves url with the one-argument ShowFileURL, which queries
            // the configured userpath again for every row.
            DataTable newDt = dataSource.Clone();
            for (int i = 0; i < dataSource.Rows.Count; i++)
            {
                newDt.Rows.Add(dataSource.Rows[i].ItemArray);
                if (dataSource.Rows[0].Table.Columns.Contains("url"))
                {
                    newDt.Rows[i]["url"] = ShowFileURL(dataSource.Rows[i]["url"].ToString());
                }
            }
            return newDt;
        }

        public DataTable TransData(DataTable dataSource, string userName)
        {
            // Like TransData(dataSource), but each url goes through ShowFileURL(url, userName),
            // which looks up the user's TeamPath for every row.
            DataTable newDt = dataSource.Clone();
            for (int i = 0; i < dataSource.Rows.Count; i++)
            {
                newDt.Rows.Add(dataSource.Rows[i].ItemArray);
                if (dataSource.Rows[0].Table.Columns.Contains("url"))
                {
                    newDt.Rows[i]["url"] = ShowFileURL(dataSource.Rows[i]["url"].ToString(), userName);
                }

            }
            return newDt;
        }

        /// <summary>
        /// 获取该用户对跟目录的权限
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string GetRootRole(string userName)
        {
            // The root is the user's row at Postion '/' with neither DirName nor FileName. Its
            // role comes from UpdateFileRole, and "4" is returned when no such row exists.
            IndexHtml5DAL dal = new IndexHtml5DAL();
            string strWhere = string.Format(" UserName='{0}' and Postion='/' and DirName is null and FileName is null", SqlText(userName));
            DataTable dataSource = dal.GetAllpathDataTable(strWhere);
            if (!(dataSource == null || dataSource.Rows.Count <= 0))
            {
                dataSource = UpdateFileRole(userName, dataSource);
                return dataSource.Rows[0]["role"].ToString();

            }
            else return "4";
        }
        #endregion
        /// <summary>
        /// 处理url，处理物理路径的1级文件夹的显示问题
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string ShowFileURL(string url)
        {
            // Builds "../" + userpath + url with no separator added; for example, userpath "disk/"
            // and url "u1/x.txt" give "../disk/u1/x.txt". An empty config table gives "../" + url.
            string _Path = "";
            string FileURL = string.Empty;
            DataTable dt = GetConfigUserPath();
            if (dt == null || dt.Rows.Count == 0) _Path = ""; else _Path = dt.Rows[0]["userpath"].ToString();

            FileURL = "../" + _Path + url;
            return FileURL;
        }

        public string ShowFileURL(string url, string userName)
        {
            string _Path = "";
            string FileURL = string.Empty;
            IndexHtml5DAL dal = new IndexHtml5DAL();
            // A TeamPath row for the user takes precedence over the configured userpath.
            DataTable dt1 = dal.GetUserTempPath(userName);
            if (!(dt1 == null || dt1.Rows.Count <= 0))
            {
                FileURL = dt1.Rows[0]["TeamPath"].ToString() + url;
                // Backslashes in both TeamPath and url become forward slashes, e.g. "t\" + "a.txt"
                // gives "t/a.txt". The fallback branch does no such replacement.
                FileURL = FileURL.Replace("\\", "/");
            }
            else
            {
                DataTable dt = GetConfigUserPath();
                if (dt == null || dt.Rows.Count == 0) _Path = ""; else _Path = dt.Rows[0]["userpath"].ToString();

                FileURL = "../" + _Path + url;
            }
            return FileURL;
        }
        /// <summary>
        /// Same prefix as ShowFileURL(url) without a file part: "../" + userpath, or "../" when no
        /// config row exists.
        /// </summary>
        public string GetFilePath()
        {
            string _Path = "";
            string FileURL = string.Empty;
            DataTable dt = GetConfigUserPath();
            if (dt == null || dt.Rows.Count == 0) _Path = ""; else _Path = dt.Rows[0]["userpath"].ToString();

            FileURL = "../" + _Path;
            return FileURL;
        }

        /// <summary>
        /// Unlike ShowFileURL(url, userName), the TeamPath is returned as stored, with no url
        /// appended and no backslash replacement.
        /// </summary>
        public string GetUserFilepath(string userName)
        {
            string _Path = "";
            string FileURL = string.Empty;
            IndexHtml5DAL dal = new IndexHtml5DAL();
            DataTable dtTest = dal.GetUserTempPath(userName);
            if (!(dtTest == null || dtTest.Rows.Count <= 0))
            {
                FileURL = dtTest.Rows[0]["TeamPath"].ToString();
            }
            else
            {
                DataTable dataSource = GetConfigUserPath();

                if (dataSource == null || dataSource.Rows.Count == 0) _Path = ""; else _Path = dataSource.Rows[0]["userpath"].ToString();

                FileURL = "../" + _Path;
            }
            return FileURL;
        }

        #region 获取物理路径
        public DataTable GetConfigUserPath()
        {
            // Only the userpath column of the first row is read by the methods in this class.
            return dal.GetConfigUserPath();
        }
        #endregion
        #region 获取当前用户记录
        public DataTable GetRegDataTable(string userName)
        {
            // UpdateFileRole reads company, dept, dept2 to dept5 and workgroup to workgroup5 from
            // the first row of this table.
            return dal.GetRegDataTable(userName);

        }
        #endregion

        #region 删除指定AllPath
        public int DeleteAllPath(string strWhere)
        {
            // An empty filter becomes " 1=2 ", which matches no row, so an empty argument deletes
            // nothing instead of everything.
            if (string.IsNullOrEmpty(strWhere)) strWhere = " 1=2 ";
            return dal.DeleteAllPath(strWhere);
        }
        #endregion


        #region  获取公告栏最新用户
        public DataTable GetGGSpaceUserName()
        {
            return dal.GetGGSpaceUserName();
        }
        #endregion
        #region 增加文件夹和文件
        public string AddDir(string username, string postion, string dirname, string note, Boolean isrefre)
        {
            // A new FileOpr is created per call, and its result string is returned unchanged.
            FileOpr Fso = new FileOpr();
            return Fso.AddDir(username, postion, dirname, note, isrefre);
        }
        public string AddFile(string username, string postion, string filename, long filesize, string uploadperson, string note, Boolean isrefre)
        {
            FileOpr Fso = new FileOpr();
            return Fso.AddFile(username, postion, filename, filesize, uploadperson, note, isrefre);

        }
        #endregion

        #region 日志查询
        public DataTable SearchLog(int page, int pagesize, string sqlwhere, out int totalCount)
        {
            // The filter text is passed to the DAL as given, with no default for an empty value.
            return dal.GetLog(page, pagesize, sqlwhere, out totalCount);
        }
        #endregion

        #region 获取新建文件夹的对象
        public DataTable GetNewFolderDataTable(string userName, string postion, string dirName)
        {

            // The new folder's row gets a role the same way listed rows do, so callers can show it
            // without reloading the list.
            DataTable dataSource = dal.GetNewFolderDataTable(userName, postion, dirName);
            dataSource = UpdateFileRole(userName, dataSource);
            return dataSource;
        }
        #endregion
        #region 获取新建txt文件
        public DataTable GetNewTextDataTable(string userName, string postion, string fileName)
        {
            // Same role handling as GetNewFolderDataTable, for a newly created text file.
            DataTable dataSource = dal.GetNewTextDataTable(userName, postion, fileName);
            dataSource = UpdateFileRole(userName, dataSource);
            return dataSource;
        }

        #endregion
        #region 判断新建文件夹是否超过限制
        /// <summary>
        /// 得到可用空间大小
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public DataTable GetCanUseSpaceSize(string userName)
        {
            // The DAL result is returned unchanged; no size check happens here.
            return dal.GetCanUseSpaceSize(userName);
        }
        #endregion

        #region 更新可用空间大小
        public int UpdateUserSpace(int fileSize, string userName)
        {
            // fileSize / 1024 / 1024 is integer division, so the fraction is dropped before the
            // conversion to decimal; 3,145,727 gives 2, and Math.Round then returns 2.
            decimal chu = fileSize / 1024 / 1024;
            fileSize = System.Convert.ToInt32(Math.Round(chu));
            return dal.UpdateUserSpace(fileSize, userName);
        }
        #endregion

        #region  根据文件名字模糊获取最大的文件名seach文件名如123，123(,123(2就是最大的文件名
        /// <summary>
        /// 根据文件名字模糊获取最大的文件名seach文件名如123，123(,123(2就是最大的文件名
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="postion"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public DataTable GetMaxFileName(string userName, string postion, string fileName)
        {
            // The DAL does the name matching; this method adds nothing to the result.
            return dal.GetMaxFileName(userName, postion, fileName);
        }
        #endregion
        #region 更改文件名，文件夹

        public void RenameFile(string oldName, string newName, string filesid)
        {
            // The old name is passed along with the id; both go to the DAL unchanged.
            dal.RenameFile(oldName, newName, filesid);
        }
        public void RenameFolder(string oldName, string newName, string filesid)
        {
            dal.RenameFolder(oldName, newName, filesid);
        }
        #endregion

        #region 增加备注
        public void AddRemark(string content, string fileid)
        {
            // The content is handed to the DAL without any escaping here.
            dal.AddRemark(content, fileid);
        }
        #endregion

        #region 共享文件分享
        /// <summary>
        /// Returns 1 after sharing, 2 after unsharing, and 0 for a non-numeric fileId or any
        /// exception. A folder is shared or unshared together with everything under it, and a file
        /// only by its id.
        /// </summary>
        public int Share(string fileId, string username, string shareUsers)
        {
            string path;
            string sqlstr = "";
            User userDal = new User();
            // The user's limit10 role item is written into the mark column of every row this share
            // updates.
            string Markstr = userDal.GetUserRoleItem(username, "limit10");
            IndexHtml5BLL ibll = new IndexHtml5BLL();
            FileOpr dalfile = new FileOpr();
            try
            {
                long id;
                // The parsed id is not used further; the check only makes sure fileId is numeric
                // before it is joined into SQL text. A null shareUsers throws on the next test and
                // ends in the catch, also as 0.
                if (!long.TryParse(fileId, out id)) return 0;

                //如果是文件夹,则同时共享文件夹下的文件夹和文件
                if (shareUsers.Length != 0)
                {
                    // The row is read only to learn whether it is a folder and where it sits; the
                    // url rewrite done by this call has no effect here.
                    DataTable temp = ibll.GetAllpathDataTable("id=" + fileId);
                    if (!(temp == null || temp.Rows.Count <= 0))
                    {
                        // A non-empty DirName marks a folder row.
                        if ((temp.Rows[0]["DirName"].ToString() != ""))
                        {

                            path = temp.Rows[0]["DirName"].ToString();


                            //共享下面所有            
                            sqlstr = "update AllPath set Share" + SQLHelperSQL.oshare() + "='1',share3user='" + SqlText(shareUsers) + "',mark='" + SqlText(Markstr) + "' where username='" + SqlText(username) + "' and ((Postion like '" + SqlText(temp.Rows[0]["Postion"].ToString()) + SqlText(temp.Rows[0]["DirName"].ToString()) + "/%')" +
                                " or (postion+DirName+'/'='" + SqlText(temp.Rows[0]["Postion"].ToString()) + SqlText(temp.Rows[0]["DirName"].ToString()) + "/'))";
                            // The where clause takes this user's rows whose Postion starts with
                            // Postion+DirName+"/" (all contents at any depth) or whose
                            // postion+DirName+'/' equals that prefix (the folder row itself).
                            // Example: Postion "/a/" and DirName "b" match children under '/a/b/%'
                            // and the folder row at '/a/b/'. The flag column is "Share" followed
                            // by the text from SQLHelperSQL.oshare().
                            userDal.ExeSql(sqlstr);
                        }
                        else
                        {
                            //共享id = fileid 文件
                            userDal.ExeSql("update AllPath set Share" + SQLHelperSQL.oshare() + "='1',share3user='" + SqlText(shareUsers) + "',mark='" + SqlText(Markstr) + "' where  id=" + fileId);

                        }
                    }


                    // 1 is returned even when no row has this id and nothing was updated.
                    return 1;
                }

                else//取消共享
                {
                    DataTable temp = ibll.GetAllpathDataTable("id=" + fileId);
                    if (!(temp == null || temp.Rows.Count <= 0))
                    {
                        // Unsharing clears every shareN list and outshare, not only share3user.
                        if (temp.Rows[0]["DirName"] != null && (temp.Rows[0]["DirName"].ToString() != ""))
                        {
                            //取消共享所有
                            userDal.ExeSql("update AllPath set Share" + SQLHelperSQL.oshare() + "='0'," +
                                "share1company='',share1dept='',share1workgroup='',share1user='',share2company='',share2dept='',share2workgroup='',share2user='',share3company='',share3dept='',share3workgroup='',share3user='',share4company='',share4dept='',share4workgroup='',share4user='',outshare='' where username='" + SqlText(username) + "' and ((Postion like '" + SqlText(temp.Rows[0]["Postion"].ToString()) + SqlText(temp.Rows[0]["DirName"].ToString()) + "/%')" +
                                " or (postion+DirName+'/'='" + SqlText(temp.Rows[0]["Postion"].ToString()) + SqlText(temp.Rows[0]["DirName"].ToString()) + "/'))");


                        }
                        else
                        {
                            //取消共享id = fileid 文件
                            userDal.ExeSql("update AllPath set Share" + SQLHelperSQL.oshare() + "='0'," +
                                "share1company='',share1dept='',share1workgroup='',share1user='',share2company='',share2dept='',share2workgroup='',share2user='',share3company='',share3dept='',share3workgroup='',share3user='',share4company='',share4dept='',share4workgroup='',share4user='',outshare='' where id=" + fileId);


                        }
                    }
                    // As with sharing, 2 is returned even when no row was found.
                    return 2;
                }

            }
            catch (Exception)
            {

                // Every exception maps to 0, the same code as a non-numeric id.
                return 0;
            }
        }

        #endregion
        #region 添加日志
        public bool addLog(string ActionPostion, string actionBefore, string actionAfter, string actionUser, string targetUser, string type, string IP, string remark)
        {
            // The DAL result is returned as the success flag.
            return dal.AddLog(ActionPostion, actionBefore, actionAfter, actionUser, targetUser, type, IP, remark);
        }
        #endregion

        #region 更改用户已使用空间
        //更新已用空间
        public string GetUseSize(string userName)
        {
            // A new FileOpr computes the figure as a string; UpdateUseSize treats "" as zero.
            FileOpr dalFile = new FileOpr();
            return dalFile.UseSize(userName);
        }

        public void UpdateUseSize(string userName)
        {
            string sizeStr = GetUseSize(userName);
            long size = 0;
            // The figure is divided by 1024 twice as a double, and Convert.ToInt32 rounds to the
            // nearest value with ties to even: 1,572,864 gives 1.5 and then 2. Non-numeric text
            // throws a FormatException.
            if (sizeStr != "") size = Convert.ToInt32((Convert.ToDouble(sizeStr) / 1024 / 1024));

            dal.UpdateUseSize(userName, size);
        }
        #endregion

        #region 删除日志
        public bool DelLogs(string logIds, string userName)
        {
            // logIds goes to the DAL as one string together with the user name.
            return dal.DelLog(logIds, userName);
        }
        #endregion

        #region 在线预览
        public void DownLoadFile(string path)
        {
            // Only forwards the path to the DAL.
            dal.DownFile(path);
        }
        #endregion

        #region 搜索文件
        public DataTable SearchFile(int page, int pageSize, string strWhere, string sort, out int totalCount)
        {
            // Unlike GetAllPathDataTable, there is no default for an empty filter and no url
            // rewrite or role column.
            return dal.GetAllPathDataTable(page, pageSize, strWhere, sort, out totalCount);
        }
        #endregion
    }

}
