using System;
namespace Webdisk.Model {
	/// <summary>
	/// 实体类AllPath(属性说明自动提取数据库字段的描述信息)
	/// </summary>
	[Serializable]
	public class AllPathModel {
		#region Model
		/// <summary>
		/// The key defaults to 0 until assigned, so a new record cannot be told apart by id before
		/// it is saved.
		/// </summary>
		private int _id;
		private string _username;
		private string _postion;
		private string _dirname;
		private string _filename;
		/// <summary>
		/// Nullable, so null (size unknown or not set) is distinct from 0 (an empty file); sums
		/// over records must decide how to treat null.
		/// </summary>
		private long? _filesize;
		private string _fileext;
		private DateTime? _lasttime;
		private string _note;
		private string _share;
		private string _uploadperson;
		private string _mailcode;
		private string _root;
		private int? _mailcodecount;
		/// <summary>
		/// IsDel and userdel are two separate string flags with no shared setter, so setting one
		/// never changes the other; code that tests for deletion must read both.
		/// </summary>
		private string _isdel;
		/// <summary>
		/// The share1 to share4 groups each hold the same four scopes: company, department,
		/// workgroup and user. Code that walks the scopes has to cover all four groups, since the
		/// class keeps nothing that links them.
		/// </summary>
		private string _share1company;
		private string _share1dept;
		private string _share1workgroup;
		private string _share1user;
		private string _share2company;
		private string _share2dept;
		private string _share2workgroup;
		private string _share2user;
		private string _share3company;
		private string _share3dept;
		private string _share3workgroup;
		private string _share3user;
		/// <summary>
		/// These nullable counters start as null, not 0, so incrementing them needs a null check or
		/// the result stays null. For example, a null maildowncount plus 1 gives null.
		/// </summary>
		private int? _maildowntime;
		private int? _maildowncount;
		private string _editperson;
		private string _mark;
		/// <summary>
		/// PickTime and UploadCodeTime are separate from the code strings they describe, so
		/// assigning a new PickCode or UploadCode leaves its time unchanged unless it is set as
		/// well.
		/// </summary>
		private DateTime? _picktime;
		private string _pickcode;
		private string _uploadcode;
		private DateTime? _uploadcodetime;
		private string _share4company;
		private string _share4dept;
		private string _share4workgroup;
		private string _share4user;
		/// <summary>
		/// Stored as free text; this class places no limit on which steps are allowed.
		/// </summary>
		private string _qs;
		private string _lockname;
		/// <summary>
		/// Held as a string, unlike the DateTime? fields here, so nothing in this class parses or
		/// validates it; comparing lock times needs parsing by the caller, and unparsable text must
		/// be expected.
		/// </summary>
		private string _locktime;
		private string _outshare;
		/// <summary>
		/// The only int? flag among mostly string flags, so null, 0 and other values stay distinct
		/// and must all be handled.
		/// </summary>
		private int? _safe;
		private string _userdel;
		/// <summary>
		/// 操作id
		/// </summary>
		public int id {
			set{ _id=value;}
			get{return _id;}
		}
		/// <summary>
		/// 用户名
		/// </summary>
		public string UserName {
			set{ _username=value;}
			get{return _username;}
		}
		/// <summary>
		/// 操作位置
		/// </summary>
		public string Postion {
			set{ _postion=value;}
			get{return _postion;}
		}
		/// <summary>
		/// 文件称
		/// </summary>
		public string DirName {
			set{ _dirname=value;}
			get{return _dirname;}
		}
		/// <summary>
		/// 文件名
		/// </summary>
		public string FileName {
			set{ _filename=value;}
			get{return _filename;}
		}
		/// <summary>
		/// 文件容量
		/// </summary>
		public long? FileSize {
			set{ _filesize=value;}
			get{return _filesize;}
		}
		/// <summary>
		/// 文件类型
		/// </summary>
		public string FileExt {
			set{ _fileext=value;}
			get{return _fileext;}
		}
		/// <summary>
		/// 操作时间
		/// </summary>
		public DateTime? LastTime {
			set{ _lasttime=value;}
			get{return _lasttime;}
		}
		/// <summary>
		/// 文件备注
		/// </summary>
		public string Note {
			set{ _note=value;}
			get{return _note;}
		}
		/// <summary>
		/// 获取共享状态
		/// </summary>
		public string Share {
			set{ _share=value;}
			get{return _share;}
		}
		/// <summary>
		/// 上传人员
		/// </summary>
		public string uploadperson {
			set{ _uploadperson=value;}
			get{return _uploadperson;}
		}
		/// <summary>
		/// 分享给E-mail
		/// </summary>
		public string MailCode {
			set{ _mailcode=value;}
			get{return _mailcode;}
		}
		/// <summary>
		/// 根目录
		/// </summary>
		public string Root {
			set{ _root=value;}
			get{return _root;}
		}
		/// <summary>
		/// 单个文件被转发次数
		/// </summary>
		public int? MailCodecount {
			set{ _mailcodecount=value;}
			get{return _mailcodecount;}
		}
		/// <summary>
		/// 文件夹是否删除
		/// </summary>
		public string IsDel {
			set{ _isdel=value;}
			get{return _isdel;}
		}
		/// <summary>
		/// 共享公司
		/// </summary>
		public string share1company {
			set{ _share1company=value;}
			get{return _share1company;}
		}
		/// <summary>
		/// 共享部门
		/// </summary>
		public string share1dept {
			set{ _share1dept=value;}
			get{return _share1dept;}
		}
		/// <summary>
		/// 共享工作组
		/// </summary>
		public string share1workgroup {
			set{ _share1workgroup=value;}
			get{return _share1workgroup;}
		}
		/// <summary>
		/// 共享用户
		/// </summary>
		public string share1user {
			set{ _share1user=value;}
			get{return _share1user;}
		}
		/// <summary>
		/// 共享公司
		/// </summary>
		public string share2company {
			set{ _share2company=value;}
			get{return _share2company;}
		}
		/// <summary>
		/// 共享部门
		/// </summary>
		public string share2dept {
			set{ _share2dept=value;}
			get{return _share2dept;}
		}
		/// <summary>
		/// 共享工作组
		/// </summary>
		public string share2workgroup {
			set{ _share2workgroup=value;}
			get{return _share2workgroup;}
		}
		/// <summary>
		/// 共享用户
		/// </summary>
		public string share2user {
			set{ _share2user=value;}
			get{return _share2user;}
		}
		/// <summary>
		/// 共享公司
		/// </summary>
		public string share3company {
			set{ _share3company=value;}
			get{return _share3company;}
		}
		/// <summary>
		/// 共享部门
		/// </summary>
		public string share3dept {
			set{ _share3dept=value;}
			get{return _share3dept;}
		}
		/// <summary>
		/// 共享工作组
		/// </summary>
		public string share3workgroup {
			set{ _share3workgroup=value;}
			get{return _share3workgroup;}
		}
		/// <summary>
		/// 共享用户
		/// </summary>
		public string share3user {
			set{ _share3user=value;}
			get{return _share3user;}
		}
		/// <summary>
		/// 分享E-mail链接时间
		/// </summary>
		public int? maildowntime {
			set{ _maildowntime=value;}
			get{return _maildowntime;}
		}
		/// <summary>
		/// E-mail链接下载次数
		/// </summary>
		public int? maildowncount {
			set{ _maildowncount=value;}
			get{return _maildowncount;}
		}
		/// <summary>
		/// 编辑用户
		/// </summary>
		public string editperson {
			set{ _editperson=value;}
			get{return _editperson;}
		}
		/// <summary>
		/// 标记文件
		/// </summary>
		public string mark {
			set{ _mark=value;}
			get{return _mark;}
		}
		/// <summary>
		/// 取件码创建时间
		/// </summary>
		public DateTime? PickTime {
			set{ _picktime=value;}
			get{return _picktime;}
		}
		/// <summary>
		/// 取件码
		/// </summary>
		public string PickCode {
			set{ _pickcode=value;}
			get{return _pickcode;}
		}
		/// <summary>
		/// 上传节点代码
		/// </summary>
		public string UploadCode {
			set{ _uploadcode=value;}
			get{return _uploadcode;}
		}
		/// <summary>
		/// 上传节点代码创建时间
		/// </summary>
		public DateTime? UploadCodeTime {
			set{ _uploadcodetime=value;}
			get{return _uploadcodetime;}
		}
		/// <summary>
		/// 共享公司
		/// </summary>
		public string share4company {
			set{ _share4company=value;}
			get{return _share4company;}
		}
		/// <summary>
		/// 共享部门
		/// </summary>
		public string share4dept {
			set{ _share4dept=value;}
			get{return _share4dept;}
		}
		/// <summary>
		/// 共享工作组
		/// </summary>
		public string share4workgroup {
			set{ _share4workgroup=value;}
			get{return _share4workgroup;}
		}
		/// <summary>
		/// 共享用户
		/// </summary>
		public string share4user {
			set{ _share4user=value;}
			get{return _share4user;}
		}
		/// <summary>
		/// 审批流程步骤
		/// </summary>
		public string qs {
			set{ _qs=value;}
			get{return _qs;}
		}
		/// <summary>
		/// 锁定文件名
		/// </summary>
		public string lockname {
			set{ _lockname=value;}
			get{return _lockname;}
		}
		/// <summary>
		/// 锁定时间
		/// </summary>
		public string locktime {
			set{ _locktime=value;}
			get{return _locktime;}
		}
		/// <summary>
		/// 外部共享
		/// </summary>
		public string outshare {
			set{ _outshare=value;}
			get{return _outshare;}
		}
		/// <summary>
		/// 文个程序标
		/// </summary>
		public int? safe {
			set{ _safe=value;}
			get{return _safe;}
		}
		/// <summary>
		/// 用户删除的标志
		/// </summary>
		public string userdel {
			set{ _userdel=value;}
			get{return _userdel;}
		}
		#endregion Model
	}
}
