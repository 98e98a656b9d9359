/*
 * Converts configuration text without throwing: null, blank or unrecognized text gives false or 0.
 */
namespace ToolsLibrary.util
{
	using System;

	/// <summary>
	/// 配置文本转换
	/// </summary>
	public class Tools
	{
		/// <summary>
		/// "true"或"1"(不分大小写)为真,其余为假
		/// </summary>
		public static bool StrToBool(string str)
		{
			str = (str ?? string.Empty).Trim();
			return str == "1" || string.Equals(str, "true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// 文本的数值,不是数时为0
		/// </summary>
		public static int StrToInt(string str)
		{
			int num;
			// TryParse leaves num at 0 on failure, so "8687x" and values beyond int range also
			// give 0.
			int.TryParse(str, out num);
			return num;
		}
	}
}
