/*
 * Appends one line per call to a log file in the application directory: local time, the type in
 * brackets, then the message; the file is created when missing.
 */
namespace MELNOTOR.Log
{
	using System;
	using System.IO;

	public enum MsgType
	{
		Error
	}

	/// <summary>
	/// 日志:写入程序目录下的 MELNOTOR.log
	/// </summary>
	public class Logger
	{
		public static void wirte(MsgType type, string msg)
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MELNOTOR.log");
			File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + msg + Environment.NewLine);
		}
	}
}
