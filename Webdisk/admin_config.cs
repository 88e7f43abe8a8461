/*
 * An admin settings page that copies every static Config value into its form controls on first
 * load and writes them back in one update when Button1 is clicked. Access is refused when the
 * session's admin flag is set but lacks "a1". Saving first checks the user path, then fills an
 * M_Config from the controls and stores it with Config.Update. It then reloads the statics with
 * GetConfig, so later code reads the new values. Finally it drops the cached logo, re-arms
 * Global.timer4 from the reloaded time4, writes an admin log entry and shows a success alert.
 */
using System;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Webdisk.DBUtility;
using Webdisk.DAL;
using Webdisk.Model;
using System.Data.SqlClient;
using Level = Webdisk.DAL.Level;

namespace Webdisk
{
    /// <summary>
    /// admin_config 的摘要说明。
    /// </summary>
    /// 
    public class admin_config : System.Web.UI.Page
    {
       
       
        /// <summary>
        /// Used only by Button1_Click to store the settings; Page_Load declares a local Level
        /// variable with the same name that hides it within that block.
        /// </summary>
        private Config bll = new Config();
        protected System.Web.UI.WebControls.TextBox regcount;
       
        protected string showstyle;
        protected string showstyle1;
        /// <summary>
        /// Page_Load gives this an inline display:none attribute only when usepay is neither "2"
        /// nor "3"; otherwise it stays null.
        /// </summary>
        protected string showstyle2;
        
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The check runs only when the flag is present and non-empty; in that case it needs
            // the substring "a1", and Response.End stops the page before any control is filled.
            if (Session["adminabcdflag"] != null && Session["adminabcdflag"].ToString() != "")
            {
                if (Session["adminabcdflag"].ToString().IndexOf("a1") == -1)
                {
                    Response.Write(xml.GetStr("admin/notauthorized"));
                    Response.End();
                }
            }

