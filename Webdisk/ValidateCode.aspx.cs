/*
 * Serves a CAPTCHA-style image. Each request builds a five-character code, stores it in the
 * session and as an encrypted cookie, and writes it to the response as a noisy GIF. The public
 * static IsShown compares a submitted code with the session copy and removes it. A code can
 * therefore be checked only after its image has been requested in the same session, and only once.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Webdisk.DBUtility;

namespace Webdisk
{
	/// <summary>
	/// ValidateCode 的摘要说明。
	/// </summary>
	public class ValidateCode : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
            string strChars = CreateCheckCode();
				

            //输出验证码图片
            PutImageCode(strChars); 
		}

        #region 生成随机验证码
        /// <summary>
        /// 生成随机验证码
        /// </summary>
        /// <returns>验证码</returns>
        private string CreateCheckCode()
        {
            //生成随机验证码
            string strChars = string.Empty;
            // Uses a default-seeded Random; IsShown checks against the session copy, not against a
            // value this generator can reproduce.
            Random rand = new Random();
            char onechar;
            int intDesc;

            // Each of the five characters comes from one draw. An odd draw gives 65 + n % 26, and
            // since an odd n modulo 26 stays odd, only B, D, F … Z appear. An even draw gives 49 +
            // n % 9, which is '1'–'9' and never '0'. For example, 27 gives 'B' and 10 gives '2'.
            for (int i = 0; i < 5; i++)
            {
                intDesc = rand.Next();
                if (intDesc % 2 != 0)
                    onechar = (char)(65 + (ushort)(intDesc % 26));
                else
                    onechar = (char)(49 + (ushort)(intDesc % 9));
                strChars += onechar.ToString();
            }


            // The cookie holds an encrypted copy under Tools.Key; the plain session copy is the
            // one IsShown consumes.
            Response.Cookies.Add(new HttpCookie("CheckCode", Webdisk.DBUtility.Tools.Encrypt(strChars, Webdisk.DBUtility.Tools.Key)));
            Session["CheckCode"] = strChars;//登录、注册、留言按服务端这一份校验，用过一次即作废
			
            return strChars;
        }

        /// <summary>
        /// code 是否与最近一张验证码图片上的码相同（不分大小写）；每张图片的码只能比较一次
        /// </summary>
        public static bool IsShown(string code)
        {
            // The entry is removed before comparing, so a second call with the same code returns
            // false. A missing or empty entry always fails. The comparison ignores case, so
            // "B3K2Q" matches "b3k2q".
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            string shown = session["CheckCode"] == null ? "" : session["CheckCode"].ToString();
            session.Remove("CheckCode");
            return shown != "" && string.Compare(shown, code, true) == 0;
        }
        #endregion

        #region 生成验证码图像，并输出
        /// <summary>
        /// 绘制验证码图像，并输出到客户端
        /// </summary>
        /// <param name="checkCode">验证码</param>
        private void PutImageCode(string checkCode)
        {
            // An empty code produces no response body.
            if (checkCode == null || checkCode.Trim() == string.Empty)
                return;
            

            // Width allows 12.5 px per character, rounded up: five characters give 62.5, so 63 px
            // wide by 22 high.
            System.Drawing.Bitmap image = new System.Drawing.Bitmap((int)Math.Ceiling((checkCode.Length * 12.5)), 22);

            System.Drawing.Graphics g = Graphics.FromImage(image);

            // The finally block disposes the graphics and bitmap even if drawing or saving throws.
            try
            {
                //生成随机生成器
                Random random = new Random();

                //清空图片背景色
                g.Clear(Color.White);

                //画图片的背景噪音线
                for (int i = 0; i < 25; i++)
                {
                    // Twenty-five silver lines with random endpoints are drawn before the text so
                    // the text lies over them.
                    int x1 = random.Next(image.Width);
                    int x2 = random.Next(image.Width);
                    int y1 = random.Next(image.Height);
                    int y2 = random.Next(image.Height);

                    g.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
                }

                Font font = new System.Drawing.Font("Arial", 12, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic));
                // The gradient runs from blue to dark red across the whole bitmap at 1.2 degrees,
                // scaled with the rectangle.
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height), Color.Blue, Color.DarkRed, 1.2f, true);
                g.DrawString(checkCode, font, brush, 2, 2);


                //画图片的前景噪音点
                for (int i = 0; i < 100; i++)
                {
                    int x = random.Next(image.Width);
                    int y = random.Next(image.Height);

                    // Random.Next() is non-negative, so the alpha byte of each of the 100 noise
                    // pixels is below 128.
                    image.SetPixel(x, y, Color.FromArgb(random.Next()));
                }

                //画图片的边框线
                g.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);

                //保存图片数据
                MemoryStream stream = new MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);

                //输出图片
                Response.ClearContent();
                // ClearContent drops any buffered output so only the GIF bytes follow this content
                // type.
                Response.ContentType = "image/Gif";
                Response.BinaryWrite(stream.ToArray());
            }
            finally
            {
                g.Dispose();
                image.Dispose();
            }
        }
        #endregion

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
