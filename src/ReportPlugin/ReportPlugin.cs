/*
 * Reads this plugin's XML settings from the host, picks one server from a list, builds the server
 * URLs, and creates a TradeLibrary that Logon, CheckUser, chgPWD and Logoff use to reach the
 * server. Initialize must run after Host is set, because it reads the host's config table and the
 * "Systems" section, and the other calls need the TradeLibrary it creates. GetForm keeps one form
 * for before logon and one for after, and builds a new one only when the cached form is null or
 * disposed. The isLogin flag, set by a successful Logon or CheckUser, tells Dispose to log the
 * user off on the server.
 */
namespace ReportPlugin
{
	using System;
	using System.Windows.Forms;  
	
	using PluginInterface;	
	using TradeInterface.Zenvovel.ISSUE.DataVO;
	using HttpTrade.Zenvovel.ISSUE.Lib;
	using ToolsLibrary.util;
	using System.Xml;

	/// <summary>
	/// 远期报表系统插件。
	/// </summary>
	public class ReportPlugin:IPlugin
	{
		
		#region 私有成员
		private int myPluginNO = 10;                                                  //插件编号
		private string myName = "ISSUE_Report";                                       //插件名称
		private string myConfigFileName = "ISSUE_Report.xml";						  //插件配置信息文件名称
		private string myDescription = "远期报表系统插件";                            //插件描述
		private string myAuthor = "王明远";                                           //插件作者
		private string myText = string.Empty;									      //插件主菜单文本
		/// <summary>
		/// Filled from the DisplayTypes element as a plain integer cast. When it is wb, requests
		/// are sent with logon type "web" and the after-logon form is a bare Form rather than a
		/// BrowseForm. If the element is absent it keeps the enum's zero value.
		/// </summary>
		private DisplayTypes myDisplayType;											  //插件呈现形式
		//定义一个配置参数的配置名
		private string mySettingConfigName="";
		//定义一个配置参数的哈希表
		private System.Collections.Hashtable myHashConfigSettings=new System.Collections.Hashtable();

		
		/// <summary>
		/// Built and reused by GetForm; closed in Dispose if still open.
		/// </summary>
		private Form myPreLoginForm;                                                //报表界面(登陆前)
		private Form myLoginedForm;                                                 //报表界面(登陆后)
		private bool myIsEnable = true;                                              //插件是否可用
		private bool myIsNeedLoad = true;                                            //插件是否需要登陆才能使用
		private string myIpAddress = string.Empty;                               //配置文件中的IP
		private int myPort;                                                          //配置文件中的端口
		private string myCommunicationUrl = string.Empty;                            //通讯地址
		/// <summary>
		/// Scheme prefix, which the Http element can replace; it starts the communication URL and
		/// both form URLs.
		/// </summary>
		private string strHttp="http://";
		// 报表主界面默认地址
		private string PreLoginUrl="/tradeweb/report/navigator.jsp";
		/// <summary>
		/// Both page paths are appended straight after "host:port" with no separator, so they need
		/// their own leading slash. The CommunicationUrl element gets a "/" inserted instead.
		/// </summary>
		private string LoginedUrl="/tradeweb/report/navigator.jsp";
		private IPluginHost myHost;                                                 //插件宿主
		private TradeLibrary tradeLibrary;											//通讯类
		/// <summary>
		/// Set to true only by a successful Logon or CheckUser; Dispose checks it to decide whether
		/// to call Logoff.
		/// </summary>
		private bool isLogin=false;													//是否登陆标志
		#endregion
		#region 接口实现

