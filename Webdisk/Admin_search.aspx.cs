/*
 * Takes the administrator's user-search form and turns it into a SQL condition fragment, saves it
 * in the session and redirects to admin_user.aspx with it in the query string. On the first load
 * Page_Load fills the level and team check lists from the data layer; on every load it attaches a
 * calendar popup to the six date boxes. Submit1_ServerClick adds one " and ..." clause per filled
 * or selected field to the strWhere builder. Quoted text goes through SqlText, and numeric bounds
 * are added only when IsNumber accepts them.
 */
namespace Webdisk {
	using System;
	using System.Data;
	using System.Web.UI.WebControls;

    public class admin_search : System.Web.UI.Page
    {
		#region Defined Variable
		
        /// <summary>
        /// Accumulates clauses for a single submit; ASP.NET creates a new page object per request,
        /// so it starts empty each time.
        /// </summary>
        System.Text.StringBuilder strWhere = new System.Text.StringBuilder();
		Webdisk.DAL.User userbll = new Webdisk.DAL.User();

		protected System.Web.UI.WebControls.TextBox username, email;
		protected System.Web.UI.WebControls.RadioButtonList sex;
		protected System.Web.UI.WebControls.TextBox url, QQ, MSN, realname, phone, address, company, bm, usize, enddate;
		protected System.Web.UI.WebControls.RadioButtonList umark, ulock;
		protected System.Web.UI.WebControls.TextBox enddate1;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.WebControls.TextBox uplogin, uplogin1;
		protected System.Web.UI.WebControls.CheckBoxList team;
		protected System.Web.UI.WebControls.TextBox money,money1,spacetotal,spacetotal1;
		protected System.Web.UI.WebControls.CheckBox mo;
		protected System.Web.UI.WebControls.TextBox regdate,regdate1;
		protected System.Web.UI.WebControls.TextBox jf,jf1;
		protected System.Web.UI.WebControls.TextBox tjuser;
		protected System.Web.UI.WebControls.CheckBox mo1;
		protected System.Web.UI.WebControls.DropDownList cxnum,cxnum1;
		protected System.Web.UI.WebControls.CheckBox nolimit;
		protected System.Web.UI.WebControls.TextBox logincount,logincount1;
        protected System.Web.UI.WebControls.CheckBoxList level;
		#endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
			// The popup calls the client-side CalendarWebControl.show with the box itself and its
			// current value.
			enddate.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
			enddate1.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
			uplogin.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
			uplogin1.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
			regdate.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
			regdate1.Attributes.Add("onClick","CalendarWebControl.show(this,this.value);");
            ///在此处放置用户代码以初始化页面
			if (!Page.IsPostBack){
                // The lists are bound only on the first request; binding again on a postback would
                // reset the ticked items before the click handler reads them.
                Webdisk.DAL.Level dlevel = new Webdisk.DAL.Level();
                DataSet ds=dlevel.LevelAll();
                // Text and value are both the level column, so the item text later placed in the
                // IN clause is the stored level.
                level.DataSource=ds.Tables[0].DefaultView;
                level.DataTextField="level";
                level.DataValueField="level";
                level.DataBind();

				Webdisk.DAL.Team dteam=new Webdisk.DAL.Team();
				ds=dteam.TeamAll();
				team.DataSource=ds.Tables[0].DefaultView;
				team.DataTextField="team";
				team.DataValueField="team";
				team.DataBind();
				ds.Dispose();
			}
			
        }
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e){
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
		private void InitializeComponent(){    
			this.Submit1.ServerClick += new System.EventHandler(this.Submit1_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        /// <summary>
        /// Doubles single quotes so the value stays one string literal inside '...', e.g. O'Neil
        /// becomes O''Neil.
        /// </summary>
        private static string SqlText(string str)
        {
            return str.Replace("'", "''");
        }

        /// <summary>
        /// Accepts an optional minus sign, digits and an optional decimal part: "-12.5" passes; "",
        /// " 5", "1e3" and null fail, so such a box adds no condition.
        /// </summary>
        private static bool IsNumber(string str)
        {
            return str != null && System.Text.RegularExpressions.Regex.IsMatch(str, @"^-?\d+(\.\d+)?$");
        }

		private void Submit1_ServerClick(object sender, System.EventArgs e){
            //开始查询的代码块
            string Where = "";
            if (username.Text != "")
            {
                // The mo box switches the name fields between a substring LIKE '%x%' and an exact
                // match.
                if (mo.Checked)
                    strWhere.Append(" and uusername like '%" + SqlText(username.Text) + "%'");
                else
                    strWhere.Append(" and uusername='" + SqlText(username.Text) + "'");
            }
            if (tjuser.Text != "")
            {
                if (mo.Checked)
                    strWhere.Append(" and tjuser like '%" + SqlText(tjuser.Text) + "%'");
                else
                    strWhere.Append(" and tjuser='" + SqlText(tjuser.Text) + "'");
            }
            // These text fields always use a substring match, whatever mo says; QQ, MSN and phone
            // below are exact.
            if (realname.Text != "")
                strWhere.Append(" and realname like '%" + SqlText(realname.Text) + "%'");
            if (email.Text != "")
                strWhere.Append(" and uemail like '%" + SqlText(email.Text) + "%'");
            if (url.Text != "")
                strWhere.Append(" and url like '%" + SqlText(url.Text) + "%'");
            if (QQ.Text != "")
                strWhere.Append(" and qq='" + SqlText(QQ.Text) + "'");
            if (MSN.Text != "")
                strWhere.Append(" and msn='" + SqlText(MSN.Text) + "'");
            if (phone.Text != "")
                strWhere.Append(" and phone='" + SqlText(phone.Text) + "'");
            if (address.Text != "")
                strWhere.Append(" and address like '%" + SqlText(address.Text) + "%'");
            if (company.Text != "")
                strWhere.Append(" and company like '%" + SqlText(company.Text) + "%'");
            if (bm.Text != "")
                strWhere.Append(" and bm like '%" + SqlText(bm.Text) + "%'");
            // The date text is replaced by what userbll.ConvertSQL returns, appended with no
            // surrounding quotes.
            if (enddate.Text != "")
                strWhere.Append(" and enddate >=" + userbll.ConvertSQL(enddate.Text));
            if (enddate1.Text != "")
            {
                strWhere.Append(" and enddate <=" + userbll.ConvertSQL(enddate1.Text));
                // This applies only with an upper end date: unless nolimit is ticked, rows whose
                // enddate is '1900-1-1' are also excluded.
                if (!nolimit.Checked)
                    strWhere.Append(" and enddate <>'1900-1-1'");
            }
            if (regdate.Text != "")
                strWhere.Append(" and regdate >=" + userbll.ConvertSQL(regdate.Text));
            if (regdate1.Text != "")
                strWhere.Append(" and regdate <=" + userbll.ConvertSQL(regdate1.Text));
            if (uplogin.Text != "")
                strWhere.Append(" and uplogin >=" + userbll.ConvertSQL(uplogin.Text));
            if (uplogin1.Text != "")
                strWhere.Append(" and uplogin <=" + userbll.ConvertSQL(uplogin1.Text));
            // Numbers are appended as typed once IsNumber accepts them, e.g. "10" gives " and
            // logincount >=10"; "abc" is skipped without any message.
            if (IsNumber(logincount.Text))
                strWhere.Append(" and logincount >=" + logincount.Text);
            if (IsNumber(logincount1.Text))
                strWhere.Append(" and logincount <=" + logincount1.Text);
            // The value "2" for umark and "0" for ulock mean no filter; any other value is
            // compared as a quoted string.
            if (umark.SelectedValue != "2")
                strWhere.Append(" and umark='" + umark.SelectedValue + "'");
            if (ulock.SelectedValue != "0")
                strWhere.Append(" and ulock='" + ulock.SelectedValue + "'");
            if (IsNumber(money.Text))
                strWhere.Append(" and money>=" + money.Text);
            if (IsNumber(money1.Text))
                strWhere.Append(" and money<=" + money1.Text);
            if (IsNumber(jf.Text))
                strWhere.Append(" and jf>=" + jf.Text);
            if (IsNumber(jf1.Text))
                strWhere.Append(" and jf<=" + jf1.Text);
            if (IsNumber(spacetotal.Text))
				strWhere.Append(" and spacetotal>=" + spacetotal.Text);
            if (IsNumber(spacetotal1.Text))
				strWhere.Append(" and spacetotal<=" + spacetotal1.Text );
			// The item whose value equals the text xml.GetStr returns for "admin_copyurl/all"
			// means no bound.
			if (cxnum.SelectedValue != xml.GetStr("admin_copyurl/all"))
				strWhere.Append(" and cxnum>=" + cxnum.SelectedValue);
            if (cxnum1.SelectedValue != xml.GetStr("admin_copyurl/all"))
				strWhere.Append(" and cxnum<=" + cxnum1.SelectedValue);
            // SelectedValue is non-empty only when at least one item is ticked, so str ends with a
            // comma and the Remove is in range. Example: A and B ticked give " and level in
            // ('A','B')".
            if (level.SelectedValue != "")
            {
                string str = "";
                strWhere.Append(" and level in (");
                foreach (ListItem li in level.Items)
                {
                    if (li.Selected)
                        str += "'" + SqlText(li.Text) + "',";
                }
                str = str.Remove(str.Length - 1, 1);
                strWhere.Append(str);
                strWhere.Append(")");
            }
            if (team.SelectedValue != "")
            {
                string str = "";
                strWhere.Append(" and team in (");
                foreach (ListItem li in team.Items)
                {
                    if (li.Selected)
                        str += "'" + SqlText(li.Text) + "',";
                }
                str = str.Remove(str.Length - 1, 1);
                strWhere.Append(str);
                strWhere.Append(")");
            }

            // The same fragment goes to Session["adminsearch"] and, URL-encoded, into the sql
            // parameter; Response.Redirect(url) also ends this request.
            Where = strWhere.ToString();
            Session["adminsearch"] = Where;
            Response.Redirect("admin_user.aspx?sql=" + Server.UrlEncode(Where));
		}
	}
}
