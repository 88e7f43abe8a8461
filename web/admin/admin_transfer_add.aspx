<%@ Page Language="C#" Inherits="Webdisk.admin_transfer_add" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>调用</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3><asp:Label ID="add" runat="server" Text="添加调用" /></h3>
<table>
<tr><td>调用名称</td><td><input type="text" id="T_name" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="T_name" ErrorMessage="请输入调用名称">*</asp:RequiredFieldValidator></td></tr>
<tr><td>说明</td><td><input type="text" id="T_sm" runat="server" size="50" /></td></tr>
<tr><td>调用类型</td><td><select id="T_type" runat="server"><option value="1">文件</option><option value="2">目录</option><option value="3">用户</option><option value="4">公告</option></select>（按类型填写下面对应的一栏）</td></tr>
<tr><td>文件</td><td>
数量<input type="text" id="T_count1" runat="server" value="10" size="4" />
标题长度<input type="text" id="T_len1" runat="server" value="20" size="4" />
排序<select id="T_order1" runat="server"><option value="0">最新添加</option><option value="1">修改时间</option><option value="2">文件大小</option><option value="3">用户名</option><option value="4">文件名</option><option value="5">下载次数</option></select>
筛选<select id="T_filter1" runat="server"><option value="0">全部</option><option value="1">推荐</option><option value="2">置顶</option></select>
用户<input type="text" id="T_user1" runat="server" />
分类编号<input type="text" id="T_kind1" runat="server" />（多个用逗号分隔，留空为全部）</td></tr>
<tr><td>目录</td><td>
数量<input type="text" id="T_count2" runat="server" value="10" size="4" />
标题长度<input type="text" id="T_len2" runat="server" value="20" size="4" />
排序<select id="T_order2" runat="server"><option value="0">最新添加</option><option value="1">修改时间</option><option value="2">用户名</option><option value="3">目录名</option></select>
筛选<select id="T_filter2" runat="server"><option value="0">全部</option><option value="1">推荐</option><option value="2">置顶</option></select>
用户<input type="text" id="T_user2" runat="server" />
分类编号<input type="text" id="T_kind2" runat="server" />（多个用逗号分隔，留空为全部）</td></tr>
<tr><td>用户</td><td>
数量<input type="text" id="T_count3" runat="server" value="10" size="4" />
排序<select id="T_order3" runat="server"><option value="0">最新注册</option><option value="1">注册时间</option><option value="2">用户名</option><option value="3">级别</option></select>
级别<input type="text" id="T_level" runat="server" />（多个用逗号分隔，留空为全部）</td></tr>
<tr><td>公告</td><td>
数量<input type="text" id="T_count4" runat="server" value="10" size="4" />
标题长度<input type="text" id="T_len4" runat="server" value="20" size="4" /></td></tr>
<tr><td>头部模板</td><td><textarea id="Skin_Head" runat="server" rows="3" cols="70"></textarea></td></tr>
<tr><td>循环模板</td><td><textarea id="Skin_Main" runat="server" rows="5" cols="70"></textarea><br />
文件：{$ico} {$filename} {$addico} {$down} {$note} {$user} {$size} {$time}；目录：{$dirname} {$note} {$user} {$time}；<br />
用户：{$username} {$level} {$realname} {$sex} {$url} {$mail} {$qq} {$msn} {$phone} {$address} {$company} {$bm} {$regdate} {$spacetotal} {$recommend} {$outurl}；公告：{$title} {$time} {$adduser}</td></tr>
<tr><td>尾部模板</td><td><textarea id="Skin_Footer" runat="server" rows="3" cols="70"></textarea>（模板中不能使用单引号和双引号）</td></tr>
<tr style="display:none"><td></td><td><select id="Select1" runat="server"></select><select id="Select2" runat="server"></select><select id="Select3" runat="server"></select></td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="添加" /> <a href="admin_transfer.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
