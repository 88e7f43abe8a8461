/*
 * Checks credentials and account state for a login and loads user records, delegating to
 * Webdisk.DAL Login, User and LoginHtml5DAL. CheckLogin returns a status string, testing the
 * password first, then lock, mark and end date, and finally making sure the user's folder exists.
 */
using System;
using Webdisk.Model;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Scripting;
namespace BLL
{
    public class LoginHtml5BLL
    {
        private Webdisk.DAL.Login dal = new Webdisk.DAL.Login();
        private Webdisk.DAL.User user = new Webdisk.DAL.User();

        public bool CheckUserLogin(string userName, string password)
        {
            return dal.CheckUserLogin(userName, password);
        }

        /// <summary>
        /// 检查系统管理员账户是否登录成功
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string CheckLogin(string userName, string password)
        {
            // Both values pass through Tools.FilterStrLogin before User.Login sees them.
            userName = Tools.FilterStrLogin(userName);
            password = Tools.FilterStrLogin(password);
            User user = new User();
            // The codes are "0" success, "1" locked, "2" disabled, "3" expired, "4" folder error
            // and "5" bad credentials, tested in that order.
            if (user.Login(userName, password))
            {
                Webdisk.Model.reg regModel = user.GetUserInfo(userName);
                if (regModel.Lock == "1")
                {
                    return "1";//账户被锁定
                }
                if (regModel.Mark == "0")
                {
                    return "2";//账户名被禁用
                }
                if (regModel.Enddate.ToString().Length != 0)
                {
                    // An end date is expired only when it is past and is neither 1900-01-01 nor
                    // 0001-01-01, so those two dates mean no expiry.
                    if (regModel.Enddate < DateTime.Now
                       && Convert.ToDateTime(regModel.Enddate).ToString("yyyy-MM-dd") != "1900-01-01"
                       && Convert.ToDateTime(regModel.Enddate).ToString("yyyy-MM-dd") != "0001-01-01"
                        )
                    {
                        return "3";//账户已过期
                    }
                }
                try
                {
                    //判断用户文件是否建好,否则建文件夹
                    Scripting.FileSystemObjectClass fso = new FileSystemObjectClass();
                    string path = userName;
                    // A Scripting FileSystemObject creates the user's folder at
                    // Webdisk.DAL.Other.GetPath(userName) when it is missing.
                    if (!fso.FolderExists(Webdisk.DAL.Other.GetPath(userName))) fso.CreateFolder(Webdisk.DAL.Other.GetPath(userName));
                    fso = null;
                    return "0";
                }
                catch
                {
                    // Any exception while checking or creating the folder gives "4", even though
                    // the password was correct.
                    return "4";
                }
            }
            else return "5";// 账户名不存在或密码错误
        }



        public Webdisk.Model.reg LoadUser(string username)
        {
            // Uses a LoginHtml5DAL, not the Login field, and returns whatever model it gives.
            LoginHtml5DAL dal = new LoginHtml5DAL();
            Webdisk.Model.reg model = null;
            model = dal.getUserInfo(username);

            return model;
        }


    }
}
