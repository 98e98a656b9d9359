/*
 * Types shared by host and plugin: a holder for a plugin's XML configuration, a reader for the
 * host's configuration file, the trader's logon data, process-wide shared values and two empty
 * classes passed through the plugin interface.
 */
namespace PluginInterface
{
	using System.Collections;
	using System.Xml;

	/// <summary>
	/// 插件配置信息
	/// </summary>
	public class PluginConfigInfo
	{
		public XmlDocument XmlDoc;
	}

	/// <summary>
	/// 宿主的配置文件
	/// </summary>
	public class ConfigurationInfo
	{
		private string myFileName;

		public ConfigurationInfo(string fileName)
		{
			myFileName = fileName;
		}

		/// <summary>
		/// 读取某节的各子元素:名称→文本
		/// </summary>
		public Hashtable getSection(string name)
		{
			Hashtable ht = new Hashtable();
			XmlDocument doc = new XmlDocument();
			// The file is loaded again on every call, so edits are seen without a restart; a
			// missing file makes Load throw.
			doc.Load(myFileName);
			// The path is relative to the root element, e.g. with the tests' host file
			// getSection("Systems") gives CurServer → "0"; a repeated child name keeps the last
			// value.
			foreach (XmlNode node in doc.DocumentElement.SelectNodes(name + "/*"))
				ht[node.Name] = node.InnerText.Trim();
			return ht;
		}
	}

	/// <summary>
	/// 交易员登录信息
	/// </summary>
	public class SysLogonInfo
	{
		public string TraderID;
		public string Password;
		public string RegisterWord;
		public string LastTime;                              //上次登录时间
		public string LastIP;                                //上次登录IP
		public bool ChgPWD;                                  //是否仍为初始密码
	}

	/// <summary>
	/// 宿主设置的共享信息
	/// </summary>
	public class SysShareInfo
	{
		/// <summary>
		/// Static, so one value holds for every plugin in the process.
		/// </summary>
		public static string FromLogonType;
		public static string sessionID;
		public static string moduleID;
	}

	/// <summary>
	/// 修改密码信息
	/// </summary>
	public class ChgPWD
	{
	}

	/// <summary>
	/// 插件间通讯信息
	/// </summary>
	public class PluginCommunicateInfo
	{
	}
}
