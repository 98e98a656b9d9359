// 示例宿主:做宿主程序的那一份,加载真实的 ReportPlugin 并调用它。
// 用法:ReportHost.exe 交易员 密码 [新密码]
namespace ReportHost
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using PluginInterface;

	/// <summary>
	/// 插件宿主
	/// </summary>
	public class PluginHost : IPluginHost
	{
		/// <summary>
		/// The constructor adds one entry, keyed by the plugin's Name.
		/// </summary>
		public Hashtable HtConfigInfo { get; } = new Hashtable();
		public ConfigurationInfo ConfigurationInfo { get; }
		public SysLogonInfo SysLogonInfo { get; } = new SysLogonInfo();

		/// <summary>
		/// 读入插件的配置文件(没有则为空)与宿主的配置文件
		/// </summary>
		public PluginHost(IPlugin plugin, string hostConfigFile, string traderID, string password)
		{
			PluginConfigInfo info = new PluginConfigInfo();
			// ConfigFileName is read here, so it must be set before this constructor runs;
			// Path.Combine returns an absolute name unchanged, which the tests use for a temporary
			// file.
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugin.ConfigFileName);
			if (File.Exists(file))
			{
				// The document is created only when the file exists, so a missing file leaves
				// XmlDoc null.
				info.XmlDoc = new XmlDocument();
				info.XmlDoc.Load(file);
			}
			HtConfigInfo[plugin.Name] = info;
			ConfigurationInfo = new ConfigurationInfo(hostConfigFile);
			SysLogonInfo.TraderID = traderID;
			SysLogonInfo.Password = password;
		}
	}

	class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			IPlugin plugin = new ReportPlugin.ReportPlugin();
			// Needs at least a trader and a password; fewer arguments throw before anything else
			// happens.
			plugin.Host = new PluginHost(plugin, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportHost.xml"), args[0], args[1]);
			SysShareInfo.FromLogonType = "pc";
			// A new session ID on each run, shared by everything in the process.
			SysShareInfo.sessionID = Guid.NewGuid().ToString("N");
			SysShareInfo.moduleID = plugin.PluginNO.ToString();
			plugin.Initialize();
			string info = string.Empty;
			// The same flag decides both whether to log on and which mode GetForm uses.
			if (plugin.IsNeedLoad)
			{
				bool logon = plugin.Logon(ref info);
				Console.WriteLine(info);
				if (!logon)
					return;
			}
			if (args.Length > 2)
			{
				plugin.chgPWD(new ChgPWD(), args[2], args[1], ref info);
				Console.WriteLine(info);
			}
			Form form = plugin.GetForm(plugin.IsNeedLoad, ref info);
			Console.WriteLine(info);
			if (form != null)
			{
				// In the tests, a plugin showing in the host's browser puts the address in Tag.
				if (form.Tag != null)
					Console.WriteLine(form.Tag);
				// Application.Run blocks until the window closes, so Dispose follows only then;
				// WinForms and the browser control need the STAThread set on Main.
				Application.Run(form);
			}
			plugin.Dispose();
		}
	}
}