		/// <summary>
		/// 插件初始化
		/// </summary>
		public void Initialize()
		{
			//1.读取配置文件信息,并初始化变量
			XmlDocument xDoc=null;
			// With no host or no config table, xDoc stays null and the plugin turns itself off
			// below.
			if((myHost!=null)&&(myHost.HtConfigInfo!=null))
			{
				PluginConfigInfo info=(PluginConfigInfo)(myHost.HtConfigInfo[myName]);
				//配置文档
				xDoc=info.XmlDoc;
			}
			
			if(xDoc==null)
			{
				// Returning here leaves tradeLibrary null, so Logon, CheckUser and Logoff answer
				// with their "not initialized" message and never reach the server.
				myIsEnable=false;
				return;
			}
			
			string strEnable=string.Empty;
			string strIsNeedLoad=string.Empty;
			string strText=string.Empty;
			string TelecomServer=string.Empty;
			string NetcomServer=string.Empty;
			string CommunicationUrl=string.Empty;
			// Every child element is optional. A missing one leaves the local empty string or the
			// field's default value.
			XmlElement root=(XmlElement)xDoc.SelectSingleNode("ConfigInfo");
			if(root.SelectSingleNode("Enable")!=null)
				strEnable=root.SelectSingleNode("Enable").InnerText.Trim();//是否可用
			if(root.SelectSingleNode("IsNeedLogon")!=null)
				strIsNeedLoad=root.SelectSingleNode("IsNeedLogon").InnerText.Trim();
			if (root.SelectSingleNode("Text")!=null)
				strText=root.SelectSingleNode("Text").InnerText.Trim();
			if (root.SelectSingleNode("Http")!=null)
				this.strHttp=root.SelectSingleNode("Http").InnerText.Trim();
			if (root.SelectSingleNode("CommunicationUrl")!=null)
				CommunicationUrl=root.SelectSingleNode("CommunicationUrl").InnerText.Trim();
			if (root.SelectSingleNode("PreLoginUrl")!=null)
				this.PreLoginUrl=root.SelectSingleNode("PreLoginUrl").InnerText.Trim();
			if (root.SelectSingleNode("LoginedUrl")!=null)
				this.LoginedUrl=root.SelectSingleNode("LoginedUrl").InnerText.Trim();
			if(root.SelectSingleNode("CurTelecomServer")!=null)
				TelecomServer=root.SelectSingleNode("CurTelecomServer").InnerText.Trim();
			if(root.SelectSingleNode("CurNetcomServer")!=null)
				NetcomServer=root.SelectSingleNode("CurNetcomServer").InnerText.Trim();
			if (root.SelectSingleNode("DisplayTypes")!=null)
				myDisplayType=(DisplayTypes)int.Parse(root.SelectSingleNode("DisplayTypes").InnerText.Trim());
			myIsEnable=ToolsLibrary.util.Tools.StrToBool(strEnable);
			myIsNeedLoad=ToolsLibrary.util.Tools.StrToBool(strIsNeedLoad);	
			myText=strText;
						
			//得到当前线路服务器
			System.Collections.Hashtable ht=myHost.ConfigurationInfo.getSection("Systems");
			// A CurServer value of 0 selects the telecom list and the CurTelecomServer index. Any
			// other value selects the netcom list and the CurNetcomServer index.
			int CurServer=ToolsLibrary.util.Tools.StrToInt((string)ht["CurServer"]);
			XmlNode curServerNode=null;
			int curNum=-1;
			if(CurServer==0)
			{
				curNum=ToolsLibrary.util.Tools.StrToInt(TelecomServer);
				curServerNode=root.SelectSingleNode("AllTelecomServer");
			}
			else
			{
				curNum=ToolsLibrary.util.Tools.StrToInt(NetcomServer);
				curServerNode=root.SelectSingleNode("AllNetcomServer");
			}
			// An index of -1 picks a random child of the chosen list. Random.Next(n) returns 0 to
			// n-1, so with 3 servers the index is 0, 1 or 2.
			if(curNum==-1)
			{
				System.Random objRd=new Random();
				curNum=objRd.Next(curServerNode.ChildNodes.Count);
			}
			// The index is a position among the list's child nodes in document order, not a server
			// ID.
			XmlElement curServer=(XmlElement)curServerNode.ChildNodes[curNum];
			if(curServer.SelectSingleNode("IPAddress")!=null)
				myIpAddress=curServer.SelectSingleNode("IPAddress").InnerText.Trim();
			if(curServer.SelectSingleNode("Port")!=null)
				myPort=ToolsLibrary.util.Tools.StrToInt(curServer.SelectSingleNode("Port").InnerText.Trim());
			myCommunicationUrl=this.strHttp+myIpAddress+":"+myPort+"/"+CommunicationUrl;			
			//2.设置默认
			tradeLibrary=new TradeLibrary();
			tradeLibrary.CommunicationUrl = myCommunicationUrl;
			tradeLibrary.Initialize();			
		}

