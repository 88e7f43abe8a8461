<%@ Page Language="C#" Inherits="Webdisk.admin_kind1" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>一级分类管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>一级分类管理</h3>
<div><a href="admin_kind2.aspx">二级分类管理</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" />
<asp:BoundColumn DataField="kind" HeaderText="分类名称" />
<asp:BoundColumn DataField="korder" HeaderText="排序" />
<asp:TemplateColumn HeaderText="修改"><ItemTemplate><a href='admin_kind1.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'>修改</a></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
<h4>添加分类</h4>
<div>名称：<input type="text" id="kind1" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="kind1" ErrorMessage="请输入名称" ValidationGroup="add">*</asp:RequiredFieldValidator>
排序：<input type="text" id="korder1" runat="server" value="0" size="5" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="korder1" ErrorMessage="请输入排序" ValidationGroup="add">*</asp:RequiredFieldValidator>
<asp:Button ID="btnlock" runat="server" Text="添加" ValidationGroup="add" /></div>
<asp:Panel ID="Panel1" runat="server" Visible="false">
<h4>修改分类</h4>
<div>名称：<input type="text" id="kind2" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="kind2" ErrorMessage="请输入名称" ValidationGroup="edit">*</asp:RequiredFieldValidator>
排序：<input type="text" id="korder2" runat="server" size="5" /><asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="korder2" ErrorMessage="请输入排序" ValidationGroup="edit">*</asp:RequiredFieldValidator>
<input type="hidden" id="hidid" runat="server" />
<asp:Button ID="Button1" runat="server" Text="保存" ValidationGroup="edit" /></div>
</asp:Panel>
</form>
</body>
</html>