            // Controls are filled only on the first GET; on postback they keep the admin's edits
            // so that Button1_Click reads what was typed.
            if (!IsPostBack)
            {
                Level bll = new Level();
                // The level column supplies both the shown text and the value, so Config.Level can
                // be matched directly against item values below.
                DataSet ds = bll.LevelAll();
                level.DataSource = ds.Tables[0].DefaultView;
                level.DataTextField = "level";
                level.DataValueField = "level";
                level.DataBind();

                Team bll2 = new Team();
                ds = bll2.TeamAll();
                team.DataSource = ds.Tables[0].DefaultView;
                team.DataTextField = "Team";
                team.DataValueField = "Team";
                team.DataBind();
                // The "not specified" item goes in at index 0 after binding, so a saved empty or
                // unknown team leaves it selected; its text then becomes the saved team on the
                // next save.
                team.Items.Insert(0, xml.GetStr("admin_clean/Notspecified"));
                ds.Dispose();

                title.Text = Config.Title;
                userpath.Text = Config.Userpath;
                // Each check box is ticked only for the exact string "1"; any other value leaves
                // the markup default.
                if (Config.ValidateCode == "1")
                    this.ValidateCode.Checked = true;
                if (Config.ValidateCode1 == "1")
                    ValidateCode1.Checked = true;
                if (Config.ValidateCode2 == "1")
                    ValidateCode2.Checked = true;
                NoType.Text = Config.NoType;
                allowType.Text = Config.AllowType;
                // These four lists are set directly, so the stored value must be one of the list's
                // item values or ASP.NET throws when the selection is applied.
                uploadmode.SelectedValue = Config.Uploadmode;
                downmode.SelectedValue = Config.Downmode;
                allowreg.SelectedValue = Config.Allowreg;
                regSH.SelectedValue = Config.RegSH;
                filetype.Text = Config.Filetype;
                editfiletype.Text = Config.Editfiletype;
                picfiletype.Text = Config.Picfiletype;
                playfiletype.Text = Config.Playfiletype;
                // The loop sets the selection only when a matching item exists, so a saved level
                // that is no longer in the table leaves the first level selected instead of
                // throwing.
                foreach (ListItem i1 in level.Items)
                {
                    if (i1.Value == Config.Level)
                    {
                        level.SelectedValue = Config.Level;
                    }
                }
                agreement.Text = Config.Agreement;
                mailip.Text = Config.Mailip;
                mailname.Text = Config.Mailname;
                this.downcount.Text = Config.Downcount;
                NoTwoUrl.Text = Config.NoTwoUrl;
                Mailusername.Text = Config.Mailusername;
                Mailpassword.Text = Config.Mailpassword;
                bankcode.Text = Config.bankcode;
                bankmd5.Text = Config.bankmd5;
                bottom.Text = Config.bottom;
                userlist.SelectedValue = Config.userlist;
                mailval.SelectedValue = Config.mailval;
                usezip.SelectedValue = Config.usezip;
                dupip.SelectedValue = Config.dupip;
                dupregtime.Text = Config.dupregtime;
                maildowntime.Text = Config.maildowntime;
                mailcontent.Text = Config.mailcontent;
                filter.Text = Config.filter;
                linecount.Text = Config.linecount;
                usechinese.SelectedValue = Config.usechinese;
                len1.Text = Config.len1;
                len2.Text = Config.len2;
                len3.Text = Config.len3;
                len4.Text = Config.len4;
                maildowncount.Text = Config.maildowncount;
                pickday.Text = Config.pickday;
                pickcount.Text = Config.pickcount;
                editpictype.Text = Config.editpictype;
                ftphost.Text = Config.ftphost;
                logo.Text = Config.logo;
                temppath.Text = Config.temppath;
                // Only jf_use1 is set here; when jf_use is "1", the other radio button's markup
                // state is used. Trim means " 1" also counts as on.
                if (Config.jf_use.Trim() != "1")
                {
                    jf_use1.Checked = true;
                }
                jf_reg.Text = Config.jf_reg;
                jf_tj.Text = Config.jf_tj;
                jf1.Text = Config.jf1;
                jf2.Text = Config.jf2;
                // Same guard as for level: the team is selected only if it is among the bound
                // items, and null or empty keeps the "not specified" entry.
                if (Config.Team != null)
                {
                    if (Config.Team != "")
                    {
                        foreach (ListItem i2 in team.Items)
                        {
                            if (i2.Value == Config.Team)
                            {
                                team.SelectedValue = Config.Team;
                            }
                        }
                    }
                }
                // usepay maps "2" to usepay1 and "3" to usepay2; any other value, "1" included,
                // selects neither of them and sets showstyle2 to hide a section.
                if (Config.usepay.Trim() == "2")
                {
                    usepay1.Checked = true;
                }
                else
                {
                    if (Config.usepay.Trim() == "3")
                    {
                        usepay2.Checked = true;
                    }
                    else
                    {
                        showstyle2 = "style='display:none'";
                    }
                }
                alipaypartner.Text = Config.alipaypartner;
                alipayemail.Text = Config.alipayemail;
                alipaykey.Text = Config.alipaykey;
                banksubmit.SelectedValue = Config.banksubmit;
                // allowip and allowregip are HTML text areas, so they are set through Value rather
                // than Text.
                allowip.Value = Config.allowip;
                passtype.SelectedValue = Config.passtype;
                // outteam1 is ticked only for "1"; Button1_Click saves "1" or an empty string for
                // this option.
                if (Config.outteam == "1")
                {
                    outteam1.Checked = true;
                }
                time1.Text = Config.time1;
                time2.Text = Config.time2;
                time3.Text = Config.time3;
                // time4 is the hour count that Global uses for the temp-folder timer; time1 sets
                // whether the expiry-mail timer exists, but only when the application starts.
                time4.Text = Config.time4;
                passmailt.Text = Config.passmailt;
                passmail.Text = Config.passmail;
                expirymailt.Text = Config.expirymailt;
                expirymail.Text = Config.expirymail;
                markmailt.Text = Config.markmailt;
                markmail.Text = Config.markmail;
                regcount.Text = Config.regcount;
                sendregsucc.SelectedValue = Config.sendregsucc;
                regsuccmailt.Text = Config.regsuccmailt;
                regsuccmail.Text = Config.regsuccmail;
                allowregip.Value = Config.allowregip;
            }
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent must run before base.OnInit so the Load and Click handlers are
        /// attached before the page raises those events.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// ASP.NET fills these fields from the page's controls with matching IDs; Page_Load copies
        /// Config into them and Button1_Click reads them back.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox email;
        protected System.Web.UI.WebControls.TextBox title;
        protected System.Web.UI.WebControls.TextBox logo;
        protected System.Web.UI.WebControls.TextBox TextBox1;
        protected System.Web.UI.WebControls.DropDownList md5;
        protected System.Web.UI.HtmlControls.HtmlTableRow show;
        protected System.Web.UI.WebControls.TextBox userpath;
        protected System.Web.UI.WebControls.TextBox NoType;
        protected System.Web.UI.WebControls.TextBox allowType;
        protected System.Web.UI.WebControls.RadioButtonList uploadmode;
        protected System.Web.UI.WebControls.RadioButtonList downmode;
        protected System.Web.UI.WebControls.RadioButtonList allowreg;
        protected System.Web.UI.WebControls.RadioButtonList regSH;
        protected System.Web.UI.WebControls.RadioButtonList userlist;
        protected System.Web.UI.WebControls.RadioButtonList mailval;
        protected System.Web.UI.WebControls.RadioButtonList dupip;
        protected System.Web.UI.WebControls.RadioButtonList usezip;
        protected System.Web.UI.WebControls.TextBox dupregtime;
        protected System.Web.UI.WebControls.TextBox filetype;
        protected System.Web.UI.WebControls.TextBox editfiletype;
        protected System.Web.UI.WebControls.TextBox editpictype;
        protected System.Web.UI.WebControls.TextBox picfiletype;
        protected System.Web.UI.WebControls.TextBox playfiletype;
        protected System.Web.UI.WebControls.DropDownList level;
        protected System.Web.UI.WebControls.DropDownList team;
        protected System.Web.UI.WebControls.TextBox downcount;
        protected System.Web.UI.WebControls.TextBox NoTwoUrl;
        
