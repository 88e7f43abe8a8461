<%@ Page Language="C#" Inherits="Webdisk.admin_copyurl_add" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>复制链接</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3><asp:Label ID="add" runat="server" Text="添加复制链接" /></h3>
<table>
<tr><td>名称</td><td><asp:TextBox ID="title" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="title" ErrorMessage="请输入名称">*</asp:RequiredFieldValidator></td></tr>
<tr><td>代码</td><td><asp:TextBox ID="code" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="code" ErrorMessage="请输入代码">*</asp:RequiredFieldValidator>（{fileurl} 代表文件地址）</td></tr>
<tr><td>文件类型</td><td><asp:TextBox ID="type" runat="server" />（扩展名，逗号分隔，留空为全部）</td></tr>
<tr><td></td><td><asp:CheckBox ID="sht" runat="server" Text="显示" /> <asp:CheckBox ID="mr" runat="server" Text="默认" /><asp:CheckBox ID="CheckBox1" runat="server" Visible="false" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="添加" /> <a href="admin_copyurl.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
