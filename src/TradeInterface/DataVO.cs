/*
 * XmlSerializer writes each class under its own name as the XML root, and the receiver tells
 * requests apart by that name, so renaming a class changes what goes over the wire.
 */
namespace TradeInterface.Zenvovel.ISSUE.DataVO
{
	/// <summary>
	/// 请求包
	/// </summary>
	public class RequestVO
	{
		public string UserID;
	}

	public class LogonRequestVO : RequestVO
	{
		public string Password;
		public string RegisterWord;
		public string LogonType;
	}

	public class CheckUserRequestVO : RequestVO
	{
		public string LogonType;
	}

	public class ChgPwdRequestVO : RequestVO
	{
		public string OldPassword;
		public string NewPassword;
	}

	public class LogoffRequestVO : RequestVO
	{
	}

	/// <summary>
	/// 返回包:RetCode为0表示成功,否则RetMessage为原因
	/// </summary>
	public class ResponseVO
	{
		public int RetCode;
		public string RetMessage;
	}

	public class LogonResponseVO : ResponseVO
	{
		public string LastTime;
		public string LastIP;
		public bool ChgPWD;
	}
}
