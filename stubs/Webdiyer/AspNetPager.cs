// Stand-in for Wuqi.Webdiyer (AspNetPager paging control): a WebControl that keeps PageSize/RecordCount/CurrentPageIndex
// in ViewState, renders CustomInfoHTML and page-number links that post back (__doPostBack), and on a click sets
// CurrentPageIndex and raises PageChanged with NewPageIndex.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Wuqi.Webdiyer
{
	public delegate void PageChangedEventHandler(object src, PageChangedEventArgs e);

	public class PageChangedEventArgs : EventArgs
	{
		private int newPageIndex;

		public PageChangedEventArgs(int newPageIndex)
		{
			this.newPageIndex = newPageIndex;
		}

		public int NewPageIndex
		{
			get { return newPageIndex; }
		}
	}

	public class AspNetPager : WebControl, IPostBackEventHandler
	{
		public event PageChangedEventHandler PageChanged;

		public AspNetPager() : base(HtmlTextWriterTag.Div)
		{
		}

		public int PageSize
		{
			get { object o = ViewState["PageSize"]; return o == null ? 10 : (int)o; }
			set { ViewState["PageSize"] = value > 0 ? value : 10; }
		}

		public int RecordCount
		{
			get { object o = ViewState["RecordCount"]; return o == null ? 0 : (int)o; }
			set { ViewState["RecordCount"] = value; }
		}

		// 总页数，至少 1 页
		public int PageCount
		{
			get
			{
				int count = (RecordCount + PageSize - 1) / PageSize;
				return count < 1 ? 1 : count;
			}
		}

		// 当前页（从 1 开始），超过总页数时取最后一页
		public int CurrentPageIndex
		{
			get
			{
				object o = ViewState["CurrentPageIndex"];
				int index = o == null ? 1 : (int)o;
				if (index > PageCount) index = PageCount;
				if (index < 1) index = 1;
				return index;
			}
			set { ViewState["CurrentPageIndex"] = value; }
		}

		public string CustomInfoHTML
		{
			get { object o = ViewState["CustomInfoHTML"]; return o == null ? "" : (string)o; }
			set { ViewState["CustomInfoHTML"] = value; }
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			int index;
			if (!int.TryParse(eventArgument, out index))
				return;
			if (index < 1) index = 1;
			if (index > PageCount) index = PageCount;
			CurrentPageIndex = index;
			if (PageChanged != null)
				PageChanged(this, new PageChangedEventArgs(index));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// 确保页面输出 __doPostBack 脚本
			if (Page != null)
				Page.ClientScript.GetPostBackEventReference(this, "");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (CustomInfoHTML != "")
			{
				writer.Write("<span>");
				writer.Write(CustomInfoHTML);
				writer.Write("</span> ");
			}
			int count = PageCount;
			int current = CurrentPageIndex;
			// 最多显示 10 个页码，另加首页和末页
			int first = current - 5;
			if (first < 1) first = 1;
			int last = first + 9;
			if (last > count)
			{
				last = count;
				first = last - 9;
				if (first < 1) first = 1;
			}
			if (first > 1)
			{
				RenderLink(writer, 1, "1");
				if (first > 2) writer.Write("... ");
			}
			for (int i = first; i <= last; i++)
			{
				if (i == current)
					writer.Write("<b>" + i + "</b> ");
				else
					RenderLink(writer, i, i.ToString());
			}
			if (last < count)
			{
				if (last < count - 1) writer.Write("... ");
				RenderLink(writer, count, count.ToString());
			}
		}

		private void RenderLink(HtmlTextWriter writer, int index, string text)
		{
			string href = Page != null ? Page.ClientScript.GetPostBackClientHyperlink(this, index.ToString(), true) : "#";
			writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.Write(text);
			writer.RenderEndTag();
			writer.Write(" ");
		}
	}
}
