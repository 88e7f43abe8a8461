using System;
namespace Webdisk.Model {
	/// <summary>
	/// Admin_Log:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
	[Serializable]
	public class Admin_Log {
		/// <summary>
		/// The empty constructor leaves ID at 0 and every other field null; the class is marked
		/// Serializable, so any field added later must also be of a serializable type.
		/// </summary>
		public Admin_Log() { }
		#region Model
		/// <summary>
		/// Every property setter stores its value as given, with no check, trimming or default, so
		/// any rule on format or range has to be enforced wherever records are built or read.
		/// </summary>
		private int _id;
		private string _actionpostion;
		private string _action;
		/// <summary>
		/// Nullable, so an entry whose time was never set holds null rather than DateTime.MinValue;
		/// readers must handle null before formatting or sorting by time.
		/// </summary>
		private DateTime? _actiontime;
		private string _ip;
		private string _actionuser;
		private string _type;
		private string _touser;
		private string _hostname;
		/// <summary>
		/// 操作ID
		/// </summary>
		public int ID {
			set{ _id=value;}
			get{return _id;}
		}
		/// <summary>
		/// 操作位置/类型
		/// </summary>
		public string ActionPostion {
			set{ _actionpostion=value;}
			get{return _actionpostion;}
		}
		/// <summary>
		/// 操作内容
		/// </summary>
		public string Action {
			set{ _action=value;}
			get{return _action;}
		}
		/// <summary>
		/// 操作时间
		/// </summary>
		public DateTime? ActionTime {
			set{ _actiontime=value;}
			get{return _actiontime;}
		}
		/// <summary>
		/// IP
		/// </summary>
		public string IP {
			set{ _ip=value;}
			get{return _ip;}
		}
		/// <summary>
		/// 操作用户
		/// </summary>
		public string ActionUser {
			set{ _actionuser=value;}
			get{return _actionuser;}
		}
		/// <summary>
		/// 类型
		/// </summary>
		public string type {
			set{ _type=value;}
			get{return _type;}
		}
		/// <summary>
		/// to user
		/// </summary>
		public string ToUser {
			set{ _touser=value;}
			get{return _touser;}
		}
		/// <summary>
		/// 客户端计算机名
		/// </summary>
		public string hostname {
			set{ _hostname=value;}
			get{return _hostname;}
		}
		#endregion Model
	}
}
