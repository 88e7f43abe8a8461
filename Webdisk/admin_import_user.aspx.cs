/*
 * Imports user accounts from a delimited text file already on the server into the user store, for
 * administrators whose session rights string contains "b2". Page_Load runs the rights check.
 * Submit1_Click reads the file named in txtpath, splits it into non-empty lines and each line into
 * fields using the separator chosen in sign. It then builds a Model.reg for each line from the
 * column numbers picked in o1 to o18, plus configured defaults. Each record is updated through the
 * DAL User object when the name already exists, or added otherwise, and only additions are counted
 * in the closing message.
 */
namespace Webdisk
{
    using System;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.UI;
    using Webdisk.DAL;
    using Webdisk.Model;
    using Webdisk.DBUtility;
    public class admin_import_user : System.Web.UI.Page
    {
        
        protected global::System.Web.UI.WebControls.RadioButtonList sign;
        protected global::System.Web.UI.WebControls.TextBox other;
        /// <summary>
        /// Path of the import file relative to the application root. Submit1_Click prefixes it with
        /// "~/", maps it to a physical path and reads it with the encoding named by xml.GetCode().
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox txtpath;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        /// <summary>
        /// Each oN list holds a 1-based column number for one user field, or "0" to leave that
        /// field unmapped. o1 (the name) has no "0" check and is always read.
        /// </summary>
        protected global::System.Web.UI.WebControls.DropDownList o1;
        protected global::System.Web.UI.WebControls.DropDownList o2;
        /// <summary>
        /// type1 and type2 decide whether the password and answer columns are hashed with Tools.MD5
        /// ("0") or stored exactly as read (any other value).
        /// </summary>
        protected global::System.Web.UI.WebControls.DropDownList type1;
        /// <summary>
        /// When not empty, this single password is hashed and given to every imported user,
        /// overriding whatever column o2 selects.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox password;
        protected global::System.Web.UI.WebControls.DropDownList o3;
        protected global::System.Web.UI.WebControls.DropDownList o4;
        protected global::System.Web.UI.WebControls.DropDownList o5;
        protected global::System.Web.UI.WebControls.DropDownList type2;
        protected global::System.Web.UI.WebControls.DropDownList o6;
        protected global::System.Web.UI.WebControls.DropDownList o7;
        protected global::System.Web.UI.WebControls.DropDownList o8;
        protected global::System.Web.UI.WebControls.DropDownList o9;
        protected global::System.Web.UI.WebControls.DropDownList o10;
        protected global::System.Web.UI.WebControls.DropDownList o11;
        protected global::System.Web.UI.WebControls.DropDownList o12;
        protected global::System.Web.UI.WebControls.DropDownList o13;
        protected global::System.Web.UI.WebControls.DropDownList o14;
        protected global::System.Web.UI.WebControls.DropDownList o15;
        protected global::System.Web.UI.WebControls.DropDownList o16;
        protected global::System.Web.UI.WebControls.DropDownList o17;
        protected global::System.Web.UI.WebControls.DropDownList o18;
        protected global::System.Web.UI.WebControls.Button Submit1;
        
#region Web 窗体设计器生成的代码
        /// <summary>
        /// OnInit
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(EventArgs e)
        {
            // 
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            // 
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// 设计器支持所需的方法,不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {    
            this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }	
        #endregion
        /// <summary>
        /// Page_Load
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The check runs only when the session holds a rights value; a missing value skips it
            // and the page loads.
            if (Session["adminabcdflag"] != null)
            {
                // The loop body ends in break, so it runs at most once and acts as a non-empty
                // test on the rights string; an empty string skips the check too.
                while (Session["adminabcdflag"].ToString() != "")
                {
                    // IndexOf matches "b2" anywhere in the rights string, so a value such as
                    // "a1b2c3" passes.
                    if (Session["adminabcdflag"].ToString().IndexOf("b2") == -1)
                    {
                        // Response.End stops the request here, so the import form is not rendered
                        // for a session without the right.
                        Response.Write(xml.GetStr("admin/notauthorized"));
                        Response.End();
                    }
                    break;
                }
            }
        }
       
