<%@ Page Language="C#" Inherits="Webdisk.admin_otherlogin" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>子帐户管理</title>
<script type="text/javascript">
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>子帐户管理</h3>
<div>所属用户：<asp:TextBox ID="key" runat="server" /> <asp:Button ID="Button2" runat="server" Text="查找" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="id" HeaderText="编号" SortExpression="id" />
<asp:BoundColumn DataField="username" HeaderText="所属用户" SortExpression="username" />
<asp:TemplateColumn HeaderText="权限"><ItemTemplate><%# Show(Convert.ToString(DataBinder.Eval(Container.DataItem,"limit1")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit2")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit3")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit4")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit5")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit6")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit7")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit8")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit9")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit10")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit11")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit12")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit13")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit14")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit15"))) %></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div><asp:Button ID="btndel" runat="server" Text="删除所选" /></div>
</form>
</body>
</html>
