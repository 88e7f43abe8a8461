/*
 * Serves as a base page for JSON-driven requests. During Load it reads the "json" request value,
 * parses it into a Parser and marks the request as ajax. Derived pages then read fields through
 * Json or Act, set ReturnValue, and call Push to replace the whole response with that text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace JsonHelper
{
    public class JsonBasePage : System.Web.UI.Page
    {
        public JsonBasePage()
        {
            // This handler is attached in the constructor, so it runs before any Load handler a
            // derived page attaches afterwards, and Json is already filled by then.
            InitializeComponent();
        }


        Parser tJson = null;
        string paramJson = "";
        string returnValue = "null";
        bool isAjax = false;//请求是否为ajax


        /// <summary>
        /// 请求是否为ajax
        /// </summary>
        public bool IsAjax
        {
            get
            {
                return isAjax;
            }
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {

            // Request.Params looks across the query string, form, cookies and server variables.
            paramJson = Request.Params["json"];

            if (paramJson == null)
            {
                paramJson = "";
                return;
            }
            tJson = new Parser(paramJson);
            isAjax = true;
        }

        /// <summary>
        /// 前台传来的json对象
        /// </summary>
        public Parser Json
        {
            get
            {
                // This covers access when Load found no "json" value: a Parser over "" holds no
                // object, so every getter returns its default.
                if (tJson == null)
                    tJson = new Parser(paramJson);
                return tJson;
            }
        }

        /// <summary>
        /// 要返回的内容
        /// </summary>
        public String ReturnValue
        {
            get
            {
                return returnValue;
            }
            set
            {
                returnValue = value;
            }
        }

        /// <summary>
        /// Act
        /// </summary>
        public string Act
        {
            get
            {
                // For example, {"act":"Save"} gives "save", and a missing act gives "".
                return Json.GetStringParse("act", "").ToLower();
            }
        }


        /// <summary>
        /// 发送返回数据
        /// </summary>
        /// <param name="returnValue">返回数据</param>
        public void Push(string returnValue)
        {
            // Clearing first drops any page markup already buffered, so only the given text is
            // sent; End then stops further page processing.
            Response.Clear();
            Response.Write(returnValue);
            Response.End();
        }

        /// <summary>
        /// 使用默认的返回数据returnValue
        /// </summary>
        public void Push()
        {
            Push(returnValue);
        }

        /// <summary>
        /// 用户是否已登录
        /// </summary>
        public void UserIsLogin()
        {
            if (!User.Identity.IsAuthenticated)
            {
                Push("loginbad");
            }
        }

    }
}