		/// <summary>
		/// 插件登录,需验证用户身份
		/// </summary>
		/// <param name="info">错误说明</param>
		/// 返回登录成功标志
		public bool Logon(ref string info)
		{
			// Stays false unless the server answers with RetCode 0. Every failure path puts the
			// reason in info.
			bool retVal = false;
			if (myHost == null)
			{
				info = "没有发现插件拥有者，登陆失败！";
				return retVal;
			}
			if (tradeLibrary == null)
			{
				info = "没有初始化通讯对象，登陆失败！";
				return retVal;
			}
			LogonRequestVO request = new LogonRequestVO();
			request.UserID = myHost.SysLogonInfo.TraderID;
			request.Password = myHost.SysLogonInfo.Password;
			request.RegisterWord = myHost.SysLogonInfo.RegisterWord;
			// The server is told which kind of client is logging on. The wb display type counts as
			// web and every other type as pc.
			if(myDisplayType==DisplayTypes.wb)
				request.LogonType="web";
			else
				request.LogonType="pc";
			try
			{
				// Network or server exceptions are caught below, so the caller only sees false and
				// the exception message in info.
				LogonResponseVO response = tradeLibrary.Logon(request);
				if(response != null)
				{
					if (response.RetCode == 0)
					{
						retVal = true;
						isLogin=true;
						// After a successful logon, the last logon time, the last IP and the
						// change-password flag from the server are copied into the host's shared
						// logon info.
						myHost.SysLogonInfo.LastTime = response.LastTime;
						myHost.SysLogonInfo.LastIP = response.LastIP;
						myHost.SysLogonInfo.ChgPWD = response.ChgPWD;
						info="登录成功！";
					}
					else
						info=response.RetMessage;
				}
				else
				{
					info="没有返回包，登陆失败！";
				}
			}
			catch(Exception er)
			{
				info=er.Message;
			}		
			return retVal;
		}

		/// <summary>
		/// 修改交易密码
		/// </summary>
		/// <param name="info">错误说明</param>
		/// <returns>成功标志</returns>
		public bool chgPWD(ChgPWD chgpwd,string newPWD,string oldPWD,ref string info)
		{
			bool retVal=false;
			if (myHost == null)
			{
				info = "没有发现插件拥有者，验证失败！";
				return retVal;
			}
			if (tradeLibrary == null)
			{
				info = "没有初始化通讯对象，验证失败！";
				return retVal;
			}
			try
			{
				ChgPwdRequestVO request=new ChgPwdRequestVO();
				request.UserID=myHost.SysLogonInfo.TraderID;
				request.OldPassword=oldPWD;
				request.NewPassword=newPWD;
				
				// Sends the trader ID with the old and new passwords. Only RetCode 0 counts as
				// success; otherwise the server's message is appended to the failure text.
				ResponseVO response=tradeLibrary.ChangePwd(request);
				if(response.RetCode ==0)
				{
					retVal=true;
					info="密码修改信息：成功！";
				}
				else
				{
					info="密码修改信息：失败！原因："+response.RetMessage;
				}
			}
			catch(Exception er)
			{
				info=er.Message;
			}
			return retVal;
		}
		/// <summary>
		/// 验证用户权限
		/// </summary>
		/// <param name="info">错误说明</param>
		/// <returns>成功标志</returns>
		private bool CheckUser(ref string info)
		{
			bool retVal = false;
			if (myHost == null)
			{
				info = "没有发现插件拥有者，验证失败！";
				return retVal;
			}			
			if (tradeLibrary == null)
			{
				info = "没有初始化通讯对象，验证失败！";
				return retVal;
			}
			try
			{
				// Checks the current trader's standing with the server without sending a password.
				// On success isLogin is set, so Dispose will later log off as well.
				CheckUserRequestVO request = new CheckUserRequestVO();
				request.UserID = myHost.SysLogonInfo.TraderID;
				if(myDisplayType==DisplayTypes.wb)
					request.LogonType="web";
				else
					request.LogonType="pc";
				ResponseVO response = tradeLibrary.CheckUser(request);
				if ((response!=null)&&(response.RetCode == 0))
				{
					retVal = true;
					isLogin=true;
					info="通过身份验证！";
				}
				else
					info = "没配权限或登录已超时！"+response.RetMessage;
			}
			catch(Exception er)
			{
				info=er.Message;
			}

			return retVal;
		}
		/// <summary>
		/// 注销当前用户
		/// </summary>
		/// <param name="info">错误说明</param>
		/// <returns>成功标志</returns>
		private bool Logoff(ref string info)
		{
			bool retVal = false;
			if (myHost == null)
			{
				info = "没有发现插件拥有者，注销失败！";
				return retVal;
			}
			if (tradeLibrary == null)
			{
				info = "没有初始化通讯对象，注销失败！";
				return retVal;
			}
			try
			{
				// Sends only the trader ID. It is called only from Dispose.
				ResponseVO response  = tradeLibrary.Logoff(myHost.SysLogonInfo.TraderID);
				if((response!=null)&&(response.RetCode == 0))
				{
					retVal = true;
					info="注销成功！";
				}
				else
					info = "注销失败！"+response.RetMessage;
			}
			catch(Exception er)
			{
				info=er.Message;
			}	

			return retVal;
		}

