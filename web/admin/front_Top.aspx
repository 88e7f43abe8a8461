<%@ Page Language="C#" Inherits="Webdisk.admin_Top" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>管理菜单</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<div>网站管理 <%= var %> <%= info %></div>
<div>
<a href="admin_main.aspx" target="main">管理首页</a> |
<a href="admin_config.aspx" target="main">网站设置</a> |
<a href="admin_level.aspx" target="main">用户等级</a> |
<a href="admin_team.aspx" target="main">存储分组</a> |
<a href="admin_user.aspx" target="main">用户管理</a> |
<a href="Admin_search.aspx" target="main">用户搜索</a> |
<a href="admin_import_user.aspx" target="main">导入用户</a> |
<a href="admin_otherlogin.aspx" target="main">子帐号</a> |
<a href="admin_ftpuser.aspx" target="main">FTP用户</a> |
<a href="admin_plugin_ftpupload.aspx" target="main">FTP上传插件</a>
</div>
<div>
<a href="Admin_sharemanage.aspx" target="main">共享管理</a> |
<a href="admin_pick.aspx" target="main">提取码管理</a> |
<a href="admin_kind1.aspx" target="main">共享一级分类</a> |
<a href="admin_kind2.aspx" target="main">共享二级分类</a> |
<a href="admin_ord.aspx" target="main">订单管理</a> |
<a href="admin_downcount.aspx" target="main">下载统计</a> |
<a href="admin_gg.aspx" target="main">公告管理</a> |
<a href="admin_jb.aspx" target="main">举报管理</a> |
<a href="admin_ly.aspx" target="main">留言管理</a> |
<a href="admin_sms.aspx" target="main">短消息管理</a>
</div>
<div>
<a href="admin_copyurl.aspx" target="main">复制链接设置</a> |
<a href="admin_copyurl_see.aspx" target="main">短网址管理</a> |
<a href="admin_transfer.aspx" target="main">转向管理</a> |
<a href="admin_menu.aspx" target="main">菜单管理</a> |
<a href="admin_style.aspx" target="main">风格管理</a> |
<a href="admin_template.aspx" target="main">模板管理</a> |
<a href="admin_log.aspx" target="main">日志管理</a> |
<a href="admin_exesql.aspx" target="main">执行SQL</a> |
<a href="admin_clean.aspx" target="main">数据清理</a> |
<a href="admin_info/info.aspx" target="main">服务器信息</a> |
<a href="admin_editpass.aspx" target="main">修改密码</a> |
<a href="index.aspx" target="_top">退出</a>
</div>
</form>
</body>
</html>
