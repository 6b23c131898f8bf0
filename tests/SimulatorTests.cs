/*
 * Tests drive the simulator through the static Program registrations and one shared frmMain, both
 * set up once by the static constructor. They cover container verification, a full battle with
 * TestBot loaded from the test assembly, map and scan pixels for a bot beside a wall, and a real
 * upload to blob storage. The upload test needs a BlobStorageConnectionString app setting and
 * access to that storage account.
 */
using Azure.Storage.Blobs;
using Plisky.Boondoggle2;
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BdDebugRenderer.Tests {
	/// <summary>
	/// The example bot: turns east, asks for more speed than the power pack allows, scans, fires and
	/// reports every turn.
	/// </summary>
	public class TestBot : DroneControlUnitBase {
		public TestBot() {
			Name = "TestBot";
			Version = "1.0";
		}

		/// <summary>
		/// The heading changes only while it is 0, so later turns keep 90, and the Cargo use result
		/// is discarded.
		/// </summary>
		public override void TakeTurn() {
			if (GetCurrentHeading() == 0) {
				ChangeHeading(90);
			}
			ChangeSpeed(10);
			Scan();
			UseEquipmentItem(new EquipmentUseDetails { InstalledPoint = MountPoint.Cargo });
			SendMessage("Speed " + GetCurrentSpeed());
		}

		/// <summary>
		/// The result is returned so the scan test can cast it to ScanEquipmentUseResult.
		/// </summary>
		public EquipmentUseResult Scan() {
			return UseEquipmentItem(new EquipmentUseDetails { InstalledPoint = MountPoint.Top });
		}
	}

	public class SimulatorTests {
		private static readonly frmMain form;

		/// <summary>
		/// A static constructor runs once per test class, so every test shares these registrations,
		/// display settings and form; RegisterTypes is private, hence the reflection call.
		/// </summary>
		static SimulatorTests() {
			typeof(Program).GetMethod("RegisterTypes",BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,null);
			Program.display.Slowdown = 0;
			Program.display.SlowdownTick = 0;
			form = new frmMain();
		}

		[Fact]
		public void Registrations_verify_and_the_outputter_is_kept() {
			Program.cnt.Verify();
			// Same checks reference identity, so a container that built a new outputter on request
			// would fail here.
			Assert.Same(Program.outey,Program.cnt.GetInstance<BaseBdOutputter>());
		}

		[Fact]
		public void A_loaded_bot_battles_to_the_end_and_the_form_shows_it() {
			// The path is this test assembly, the one that holds TestBot.
			form.LoadBot(typeof(TestBot).Assembly.Location);
			Assert.True(form.btnRelease.Enabled);
			form.btnStart_Click(null,EventArgs.Empty);
			// Join returns false if the battle thread is still running after two minutes, so a
			// stuck battle fails instead of hanging the run.
			Assert.True(form.battle.Join(TimeSpan.FromMinutes(2)));
			// Calling the timer handler directly refreshes the labels and images without waiting
			// for the timer.
			form.tmrRefresh_Tick(null,EventArgs.Empty);

			// Speed rises by the pack's acceleration of 2 a turn, so after 9 turns east the bot stands at
			// X 92 and the border wall at X 100 stops it at 99 in turn 10.
			Assert.Contains("Battle Over!.",form.lblBattle.Text);
			Assert.Contains("Life: 100  Power: 999934  Status: Alive",form.lblBattle.Text);
			Assert.Contains("Location: 99, 2",form.lblBattle.Text);
			Assert.Contains("Position: 99, 2  Heading: 90  Speed: 0",form.lblBot.Text);
			Assert.NotNull(form.pbMap.Image);
			Assert.NotNull(form.pbScan.Image);
			Assert.Contains("--- Let Battle Commence ---",form.lstSysLog.Items.Cast<string>());
		}
	
		/// <summary>
		/// EachBot moves every bot in the engine, including any that an earlier test added. The
		/// scan test calls Scan on the instance it passes in and expects the result at this
		/// position, so it relies on that instance being the bot that gets placed.
		/// </summary>
		private static SimulatorEngine EngineWithBotAt(TestBot bot,Point position) {
			var engine = (SimulatorEngine)Program.cnt.GetInstance<bd2Engine>();
			Program.dynamicBot = bot;
			engine.AddBot("TestBot");
			engine.EachBot(m => m.Position = position);
			return engine;
		}

		[Fact]
		public void The_map_draws_a_bot_right_of_the_wall_it_stands_beside() {
			var map = (Bitmap)EngineWithBotAt(new TestBot(),new Point(34,30)).GetMap();

			// Three pixels a cell, and Y 30 is drawn in row 100 - 30 + 1.
			Assert.Equal(Color.Red.ToArgb(),map.GetPixel(34 * 3,71 * 3).ToArgb());
			// Column 33 × 3 = 99 is the cell left of the bot, drawn black.
			Assert.Equal(Color.Black.ToArgb(),map.GetPixel(33 * 3,71 * 3).ToArgb());
		}

		[Fact]
		public void A_scan_beside_the_wall_shows_it_left_of_the_bot() {
			var bot = new TestBot();
			EngineWithBotAt(bot,new Point(34,30));

			// The cast holds only while the Top mount gives a scan result.
			var scan = (ScanEquipmentUseResult)bot.Scan();

			Assert.Equal(ScanTileResult.Wall,scan.GetResultAtPosition(new Point(33,30)));
			// Nine pixels a cell: the centre cell is the bot's own tile, the one left of it the wall.
			var image = (Bitmap)Program.display.ScanImage;
			// Pixel (45,45) falls in cell (5,5) and (36,45) in cell (4,5).
			Assert.Equal(Color.Red.ToArgb(),image.GetPixel(5 * 9,5 * 9).ToArgb());
			Assert.Equal(Color.Orange.ToArgb(),image.GetPixel(4 * 9,5 * 9).ToArgb());
		}

		[Fact]
		public void Release_uploads_the_file_as_name_version_and_type() {
			// The Guid makes the content unique to this run, and DeleteIfExists clears any earlier
			// blob, so a leftover upload cannot pass the comparison.
			string file = Path.GetTempFileName();
			File.WriteAllText(file,"bot " + Guid.NewGuid());
			var blob = new BlobServiceClient(ConfigurationManager.AppSettings["BlobStorageConnectionString"]).GetBlobContainerClient("dcudevelopment").GetBlobClient("referencebot_1.0.csdcu");
			blob.DeleteIfExists();
			var release = new ReleaseToMarket { FilenameToUpload = file };

			// The private click handler is called with a null sender, as the form would call it on
			// a click.
			typeof(ReleaseToMarket).GetMethod("btnUpload_Click",BindingFlags.NonPublic | BindingFlags.Instance).Invoke(release,new object[] { null,EventArgs.Empty });

			Assert.Equal(File.ReadAllText(file),blob.DownloadContent().Value.Content.ToString());
			Assert.False(((Button)ReleaseField(release,"btnUpload")).Enabled);
			Assert.Equal("Upload complete, DCU heading for the GAUNTLET!",((Label)ReleaseField(release,"lblStatus")).Text);
		}

		/// <summary>
		/// GetField gives null for an unknown name, and GetValue on that null throws
		/// NullReferenceException.
		/// </summary>
		private static object ReleaseField(ReleaseToMarket release,string name) {
			return typeof(ReleaseToMarket).GetField(name,BindingFlags.NonPublic | BindingFlags.Instance).GetValue(release);
		}
	}
}