		/// <summary>
		/// 获取请求的界面
		/// </summary>
		/// <param name="isLoad">是否需要调用插件登陆方式</param>
		/// <param name="info">错误说明</param>
		/// <returns>窗体</returns>
		public Form GetForm(bool isLoad, ref string info)
		{
			string UrlStr=string.Empty;
			// The before-logon form is returned without any server check, and its URL carries no
			// session parameters.
			if (isLoad == false)
			{	
				if ((myPreLoginForm == null)||(myPreLoginForm.IsDisposed))
				{ 
					//关联呈现界面
					myPreLoginForm = new BrowseForm(new Uri(strHttp+myIpAddress+":"+myPort+PreLoginUrl));
				}
				return myPreLoginForm;
			}
			else 
			{
				// Every request with isLoad true checks the user with the server again, even when
				// a cached form would be returned.
				if (CheckUser(ref info))
				{
					if ((myLoginedForm == null)||(myLoginedForm.IsDisposed))
					{
						if(myDisplayType==DisplayTypes.wb)
						{
							// The query string carries session values from SysShareInfo and the
							// trader ID. For example, LoginedUrl "/r/n.jsp" becomes
							// ".../r/n.jsp?LogonType=web&FromLogonType=...&sessionID=...&FromModuleID=...&userID=...".
							// Both branches build the same string.
							UrlStr="?LogonType=web"+"&FromLogonType="+SysShareInfo.FromLogonType+
									"&sessionID="+SysShareInfo.sessionID+
									"&FromModuleID="+SysShareInfo.moduleID+
									"&userID="+myHost.SysLogonInfo.TraderID;
							myLoginedForm=new Form();
							// In web mode the returned form does not navigate; the full URL is
							// only stored in its Tag.
							myLoginedForm.Tag = strHttp+myIpAddress+":"+myPort+LoginedUrl+UrlStr;							
						}
						else
						{
							UrlStr="?LogonType=web"+"&FromLogonType="+SysShareInfo.FromLogonType+
								"&sessionID="+SysShareInfo.sessionID+
								"&FromModuleID="+SysShareInfo.moduleID+
								"&userID="+myHost.SysLogonInfo.TraderID;
	
							myLoginedForm = new BrowseForm(new Uri(strHttp+myIpAddress+":"+myPort+LoginedUrl+UrlStr));
						}
					}
					return myLoginedForm;
				} 
				else
				{
					// The message is prefixed with the menu text. A null return tells the caller
					// that no form is available.
					info = "没有权限登陆"+myText+"错误原因："+info;
					return null;
				}
			}
		}

		/// <summary>
		/// 本插件在调用其他插件时需要处理扣压资金或权利金的情况
		/// </summary>
		/// <param name="pluginCommunicateInfo">通讯对象</param>
		/// <param name="Plugin"></param>
		public void AcceptInfo(PluginCommunicateInfo pluginCommunicateInfo,IPlugin Plugin)
		{
		}

