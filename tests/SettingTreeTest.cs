/*
 * Reads the SettingTree resource from the application assembly and checks each node's title and
 * view type, in order.
 */
using System.IO;
using System.Linq;
using System.Resources;
using jp.torlatix.app.eden.setting;
using Xunit;

namespace jp.torlatix.app.eden.tests
{
	public class SettingTreeTest
	{
		// 設定画面のツリー（Properties.Resources.SettingTree）から各設定パネルを開ける
		[Fact]
		public void setting_tree_resource_names_each_panel()
		{
			// The assembly is located through TorlatixDBSetting, and the resource base name must
			// match its embedded resources.
			var resources = new ResourceManager("jp.torlatix.app.eden.Properties.Resources", typeof(TorlatixDBSetting).Assembly);

			var tree = SettingTree.load(new StringReader(resources.GetString("SettingTree")));

			Assert.Equal(new[] { "接続", "補完", "フォント", "ODBC" }, tree.SettingNodeList.Select(node => node.Title));
			// View holds a full type name, so the namespace prefix is stripped before comparing.
			Assert.Equal(new[] { "ConnectSettingPanel", "ComplementSettingPanel", "FontSettingPanel", "ODBCSettingPanel" },
				tree.SettingNodeList.Select(node => node.View.Replace("jp.torlatix.app.eden.ui.", "")));
			// TreeView が他の型と比べても例外にならない
			Assert.False(tree.SettingNodeList[0].Equals(null));
			Assert.False(tree.SettingNodeList[0].Equals("接続"));
		}
	}
}
