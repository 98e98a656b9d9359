/*
 * Defines the contract between a host program and a plugin. The host assigns Host, and
 * ConfigFileName where needed, then calls Initialize, Logon, GetForm and finally Dispose. The
 * plugin reads its configuration and the trader's data back through IPluginHost, whose
 * SysLogonInfo has public fields it can also fill in. DisplayTypes picks between a window of the
 * plugin's own and the host's browser. The Set…Event methods hand over callbacks that take no
 * arguments and return nothing.
 */
namespace PluginInterface
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// 插件接口,宿主程序经此调用插件。
	/// </summary>
	public interface IPlugin
	{
		void Initialize();
		/// <summary>
		/// The result tells success; info carries the message to show.
		/// </summary>
		bool Logon(ref string info);
		/// <summary>
		/// The new password comes before the old one.
		/// </summary>
		bool chgPWD(ChgPWD chgpwd, string newPWD, string oldPWD, ref string info);
		/// <summary>
		/// In the tests, false gives the pre-login page, while true first checks the user with the
		/// server and gives null when that check fails.
		/// </summary>
		Form GetForm(bool isLoad, ref string info);
		void AcceptInfo(PluginCommunicateInfo pluginCommunicateInfo, IPlugin Plugin);
		void Dispose();
		bool AgencyLogon(ref string info);
		int PluginNO { get; }
		string Name { get; }
		string ConfigFileName { get; set; }
		string Description { get; }
		string Version { get; }
		string Author { get; }
		string Text { get; }
		bool IsEnable { get; }
		bool IsNeedLoad { get; }
		IPluginHost Host { get; set; }
		DisplayTypes DisplayType { get; }
		string IpAddress { get; }
		int Port { get; }
		string CommunicationUrl { get; }
		void CloseForm();
		Hashtable HashConfigSettings { get; set; }
		void SetAgencyLogoutEvent(EventAgencyLogOut _AgencyLogoutEvent);
		void SetLockTree(EventLockTree _LogoutEvent);
		void SetLogoutEvent(EventLogOut _LogoutEvent);
		void SetMessageEvent(EventHandler _messageEvent);
		void SetPlayMessage(EventPlayMessage _PlayMessage);
		void SetProgressEvent(EventInitData _initDataMainForm);
		void SetReLoad(EventReLoad _ReLoad);
		void SetUnLock(bool _UnLock);
		string SettingConfigName { get; set; }
	}

	/// <summary>
	/// 插件宿主
	/// </summary>
	public interface IPluginHost
	{
		Hashtable HtConfigInfo { get; }                      //插件名称→PluginConfigInfo
		ConfigurationInfo ConfigurationInfo { get; }
		SysLogonInfo SysLogonInfo { get; }
	}

	/// <summary>
	/// 插件呈现形式
	/// </summary>
	public enum DisplayTypes
	{
		form,                                                //插件自己的窗体
		wb                                                   //宿主的浏览器
	}

	public delegate void EventAgencyLogOut();
	public delegate void EventLockTree();
	public delegate void EventLogOut();
	public delegate void EventPlayMessage();
	public delegate void EventInitData();
	public delegate void EventReLoad();
}
