<%@ Page Language="C#" Inherits="Webdisk.admin_level" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>用户等级管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>用户等级管理</h3>
<div><a href="admin_level_add.aspx">添加等级</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" DataKeyField="id">
<Columns>
<asp:BoundColumn DataField="level" HeaderText="等级" />
<asp:BoundColumn DataField="sm" HeaderText="说明" />
<asp:BoundColumn DataField="spacesize" HeaderText="空间(M)" />
<asp:BoundColumn DataField="uploadsize" HeaderText="单文件(M)" />
<asp:BoundColumn DataField="enddate" HeaderText="有效期(天)" />
<asp:BoundColumn DataField="money" HeaderText="价格" />
<asp:BoundColumn DataField="jd" HeaderText="计费周期" />
<asp:BoundColumn DataField="TwoUrl" HeaderText="二级域名" />
<asp:BoundColumn DataField="order" HeaderText="排序" />
<asp:HyperLinkColumn Text="修改" DataNavigateUrlField="id" DataNavigateUrlFormatString="admin_level_add.aspx?id={0}" />
<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