		/// <summary>
		/// 插件释放
		/// </summary>
		public void Dispose()
		{
			//报表界面(登陆前)
			if ((myPreLoginForm != null)&&(!myPreLoginForm.IsDisposed))
				myPreLoginForm.Close();
			//报表界面(登陆后)
			if((myLoginedForm!=null)&&(!myLoginedForm.IsDisposed))
				myLoginedForm.Close();
			//是否与服务器端注销
			if(isLogin)
			{
				// Failure is written to the log rather than thrown, so disposal still goes on. The
				// TradeLibrary is released only after this step because Logoff needs it.
				string info=string.Empty;
				bool blnLogoff=Logoff(ref info);
				if(!blnLogoff)
					MELNOTOR.Log.Logger.wirte(MELNOTOR.Log.MsgType.Error,myText+"注销用户时发生错误，错误信息："+info);
			}
			//释放资源
			if(tradeLibrary!=null)
				tradeLibrary.Dispose();			
		}

		/// <summary>
		///  机构管理下的插件需要实现这个接口
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public bool AgencyLogon(ref string info)
		{
			// Succeeds without contacting the server.
			return true;
		}

		/// <summary>
		/// 特有属性
		/// 也表示在页面出现的位置
		/// 插件编号用于保证插件目录中没有相同编号的插件
		/// </summary>
		public int PluginNO
		{
			get 
			{  
				return myPluginNO;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string Name 
		{
			get 
			{
				return myName;
			}
		}


		/// <summary>
		///特有属性
		///插件配置文件名称
		/// </summary>
        public string ConfigFileName 
		{ 
			get 
			{
				return myConfigFileName;				
			}
			set
			{
				// Replaces the default file name; nothing else in this class reads it.
				myConfigFileName = value; 
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string Description 
		{ 
			get 
			{
				return myDescription;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string Version 
		{ 
			get 
			{			
				// Read from the running assembly's version each time, not from a stored field.
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string Author 
		{ 
			get 
			{ 
				return myAuthor;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string Text 
		{ 
			get 
			{
				return myText;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public bool IsEnable 
		{ 
			get 
			{
				return myIsEnable;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public bool IsNeedLoad 
		{ 
			get 
			{
				return myIsNeedLoad;
			}
		}

		/// <summary>
		/// 特有属性
		/// 插件宿主
		/// </summary>
		public IPluginHost Host
		{ 
			get
			{
				return myHost;
			}
			set 
			{ 
				myHost = value;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public DisplayTypes DisplayType
		{ 
			get
			{
				return myDisplayType;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string IpAddress
		{ 
			get 
			{
				return myIpAddress;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public int Port
		{ 
			get 
			{			
				return myPort;
			}
		}

		/// <summary>
		/// 特有属性
		/// </summary>
		public string CommunicationUrl
		{
			get
			{
				return myCommunicationUrl;
			}
		}		
		#endregion
		#region IPlugin 成员

		/// <summary>
		/// This and the Set... methods below satisfy the host interface but keep none of the
		/// delegates or values passed to them.
		/// </summary>
		public void CloseForm()
		{
		}

		public System.Collections.Hashtable HashConfigSettings
		{
			get
			{
				return myHashConfigSettings;
			}
			set
			{
				// The setter replaces the whole table object rather than merging entries.
				myHashConfigSettings=value;

			}
		}

		/// <summary>
		/// The agency-logout delegate is accepted and dropped.
		/// </summary>
		public void SetAgencyLogoutEvent(EventAgencyLogOut _AgencyLogoutEvent)
		{
		}

		public void SetLockTree(EventLockTree _LogoutEvent)
		{
		}

		public void SetLogoutEvent(EventLogOut _LogoutEvent)
		{
		}

		public void SetMessageEvent(System.EventHandler _messageEvent)
		{
		}

		public void SetPlayMessage(EventPlayMessage _PlayMessage)
		{
		}

		public void SetProgressEvent(EventInitData _initDataMainForm)
		{
		}

		public void SetReLoad(EventReLoad _ReLoad)
		{
		}

		public void SetUnLock(bool _UnLock)
		{
		}

		public string SettingConfigName
		{
			get
			{
				return mySettingConfigName;
			}
			set
			{
				// Stored and returned as given; this class does not use the value itself.
				mySettingConfigName=value;
			}
		}

		#endregion
	}
}
