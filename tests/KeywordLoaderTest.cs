/*
 * Tests the KeywordLoader singleton: loadDefault registers the SQL99 word list, and load reads
 * each XML file in a folder under its Name attribute.
 */
using System;
using System.IO;
using Xunit;

namespace jp.torlatix.app.eden.tests
{
	public class KeywordLoaderTest
	{
		// 起動時に読み込む既定のキーワード（SQL99）
		[Fact]
		public void loadDefault_loads_SQL99_words()
		{
			KeywordLoader.getInstance().loadDefault();

			var words = KeywordLoader.getInstance().getKeywords("SQL99");
			Assert.Contains("SELECT", words);
			Assert.Contains("CURRENT_TIMESTAMP", words);
			// The test expects the combined list right after loadDefault to be exactly the SQL99
			// words.
			Assert.Equal(words, KeywordLoader.getInstance().getAllKeywords());
		}

		// フォルダのXMLから読み込み、読み終えたファイルは開いたままにしない
		[Fact]
		public void load_folder_reads_each_file_and_releases_it()
		{
			var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "eden-keywords-" + Guid.NewGuid()));
			try
			{
				var file = Path.Combine(folder.FullName, "mine.xml");
				// The Name attribute becomes the key for getKeywords.
				File.WriteAllText(file, "<Keywords Name=\"Mine\"><Keyword>MERGE</Keyword></Keywords>");

				KeywordLoader.getInstance().load(folder);

				Assert.Equal(new[] { "MERGE" }, KeywordLoader.getInstance().getKeywords("Mine"));
				// Opening with FileShare.None throws if the loader still holds the file open.
				File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			}
			finally
			{
				folder.Delete(true);
			}
		}
	}
}
