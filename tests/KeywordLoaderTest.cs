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
			Assert.Equal(words, KeywordLoader.getInstance().getAllKeywords());
		}
	}
}
