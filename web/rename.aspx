<%@ Page Language="C#" AutoEventWireup="false" %>
<%
string path = Request.QueryString["path"]; if (path == null || path == "") path = "/";
string folder = Request.QueryString["Folder"] == "Folder" ? "Folder" : "File";
string name = Request.QueryString["name"]; if (name == null) name = "";
string name2 = Request.QueryString["name2"]; if (name2 == null) name2 = "";
string ext = folder == "File" && name.LastIndexOf(".") != -1 ? name.Substring(name.LastIndexOf(".")) : "";
string basename = name.Substring(0, name.Length - ext.Length);
%>
<html>
<head><title>改名</title>
<script type="text/javascript">
function send() {
	var f = document.getElementById('renameform');
	f.cmd.value = 'Rename|' + f.oldname.value + '|' + f.dirpath.value + '|' + f.kind.value + '|' + f.oldpath.value + '|' + f.newname.value;
	if (f.newname.value == '') { alert('请输入新名称'); return false; }
	return true;
}
</script>
</head>
<body>
<form id="renameform" method="post" action="ContentPane.aspx?Path=<%= HttpUtility.UrlEncode(path) %>" onsubmit="return send()">
<input type="hidden" name="oldname" value="<%= HttpUtility.HtmlAttributeEncode(name) %>" />
<input type="hidden" name="dirpath" value="<%= HttpUtility.HtmlAttributeEncode(path) %>" />
<input type="hidden" name="kind" value="<%= folder %>" />
<input type="hidden" name="oldpath" value="<%= HttpUtility.HtmlAttributeEncode(name2) %>" />
<input type="hidden" name="cmd" value="" />
<%= Server.HtmlEncode(name) %> 改名为：<input type="text" name="newname" value="<%= HttpUtility.HtmlAttributeEncode(basename) %>" /><%= Server.HtmlEncode(ext) %>
<input type="submit" value="确定" />
<input type="button" value="取消" onclick="location.href='ContentPane.aspx?Path=<%= HttpUtility.UrlEncode(path) %>'" />
</form>
</body>
</html>
