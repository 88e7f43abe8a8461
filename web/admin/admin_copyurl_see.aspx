<%@ Page Language="C#" Inherits="Webdisk.admin_copyurl_see" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>短网址管理</title>
<script type="text/javascript">
var CalendarWebControl={show:function(){}};
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>短网址管理</h3>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="id" HeaderText="编号" SortExpression="id" />
<asp:TemplateColumn HeaderText="网址" SortExpression="url"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"url"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="usetime" HeaderText="最后使用" SortExpression="usetime" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div><asp:Button ID="btndel" runat="server" Text="删除所选" /></div>
<div>删除此时间之前使用的短网址：<asp:TextBox ID="usetime" runat="server" /> <asp:Button ID="Button1" runat="server" Text="删除" /></div>
</form>
</body>
</html>
