/*
 * Carries the bot's X and Y map position from the outputter to the display hub.
 */
namespace BdDebugRenderer {
	class UIMapUpdate {
		public int XLoc { get; set; }
		public int YLoc { get; set; }
	}
}
