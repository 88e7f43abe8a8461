<%@ Page Language="C#" Inherits="Webdisk.admin_kind2" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>二级分类管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>二级分类管理</h3>
<div><a href="admin_kind1.aspx">一级分类管理</a> 所属一级分类：<asp:DropDownList ID="root3" runat="server" AutoPostBack="true" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" />
<asp:BoundColumn DataField="root" HeaderText="一级分类编号" />
<asp:BoundColumn DataField="rootkind2" HeaderText="一级分类" />
<asp:BoundColumn DataField="kind" HeaderText="分类名称" />
<asp:BoundColumn DataField="korder" HeaderText="排序" />
<asp:ButtonColumn CommandName="edit" Text="修改" HeaderText="修改" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
<h4>添加分类</h4>
<div>一级分类：<asp:DropDownList ID="root1" runat="server" />
名称：<input type="text" id="kind1" runat="server" />
排序：<input type="text" id="korder1" runat="server" value="0" size="5" />
<asp:Button ID="btnlock" runat="server" Text="添加" /></div>
<asp:Panel ID="Panel1" runat="server" Visible="false">
<h4>修改分类</h4>
<div>一级分类：<asp:DropDownList ID="root2" runat="server" />
名称：<input type="text" id="kind2" runat="server" />
排序：<input type="text" id="korder2" runat="server" size="5" />
<input type="hidden" id="hidid" runat="server" />
<asp:Button ID="Button1" runat="server" Text="保存" /></div>
</asp:Panel>
</form>
</body>
</html>
