<%@ Page Language="C#" Inherits="Webdisk.editfile" %>
<html>
<head><title>编辑文件</title></head>
<body>
<form id="Form1" method="post" runat="server">
<div><asp:ImageButton ID="homeLink" runat="server" ImageUrl="images/return.gif" AlternateText="返回" />
<asp:Label ID="Header" runat="server" /></div>
<div><asp:TextBox ID="CodeText" runat="server" TextMode="MultiLine" Rows="25" Columns="100" Wrap="false" /></div>
<div><asp:CheckBox ID="CheckBox1" runat="server" Text="自动换行" AutoPostBack="true" /></div>
<div><input type="submit" id="SaveBtn" runat="server" value="保存" />
另存为 <input type="text" id="SaveAsTxt" runat="server" /> <input type="submit" id="SaveAs" runat="server" value="另存" />
<input type="button" id="Submit3" runat="server" visible="false" /><input type="button" id="Button1" runat="server" visible="false" /></div>
</form>
</body>
</html>
