/*
 * Builds the same 100x100 map whatever name is passed. Its outer tiles are OutOfBounds, and start
 * positions sit just inside two opposite corners.
 */
using Plisky.Boondoggle2;
using Plisky.Plumbing;
using System.Drawing;

namespace BdDebugRenderer {
	class SimulatorMapRepository : bd2MapRepositoryBase {
		public SimulatorMapRepository(Hub newHub) : base(newHub) {
		}

		public override Bd2Map ActualGetMap(string name) {
			Bd2Map mp = new Bd2Map(h, "DefaultMap",100,100);
			for (int i=1;i <= 100;i++) {
				mp.SetTileAtPosition(new Point(i,1),MapTile.OutOfBounds);
				mp.SetTileAtPosition(new Point(i,100),MapTile.OutOfBounds);
				mp.SetTileAtPosition(new Point(1,i),MapTile.OutOfBounds);
				mp.SetTileAtPosition(new Point(100,i),MapTile.OutOfBounds);
			}
			// Vertical walls at x=33 and x=66 cover y 25–44, and the loop below joins them at
			// y=45.
			for (int x = 0;x < 20;x++) {
				mp.SetTileAtPosition(new Point(33,25+x),MapTile.OutOfBounds);
				mp.SetTileAtPosition(new Point(66,25+x),MapTile.OutOfBounds);
			}
			for (int x = 33;x <= 66;x++) {
				mp.SetTileAtPosition(new Point(x,45),MapTile.OutOfBounds);
			}
			mp.SetStartPosition(new Point(2,2));
			mp.SetStartPosition(new Point(99,99));
			return mp;
		}
	}
}
