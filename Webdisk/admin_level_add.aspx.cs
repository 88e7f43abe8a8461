/*
 * Adds a new user level or edits an existing one, chosen by whether the request carries an id. On
 * the first edit request, Page_Load reads the level row through the User data object and copies
 * each column into the form, keeping the original level name in the hidden field hidlevel.
 * Submit1_Click gathers the form into the shared Level model. It then either inserts the model or
 * updates the row found by the original name. On an edit it also renames that level in the reg,
 * Config and FTP account tables, clears the whole cache and logs the change.
 */
namespace Webdisk
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Webdisk.DAL;
	
	/// <summary>
	///		Summary description for admin_level_add.
	/// </summary>
	public class admin_level_add : System.Web.UI.Page
	{
	
		private Webdisk.DAL.Level levelDal= new Webdisk.DAL.Level();
		private Webdisk.DAL.User userDal =  new Webdisk.DAL.User();
		/// <summary>
		/// Filled field by field in Submit1_Click and handed to AddLevel or UpdateLevel; Page_Load
		/// copies the row into controls directly and does not use it.
		/// </summary>
		private Webdisk.Model.Level levelModel = new Webdisk.Model.Level();
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// A non-empty session flag without "b5" ends the response with the not-authorized
			// text; when the flag is absent or empty the page goes on.
			if (Session["adminabcdflag"]!=null)
			{
				if (Session["adminabcdflag"].ToString()!="")
				{
					if (Session["adminabcdflag"].ToString().IndexOf("b5")==-1)
					{
						Response.Write(xml.GetStr("admin/notauthorized"));
						Response.End();
					}
				}
			}
			// Controls are filled only on the first request, so a postback keeps what the
			// administrator typed instead of overwriting it with the stored row.
			if (!IsPostBack)
			{
				// An id in the query string or form selects edit mode, which relabels the heading
				// and the button; without one the form stays empty for a new level.
				if (Request["id"]!=null)
				{
					add.Text=xml.GetStr("admin_level_add/edit");
					Submit1.Text=xml.GetStr("admin_level_add/edit");


					// Convert.ToInt16 throws on an id that is not a number or lies outside
					// -32768..32767, so such a request fails before any control is filled.
					DataRow row = userDal.GetLevelShow(Convert.ToInt16(Request["id"]));
        
					level.Text = row["level"].ToString();
					spacesize.Text = row["spacesize"].ToString();
					uploadsize.Text = row["uploadsize"].ToString();
					enddate.Text = row["enddate"].ToString(); 
					order.Text = row["order"].ToString();
					// The original name is kept here so Submit1_Click can still find the row and
					// its users after the level text box has been changed.
					hidlevel.Value = row["level"].ToString(); 
					FriendCount.Text=row["FriendCount"].ToString(); 
					LyCount.Text=row["LyCount"].ToString(); 
					SmsCount.Text=row["SmsCount"].ToString(); 
					rate.Text=row["rate"].ToString(); 
					money.Text=row["money"].ToString(); 
					jd.Value=row["jd"].ToString();
					// Only the stored string "1" checks a box; any other value, including "" and
					// "0", leaves it unchecked, which matches how Submit1_Click writes these
					// flags.
					if (row["TwoUrl"].ToString()=="1")
					{
						TwoUrl.Checked=true;
					}
					else
					{
						TwoUrl.Checked=false;
					}
					if (row["ftp"].ToString()=="1")
					{
						ftp.Checked=true;
					}
					else
					{
						ftp.Checked=false;
					}
					if (row["limit1"].ToString()=="1")
					{
						limit1.Checked=true;
					}
					else
					{
						limit1.Checked=false;
					}
					if (row["limit2"].ToString()=="1")
					{
						limit2.Checked=true;
					}
					else
					{
						limit2.Checked=false;
					}
					if (row["limit3"].ToString()=="1")
					{
						limit3.Checked=true;
					}
					else
					{
						limit3.Checked=false;
					}
					if (row["limit4"].ToString()=="1")
					{
						limit4.Checked=true;
					}
					else
					{
						limit4.Checked=false;
					}
					if (row["limit5"].ToString()=="1")
					{
						limit5.Checked=true;
					}
					else
					{
						limit5.Checked=false;
					}
					if (row["limit6"].ToString()=="1")
					{
						limit6.Checked=true;
					}
					else
					{
						limit6.Checked=false;
					}
					if (row["limit7"].ToString()=="1")
					{
						limit7.Checked=true;
					}
					else
					{
						limit7.Checked=false;
					}
					if (row["limit8"].ToString()=="1")
					{
						limit8.Checked=true;
					}
					else
					{
						limit8.Checked=false;
					}
					if (row["limit9"].ToString()=="1")
					{
						limit9.Checked=true;
					}
					else
					{
						limit9.Checked=false;
					}
					if (row["limit10"].ToString()=="1")
					{
						limit10.Checked=true;
					}
					else
					{
						limit10.Checked=false;
					}
			   
					if (row["limit11"].ToString()=="1")
					{
						limit11.Checked=true;
					}
					else
					{
						limit11.Checked=false;
					}
			  
					if (row["limit12"].ToString()=="1")
					{
						limit12.Checked=true;
					}
					else
					{
						limit12.Checked=false;
					}
			  
					if (row["limit13"].ToString()=="1")
					{
						limit13.Checked=true;
					}
					else
					{
						limit13.Checked=false;
					}
			   
					maxdown.Text=row["maxdown"].ToString(); 
					sm.Text=row["sm"].ToString(); 
			  
					// Unlike the flags above, hide and tools are only switched on here, so a value
					// other than "1" leaves them in the state the page markup gives them.
					if (row["hide"].ToString()=="1")
					{
						hide.Checked=true;
					}
			   
					if (row["tools"].ToString()=="1")
					{
						tools.Checked=true;
					}

					outlink.SelectedValue = row["outlink"].ToString();
					fromurl1.Text = row["fromurl1"].ToString(); 
					fromurl2.Text = row["fromurl2"].ToString(); 


					// Without an ActiveX folder under the site root the FTP option is hidden, and
					// Submit1_Click touches FTP accounts only while this box is visible.
					if (!System.IO.Directory.Exists(Server.MapPath("~/ActiveX"))) 
					{
						ftp.Visible=false;
					}
				}
			}
		}
		
		protected System.Web.UI.WebControls.TextBox level;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		
		protected System.Web.UI.WebControls.TextBox spacesize;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		
		protected System.Web.UI.WebControls.TextBox uploadsize;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		
		protected System.Web.UI.WebControls.Button Submit1;
		
		protected System.Web.UI.WebControls.TextBox order;
		
		protected System.Web.UI.WebControls.TextBox enddate;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
		
		protected System.Web.UI.WebControls.TextBox FriendCount;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator6;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator7;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator8;
		
		protected System.Web.UI.WebControls.TextBox LyCount;
		
		protected System.Web.UI.WebControls.TextBox SmsCount;
		
		protected System.Web.UI.WebControls.TextBox rate;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator9;
		
		protected System.Web.UI.WebControls.TextBox money;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator10;
		
		protected System.Web.UI.HtmlControls.HtmlSelect jd;
		
		protected System.Web.UI.WebControls.CheckBox limit1;
		
		protected System.Web.UI.WebControls.CheckBox limit2;
		
		protected System.Web.UI.WebControls.CheckBox limit3;
		
		protected System.Web.UI.WebControls.CheckBox limit4;
		
		protected System.Web.UI.WebControls.CheckBox limit5;
		
		protected System.Web.UI.WebControls.CheckBox limit10;
		
		protected System.Web.UI.WebControls.CheckBox limit7;
		
		protected System.Web.UI.WebControls.CheckBox limit8;
		
		protected System.Web.UI.WebControls.CheckBox limit9;
		
		protected System.Web.UI.WebControls.CheckBox limit6;
		
		protected System.Web.UI.WebControls.CheckBox limit11;
		
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator11;
		
		protected System.Web.UI.WebControls.TextBox maxdown;
		
		protected System.Web.UI.WebControls.CheckBox ftp;
		
		protected System.Web.UI.WebControls.TextBox sm;
		
		protected System.Web.UI.WebControls.CheckBox limit12;
		
		protected System.Web.UI.WebControls.CheckBox hide;
		
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidlevel;
		
		protected System.Web.UI.WebControls.Label add;
		
		protected System.Web.UI.WebControls.CheckBox TwoUrl;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator4;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator5;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator6;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator7;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator8;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator9;
		
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator10;
		
		protected System.Web.UI.WebControls.CheckBox tools;
		
		protected System.Web.UI.WebControls.RadioButtonList outlink;
		
		protected System.Web.UI.WebControls.TextBox fromurl1;
		
		protected System.Web.UI.WebControls.TextBox fromurl2;
		
		protected System.Web.UI.WebControls.CheckBox limit13;
		
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Submit1.Click += new System.EventHandler(this.Submit1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		/// <summary>
		/// Doubles every single quote so a value can sit inside a '...' SQL literal: it's becomes
		/// it''s. A null value is returned unchanged.
		/// </summary>
		private static string SqlQuote(string value)
		{
			if (value==null)
			{
				return value;
			}
			return value.Replace("'","''");
		}
		
		/// <summary>
		/// All field conversions run first, so a blank or non-numeric number field throws before
		/// anything is written to the database.
		/// </summary>
		private void Submit1_Click(object sender, System.EventArgs e)
		{
			levelModel.Level1=level.Text.Trim();
			levelModel.Spacesize=Convert.ToInt32(spacesize.Text.Trim());
			levelModel.Uploadsize=Convert.ToInt32(uploadsize.Text.Trim());
			levelModel.Order=order.Text.Trim();
			levelModel.lEnddate=Convert.ToInt32(enddate.Text);
			levelModel.FriendCount=Convert.ToInt32(FriendCount.Text); 
			levelModel.LyCount=Convert.ToInt32(LyCount.Text); 
			levelModel.SmsCount=Convert.ToInt32(SmsCount.Text); 
			levelModel.rate=Convert.ToInt32(rate.Text); 
			levelModel.money=Convert.ToInt32(money.Text); 
			// These flags are stored as "1" when checked and an empty string when not, while hide
			// and tools below use "0" instead.
			levelModel.jd=jd.Value; 
			if (TwoUrl.Checked)
			{
				levelModel.TwoUrl="1";
			}
			else
			{
				levelModel.TwoUrl="";
			}
			if (ftp.Checked)
			{
				levelModel.ftp="1";
			}
			else
			{
				levelModel.ftp="";
			}
			if (limit1.Checked)
			{
				levelModel.limit1="1";
			}
			else
			{
				levelModel.limit1="";
			}
			if (limit2.Checked)
			{
				levelModel.limit2="1";
			}
			else
			{
				levelModel.limit2="";
			}
			if (limit3.Checked)
			{
				levelModel.limit3="1";
			}
			else
			{
				levelModel.limit3="";
			}
			if (limit4.Checked)
			{
				levelModel.limit4="1";
			}
			else
			{
				levelModel.limit4="";
			}
			if (limit5.Checked)
			{
				levelModel.limit5="1";
			}
			else
			{
				levelModel.limit5="";
			}
			if (limit6.Checked)
			{
				levelModel.limit6="1";
			}
			else
			{
				levelModel.limit6="";
			}
			if (limit7.Checked)
			{
				levelModel.limit7="1";
			}
			else
			{
				levelModel.limit7="";
			}
			if (limit8.Checked)
			{
				levelModel.limit8="1";
			}
			else
			{
				levelModel.limit8="";
			}
			if (limit9.Checked)
			{
				levelModel.limit9="1";
			}
			else
			{
				levelModel.limit9="";
			}
			if (limit10.Checked)
			{
				levelModel.limit10="1";
			}
			else
			{
				levelModel.limit10="";
			}
			if (limit11.Checked)
			{
				levelModel.limit11="1";
			}
			else
			{
				levelModel.limit11="";
			}
			if (limit12.Checked)
			{
				levelModel.limit12="1";
			}
			else
			{
				levelModel.limit12="";
			}
			if (limit13.Checked)
			{
				levelModel.limit13="1";
			}
			else
			{
				levelModel.limit13="";
			}
			// maxdown goes through Convert.ToInt16, so values above 32767 throw OverflowException
			// rather than being saved.
			levelModel.maxdown=Convert.ToInt16(maxdown.Text);
			levelModel.sm=sm.Text;
			if (hide.Checked)
			{
				levelModel.hide="1";
			}
			else
			{
				levelModel.hide="0";
			}
			if (tools.Checked)
			{
				levelModel.tools="1";
			}
			else
			{
				levelModel.tools="0";
			}

			levelModel.outlink = outlink.SelectedValue;
			levelModel.fromurl1 = fromurl1.Text; 
			levelModel.fromurl2 = fromurl2.Text; 


			Webdisk.DAL.Config configDal=new Webdisk.DAL.Config();
			// Edit mode uses the same id check as Page_Load; the key used when saving is the
			// original name in hidlevel, not the id.
			if (Request["id"]!=null)
			{
				levelDal.UpdateLevel(levelModel,hidlevel.Value);
				// Users in reg and rows in Config that name the old level are moved to the new
				// name, so a renamed level keeps its members; an unchanged name just rewrites the
				// same value.
				levelDal.ExeSql("update reg set [level]='"+SqlQuote(levelModel.Level1)+"' where [level]='"+SqlQuote(hidlevel.Value)+"'");
				levelDal.ExeSql("update Config set [level]='"+SqlQuote(levelModel.Level1)+"' where [level]='"+SqlQuote(hidlevel.Value)+"'");
				// GetConfig and GetAllLevel are called only after the table updates, so whatever
				// they read reflects the renamed level.
				configDal.GetConfig();
				configDal.GetAllLevel();
				

				if (ftp.Visible)
				{
					if (ftp.Checked)
					{
						Webdisk.DAL.Ftp ftp_=new Webdisk.DAL.Ftp();
						// QuotaMax is the size field times 1024*1024: 5 gives 5242880. The L
						// suffix makes this long arithmetic, so sizes of 2048 and up do not wrap
						// around int. A size of "0" turns the quota off instead.
						if (spacesize.Text!="0")
						{
							ftp_.ExeSql("update UserAccounts set QuotaMax="+int.Parse(spacesize.Text)*1024L*1024+" where [groups]='"+SqlQuote(hidlevel.Value)+"'");
						}
						else
						{
							ftp_.ExeSql("update UserAccounts set QuotaEnable=0 where [groups]='"+SqlQuote(hidlevel.Value)+"'");
						}
						// This statement still matches on the old group name and renames the group
						// last, so it must follow the quota update above, which would otherwise
						// match no rows; MaxDown is rate times 1024, so 100 becomes 102400.
						ftp_.ExeSql("update UserAccounts set MaxDown="+Convert.ToString(int.Parse(rate.Text)*1024)+",[groups]='"+SqlQuote(levelModel.Level1)+"' where [groups]='"+SqlQuote(hidlevel.Value)+"'");
					}
				}

				// Every entry still present in the application cache is removed, not only level
				// data, so no value cached under the old level survives the edit.
				System.Collections.IDictionaryEnumerator cacheItems=Cache.GetEnumerator();
				while (cacheItems.MoveNext())
				{
					string cacheKey=cacheItems.Key.ToString();
					if (Cache[cacheKey]!=null)
					{
						Cache.Remove(cacheKey);
					}
				}

				Webdisk.DAL.Admin adminDal=new Webdisk.DAL.Admin();
				adminDal.WriteLog(xml.GetStr("admin_level_add/leveladmin"),xml.GetStr("admin_level_add/editlevel")+level.Text.Trim());
				// After logging, the success message is shown with admin_level.aspx passed as the
				// page to go to next.
				Webdisk.DBUtility.Tools.info(xml.GetStr("admin_level_add/Successfullymodified"),2,"admin_level.aspx");
			}
			else
			{
				// A new level is inserted from the model alone, without touching reg, Config or
				// FTP rows, and then GetAllLevel is called as after an edit.
				levelDal.AddLevel(levelModel);
				configDal.GetAllLevel();
				Webdisk.DAL.Admin adminDal=new Webdisk.DAL.Admin();
				adminDal.WriteLog(xml.GetStr("admin_level_add/Addalevel"),xml.GetStr("admin_level_add/Addalevel")+level.Text.Trim());
				Webdisk.DBUtility.Tools.info(xml.GetStr("admin_level_add/Successfullyadded"),2,"admin_level.aspx");
			}
		}
	}
}
