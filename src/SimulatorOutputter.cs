/*
 * Collects text lines that describe game events into a buffer and forwards them to a second hub
 * used by the display. Each event override appends lines to the log, and SendLogToForm publishes
 * the buffered lines as a LogUpdate and then starts a fresh list. The bot's position is updated
 * from move messages and sent as a UIMapUpdate when a game structure info request arrives.
 * End-of-battle summaries also write life, power and status into Program.display.
 */
using Plisky.Boondoggle2;
using Plisky.Plumbing;
using System;
using System.Collections.Generic;

namespace BdDebugRenderer {
	internal class SimulatorOutputter : BaseBdOutputter {
		/// <summary>
		/// Last known bot position, which stays at (1,1) until a MovePerformed message reports a
		/// destination.
		/// </summary>
		protected int XLocBot = 1;
		protected int YLocBot = 1;

		public SimulatorOutputter(Hub h) : base(h) {
			log = new List<string>();
		}

		protected void AddIndentedLog ( string text ) {
			log.Add("   " + text);
		}

		/// <summary>
		/// Stores the hub that receives log and map updates, which is separate from the hub passed
		/// to the base constructor.
		/// </summary>
		public void SetFormHooks(Hub outputHub ) {
			outputH = outputHub;
		}

		public void SendLogToForm () {
			// Throws a null reference if SetFormHooks has not been called first, and
			// ActualInitialise calls this straight away.
			outputH.Launch( new LogUpdate {
				SystemLogMessages = log.ToArray()			
			} );

			// Starts an empty buffer so that each LogUpdate carries only the lines added since the
			// previous send.
			log = new List<string>();
		}

		protected Hub outputH;
		protected List<string> log;

		protected override void ActualPerformBotPositonChange(MapObjectPositionChangeContext ctxt) {
			base.ActualPerformBotPositonChange(ctxt);
		}

		protected override void UIEvent_BotEndOccurs(MainMessageKind messageKind, KnownSubkinds subKind, BotEndContext bdc) {
			log.Add("UIEvent_BotEndOccurs");
		}

		protected override void ActualEndGame_UI(BattleResult res, MainMessageKind messageKind, KnownSubkinds subKind, EndGameRequestContext egrc) {
			log.Add($"--> End Battle ({res.BattleName}) [{res.EndReason.ToString()}] --------------");

			// With several bots the display keeps only the last summary's values, because each
			// pass overwrites them.
			foreach(BotEndStatus b in egrc.BotSummaries) {
				AddIndentedLog($"{b.BotEndResult} {b.LifeRemaining} {b.PowerRemaining}");
				Program.display.Life = b.LifeRemaining;
				Program.display.Power = b.PowerRemaining;
				Program.display.Status = b.BotEndResult.ToString();
			}
		}

		protected override void ActualInitialise() {
			log.Add("ActualInitialise");
			SendLogToForm();
		}

		protected override void ActualNavitationEvent_UI(MainMessageKind messageKind, KnownSubkinds subKind, NavigationInfoContext nicspd) {
			log.Add($"ActualNavitationEvent_UI");
		}

		protected override void UIEVent_BotFanfareIssued(MainMessageKind messageKind, KnownSubkinds subKind, SystemMessageContext smc) {
			log.Add(">> BotMessage");
			AddIndentedLog($"{smc.BotId} {smc.Message}");
		}

		protected override void ActualOutputBotStatusMessage_UI(Message_Ui msg) {
			log.Add("ActualOutputBotStatusMessage_UI");
		}

		protected override void UIEvent_BotEnterWorld(Message_Ui msg, BotEnterWorldContext ctxtBew) {
			log.Add($"--- Let Battle Commence ---");
			AddIndentedLog($"{ctxtBew.BotName} {ctxtBew.BotVersion}");
		}

		protected override void ActualPerformCombatMessage(Message_GameCombat msg) {
			log.Add("ActualPerformCombatMessage");
		}

		protected override void ActualPerformGameMessage(Message_Game msg) {
			log.Add($"[Action] {msg.MessageKind}");
			// Only MovePerformed messages carry a position change; other subkinds leave the stored
			// position unchanged.
			if (msg.SubKind == KnownSubkinds.MovePerformed) {
				MapObjectPositionChangeContext mocsc = (MapObjectPositionChangeContext)msg.RequestContext;
				XLocBot = mocsc.Destination.X;
				YLocBot = mocsc.Destination.Y;
			}
			if (msg.SubKind == KnownSubkinds.GameStructureInfoRequest) {
				GameStructureNotificationContext gsnc = (GameStructureNotificationContext)msg.RequestContext;
				AddIndentedLog($"{msg.SubKind}");
				// Sends the stored position, so the map shows where the last move ended, and then
				// flushes the log.
				outputH.Launch(new UIMapUpdate {XLoc=XLocBot, YLoc=YLocBot } );
				SendLogToForm();
			}
		}

		protected override void ActualWeaponFire_UI(MainMessageKind messageKind, KnownSubkinds subKind, UICombatContext ctxt) {
			log.Add($"ActualWeaponFire_UI");
			// Weapon fire flushes the log at once, while most other events only add to the buffer.
			SendLogToForm();
		}
	}
}
