/*
 * Lays out the current diagram only when its meta type belongs to the given technology.
 * DiagramLayout first links parents and assigns slots, then ConnectorSet routes connectors from
 * that layout, and finally positions are saved, connectors refreshed and the diagram reloaded.
 */
namespace Caching {
	internal class RepositoryHolder {
		public static EA.Repository Repository;

		/// <summary>
		/// 現在のダイアグラムがテクノロジーのものなら、図形とコネクタの配置を調整する
		/// </summary>
		/// <param name="repository">リポジトリ</param>
		/// <param name="technology">テクノロジーのID</param>
		public static void alignDiagrams(EA.Repository repository, string technology) {
			EA.Diagram diagram = repository.GetCurrentDiagram();
			// The "::" suffix makes this a whole-name prefix test, so "RDRA20" matches "RDRA20::x"
			// but not "RDRA2000::x".
			if (diagram == null || !diagram.MetaType.StartsWith(technology + "::")) {
				return;
			}

			var layout = new DiagramLayout(repository, diagram);
			layout.LinkParents();
			layout.AssignSlots();
			var connectors = new ConnectorSet(repository, diagram, layout);
			layout.RouteConnectors(connectors);
			layout.SaveAll();
			connectors.RefreshAll();
			repository.ReloadDiagram(diagram.DiagramID);
		}
	}
}
