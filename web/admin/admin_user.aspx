<%@ Page Language="C#" Inherits="Webdisk.admin_user" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>用户管理</title>
<script type="text/javascript">
var CalendarWebControl={show:function(){}};
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>用户管理</h3>
<div>用户名：<asp:TextBox ID="key" runat="server" /> <asp:CheckBox ID="mo" runat="server" Text="模糊" /> <asp:Button ID="Button2" runat="server" Text="查找" /> <a href="Admin_search.aspx">高级搜索</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"uusername") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="用户名" SortExpression="uusername"><ItemTemplate><a href='admin_edituser.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"uusername"))) %>'><%# DataBinder.Eval(Container.DataItem,"uusername") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="level" HeaderText="级别" SortExpression="level" />
<asp:BoundColumn DataField="team" HeaderText="用户组" SortExpression="team" />
<asp:BoundColumn DataField="spacetotal" HeaderText="已用空间(M)" SortExpression="spacetotal" />
<asp:BoundColumn DataField="regdate" HeaderText="注册时间" SortExpression="regdate" DataFormatString="{0:yyyy-MM-dd}" />
<asp:TemplateColumn HeaderText="有效期" SortExpression="enddate"><ItemTemplate><%# showsj(DataBinder.Eval(Container.DataItem,"enddate","{0:yyyy-MM-dd}")) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="审核" SortExpression="umark"><ItemTemplate><%# showsh(Convert.ToString(DataBinder.Eval(Container.DataItem,"umark"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="锁定" SortExpression="ulock"><ItemTemplate><%# showlock(Convert.ToString(DataBinder.Eval(Container.DataItem,"ulock"))) %></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div><asp:CheckBox ID="all" runat="server" Text="应用到全部（当前查询的）用户" /></div>
<div>
<asp:Button ID="btnlock" runat="server" Text="锁定" />
<asp:Button ID="btnunlock" runat="server" Text="解锁" />
<asp:Button ID="btnmark" runat="server" Text="审核" />
<asp:Button ID="btnunmark" runat="server" Text="取消审核" />
<asp:Button ID="btndelete" runat="server" Text="删除" />
<asp:Button ID="btnclear" runat="server" Text="清空文件" />
<asp:Button ID="btnsend" runat="server" Text="发送短消息/邮件" />
</div>
<div>级别：<asp:DropDownList ID="level" runat="server" /> <asp:Button ID="Button3" runat="server" Text="修改级别" /></div>
<div>用户组：<asp:DropDownList ID="team" runat="server" /> <asp:Button ID="Button11" runat="server" Text="修改用户组" /></div>
<div>有效期：<asp:TextBox ID="enddate" runat="server" />（1900-01-01 为不限） <asp:Button ID="Button6" runat="server" Text="修改有效期" /></div>
<asp:Panel ID="Panel1" runat="server" Visible="false">
<table>
<tr><td>标题</td><td><input type="text" id="Title" runat="server" size="50" /><asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="Title" ErrorMessage="请输入标题" ValidationGroup="send">*</asp:RequiredFieldValidator></td></tr>
<tr><td>内容</td><td><textarea id="Content" runat="server" rows="8" cols="60"></textarea><asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="Content" ErrorMessage="请输入内容" ValidationGroup="send">*</asp:RequiredFieldValidator></td></tr>
<tr><td></td><td><input type="submit" id="sendsms" runat="server" value="发送短消息" validationgroup="send" />
<input type="submit" id="sendmail" runat="server" value="发送邮件" validationgroup="send" />
<asp:Button ID="Button12" runat="server" Text="关闭" CausesValidation="false" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary2" runat="server" ValidationGroup="send" />
</asp:Panel>
<div style="display:none">
<asp:Button ID="Button1" runat="server" Visible="false" /><asp:Button ID="Button4" runat="server" Visible="false" /><asp:Button ID="Button5" runat="server" Visible="false" />
<asp:Button ID="Button7" runat="server" Visible="false" /><asp:Button ID="Button8" runat="server" Visible="false" /><asp:Button ID="Button9" runat="server" Visible="false" />
<asp:Button ID="Button10" runat="server" Visible="false" /><asp:Button ID="unlock" runat="server" Visible="false" /><asp:Button ID="mark" runat="server" Visible="false" />
<asp:Button ID="delete" runat="server" Visible="false" /><asp:Button ID="clear" runat="server" Visible="false" /><asp:CheckBox ID="CheckBox1" runat="server" Visible="false" />
</div>
</form>
</body>
</html>
