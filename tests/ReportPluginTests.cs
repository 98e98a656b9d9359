/*
 * Drives the real plugin through the sample host against a trade server started once in the static
 * constructor on local port 8686, with traders A to E, each with password 1. Start writes a
 * throwaway host configuration naming the line, then builds PluginHost and calls Initialize, so
 * each test gets a fresh plugin. The server's state lasts for the whole run, so each test keeps to
 * its own traders: password changes, logons and logoffs carry over between plugins.
 */
namespace ReportTests
{
	using System;
	using System.IO;
	using System.Net.NetworkInformation;
	using System.Threading;
	using System.Windows.Forms;
	using PluginInterface;
	using ReportHost;
	using Xunit;

	/// <summary>
	/// 经示例宿主驱动真实的插件;交易服务器替身在本机 8686 端口。
	/// </summary>
	public class ReportPluginTests
	{
		static ReportPluginTests()
		{
			string[] args = { "http://127.0.0.1:8686/", "A=1", "B=1", "C=1", "D=1", "E=1" };
			new Thread(() => TradeServer.Program.Main(args)) { IsBackground = true }.Start();
			// Gives the listener time to start; a first request before that fails.
			Thread.Sleep(1000);
		}

		/// <summary>
		/// 建插件并初始化:宿主线路 curServer,插件配置文件 configFile
		/// </summary>
		private static IPlugin Start(string trader, string password, string curServer = "0", string configFile = "ISSUE_Report.xml")
		{
			string hostFile = Path.GetTempFileName();
			// Only Systems/CurServer is written; "0" and "1" pick ports 8686 and 8687 in the first
			// test.
			File.WriteAllText(hostFile, "<Configuration><Systems><CurServer>" + curServer + "</CurServer></Systems></Configuration>");
			IPlugin plugin = new ReportPlugin.ReportPlugin();
			// Set before PluginHost, whose constructor reads it.
			plugin.ConfigFileName = configFile;
			plugin.Host = new PluginHost(plugin, hostFile, trader, password);
			plugin.Initialize();
			return plugin;
		}

		[Fact]
		public void Initialize_ReadsConfigAndPicksTheServerOfTheLine()
		{
			IPlugin telecom = Start("A", "1");
			Assert.True(telecom.IsEnable);
			Assert.Equal("http://127.0.0.1:8686/tradeweb/httpXmlServlet", telecom.CommunicationUrl);
			Assert.Equal(8687, Start("A", "1", "1").Port);
			// Without the plugin's configuration file XmlDoc stays null and the plugin is
			// disabled.
			Assert.False(Start("A", "1", "0", "missing.xml").IsEnable);
		}

		[Fact]
		public void Logon_CopiesTheReplyOrGivesTheServersReason()
		{
			string info = string.Empty;
			Assert.False(Start("B", "x").Logon(ref info));
			// The server's reason comes back unchanged.
			Assert.Equal("密码错误", info);
			IPlugin plugin = Start("B", "1");
			Assert.True(plugin.Logon(ref info));
			// True because B still has its initial password.
			Assert.True(plugin.Host.SysLogonInfo.ChgPWD);
			Assert.True(plugin.Logon(ref info));
			// The second logon reports what the server stored at the first one; the first reports
			// empty values.
			Assert.Equal("127.0.0.1", plugin.Host.SysLogonInfo.LastIP);
			Assert.NotEmpty(plugin.Host.SysLogonInfo.LastTime);
		}

		[Fact]
		public void ChgPWD_NeedsTheOldPasswordAndTakesTheNewOne()
		{
			string info = string.Empty;
			IPlugin plugin = Start("C", "1");
			Assert.False(plugin.chgPWD(null, "2", "x", ref info));
			// The server's reason is wrapped in the plugin's own wording.
			Assert.Equal("密码修改信息：失败！原因：原密码错误", info);
			Assert.True(plugin.chgPWD(null, "2", "1", ref info));
			// The old password no longer works, while the new one does.
			Assert.False(plugin.Logon(ref info));
			Assert.True(Start("C", "2").Logon(ref info));
		}

		[Fact]
		public void GetFormBeforeLogon_BrowsesThePreLoginPage()
		{
			string info = string.Empty;
			IPlugin plugin = Start("A", "1");
			Form form = plugin.GetForm(false, ref info);
			Assert.Equal("http://127.0.0.1:8686/tradeweb/report/navigator.jsp", form.Text);
			// A second call gives the same form, not a new one.
			Assert.Same(form, plugin.GetForm(false, ref info));
		}

		[Fact]
		public void GetFormAfterLogon_ChecksTheUserThenGivesTheLoginedAddress()
		{
			string info = string.Empty;
			SysShareInfo.sessionID = "S1";
			IPlugin plugin = Start("D", "1");
			Assert.Null(plugin.GetForm(true, ref info));
			// CheckUser fails because D has not logged on yet.
			Assert.Equal("没有权限登陆远期报表错误原因：没配权限或登录已超时！交易员未登录", info);
			Assert.True(plugin.Logon(ref info));
			// FromLogonType and FromModuleID stay empty since the host's Main never runs here;
			// only sessionID was set, before Start.
			string address = "http://127.0.0.1:8686/tradeweb/report/navigator.jsp?LogonType=web&FromLogonType=&sessionID=S1&FromModuleID=&userID=D";
			Assert.Equal(address, plugin.GetForm(true, ref info).Text);

			string wbConfig = Path.GetTempFileName();
			// A copy of the configuration with DisplayTypes 1, the host's browser, passed as an
			// absolute path.
			File.WriteAllText(wbConfig, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ISSUE_Report.xml")).Replace("<DisplayTypes>0", "<DisplayTypes>1"));
			// In that mode the address is in Tag instead of the title.
			Assert.Equal(address, Start("D", "1", "0", wbConfig).GetForm(true, ref info).Tag);
		}

		[Fact]
		public void Dispose_LogsOffOrWritesTheFailureToTheLog()
		{
			string info = string.Empty;
			string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MELNOTOR.log");
			File.Delete(log);
			IPlugin first = Start("E", "1");
			// Two plugins for the same trader share one logon on the server.
			IPlugin second = Start("E", "1");
			Assert.True(first.Logon(ref info));
			Assert.True(second.Logon(ref info));
			// Logs E off on the server, which ends the shared logon.
			first.Dispose();
			// 注销之后才释放通讯对象:不留与服务器的连接
			Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), c => c.RemoteEndPoint.Port == 8686 && c.State == TcpState.Established);
			// So the next user check for E fails.
			Assert.Null(Start("E", "1").GetForm(true, ref info));
			second.Dispose();
			// The second logoff fails, and the plugin writes the failure to the log instead of
			// throwing.
			Assert.Contains("[Error] 远期报表注销用户时发生错误，错误信息：注销失败！交易员未登录", File.ReadAllText(log));
		}
	}
}
