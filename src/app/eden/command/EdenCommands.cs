/*
 * Holds the application's routed commands and one routed event as static fields, each created once
 * when the type initializes. Their owners are EdenCommands, TorlatixDBWindow, ui.SQLTextBox or
 * ui.SettingWindow. Callers such as the toolbar run them with Execute, giving a parameter and a
 * target element. Execute does something only where a CommandBinding for that command sits on the
 * route from the target.
 */
using System.Windows;
using System.Windows.Input;

namespace jp.torlatix.app.eden.command
{


	public class EdenCommands
	{



		/// <summary>
		/// An instance has no state, because every member is static.
		/// </summary>
		public EdenCommands()
		{
		}



		/// <summary>DBに接続します。パラメータはDB情報。</summary>
		public static readonly RoutedCommand ConnectCommand = new RoutedCommand("ConnectCommand", typeof(EdenCommands));
		/// <summary>DBから切断します。</summary>
		public static readonly RoutedCommand DisconnectCommand = new RoutedCommand("DisconnectCommand", typeof(TorlatixDBWindow));
		/// <summary>SQLを実行します。</summary>
		public static readonly RoutedCommand ExecuteSQLCommand = new RoutedCommand("ExecuteSQLCommand", typeof(TorlatixDBWindow));
		/// <summary>SQLをバッチ実行します。</summary>
		public static readonly RoutedCommand ExecuteSQLAsBatchCommand = new RoutedCommand("ExecuteSQLAsBatchCommand", typeof(TorlatixDBWindow));
		/// <summary>補完候補列挙を表示します。</summary>
		public static readonly RoutedCommand PopupComplementCandidateCommand = new RoutedCommand("PopupComplementCandidateCommand", typeof(ui.SQLTextBox));





		/// <summary>設定の編集を開始します。</summary>
		public static readonly RoutedCommand StartSettingCommand = new RoutedCommand("StartSettingCommand", typeof(ui.SettingWindow));
		/// <summary>設定の編集を終了します。</summary>
		public static readonly RoutedCommand FinishSettingCommand = new RoutedCommand("FinishSettingCommand", typeof(ui.SettingWindow));
		/// <summary>設定の編集をコミットします。</summary>
		public static readonly RoutedCommand CommitSettingCommand = new RoutedCommand("CommitSettingCommand", typeof(ui.SettingWindow));
		/// <summary>設定の編集をロールバックします。</summary>
		public static readonly RoutedCommand RollbackSettingCommand = new RoutedCommand("RollbackSettingCommand", typeof(ui.SettingWindow));
		/// <summary>接続情報リストを更新します。</summary>
		public static readonly RoutedCommand ConnectionSettingListChangedCommand = new RoutedCommand("ConnectionSettingListChangedCommand", typeof(ui.SettingWindow));

		/// <summary>再読み込みします。</summary>
		public static readonly RoutedCommand ReloadDBInfomationCommand = new RoutedCommand("ReloadDBInfomationCommand", typeof(TorlatixDBWindow));



		/// <summary>メッセージ処理</summary>
		public static readonly RoutedCommand MessageCommand = new RoutedCommand("MessageCommand", typeof(TorlatixDBWindow));


		/// <summary>
		/// Like the other commands here, its owner type is TorlatixDBWindow.
		/// </summary>
		public static readonly RoutedCommand ClearLogCommand = new RoutedCommand("ClearLogCommand", typeof(TorlatixDBWindow));

		/// <summary>
		/// The event bubbles up from the element that raises it and takes RoutedEventHandler. WPF
		/// throws if the same name and owner are registered twice, and a static readonly field
		/// registers only once.
		/// </summary>
		public static readonly RoutedEvent MessageEvent = EventManager.RegisterRoutedEvent("Message", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TorlatixDBWindow));




	}



}
