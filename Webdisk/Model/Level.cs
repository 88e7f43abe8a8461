/*
 * Holds one user level's settings as plain fields. Each field is exposed through a property whose
 * setter stores the value unchanged and whose getter returns it. No property validates, converts
 * or refers to another, so any consistency between fields, such as space size against upload size,
 * is left to whoever fills the object. A new instance has null in every string field and 0 in
 * every int field until set, and the class keeps no other state.
 */
namespace Webdisk.Model
{
	/// <summary>
	/// Level:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
	public class Level
	{
		/// <summary>
		/// The constructor assigns nothing, so callers must set every property they rely on. A
		/// fresh object reads null for Order and 0 for Spacesize.
		/// </summary>
		public Level()
		{}
		#region Model
		/// <summary>
		/// Backing field for the Level1 property. A property named Level could not be declared
		/// here, because C# forbids a member from sharing its enclosing type's name.
		/// </summary>
		private string l_Level;
		private int l_spacesize;
		private int l_uploadsize;
		/// <summary>
		/// Order is kept as text, so an ordinal string sort on it puts "10" before "9".
		/// </summary>
		private string l_order;
		private int l_lenddate;
		private string l_TwoUrl;
		private int l_FriendCount;
		private int l_LyCount;
		private int l_SmsCount;
		/// <summary>
		/// Stored as an int, so rate cannot hold a fraction such as 1.5.
		/// </summary>
		private int l_rate;
		private int l_money;
		private string l_jd;
		/// <summary>
		/// The limit fields hold their permission values as strings. Nothing in this class parses
		/// them or restricts the text they accept, so any value, including empty or null, passes
		/// through as-is.
		/// </summary>
		private string l_limit1;
		private string l_limit2;
		private string l_limit3;
		private string l_limit4;
		private string l_limit5;
		private string l_limit6;
		private string l_limit7;
		private string l_limit8;
		private string l_limit9;
		private string l_limit10;
		private string l_limit11;
		private string l_limit12;
		/// <summary>
		/// Any int is accepted here, including zero or a negative number.
		/// </summary>
		private int l_maxdown;
		private string l_ftp;
		private string l_sm;
        private string l_hide;
        private string l_tools;
        /// <summary>
        /// From here on, each field is declared directly above its property, while the earlier
        /// fields are grouped at the top of the region. Both kinds behave the same way.
        /// </summary>
        private string l_limit14;
        public string limit14
        {
            set { l_limit14 = value; }
            get { return l_limit14; }
        }
        private string l_limit13;
        public string limit13
        {
            set { l_limit13 = value; }
            get { return l_limit13; }
        }
        private string l_outlink;
        public string outlink
        {
            set { l_outlink = value; }
            get { return l_outlink; }
        }
        private string l_fromurl1;
        public string fromurl1
        {
            set { l_fromurl1 = value; }
            get { return l_fromurl1; }
        }
        private string l_fromurl2;
        public string fromurl2
        {
            set { l_fromurl2 = value; }
            get { return l_fromurl2; }
        }
        public string tools
        {
            set { l_tools = value; }
            get { return l_tools; }
        }
        public string hide
        {
            set { l_hide = value; }
            get { return l_hide; }
        }
        public string Level1
		{
			set{ l_Level=value;}
			get{return l_Level;}
		}
		/// <summary>
		/// 空间容量
		/// </summary>
		public int Spacesize
		{
			set{ l_spacesize=value;}
			get{return l_spacesize;}
		}
		/// <summary>
		/// 单文件上传限制
		/// </summary>
		public int Uploadsize
		{
			set{ l_uploadsize=value;}
			get{return l_uploadsize;}
		}
		/// <summary>
		/// 排列顺序
		/// </summary>
		public string Order
		{
			set{ l_order=value;}
			get{return l_order;}
		}
		/// <summary>
		/// 时间
		/// </summary>
		public int lEnddate
		{
			set{ l_lenddate=value;}
			get{return l_lenddate;}
		}
		/// <summary>
		/// 二级域名
		/// </summary>
		public string TwoUrl
		{
			set{ l_TwoUrl=value;}
			get{return l_TwoUrl;}
		}
		/// <summary>
		/// 好友数
		/// </summary>
		public int FriendCount
		{
			set{ l_FriendCount=value;}
			get{return l_FriendCount;}
		}
		/// <summary>
		/// 留言数
		/// </summary>
		public int LyCount
		{
			set{ l_LyCount=value;}
			get{return l_LyCount;}
		}
		/// <summary>
		/// 消息数
		/// </summary>
		public int SmsCount
		{
			set{ l_SmsCount=value;}
			get{return l_SmsCount;}
		}
		/// <summary>
		/// 汇率
		/// </summary>
		public int rate
		{
			set{ l_rate=value;}
			get{return l_rate;}
		}
		/// <summary>
		/// 价格
		/// </summary>
		public int money
		{
			set{ l_money=value;}
			get{return l_money;}
		}
		/// <summary>
		/// 用户组说明
		/// </summary>
		public string jd
		{
			set{ l_jd=value;}
			get{return l_jd;}
		}
		/// <summary>
		/// 可添加目录
		/// </summary>
		public string limit1
		{
			set{ l_limit1=value;}
			get{return l_limit1;}
		}
		/// <summary>
		/// 可修改目录
		/// </summary>
		public string limit2
		{
			set{ l_limit2=value;}
			get{return l_limit2;}
		}
		/// <summary>
		/// 可删除目录
		/// </summary>
		public string limit3
		{
			set{ l_limit3=value;}
			get{return l_limit3;}
		}
		/// <summary>
		/// 可上传文件
		/// </summary>
		public string limit4
		{
			set{ l_limit4=value;}
			get{return l_limit4;}
		}
		/// <summary>
		/// 可修改文件
		/// </summary>
		public string limit5
		{
			set{ l_limit5=value;}
			get{return l_limit5;}
		}
		/// <summary>
		/// 可删除修改文件
		/// </summary>
		public string limit6
		{
			set{ l_limit6=value;}
			get{return l_limit6;}
		}
		/// <summary>
		/// 可解压缩文件
		/// </summary>
		public string limit7
		{
			set{ l_limit7=value;}
			get{return l_limit7;}
		}
		/// <summary>
		/// 可批量移动文件
		/// </summary>
		public string limit8
		{
			set{ l_limit8=value;}
			get{return l_limit8;}
		}
		/// <summary>
		/// 可批量删除文件
		/// </summary>
		public string limit9
		{
			set{ l_limit9=value;}
			get{return l_limit9;}
		}
		/// <summary>
		/// 可使用二级域名访问
		/// </summary>
		public string limit10
		{
			set{ l_limit10=value;}
			get{return l_limit10;}
		}
        /// <summary>
        /// 可防外部调用
        /// </summary>
        public string limit11
        {
            set { l_limit11 = value; }
            get { return l_limit11; }
        }
		/// <summary>
		/// 可修改密码
		/// </summary>
		public string limit12
		{
			set{ l_limit12=value;}
			get{return l_limit12;}
		}
		/// <summary>
		/// 同时下载限制人数
		/// </summary>
		public int maxdown
		{
			set{ l_maxdown=value;}
			get{return l_maxdown;}
		}
		/// <summary>
		/// ftp同步
		/// </summary>
		public string ftp
		{
			set{ l_ftp=value;}
			get{return l_ftp;}
		}
		/// <summary>
		/// 网盘名称
		/// </summary>
		public string sm
		{
			// Like every other property, sm has no checks, so null or an empty string is accepted
			// and later read back unchanged.
			set{ l_sm=value;}
			get{return l_sm;}
		}
		#endregion Model

	}
}