        protected System.Web.UI.WebControls.TextBox agreement;
        protected System.Web.UI.WebControls.TextBox bottom;
        protected System.Web.UI.WebControls.TextBox filter;
        protected System.Web.UI.WebControls.TextBox linecount;
        protected System.Web.UI.WebControls.RadioButtonList usechinese;
        protected System.Web.UI.WebControls.TextBox len1;
        protected System.Web.UI.WebControls.TextBox len2;
        protected System.Web.UI.WebControls.TextBox len3;
        protected System.Web.UI.WebControls.TextBox len4;
        protected System.Web.UI.WebControls.TextBox pickday;
        protected System.Web.UI.WebControls.TextBox pickcount;
        protected System.Web.UI.WebControls.TextBox ftphost;
        protected System.Web.UI.WebControls.TextBox bankcode;
        protected System.Web.UI.WebControls.TextBox bankmd5;
        protected System.Web.UI.WebControls.TextBox alipaypartner;
        protected System.Web.UI.WebControls.TextBox alipayemail;
        protected System.Web.UI.WebControls.TextBox alipaykey;
        protected System.Web.UI.WebControls.TextBox maildowntime;
        protected System.Web.UI.WebControls.TextBox maildowncount;
        protected System.Web.UI.WebControls.TextBox mailcontent;
        
        protected System.Web.UI.WebControls.TextBox mailip;
        protected System.Web.UI.WebControls.TextBox mailname;
        protected System.Web.UI.WebControls.TextBox Mailusername;
        protected System.Web.UI.WebControls.TextBox Mailpassword;
        protected System.Web.UI.WebControls.TextBox temppath;
        protected System.Web.UI.WebControls.TextBox jf_reg;
        protected System.Web.UI.WebControls.TextBox jf1;
        protected System.Web.UI.WebControls.TextBox jf2;
        protected System.Web.UI.WebControls.RadioButtonList banksubmit;
        protected System.Web.UI.HtmlControls.HtmlTextArea allowip;
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
        protected System.Web.UI.WebControls.RadioButtonList passtype;
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr2;
        /// <summary>
        /// The outteam/outteam1, jf_use/jf_use1 and usepay/usepay1/usepay2 pairs act as radio
        /// groups, and the code reads only one or two buttons of each to decide the stored value.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton outteam;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton outteam1;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton jf_use;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton jf_use1;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton usepay;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton usepay1;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton usepay2;
        protected System.Web.UI.WebControls.CheckBox ValidateCode;
        protected System.Web.UI.WebControls.CheckBox ValidateCode1;
        protected System.Web.UI.WebControls.CheckBox ValidateCode2;
        protected System.Web.UI.WebControls.TextBox time1;
        protected System.Web.UI.WebControls.TextBox time2;
        protected System.Web.UI.WebControls.TextBox time3;
        protected System.Web.UI.WebControls.TextBox time4;
        protected System.Web.UI.WebControls.TextBox passmailt;
        protected System.Web.UI.WebControls.TextBox passmail;
        protected System.Web.UI.WebControls.TextBox markmailt;
        protected System.Web.UI.WebControls.TextBox markmail;
        protected System.Web.UI.WebControls.TextBox expirymailt;
        protected System.Web.UI.WebControls.TextBox expirymail;
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr3;
        protected System.Web.UI.WebControls.TextBox jf_tj;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.WebControls.RadioButtonList sendregsucc;
        protected System.Web.UI.WebControls.TextBox regsuccmailt;
        protected System.Web.UI.WebControls.TextBox regsuccmail;
        protected System.Web.UI.HtmlControls.HtmlTextArea allowregip;
        protected System.Web.UI.WebControls.Button Button1;

