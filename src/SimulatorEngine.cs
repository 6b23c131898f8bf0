/*
 * Hooks the battle engine's events to push state into Program.display for the renderer. Each tick
 * stores a status for each bot and can pause. Each turn updates the status text, sleeps and
 * redraws the map. Each scan is turned into a colour-coded bitmap.
 */
using Plisky.Boondoggle2;
using Plisky.Diagnostics;
using Plisky.Plumbing;
using SimpleInjector;
using System;
using System.Drawing;
using System.Threading;

namespace BdDebugRenderer {
	public class SimulatorEngine : bd2Engine {
		private Image MostRecentScan = null;
		private int MostRecentScanId = 0;

		public SimulatorEngine(Hub h,bd2World aworld,EquipmentService equipmentSupport,IProvideBotInteractivity sup) : base(h,aworld,equipmentSupport,sup) {
		}

		protected override void OnNewTick() {
			base.OnNewTick();
			// Each bot overwrites BotStatus in turn, so after the loop it holds the status of the
			// last bot visited.
			this.EachBot((x) => {
				var bs = new BotQuickStatus();
				bs.Charge=x.ChargeRemaining;
				bs.Speed = x.Speed;
                bs.Heading = x.Heading;
				bs.Power = x.PowerRemaining;
				bs.Identity = x.Bot.PublicId.ToString() + " > " + x.Bot.Name;
				bs.PosX = x.Position.X;
				bs.PosY = x.Position.Y;
				bs.Life = x.LifeRemaining;
				Program.display.BotStatus = bs;
			});

			// The tick sleeps only for a positive value, while the turn sleep at the next override
			// runs for any value.
			if (Program.display.SlowdownTick > 0) {
				Thread.Sleep(Program.display.SlowdownTick);
			}
		}

		protected override void OnNewTurn() {
			base.OnNewTurn();
			Program.display.BattleStatusText = "Turn " + this.Turn + " starts.";
			Thread.Sleep(Program.display.Slowdown);
			// GetMap returns null when the world has no map, and that null is passed to SetImage.
			Program.display.SetImage(GetMap());
		}

		protected override void OnBattleEnd() {
			base.OnBattleEnd();
			Program.display.BattleStatusText = "Battle Over!.";
		}

		protected override void OnBotPerformsScan(ScanEquipmentUseResult result,MappedBot owningBot) {
			base.OnBotPerformsScan(result,owningBot);
			var sizemult = Program.display.SizeMultiplier;

			// Checked first because a Bitmap cannot be built with a zero or negative width or
			// height.
			if ((result.Width <= 0) || (result.Height <= 0)) {
				this.b.Warning.Log("Invalid Scan Resuylt");
				return;
			}
			try {
				Bitmap img = new Bitmap(result.Width*sizemult,result.Height*sizemult);
				int row = 0;
				// y runs from the highest row down to LowestYValue, so the top of the scan lands
				// in image row 0. For example, Height 11 with LowestYValue -5 walks y from 5 to -5
				// into rows 0 to 10.
				for (int y = result.Height + result.LowestYValue - 1;y >= result.LowestYValue;y--) {
					for (int column = 0;column < result.Width;column++) {
						int actualXPos = column + result.LowestXValue;

						var tileResult = result.GetResultAtPosition(new Point(actualXPos,y));
						Color c;
						switch (tileResult) {
							case ScanTileResult.NoResult:
								c=Color.DarkGray;
								break;
							case ScanTileResult.EnemyBot:
								c=Color.LightGreen;
								break;
							case ScanTileResult.Nothing:
								c=Color.Black;
								break;
							case ScanTileResult.LootCache:
								c=Color.Aqua;
								break;
							case ScanTileResult.Occupied:
								c = Color.Red;
								break;
							case ScanTileResult.Wall:
								c=Color.Orange;
								break;
							default:
								// Any unlisted tile value throws; the catch below logs it and
								// rethrows.
								throw new NotImplementedException("Unknown scan type, dev fault");
						}
						DrawPixelWithSizeMultiplier(row,sizemult,column,img,c);
					} //column
					row++;
				} //y
				Program.display.ScanImageIndex++;
				Program.display.ScanImage = img;
			} catch (Exception e) {
				this.b.Info.Dump(e, "Fault");
				throw;
			}
		}

		/// <summary>
		/// Fills a (multiplier-1) square at (x*m, y*m), which leaves a one-pixel gap on the right
		/// and bottom of each cell. With m=4, cell (2,3) fills x 8–10 and y 12–14.
		/// </summary>
		private static void DrawPixelWithSizeMultiplier(int yPosition,int SIZEMULTIPLIER,int xPosition,Bitmap img,Color c) {
			var yPos = yPosition*SIZEMULTIPLIER;
			var xpos = xPosition*SIZEMULTIPLIER;
			for (int i = 0;i < (SIZEMULTIPLIER-1);i++) {
				for (int j = 0;j < (SIZEMULTIPLIER-1);j++) {
					img.SetPixel(xpos+i,yPos+j,c);
				}
			}
		}

		public Image GetMap() {
			int SIZEMULTIPLIER = Program.display.SizeMultiplierMap;
            var mp = this.activeWorld.Map;
			
			if (mp == null) {
				this.b.Warning.Log("The WorldMap is not set, doing nothing!");
			    return null; }

			// The map is 1-based, so the extra cell keeps index Width in range. A 100x100 map at
			// m=3 gives a 303x303 image, and row and column 0 stay blank.
			Bitmap img = new Bitmap((mp.Width+1)*SIZEMULTIPLIER,(mp.Height+1)*SIZEMULTIPLIER);
			for (int i = 1;i <= mp.Width;i++) {
				for (int j = 1;j <= mp.Height;j++) {
					var mapC = mp.GetTileAtPosition(new Point(i,j));
					Color c;
					switch (mapC) {
						case MapTile.OutOfBounds:
							c = Color.Black;
							break;
						case MapTile.EmptyPassable:
							c = Color.LightGreen;
							break;
						default:
							// Only OutOfBounds and EmptyPassable can be drawn; any other tile
							// throws.
							throw new NotImplementedException();
					}
                    // Y is flipped as for the bots below, so map row Height is drawn at the top.
                    DrawPixelWithSizeMultiplier(mp.Height - j+1,SIZEMULTIPLIER,i,img,c);
				}
			}
			// Now draw the bots sitting in the map
			this.EachBot((x) => {
				var xpos = x.Position.X;
				// Bots are drawn after the tiles, so their red cells overwrite the tile colour.
				var yPos = mp.Height - x.Position.Y+1;
				DrawPixelWithSizeMultiplier(yPos,SIZEMULTIPLIER,xpos,img,Color.Red);
			});

			return img;
		}
	}
}
