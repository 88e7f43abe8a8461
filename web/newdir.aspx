<%@ Page Language="C#" AutoEventWireup="false" %>
<% string path = Request.QueryString["path"]; if (path == null || path == "") path = "/"; %>
<html>
<head><title>新建文件夹</title>
<script type="text/javascript">
function send() {
	var f = document.getElementById('newdirform');
	f.cmd.value = 'newFolder|' + f.dirname.value + '|' + f.dirpath.value;
	if (f.dirname.value == '') { alert('请输入文件夹名称'); return false; }
	return true;
}
</script>
</head>
<body>
<form id="newdirform" method="post" action="ContentPane.aspx?Path=<%= HttpUtility.UrlEncode(path) %>" onsubmit="return send()">
<input type="hidden" name="dirpath" value="<%= HttpUtility.HtmlAttributeEncode(path) %>" />
<input type="hidden" name="cmd" value="" />
新文件夹名：<input type="text" name="dirname" />
<input type="submit" value="确定" />
<input type="button" value="取消" onclick="location.href='ContentPane.aspx?Path=<%= HttpUtility.UrlEncode(path) %>'" />
</form>
</body>
</html>
