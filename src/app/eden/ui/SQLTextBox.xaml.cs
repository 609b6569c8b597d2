/*
 * Hosts an Azuki text editor inside a WPF control for editing SQL, with keyword highlighting and a
 * completion popup. Four bindable lists (DB keywords, schemas with their tables, all columns,
 * default-schema columns) are each turned into de-duplicated name lists. Those names feed both the
 * highlighter's character classes and the completion strategy under fixed category names, and each
 * list's ListChanged event rebuilds them. Keys arrive by two routes: Azuki key binds and WinForms
 * hooks steer the popup while it is open, and WPF OnKeyDown maps Ctrl+Enter, Ctrl+Space and Ctrl+S
 * to the owner's delegates. Document edits set isContentsChanged only while isCheckChanging is
 * true, and a Ctrl+S save clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Sgry.Azuki.Windows;
using Sgry.Azuki;
using Sgry.Azuki.Highlighter;

using jp.torlatix.app.eden.azuki;
using jp.torlatix.app.eden.complement;
using jp.torlatix.app.eden.setting;
using jp.torlatix.app.eden.command;
using jp.torlatix.sql;



namespace jp.torlatix.app.eden.ui
{
	/// <summary>
	/// SQLTextBox.xaml の相互作用ロジック
	/// </summary>
	public partial class SQLTextBox : UserControl
	{
		// 宣言
		private SphereKeywordHighlighter KeywordHighlighter;
		/// <summary>
		/// Created in the constructor before InitializeComponent, like KeywordHighlighter, because
		/// every list callback below calls into both.
		/// </summary>
		private SphereComplementStrategy ComplementStrategy;

		/// <summary>
		/// The four lists below hold the latest de-duplicated names and are replaced wholesale, not
		/// appended to, by their update methods.
		/// </summary>
		private List<string> SchemaCandidateList = new List<string>();
		private List<string> TableCandidateList = new List<string>();
		private List<string> ColumnCandidateList = new List<string>();
		private List<string> DefaultSchemaColumnCandidateList = new List<string>();

		/// <summary>
		/// Gate for change tracking: while false, document edits leave isContentsChanged untouched,
		/// so the owner can set Text without marking the contents changed.
		/// </summary>
		public bool isCheckChanging { get; set;}
		/// <summary>
		/// Bindable dirty flag, false by default; it only goes true through the ContentChanged
		/// handler and back to false through saved().
		/// </summary>
		public static DependencyProperty isContentsChangedProperty = DependencyProperty.Register("isContentsChanged", typeof(bool), typeof(SQLTextBox), new PropertyMetadata(false));
		public bool isContentsChanged {
			get {
				return (bool)GetValue(isContentsChangedProperty);
			}
			set {
				SetValue(isContentsChangedProperty, value);
			}
		}

		/// <summary>
		/// Reads and replaces the whole Azuki document text; the ContentChanged handler decides
		/// whether a write counts as an edit.
		/// </summary>
		public string Text {
			get {
				AzukiControl ac = AzukiHost.Child as AzukiControl;
				return ac.Document.Text;
			}
			set {
				AzukiControl ac = AzukiHost.Child as AzukiControl;
				ac.Document.Text = value;
			}
		}

		/// <summary>
		/// With no selection both indices sit at the caret, so the result is an empty string.
		/// </summary>
		public string SelectedText {
			get {
				AzukiControl ac = AzukiHost.Child as AzukiControl;
				int start, end;
				ac.Document.GetSelection(out start, out end);
				return ac.Document.GetTextInRange(start, end);
			}
		}
		/// <summary>
		/// The default BindingList comes from shared metadata, so all instances start with the same
		/// empty list, and the callback fires only when a different list is assigned.
		/// </summary>
		public static DependencyProperty DBKeywordListProperty = DependencyProperty.Register("DBKeywordList", typeof(BindingList<string>), typeof(SQLTextBox), new PropertyMetadata(new BindingList<string>(), new PropertyChangedCallback(DBKeywordListChanged)));
		public BindingList<string> DBKeywordList {
			get {
				return (BindingList<string>)GetValue(DBKeywordListProperty);
			}
			set {
				SetValue(DBKeywordListProperty, value);
			}
		}
		/// <summary>
		/// Moves the ListChanged subscription from the old list to the new one, then pushes the new
		/// list's current contents at once, because ListChanged reports only later edits.
		/// </summary>
		private static void DBKeywordListChanged(DependencyObject target, DependencyPropertyChangedEventArgs e) {
			SQLTextBox sqlTextBox = (SQLTextBox)target;
			BindingList<string> oldBL = e.OldValue as BindingList<string>;
			oldBL.ListChanged -= sqlTextBox.DBKeywordListUpdate;
			BindingList<string> newBL = e.NewValue as BindingList<string>;
			newBL.ListChanged += sqlTextBox.DBKeywordListUpdate;
			sqlTextBox.DBKeywordListUpdate(newBL, null);
		}
		/// <summary>
		/// Sender is the list itself; anything that is not a BindingList&lt;string&gt; is ignored.
		/// DB keywords go to the Keyword2 class and the "DB" completion category.
		/// </summary>
		private void DBKeywordListUpdate(Object sender, ListChangedEventArgs e) {
			BindingList<string> bl = sender as BindingList<string>;
			if(bl == null) {
				return;
			}
			KeywordHighlighter.setKeywords(CharClass.Keyword2, bl);
			ComplementStrategy.setCandidateList("DB", bl);
		}
		public static DependencyProperty SchemaListProperty = DependencyProperty.Register("SchemaList", typeof(BindingList<Schema>), typeof(SQLTextBox), new PropertyMetadata(new BindingList<Schema>(), new PropertyChangedCallback(SchemaListChanged)));
		public BindingList<Schema> SchemaList {
			get {
				return (BindingList<Schema>)GetValue(SchemaListProperty);
			}
			set {
				SetValue(SchemaListProperty, value);
			}
		}
		/// <summary>
		/// Same subscription swap as DBKeywordListChanged, for the schema list.
		/// </summary>
		private static void SchemaListChanged(DependencyObject target, DependencyPropertyChangedEventArgs e) {
			SQLTextBox sqlTextBox = (SQLTextBox)target;
			BindingList<Schema> oldBL = e.OldValue as BindingList<Schema>;
			oldBL.ListChanged -= sqlTextBox.SchemaListUpdate;
			BindingList<Schema> newBL = e.NewValue as BindingList<Schema> ;
			newBL.ListChanged += sqlTextBox.SchemaListUpdate;
			sqlTextBox.SchemaListUpdate(newBL, null);
		}
		/// <summary>
		/// Rebuilds both name lists from scratch on every change. Example: schema A with tables T1
		/// and T2, plus schema B with T1, gives schemas [A, B] and tables [T1, T2]; table names
		/// merge across schemas, so which schema owns a table is lost here.
		/// </summary>
		private void SchemaListUpdate(Object sender, ListChangedEventArgs e) {
			BindingList<Schema> bl = sender as BindingList<Schema>;
			if(bl == null) {
				return;
			}
			List<string> schemaNames = new List<string>();
			List<string> tableNames = new List<string>();
			foreach(var schema in bl) {
				if(!schemaNames.Contains(schema.Name)) {
					schemaNames.Add(schema.Name);
				}
				foreach(var table in schema.TableList) {
					if(!tableNames.Contains(table.Name)) {
						tableNames.Add(table.Name);
					}
				}
			}
			// Schema names use the Selecter class and table names the Entity class, each with its
			// own completion category.
			KeywordHighlighter.setKeywords(CharClass.Selecter, schemaNames);
			ComplementStrategy.setCandidateList("Schema", schemaNames);
			KeywordHighlighter.setKeywords(CharClass.Entity, tableNames);
			ComplementStrategy.setCandidateList("Table", tableNames);
			SchemaCandidateList = schemaNames;
			TableCandidateList = tableNames;
		}
		public static DependencyProperty ColumnListProperty = DependencyProperty.Register("ColumnList", typeof(BindingList<Column>), typeof(SQLTextBox), new PropertyMetadata(new BindingList<Column>(), new PropertyChangedCallback(ColumnListChanged)));
		public BindingList<Column> ColumnList {
			get {
				return (BindingList<Column>)GetValue(ColumnListProperty);
			}
			set {
				SetValue(ColumnListProperty, value);
			}
		}
		/// <summary>
		/// Same subscription swap, for the list of all columns.
		/// </summary>
		private static void ColumnListChanged(DependencyObject target, DependencyPropertyChangedEventArgs e) {
			SQLTextBox sqlTextBox = (SQLTextBox)target;
			BindingList<Column> oldBL = e.OldValue as BindingList<Column>;
			oldBL.ListChanged -= sqlTextBox.ColumnListUpdate;
			BindingList<Column> newBL = e.NewValue as BindingList<Column>;
			newBL.ListChanged += sqlTextBox.ColumnListUpdate;
			sqlTextBox.ColumnListUpdate(newBL, null);
		}
		/// <summary>
		/// Builds column names de-duplicated in first-seen order and files them under Attribute and
		/// the "All Column" category.
		/// </summary>
		private void ColumnListUpdate(Object sender, ListChangedEventArgs e) {
			BindingList<Column> bl = sender as BindingList<Column>;
			if(bl == null) {
				return;
			}
			List<string> columnNames = new List<string>();
			foreach(var column in bl) {
				if(!columnNames.Contains(column.Name)) {
					columnNames.Add(column.Name);
				}
			}
			KeywordHighlighter.setKeywords(CharClass.Attribute, columnNames);
			ComplementStrategy.setCandidateList("All Column", columnNames);
			ColumnCandidateList = columnNames;
		}
		public static DependencyProperty DefaultSchemaColumnListProperty = DependencyProperty.Register("DefaultSchemaColumnList", typeof(BindingList<Column>), typeof(SQLTextBox), new PropertyMetadata(new BindingList<Column>(), new PropertyChangedCallback(DefaultSchemaColumnListChanged)));
		public BindingList<Column> DefaultSchemaColumnList {
			get {
				return (BindingList<Column>)GetValue(DefaultSchemaColumnListProperty);
			}
			set {
				SetValue(DefaultSchemaColumnListProperty, value);
			}
		}
		/// <summary>
		/// Same subscription swap, for the default schema's columns.
		/// </summary>
		private static void DefaultSchemaColumnListChanged(DependencyObject target, DependencyPropertyChangedEventArgs e) {
			SQLTextBox sqlTextBox = (SQLTextBox)target;
			BindingList<Column> oldBL = e.OldValue as BindingList<Column>;
			oldBL.ListChanged -= sqlTextBox.DefaultSchemaColumnListUpdate;
			BindingList<Column> newBL = e.NewValue as BindingList<Column>;
			newBL.ListChanged += sqlTextBox.DefaultSchemaColumnListUpdate;
			sqlTextBox.DefaultSchemaColumnListUpdate(newBL, null);
		}
		/// <summary>
		/// Same rebuild as ColumnListUpdate, but filed under AttributeValue and the "Column"
		/// category, so the two column sets are highlighted and offered separately.
		/// </summary>
		private void DefaultSchemaColumnListUpdate(Object sender, ListChangedEventArgs e) {
			BindingList<Column> bl = sender as BindingList<Column>;
			if(bl == null) {
				return;
			}
			List<string> columnNames = new List<string>();
			foreach(var column in bl) {
				if(!columnNames.Contains(column.Name)) {
					columnNames.Add(column.Name);
				}
			}
			KeywordHighlighter.setKeywords(CharClass.AttributeValue, columnNames);
			ComplementStrategy.setCandidateList("Column", columnNames);
			DefaultSchemaColumnCandidateList = columnNames;
		}


		// 機能proxy用メソッド譜面
		public delegate void EntrySQLMethod();
		public delegate void ComplementMethod();
		public delegate void SaveMethod();
		/// <summary>
		/// entrySQL and save start as empty delegates, so Ctrl+Enter and Ctrl+S do nothing until
		/// the owner assigns them.
		/// </summary>
		public EntrySQLMethod entrySQL = delegate {};
		public ComplementMethod complement;
		public SaveMethod save = delegate {};
		// --- 機能proxy用メソッド譜面


		// 初期化
		public SQLTextBox() {
			// Azuki Highlighter インストール
			Focusable = true;
			IsEnabled = true;

			ComplementStrategy = new SphereComplementStrategy();

			KeywordHighlighter = new SphereKeywordHighlighter();
			// Hands the highlighter its class order: tables, schemas, default-schema columns, all
			// columns, SQL keywords, DB keywords.
			List<CharClass> acPriority = new List<CharClass>();
			acPriority.Add(CharClass.Entity); acPriority.Add(CharClass.Selecter);
			acPriority.Add(CharClass.AttributeValue); acPriority.Add(CharClass.Attribute);
			acPriority.Add(CharClass.Keyword); acPriority.Add(CharClass.Keyword2);
			KeywordHighlighter.ApplyOrderList = acPriority;
			// Text from "--" to the end of the line is a comment; text between single quotes is a
			// string.
			KeywordHighlighter.addLineHighlight(CharClass.Comment, "--");
			KeywordHighlighter.addEnclosure(CharClass.String, "'", "'");
			KeywordHighlighter.setKeywords(CharClass.Keyword, KeywordLoader.getInstance().getAllKeywords(), true);


			// The same built-in SQL keyword list that is highlighted is also offered as the "SQL"
			// completion category.
			ComplementStrategy.setCandidateList("SQL", KeywordLoader.getInstance().getAllKeywords());

			// Highlighter 設定
			ColorScheme cs = ColorScheme.Default;
			// Both keyword classes share the purple colour, and all name classes share blue;
			// transparent backgrounds keep the editor's own background.
			cs.SetColor(CharClass.Comment, System.Drawing.Color.DarkGray, System.Drawing.Color.Transparent);
			cs.SetColor(CharClass.String, System.Drawing.Color.LimeGreen, System.Drawing.Color.Transparent);
			cs.SetColor(CharClass.Keyword, System.Drawing.Color.FromArgb(192,0,255), System.Drawing.Color.Transparent);
			cs.SetColor(CharClass.Keyword2, System.Drawing.Color.FromArgb(192,0,255), System.Drawing.Color.Transparent);
			cs.SetColor(CharClass.Entity, System.Drawing.Color.Blue, System.Drawing.Color.Transparent);
			cs.SetColor(CharClass.Attribute, System.Drawing.Color.Blue, System.Drawing.Color.Transparent);
			cs.SetColor(CharClass.AttributeValue, System.Drawing.Color.Blue,System.Drawing.Color.Transparent);

			// GUI初期化
			InitializeComponent();
			// AzukiHost.Child exists only after InitializeComponent, so all editor wiring comes
			// after it.
			AzukiControl ac = AzukiHost.Child as AzukiControl;
			ac.Highlighter = KeywordHighlighter;
			ac.ColorScheme = cs;

			// Flips the flag only from false to true, so the dependency property is not set again
			// on every edit once the text is dirty.
			ac.Document.ContentChanged += delegate(object sender, ContentChangedEventArgs e) {
				if(isCheckChanging & !isContentsChanged) {
					isContentsChanged = true;
				}
			};

			setAzukiKeyBind();

			// Hard cast: the hosted editor must be an AzukiExControl, or construction throws
			// InvalidCastException.
			AzukiExControl aec = (AzukiExControl)ac;
			aec.HookKeyDown += new AzukiExControl.HookKeyDownHandler(hookKeyDownDelegate);
			aec.HookKeyPress += new AzukiExControl.HookKeyPressHandler(hookKeyPressDelegate);
			aec.HookMouseWheel += new AzukiExControl.HookMouseWheelHandler(hookMouseWheelDelegate);

			// Connects the completion strategy to this editor's document and gives the popup that
			// same strategy.
			ComplementStrategy.TargetDoc = ac.Document;
			補完候補Popup.ComplementStrategy = ComplementStrategy;
			// Keeps an open popup's candidates in step with the text as the user types.
			ac.TextChanged += delegate(object sender, EventArgs e) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.refresh();
				}
			};
			// Runs in the preview phase so a click on a candidate is consumed before the editor
			// sees it; clicks that hit no candidate pass through.
			this.PreviewMouseDown += delegate(object sender, MouseButtonEventArgs e) {
				if(!e.Handled && 補完候補Popup.IsOpen && e.LeftButton == MouseButtonState.Pressed) {
					Point point = e.GetPosition(補完候補Popup.Child);
					Candidate candidate = 補完候補Popup.selectPoint(point);
					if(candidate != null) {
						e.Handled = true;
					}
				}
			};
			this.PreviewMouseWheel += delegate(object sender, MouseWheelEventArgs e) {
			};

			// Binds the editor's WinForms Font to the editor font setting. Never makes the binding
			// one-way, and Format converts the setting into a System.Drawing.Font.
			System.Windows.Forms.Binding fontBinding = new System.Windows.Forms.Binding("Font", TorlatixDBSetting.getInstance().FontMap[FontFor.Editor], "ForWinFormFont");
			fontBinding.DataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.Never;
			fontBinding.Format += new System.Windows.Forms.ConvertEventHandler(convertFontToFont);
			ac.DataBindings.Add(fontBinding);

		} // --- 初期化

		/// <summary>
		/// Starts from the editor's current font and overrides only the family and size that are
		/// set; style is always kept. Example: Family null and Size 12 gives the current family at
		/// 12pt.
		/// </summary>
		private void convertFontToFont(Object sender, System.Windows.Forms.ConvertEventArgs cevent) {
			FontSetting font = cevent.Value as FontSetting;
			AzukiControl ac = AzukiHost.Child as AzukiControl;
			System.Drawing.Font converted = ac.Font;
			System.Drawing.FontFamily family = ac.Font.FontFamily;
			double size = ac.Font.SizeInPoints;
			if(font != null) {
				if(font.Family != null) {
					family = font.Family;
				}
				if(font.Size != null) {
					size = font.Size.Value;
				}
			}
			converted = new System.Drawing.Font(family, (float)size, ac.Font.Style);
			cevent.Value = converted;
		}
		/// <summary>
		/// Keeps the current family and style and takes only the size; any value that is not a
		/// double leaves the font unchanged.
		/// </summary>
		private void convertFontSizeToFont(Object sender, System.Windows.Forms.ConvertEventArgs cevent) {
			double? size = cevent.Value as double?;
			AzukiControl ac = AzukiHost.Child as AzukiControl;
			System.Drawing.Font converted = ac.Font;
			if(size != null) {
				System.Drawing.Font font = new System.Drawing.Font(ac.Font.FontFamily, (float)size, ac.Font.Style);
				converted = font;
			}
			cevent.Value = converted;
		}
		private delegate void RefreshAzuki();

		/// <summary>
		/// Modifiers must equal Control exactly, so Ctrl+Shift+Enter and similar combinations fall
		/// through. Repeats are still marked handled, so holding a key fires its action once and
		/// the repeats are swallowed.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			if(e.Handled) {
				return;
			}
			if(e.KeyboardDevice.Modifiers == ModifierKeys.Control & e.Key == Key.Return) { // ctrl-enter
				if(!e.IsRepeat) {
					entrySQL();
				}
				e.Handled = true;
			} else if(e.KeyboardDevice.Modifiers == ModifierKeys.Control & e.Key == Key.Space) { // ctrl-space
				if(!e.IsRepeat) {
					// Ctrl+Space on an open popup moves it to its next candidate set instead of
					// reopening it.
					if(補完候補Popup.IsOpen) {
						補完候補Popup.refreshNext();
					} else {
						popupComplementCandidate();
					}
				}
				e.Handled = true;
			} else if(e.KeyboardDevice.Modifiers == ModifierKeys.Control & e.Key == Key.S) {
				if(!e.IsRepeat) {
					// saved() runs only after save returns, so an exception from save leaves the
					// dirty flag set.
					save();
					saved();
				}
				e.Handled = true;
			}
		}

		private void saved() {
			isContentsChanged = false;
		}

		/// <summary>
		/// Focuses the WPF control first, then the hosted editor, which is what actually receives
		/// keyboard input.
		/// </summary>
		public void KeyFocus() {
			Focus();
			AzukiControl ac = AzukiHost.Child as AzukiControl;
			ac.Focus();
		}

		/// <summary>
		/// Plain navigation keys are left to the key binds in setAzukiKeyBind. With Ctrl or Shift
		/// held, they close the popup so the editor's own movement or selection applies. Space and
		/// Tab always close it.
		/// </summary>
		private void hookKeyDownDelegate(System.Windows.Forms.KeyEventArgs e) {
			if(!補完候補Popup.IsOpen) {
				return;
			}
			if(e.KeyCode == System.Windows.Forms.Keys.Down
			|| e.KeyCode == System.Windows.Forms.Keys.Up
			|| e.KeyCode == System.Windows.Forms.Keys.Left
			|| e.KeyCode == System.Windows.Forms.Keys.Right
			|| e.KeyCode == System.Windows.Forms.Keys.Home
			|| e.KeyCode == System.Windows.Forms.Keys.End
			|| e.KeyCode == System.Windows.Forms.Keys.Next
			|| e.KeyCode == System.Windows.Forms.Keys.Prior
			) {
				if(e.Control || e.Shift) {
					補完候補Popup.cancel();
				}
			} else if(e.KeyCode == System.Windows.Forms.Keys.Space
			|| e.KeyCode == System.Windows.Forms.Keys.Tab
			) {
				補完候補Popup.cancel();
			} // enter是先にハンドルされるから

		}
		/// <summary>
		/// Return accepts the highlighted candidate; only when decide() returns one is the key
		/// marked handled, so otherwise Enter reaches the editor as a normal newline.
		/// </summary>
		private void hookKeyPressDelegate(System.Windows.Forms.KeyPressEventArgs e) {
			if(!補完候補Popup.IsOpen) {
				return;
			}
			if(e.KeyChar == (char)System.Windows.Forms.Keys.Return) {
				Candidate candidate = 補完候補Popup.decide();
				if(candidate != null) {
					e.Handled = true;
				}
			}
		}
		/// <summary>
		/// Closes an open popup on a wheel turn and returns true only then; with no popup open it
		/// returns false.
		/// </summary>
		private bool hookMouseWheelDelegate(System.Windows.Forms.Message m) {
			if(補完候補Popup.IsOpen) {
				補完候補Popup.IsOpen = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deferred through the dispatcher so it runs after the current input has been processed;
		/// it toggles the popup the same way Ctrl+Space does.
		/// </summary>
		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
			補完候補Popup.Dispatcher.BeginInvoke(new PopupComplementCandidate(delegate() {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.refreshNext();
				} else {
					popupComplementCandidate();
				}
			}));
		}
		private delegate void PopupComplementCandidate();
		private void popupComplementCandidate() {
			AzukiControl ac = (AzukiControl)AzukiHost.Child;
			// Places the popup at the caret's pixel position, moved down half a line. Example:
			// caret at (120, 40) with LineHeight 16 gives (120, 48), relative to AzukiHost.
			System.Drawing.Point point = ac.GetPositionFromIndex(ac.CaretIndex);
			補完候補Popup.reLayout(AzukiHost, point.X, point.Y + ac.LineHeight / 2);
			補完候補Popup.start();
		}

		/// <summary>
		/// Replaces Azuki's bindings for these keys: each one steers the popup while it is open and
		/// falls back to the normal caret action otherwise.
		/// </summary>
		private void setAzukiKeyBind() {
			// キーバインド
			AzukiControl ac = (AzukiControl)AzukiHost.Child;
			ac.SetKeyBind(System.Windows.Forms.Keys.Down, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.selectNext();
				} else {
					Actions.MoveDown(ui);
				}
			}));
			ac.SetKeyBind(System.Windows.Forms.Keys.Up, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.selectPrevious();
				} else {
					Actions.MoveUp(ui);
				}
			}));
			// Left and Right only close an open popup; the caret does not move on that key press.
			ac.SetKeyBind(System.Windows.Forms.Keys.Left, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.cancel();
				} else {
					Actions.MoveLeft(ui);
				}
			}));
			ac.SetKeyBind(System.Windows.Forms.Keys.Right, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.cancel();
				} else {
					Actions.MoveRight(ui);
				}
			}));
			// Home and End close the popup and then still move the caret, unlike Left and Right.
			ac.SetKeyBind(System.Windows.Forms.Keys.Home, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.cancel();
				}
				Sgry.Azuki.Actions.MoveToLineHeadSmart(ui);
			}));
			ac.SetKeyBind(System.Windows.Forms.Keys.End, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.cancel();
				}
				Sgry.Azuki.Actions.MoveToLineEnd(ui);
			}));
			ac.SetKeyBind(System.Windows.Forms.Keys.Next, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.selectNextPage();
				} else {
					Actions.MovePageDown(ui);
				}
			}));
			ac.SetKeyBind(System.Windows.Forms.Keys.Prior, new ActionProc(delegate(IUserInterface ui) {
				if(補完候補Popup.IsOpen) {
					補完候補Popup.selectPreviousPage();
				} else {
					Actions.MovePageUp(ui);
				}
			}));
			// Ctrl+B runs the batch-execution command with this control as its target, whether or
			// not the popup is open.
			ac.SetKeyBind(System.Windows.Forms.Keys.B | System.Windows.Forms.Keys.Control, new ActionProc(delegate(IUserInterface ui) {
				EdenCommands.ExecuteSQLAsBatchCommand.Execute(null, this);
			}));
		}
	}
}
