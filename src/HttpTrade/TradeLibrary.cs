/*
 * Each request object is sent to one HTTP address as UTF-8 XML and the reply is deserialized into
 * the response type the caller expects. Initialize must run after CommunicationUrl is set and
 * before any call, because every call and Dispose use the Uri it builds. Logon, CheckUser,
 * ChangePwd and Logoff only choose the response type and hand over to Send.
 */
namespace HttpTrade.Zenvovel.ISSUE.Lib
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Xml.Serialization;
	using TradeInterface.Zenvovel.ISSUE.DataVO;

	/// <summary>
	/// 通讯类:请求包以XML经HTTP发往通讯地址,读回返回包。
	/// </summary>
	public class TradeLibrary
	{
		private Uri myUrl;                                   //通讯地址

		public string CommunicationUrl { get; set; }

		public void Initialize()
		{
			myUrl = new Uri(CommunicationUrl);
		}

		public LogonResponseVO Logon(LogonRequestVO request)
		{
			return Send<LogonResponseVO>(request);
		}

		public ResponseVO CheckUser(CheckUserRequestVO request)
		{
			return Send<ResponseVO>(request);
		}

		public ResponseVO ChangePwd(ChgPwdRequestVO request)
		{
			return Send<ResponseVO>(request);
		}

		public ResponseVO Logoff(string traderID)
		{
			LogoffRequestVO request = new LogoffRequestVO();
			request.UserID = traderID;
			return Send<ResponseVO>(request);
		}

		/// <summary>
		/// 关闭空闲连接;之后的调用另建连接
		/// </summary>
		public void Dispose()
		{
			// Needs Initialize to have run, since it looks up the service point by myUrl.
			ServicePointManager.FindServicePoint(myUrl).CloseConnectionGroup(null);
		}

		private T Send<T>(RequestVO request)
		{
			using (WebClient client = new WebClient())
			{
				StringWriter writer = new StringWriter();
				// Serializes by the runtime type, so the XML root is the subclass name, e.g.
				// LogonRequestVO, which tells the receiver the kind of request.
				new XmlSerializer(request.GetType()).Serialize(writer, request);
				client.Encoding = Encoding.UTF8;
				client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
				// UploadString sends a POST; a reply whose root does not match T makes Deserialize
				// throw.
				string reply = client.UploadString(myUrl, writer.ToString());
				return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(reply));
			}
		}
	}
}
