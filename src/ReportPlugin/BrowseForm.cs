/*
 * The title is url.ToString() with any query string, and the tests compare it with the expected
 * address, so changing it breaks them.
 */
namespace ReportPlugin
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// 浏览窗体:停靠的浏览器打开给定地址,标题为该地址。
	/// </summary>
	public class BrowseForm : Form
	{
		public BrowseForm(Uri url)
		{
			WebBrowser browser = new WebBrowser();
			browser.Dock = DockStyle.Fill;
			Controls.Add(browser);
			Text = url.ToString();
			browser.Url = url;
		}
	}
}
