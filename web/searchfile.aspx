<%@ Page Language="C#" Inherits="Webdisk.searchfile" AutoEventWireup="false" %>
<html>
<head><title>搜索文件</title></head>
<body>
<form id="searchform" method="post" action="<%= Request.QueryString["action"] == "mypane" ? "mypane.aspx" : "ContentPane.aspx" %>?Path=<%= HttpUtility.UrlEncode(Request.QueryString["path"]) %>">
<input type="hidden" id="Hidpath" runat="server" />
<input type="hidden" name="toFind" value="1" />
<table>
<tr><td>搜索位置</td><td><asp:Label ID="path" runat="server" /> <input type="checkbox" name="zi" value="1" />包含子目录</td></tr>
<tr><td>名称包含</td><td><input type="text" name="txtname" /></td></tr>
<tr><td>修改时间</td><td><input type="text" name="txttime1" /> 至 <input type="text" name="txttime2" />（如 2008-1-1）</td></tr>
<tr><td>大小(KB)</td><td><input type="text" name="txtsize1" /> 至 <input type="text" name="txtsize2" /></td></tr>
<tr><td>扩展名</td><td><input type="text" name="txttype" /></td></tr>
<tr><td></td><td><input type="submit" value="搜索" /></td></tr>
</table>
</form>
</body>
</html>
