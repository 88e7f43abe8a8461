<%@ Page Language="C#" Inherits="Webdisk.admin_ftpuser" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>FTP用户管理</title>
<script type="text/javascript">
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>FTP用户管理</h3>
<div>用户名：<asp:TextBox ID="key" runat="server" /> <asp:Button ID="Button2" runat="server" Text="查找" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"UserName") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="用户名" SortExpression="UserName"><ItemTemplate><a href='admin_editftp.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"UserName"))) %>'><%# DataBinder.Eval(Container.DataItem,"UserName") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="HomeDir" HeaderText="主目录" />
<asp:BoundColumn DataField="Groups" HeaderText="用户组" SortExpression="Groups" />
<asp:BoundColumn DataField="MaxUsers" HeaderText="最大连接数" SortExpression="MaxUsers" />
<asp:TemplateColumn HeaderText="有效期" SortExpression="Expiration"><ItemTemplate><%# show1(DataBinder.Eval(Container.DataItem,"Expiration","{0:yyyy-MM-dd}")) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="空间(M)" SortExpression="QuotaMax"><ItemTemplate><%# show2(DataBinder.Eval(Container.DataItem,"QuotaMax","{0:0}")) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="锁定" SortExpression="Disable"><ItemTemplate><%# show3(Convert.ToString(DataBinder.Eval(Container.DataItem,"Disable"))) %></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div>
<asp:Button ID="btnlock" runat="server" Text="锁定" />
<asp:Button ID="btnunlock" runat="server" Text="解锁" />
<asp:Button ID="btndelete" runat="server" Text="删除" />
</div>
<div><asp:CheckBox ID="all" runat="server" Text="应用到全部（当前查询的）用户" /></div>
<div>最大连接数：<asp:TextBox ID="MaxUsers" runat="server" /> <asp:Button ID="Button1" runat="server" Text="批量修改" /></div>
<div>有效期：<asp:TextBox ID="Expiration" runat="server" />（1980-01-01 为不限） <asp:Button ID="Button3" runat="server" Text="批量修改" /></div>
<div>空间(字节)：<asp:TextBox ID="QuotaMax" runat="server" /> <asp:Button ID="Button4" runat="server" Text="批量修改" /></div>
</form>
</body>
</html>
