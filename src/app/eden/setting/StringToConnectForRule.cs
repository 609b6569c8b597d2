/*
 * WPF validation rule for a connection name: it rejects null or empty input and any name already
 * used by another entry of ConnectionSettingList, skipping OriginalConnectionSetting so an edited
 * entry may keep its own name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace jp.torlatix.app.eden.setting
{
	/// <summary>
	/// 入力内容をチェックします。
	/// </summary>
	public class StringToConnectForRule : ValidationRule
	{
		public ConnectionSetting OriginalConnectionSetting { get; set; }
		public List<ConnectionSetting> ConnectionSettingList { get; set; }
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			string connectFor = value as string;
			if (connectFor == null || connectFor.Length == 0)
			{
				return new ValidationResult(false, "必須入力です。");
			}
			// ConnectionSettingList must be assigned before validation runs; a null list would
			// throw here.
			foreach (var item in this.ConnectionSettingList)
			{
				if (item != OriginalConnectionSetting && connectFor == item.ConnectFor)
				{
					return new ValidationResult(false, "その接続先名称は既に登録されています。");
				}
			}

			return new ValidationResult(true, null);
		}
	}
}
