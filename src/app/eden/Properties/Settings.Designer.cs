namespace jp.torlatix.app.eden.Properties
{
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
		public Settings()
		{
		}
		
		private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
		{
		}
		
		private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
		{
		}
		
		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Setting\\Setting.xml")]
		public string SettingFilePath
		{
			get
			{
				return ((string)(this["SettingFilePath"]));
			}
			set
			{
				this["SettingFilePath"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Keyword\\")]
		public string KeywordDirectoryPath
		{
			get
			{
				return ((string)(this["KeywordDirectoryPath"]));
			}
			set
			{
				this["KeywordDirectoryPath"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("Setting\\ComplementHistory.xml")]
		public string ComplementHistoryFilePath
		{
			get
			{
				return ((string)(this["ComplementHistoryFilePath"]));
			}
			set
			{
				this["ComplementHistoryFilePath"] = value;
			}
		}
	}
}