        /// <summary>
        /// Submit1_Click
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        #region
        private void Submit1_Click(object sender, System.EventArgs e)
        {
            //判断上传文件是否存在
            if (File.Exists(Server.MapPath("~/" + txtpath.Text)))
            {
                //先从文件位置读取文件流
                StreamReader srdReader = new StreamReader(Server.MapPath("~/" + txtpath.Text), System.Text.Encoding.GetEncoding(xml.GetCode()));
                //取导入的文件信息
                string allinfo = srdReader.ReadToEnd();
                //关闭读取文件流
                srdReader.Close();
                //数据分行用换行\r、\n分割(空行略过)，并生成字符数组

                string lineBreaks = "\r\n", separator;
                // ToCharArray makes '\r' and '\n' separate split characters, so CRLF, LF and CR
                // line endings all work. RemoveEmptyEntries drops the empty piece between \r and
                // \n as well as blank lines, so "a\r\n\r\nb" gives ["a", "b"].
                char[] splitChar = lineBreaks.ToCharArray();
                //用分割好的字符数组分割总数据
                string[] infos = allinfo.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                //根据选择确定每行字段的分隔符

                switch (sign.SelectedValue)
                {
                    //1 Tab为分隔符
                    case "1":
                        separator = "\t";
                        break;
                    //2 分号为分隔符
                    case "2":
                        separator = ";";
                        break;
                    //3 逗号为分隔符
                    case "3":
                        separator = ",";
                        break;
                    //4 空格为分隔符
                    case "4":
                        separator = " ";
                        break;
                    //5 自定义为分隔符
                    case "5":
                        separator = other.Text;
                        break;
                    // Any unrecognized value, including no selection (an empty SelectedValue),
                    // uses a comma.
                    default:
                        separator = ",";
                        break;
                }
                // Every character of the separator becomes its own split character, so a custom
                // "|;" splits on either '|' or ';'. An empty custom text gives an empty array, and
                // String.Split then splits on whitespace. Empty fields are kept in the per-row
                // split, so column positions stay fixed: "a,,c" gives ["a", "", "c"].
                char[] splitChar1 = separator.ToCharArray();
                // One DAL instance serves every row for existence checks, updates and inserts.
                User userDal = new User();
                //定义计数器 成功条数
                int j = 0;
                //开始新一个循环
                for (int i = 0; i <= infos.Length - 1; i++)
                {
                    //以每行分隔符分割要与字段对应的数据
                    string[] infos_ = infos[i].Split(splitChar1);
                    //验证开关
                    string mark;
                    // Config.RegSH is read on every row and turned into the stored Mark: "0" gives
                    // "1", and anything else gives "0".
                    if (Config.RegSH == "0")
                    {
                        mark = "1";
                    }
                    else
                    {
                        mark = "0";
                    }
                    //1 姓名*
                    Model.reg userModel = new Model.reg();
                    // Column numbers are 1-based, so a selection of "3" reads infos_[2]. Every
                    // mapped read removes all double-quote characters, so "\"Tom\"" becomes "Tom".
                    // A row with fewer fields than a selected column throws
                    // IndexOutOfRangeException, which ends the loop; rows written before that stay
                    // written.
                    userModel.Name = infos_[int.Parse(o1.SelectedValue) - 1].Replace("\"", "");
                    // A typed password takes precedence. If the box is empty and o2 is "0",
                    // Password is left unset on the model.
                    if (password.Text != "")
                    {
                        userModel.Password = Tools.MD5(password.Text, Config.passtype);
                    }
                    else if (o2.SelectedValue != "0")
                    {
                        //2 密码*
                        if (type1.SelectedValue == "0")
                        {
                            // With type1 "0" the column is treated as plain text and hashed with
                            // Config.passtype. Otherwise the value is written unchanged.
                            userModel.Password = Tools.MD5(infos_[int.Parse(o2.SelectedValue) - 1].Replace("\"", ""), Config.passtype);
                        }
                        else
                        {
                            userModel.Password = infos_[int.Parse(o2.SelectedValue) - 1].Replace("\"", "");
                        }
                    }
                    //3 邮箱*
                    if (o3.SelectedValue != "0")
                    {
                        userModel.Mail = infos_[int.Parse(o3.SelectedValue) - 1].Replace("\"", "");
                    }
                    //4 问题*
                    if (o4.SelectedValue != "0")
                    {
                        userModel.Question = infos_[int.Parse(o4.SelectedValue) - 1].Replace("\"", "");
                    }
                    //5 答案*
                    if (o5.SelectedValue != "0")
                    {
                        if (type2.SelectedValue == "0")
                        {
                            // The answer follows the same rule as the password, with type2
                            // choosing between hashing and writing the value unchanged.
                            userModel.Answer = Tools.MD5(infos_[int.Parse(o5.SelectedValue) - 1].Replace("\"", ""), Config.passtype);
                        }
                        else
                        {
                            userModel.Answer = infos_[int.Parse(o5.SelectedValue) - 1].Replace("\"", "");
                        }
                    }
                    // Mark and Lock are set for every row independently of the file content, and
                    // Lock is always "0".
                    userModel.Mark = mark;
                    userModel.Lock = "0";

                    //6 性別
                    if (o6.SelectedValue != "0")
                    {
                        userModel.Sex = infos_[int.Parse(o6.SelectedValue) - 1].Replace("\"", "");
                    }
                    //7 网址
                    if (o7.SelectedValue != "0")
                    {
                        userModel.Url = infos_[int.Parse(o7.SelectedValue) - 1].Replace("\"", "");
                    }
                    //8 QQ
                    if (o8.SelectedValue != "0")
                    {
                        userModel.QQ = infos_[int.Parse(o8.SelectedValue) - 1].Replace("\"", "");
                    }

                    //9 微软 Messenger
                    if (o9.SelectedValue != "0")
                    {
                        userModel.Msn = infos_[int.Parse(o9.SelectedValue) - 1].Replace("\"", "");
                    }
                    //10 真实姓名
                    if (o10.SelectedValue != "0")
                    {
                        userModel.Realname = infos_[int.Parse(o10.SelectedValue) - 1].Replace("\"", "");
                    }
                    //11 电话
                    if (o11.SelectedValue != "0")
                    {
                        userModel.Phone = infos_[int.Parse(o11.SelectedValue) - 1].Replace("\"", "");
                    }
                    //12 地址
                    if (o12.SelectedValue != "0")
                    {
                        userModel.Address = infos_[int.Parse(o12.SelectedValue) - 1].Replace("\"", "");
                    }
                    //13 公司
                    if (o13.SelectedValue != "0")
                    {
                        userModel.Company = infos_[int.Parse(o13.SelectedValue) - 1].Replace("\"", "");
                    }
                    //14 部门
                    if (o14.SelectedValue != "0")
                    {
                        userModel.BM = infos_[int.Parse(o14.SelectedValue) - 1].Replace("\"", "");
                    }
                    // Level and Team come from configuration rather than the file, so all users
                    // imported in one run share them.
                    userModel.Level = Config.Level;
                    userModel.Team = Config.Team;
                    //15 奖励
                    if (o15.SelectedValue != "0")
                    {
                        userModel.Recommend = infos_[int.Parse(o15.SelectedValue) - 1].Replace("\"", "");
                    }
                    //16 点卷
                    if (o16.SelectedValue != "0")
                    {
                        userModel.Money = infos_[int.Parse(o16.SelectedValue) - 1].Replace("\"", "");
                    }
                    else
                    {
                        // Unmapped balance and experience get defaults: Money becomes "0", and jf
                        // (below) becomes Config.jf_reg.
                        userModel.Money = "0";
                    }
                    //17 经验
                    if (o17.SelectedValue != "0")
                    {
                        userModel.jf = infos_[int.Parse(o17.SelectedValue) - 1].Replace("\"", "");
                    }
                    else
                    {
                        userModel.jf = Config.jf_reg;
                    }

                    //18 邀请人 验证
                    if (o18.SelectedValue != "0")
                    {
                        userModel.tjuser = infos_[int.Parse(o18.SelectedValue) - 1].Replace("\"", "");
                    }
                    //按默认会员等级设置到期时间
                    Webdisk.DAL.Level levelBLL = new Webdisk.DAL.Level();
                    // The level record for Config.Level is fetched again on every row. Its
                    // lEnddate is a number of days.
                    Webdisk.Model.Level levelModel = levelBLL.GetLevelInfo(Config.Level);
                    if (levelModel.lEnddate != 0)
                    {
                        // A non-zero lEnddate sets expiry relative to the moment of import; for
                        // example, 30 gives the current time plus 30 days.
                        userModel.Enddate = DateTime.Now.AddDays((double)levelModel.lEnddate);
                    }
                    else
                    {
                        // A zero day count stores the fixed date 1900-01-01 instead of a computed
                        // expiry.
                        userModel.Enddate = Convert.ToDateTime("1900-1-1 0:00:00");
                    }
                    // cxnum starts at "0" for every imported row.
                    userModel.cxnum = "0";
                    //用户已存在则更新，否则新增
                    if (userDal.IsExist1(infos_[int.Parse(o1.SelectedValue) - 1].Replace("\"", "")))
                    {
                        // An existing name is matched using the same quote-stripped value as Name.
                        // Its profile, password and answer are then rewritten by three separate
                        // DAL calls, and the row is not counted in j.
                        userDal.UserUpdate(userModel);
                        userDal.ChangePassword(userModel);
                        userDal.ChangeAnswer(userModel);
                    }
                    else
                    {
                        userDal.Add(userModel);
                        // j counts only new users, so a 10-line file in which 3 names already
                        // exist reports 7.
                        j++;
                    }

                }

                //在状态栏上输出操作信息
                Tools.info(xml.GetStr("admin_import/import") + j + xml.GetStr("admin_import/user"), 0, "");
            }
            else
            {
                // If the mapped path does not exist, a message is shown and the response ends
                // without reading anything.
                Tools.info(xml.GetStr("admin_import/nofile"), 0, "");
                Response.End();
            }
        }

        #endregion
    }
}
