<%@ Page Language="C#" Inherits="Webdisk.ftpupload" AutoEventWireup="true" %>
<html>
<head><title>FTP上传</title></head>
<body>
<form id="Form1" method="post" runat="server">
<div>上传到：<asp:Label ID="txtpath" runat="server" /></div>
<input type="hidden" id="path" runat="server" />
<input type="hidden" id="para" name="para" value="<%= para %>" />
<script type="text/javascript">
// FTP上传控件传完一个文件或文件夹后调用：登记到网盘
function ftpdone(str){ftpupload.pro(str,document.getElementById('path').value,function(r){if(r&&r.error)alert(r.error.Message);});}
</script>
<div><a href="upload.aspx?Path=<%= Server.UrlEncode(path.Value) %><%= outstr == null ? "" : "&" + outstr.Substring(1) %>">返回</a></div>
</form>
</body>
</html>
