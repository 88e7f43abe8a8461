<%@ Page Language="C#" Inherits="Webdisk.myspace" AutoEventWireup="false" %>
<html>
<head><title><%= Title %></title></head>
<body>
<form id="form1" method="post" runat="server">
<script type="text/javascript">document.form1=document.getElementById('form1');var spaceuser='<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(ViewState["username"])) %>';</script>
<h2><%= Title %></h2>
<div><%= urlstr %></div>
<div><asp:Label ID="gg" runat="server" /></div>
<div><%= adv5 %></div>
<input type="hidden" id="hiduser" runat="server" />
<input type="hidden" id="hidpath" runat="server" />
<input type="hidden" id="hidurl" runat="server" />
<div>
<asp:Button ID="btn_upload" runat="server" Text="上传文件" OnClientClick="window.open('upload.aspx?out=1&Path='+encodeURIComponent(document.getElementById('hidpath').value||spaceuser+'/'),'upload','width=520,height=420,resizable=1,scrollbars=1');return false;" />
<input type="button" id="Submit1" runat="server" value="留言" onclick="window.open('ly_input.aspx?username='+encodeURIComponent(spaceuser),'ly_input','width=460,height=360,resizable=1');" />
<asp:Button ID="btn_return1" runat="server" Text="返回" OnClientClick="history.go(-1);return false;" />
</div>
<table style="display:none">
<tr id="vcode" runat="server"><td><input type="text" id="Text1" runat="server" /><asp:Image ID="Image1" runat="server" AlternateText="验证码" /></td></tr>
<tr><td><input type="text" id="Text3" runat="server" /></td></tr>
</table>
<iframe name="content" id="content" src="mypane.aspx?username=<%= Server.UrlEncode(Convert.ToString(ViewState["username"])) %>" width="100%" height="500" frameborder="0"></iframe>
<h3>留言</h3>
<iframe name="ly" id="ly" src="myly.aspx?username=<%= Server.UrlEncode(Convert.ToString(ViewState["username"])) %>" width="100%" height="400" frameborder="0"></iframe>
<div><%= bottom %></div>
</form>
</body>
</html>
