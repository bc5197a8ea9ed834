/*
 * Holds five on/off switches for what a view shows; all default to on except showData.
 */
namespace TLftn {
	public class ViewProtocol {
		public bool showData = false;
		public bool showTempGraph = true;
		public bool showEachTrapGraph = true;
		public bool fillEachTrapGraph = true;
		public bool showSumGraph = true;

		public ViewProtocol() { }

		public ViewProtocol(ViewProtocol viewProtocol) {
			// Both copying paths go through Copy, so a new flag needs adding only there.
			this.Copy(viewProtocol);
		}
		public void Copy(ViewProtocol viewProtocol) {
			showData = viewProtocol.showData;
			showTempGraph = viewProtocol.showTempGraph;
			showEachTrapGraph = viewProtocol.showEachTrapGraph;
			fillEachTrapGraph = viewProtocol.fillEachTrapGraph;
			showSumGraph = viewProtocol.showSumGraph;
		}
	}
}