        private void Button1_Click(object sender, System.EventArgs e)
        {
            // A colon marks an absolute drive path such as "D:\files", which the user path may not
            // hold; the message is shown and Response.End stops before anything is saved.
            if (userpath.Text.IndexOf(":") != -1)
            {
                Tools.info(xml.GetStr("admin_config/path"), 0, "");
                Response.End();
            }
            else
            {
                // A trailing "/" is added when missing, so "files" is stored as "files/" and later
                // joins need no separator.
                if (userpath.Text.EndsWith("/"))
                { }
                else
                {
                    userpath.Text = userpath.Text + "/";
                }
                // Check-box settings are assigned only when ticked, so an unticked box leaves that
                // M_Config field at its default value.
                M_Config mconfig = new M_Config();

                mconfig.s_Title = title.Text;
                mconfig.s_Userpath = userpath.Text;
                if (this.ValidateCode.Checked)
                    mconfig.s_ValidateCode = "1";
                if (this.ValidateCode1.Checked)
                {
                    mconfig.s_ValidateCode1 = "1";
                }
                if (ValidateCode2.Checked)
                {
                    mconfig.s_ValidateCode2 = "1";
                }
                mconfig.s_NoType = NoType.Text;
                mconfig.s_AllowType = allowType.Text;
                mconfig.s_Uploadmode = uploadmode.SelectedValue;
                mconfig.s_Downmode = downmode.SelectedValue;
                mconfig.s_Allowreg = allowreg.SelectedValue;
                mconfig.s_RegSH = regSH.SelectedValue;
                mconfig.s_Filetype = filetype.Text;
                mconfig.s_Editfiletype = editfiletype.Text;
                mconfig.s_Picfiletype = picfiletype.Text;
                mconfig.s_Playfiletype = playfiletype.Text;
                mconfig.s_Level = level.SelectedValue;
                mconfig.s_Agreement = agreement.Text;
                mconfig.s_Mailip = mailip.Text;
                mconfig.s_Mailname = mailname.Text;
                mconfig.s_Downcount = this.downcount.Text;
                mconfig.s_NoTwoUrl = NoTwoUrl.Text;
                mconfig.s_Mailusername = Mailusername.Text;
                mconfig.s_Mailpassword = Mailpassword.Text;
                // Single quotes are stripped from this and the mail texts below, so "it's" is
                // stored as "its".
                mconfig.s_bottom = bottom.Text.Replace("'", "");
                mconfig.s_userlist = userlist.SelectedValue;
                mconfig.s_mailval = mailval.SelectedValue;
                mconfig.s_usezip = usezip.SelectedValue;
                mconfig.s_dupip = dupip.SelectedValue;
                mconfig.s_bankcode = bankcode.Text;
                mconfig.s_bankmd5 = bankmd5.Text;
                mconfig.s_dupregtime = dupregtime.Text;
                mconfig.s_maildowntime = maildowntime.Text;
                mconfig.s_mailcontent = mailcontent.Text;
                mconfig.s_filter = filter.Text;
                mconfig.s_linecount = linecount.Text;
                mconfig.s_usechinese = usechinese.SelectedValue;
                mconfig.s_len1 = len1.Text;
                mconfig.s_len2 = len2.Text;
                mconfig.s_len3 = len3.Text;
                mconfig.s_len4 = len4.Text;
                mconfig.s_maildowncount = maildowncount.Text;
                mconfig.s_pickday = pickday.Text;
                mconfig.s_pickcount = pickcount.Text;
                mconfig.s_Team = team.SelectedValue;
                mconfig.s_editpictype = editpictype.Text;
                mconfig.s_ftphost = ftphost.Text;
                mconfig.s_logo = logo.Text;
                mconfig.s_temppath = temppath.Text;

                // The integral settings are stored as "1" or "0", while an empty amount box is
                // stored as "0" rather than an empty string.
                if (jf_use.Checked)
                {
                    mconfig.s_jf_use = "1";
                }
                else
                {
                    mconfig.s_jf_use = "0";
                }
                if (jf_reg.Text != "")
                {
                    mconfig.s_jf_reg = jf_reg.Text;
                }
                else
                {
                    mconfig.s_jf_reg = "0";
                }
                if (jf_tj.Text != "")
                {
                    mconfig.s_jf_tj = jf_tj.Text;
                }
                else
                {
                    mconfig.s_jf_tj = "0";
                }
                if (jf1.Text != "")
                {
                    mconfig.s_jf1 = jf1.Text;
                }
                else
                {
                    mconfig.s_jf1 = "0";
                }
                if (jf2.Text != "")
                {
                    mconfig.s_jf2 = jf2.Text;
                }
                else
                {
                    mconfig.s_jf2 = "0";
                }

                // Only outteam1 is read: ticked gives "1", and anything else gives an empty
                // string, matching the "1" test in Page_Load.
                if (outteam1.Checked)
                {
                    mconfig.s_outteam = "1";
                }
                else
                {
                    mconfig.s_outteam = "";
                }
                // usepay gives "1", usepay1 gives "2", and anything else gives "3"; Page_Load
                // reads "2" and "3" back into the same buttons.
                if (usepay.Checked)
                {
                    mconfig.s_usepay = "1";
                }
                else
                {
                    if (usepay1.Checked)
                    {
                        mconfig.s_usepay = "2";
                    }
                    else
                    {
                        mconfig.s_usepay = "3";
                    }
                }
                mconfig.s_alipaypartner = alipaypartner.Text;
                mconfig.s_alipayemail = alipayemail.Text;
                mconfig.s_alipaykey = alipaykey.Text;
                mconfig.s_banksubmit = banksubmit.SelectedValue;
                mconfig.s_allowip = allowip.Value;
                mconfig.s_passtype = passtype.SelectedValue;

                // The time fields are stored as typed, without checks; Global and the block below
                // later parse time4 with int.Parse.
                mconfig.s_time1 = time1.Text;
                mconfig.s_time2 = time2.Text;
                mconfig.s_time3 = time3.Text;
                mconfig.s_time4 = time4.Text;
                mconfig.s_passmailt = passmailt.Text.Replace("'", "");
                mconfig.s_passmail = passmail.Text.Replace("'", "");
                mconfig.s_expirymailt = expirymailt.Text.Replace("'", "");
                mconfig.s_expirymail = expirymail.Text.Replace("'", "");
                mconfig.s_markmailt = markmailt.Text.Replace("'", "");
                mconfig.s_markmail = markmail.Text.Replace("'", "");

                mconfig.s_regcount = regcount.Text;
                mconfig.s_sendregsucc = sendregsucc.SelectedValue;
                mconfig.s_regsuccmailt = regsuccmailt.Text.Replace("'", "");
                mconfig.s_regsuccmail = regsuccmail.Text.Replace("'", "");
                mconfig.s_allowregip = allowregip.Value;

                // The order matters: the update is stored first, then GetConfig reloads the static
                // Config fields, and only then is Config.time4 read for the timer interval.
                bll.Update(mconfig);
                Config c = new Config();
                c.GetConfig();
                // The cached logo entry is removed so the next lookup rebuilds it from the new
                // logo setting.
                if (Cache["GetLogo"] != null)
                {
                    Cache.Remove("GetLogo");
                }
                // The timer is re-armed only for a non-empty, non-"0" value; clearing time4 or
                // setting it to "0" leaves a running timer4 going at its old interval until
                // restart.
                if (time4.Text != "")
                {
                    if (time4.Text != "0")
                    {
                        // A missing timer gets its Elapsed handler bound to the current
                        // application instance, so this page can start cleanup even when time4 was
                        // off at application start.
                        if (Global.timer4 == null)
                        {
                            Global.timer4 = new System.Timers.Timer();
                            Global.timer4.Elapsed += new System.Timers.ElapsedEventHandler(((Global)Context.ApplicationInstance).timer4_Elapsed);
                            Global.timer4.Stop();
                        }
                        // Reads the reloaded Config.time4 rather than the text box; for "12" the
                        // interval is 43,200,000 ms, and setting Interval on a running timer
                        // restarts its countdown.
                        Global.timer4.Interval = 3600000 * int.Parse(Config.time4);
                        Global.timer4.Start();
                    }
                }

                Admin a = new Admin();
                // The same localized text is passed as both WriteLog arguments.
                a.WriteLog(xml.GetStr("admin_config/Options"), xml.GetStr("admin_config/Options"));

                // The alert text is placed inside a quoted script string, and return leaves the
                // handler without ending the response.
                Response.Write("<script>alert('" + xml.GetStr("admin_config/Successfullysaved") + "');</script>");
                return;
            }
        }

    }
}
