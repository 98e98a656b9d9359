// 交易服务器的替身(stand-in),不是真实的交易服务器:
// 在命令行给出的前缀上监听,按 TradeLibrary 发来的请求包核对交易员的密码、登录与注销。
// 用法:TradeServer.exe http://127.0.0.1:端口/ 交易员=初始密码 …
namespace TradeServer
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;
	using TradeInterface.Zenvovel.ISSUE.DataVO;

	public class Program
	{
		private class Trader
		{
			public string Password, StartPassword, LastTime = "", LastIP = "";
			public bool IsLogon;
		}

		private static Dictionary<string, Trader> traders = new Dictionary<string, Trader>();

		public static void Main(string[] args)
		{
			for (int i = 1; i < args.Length; i++)
			{
				string[] pair = args[i].Split('=');
				traders[pair[0]] = new Trader { Password = pair[1], StartPassword = pair[1] };
			}
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(args[0]);
			listener.Start();
			Console.WriteLine("交易服务器替身在 " + args[0]);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(body);
				Type type = typeof(RequestVO).Assembly.GetType(typeof(RequestVO).Namespace + "." + doc.DocumentElement.Name);
				RequestVO request = (RequestVO)new XmlSerializer(type).Deserialize(new StringReader(body));
				ResponseVO response = Handle(request, context.Request.RemoteEndPoint.Address.ToString());
				Console.WriteLine(request.UserID + " " + type.Name + ": " + response.RetMessage);
				StringWriter writer = new StringWriter();
				new XmlSerializer(response.GetType()).Serialize(writer, response);
				byte[] bytes = Encoding.UTF8.GetBytes(writer.ToString());
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private static ResponseVO Handle(RequestVO request, string ip)
		{
			LogonRequestVO logon = request as LogonRequestVO;
			ChgPwdRequestVO chgPwd = request as ChgPwdRequestVO;
			ResponseVO response = logon != null ? new LogonResponseVO() : new ResponseVO();
			Trader trader;
			string error = null;
			if (!traders.TryGetValue(request.UserID ?? "", out trader))
				error = "交易员不存在";
			else if (logon != null)
			{
				if (logon.Password != trader.Password)
					error = "密码错误";
				else
				{
					LogonResponseVO reply = (LogonResponseVO)response;
					reply.LastTime = trader.LastTime;
					reply.LastIP = trader.LastIP;
					reply.ChgPWD = trader.Password == trader.StartPassword;
					trader.LastTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
					trader.LastIP = ip;
					trader.IsLogon = true;
				}
			}
			else if (chgPwd != null)
			{
				if (chgPwd.OldPassword != trader.Password)
					error = "原密码错误";
				else
					trader.Password = chgPwd.NewPassword;
			}
			else if (!trader.IsLogon)
				error = "交易员未登录";
			else if (request is LogoffRequestVO)
				trader.IsLogon = false;
			response.RetCode = error == null ? 0 : -1;
			response.RetMessage = error ?? "成功";
			return response;
		}
	}
}
