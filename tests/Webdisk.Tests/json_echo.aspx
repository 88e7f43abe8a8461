<%@ Page Language="C#" Inherits="JsonHelper.JsonBasePage" %>
<%@ Import Namespace="System.Text" %>
<%@ Import Namespace="JsonHelper" %>
<script runat="server">
// A page as the JSON helper is meant to be used: JsonBasePage parses the request's json value on Load,
// the page reads it through Act and Json and answers with ToJson and Push. The tests copy it into the site.
[Serializable]
public class Answer
{
    public string name;
    public int next;
    public bool ajax;
    public DateTime at = new DateTime(2020, 1, 2, 3, 4, 5);
}

protected override void OnLoad(EventArgs e)
{
    // the culture of a machine that writes decimals with a comma, when asked
    if (Request["culture"] != null) System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(Request["culture"]);
    base.OnLoad(e);
    if (Act == "echo")
    {
        Answer a = new Answer();
        a.name = Json.GetStringParse("name", "");
        a.next = Json.GetIntParse("n", 0) + 1;
        a.ajax = IsAjax;
        StringBuilder sb = new StringBuilder();
        ToJson.ToJSON(ref sb, a);
        Push(sb.ToString());
    }
}
</script>
<html><body>plain page, ajax=<%= IsAjax %></body></html>
