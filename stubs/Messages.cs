// Stand-in for the battle engine's messages and outputter base, which can't be had: written only from what the simulator calls.
using Plisky.Plumbing;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Plisky.Boondoggle2 {
	/// <summary>
	/// Declares message enums and property-only context classes, and a BaseBdOutputter whose
	/// constructor registers three hub listeners, sends Message_Ui to a hook chosen by the type of
	/// its RequestContext (unmatched contexts go to ActualOutputBotStatusMessage_UI), and whose
	/// virtual hooks all have empty bodies.
	/// </summary>
	public enum MainMessageKind { GameMessage, UIMessage, CombatMessage }

	public enum KnownSubkinds { GameStructureInfoRequest, MovePerformed, BotEnterWorld, NavigationChange, BotMessage, BotStatusUpdate, WeaponFire, BotEnd, EndGame }

	public enum BotEndResultType { Alive, Destroyed, OutOfPower }

	public class Message_Game {
		public MainMessageKind MessageKind { get; set; }
		public KnownSubkinds SubKind { get; set; }
		public object RequestContext { get; set; }
	}

	public class Message_Ui : Message_Game {
	}

	public class Message_GameCombat : Message_Game {
	}

	public class MapObjectPositionChangeContext {
		public Point Destination { get; set; }
	}

	public class GameStructureNotificationContext {
	}

	public class BotEnterWorldContext {
		public string BotName { get; set; }
		public string BotVersion { get; set; }
	}

	public class SystemMessageContext {
		public Guid BotId { get; set; }
		public string Message { get; set; }
	}

	public class NavigationInfoContext {
		public double Heading { get; set; }
		public int Speed { get; set; }
	}

	public class UICombatContext {
		public Guid AttackerId { get; set; }
		public bool Hit { get; set; }
		public int Damage { get; set; }
	}

	public class BotEndStatus {
		public Guid BotId { get; set; }
		public BotEndResultType BotEndResult { get; set; }
		public int LifeRemaining { get; set; }
		public int PowerRemaining { get; set; }
	}

	public class BotEndContext {
		public BotEndStatus Status { get; set; }
	}

	public class BattleResult {
		public string BattleName { get; set; }
		public string EndReason { get; set; }
	}

	public class EndGameRequestContext {
		public BattleResult Result { get; set; }
		public List<BotEndStatus> BotSummaries { get; set; }
	}

	/// <summary>
	/// Takes the engine's messages from the hub and hands each to the member that outputs it.
	/// </summary>
	public abstract class BaseBdOutputter {
		protected BaseBdOutputter(Hub h) {
			h.LookFor<Message_Game>(m => {
				ActualPerformGameMessage(m);
				if (m.RequestContext is MapObjectPositionChangeContext move) {
					ActualPerformBotPositonChange(move);
				}
			});
			h.LookFor<Message_GameCombat>(ActualPerformCombatMessage);
			h.LookFor<Message_Ui>(m => {
				switch (m.RequestContext) {
					case BotEnterWorldContext c:
						UIEvent_BotEnterWorld(m,c);
						break;
					case NavigationInfoContext c:
						ActualNavitationEvent_UI(m.MessageKind,m.SubKind,c);
						break;
					case SystemMessageContext c:
						UIEVent_BotFanfareIssued(m.MessageKind,m.SubKind,c);
						break;
					case UICombatContext c:
						ActualWeaponFire_UI(m.MessageKind,m.SubKind,c);
						break;
					case BotEndContext c:
						UIEvent_BotEndOccurs(m.MessageKind,m.SubKind,c);
						break;
					case EndGameRequestContext c:
						ActualEndGame_UI(c.Result,m.MessageKind,m.SubKind,c);
						break;
					default:
						ActualOutputBotStatusMessage_UI(m);
						break;
				}
			});
		}

		public void Initialise() {
			ActualInitialise();
		}

		protected virtual void ActualInitialise() {
		}

		protected virtual void ActualPerformGameMessage(Message_Game msg) {
		}

		protected virtual void ActualPerformBotPositonChange(MapObjectPositionChangeContext ctxt) {
		}

		protected virtual void ActualPerformCombatMessage(Message_GameCombat msg) {
		}

		protected virtual void UIEvent_BotEnterWorld(Message_Ui msg,BotEnterWorldContext ctxtBew) {
		}

		protected virtual void ActualNavitationEvent_UI(MainMessageKind messageKind,KnownSubkinds subKind,NavigationInfoContext nicspd) {
		}

		protected virtual void UIEVent_BotFanfareIssued(MainMessageKind messageKind,KnownSubkinds subKind,SystemMessageContext smc) {
		}

		protected virtual void ActualWeaponFire_UI(MainMessageKind messageKind,KnownSubkinds subKind,UICombatContext ctxt) {
		}

		protected virtual void UIEvent_BotEndOccurs(MainMessageKind messageKind,KnownSubkinds subKind,BotEndContext bdc) {
		}

		protected virtual void ActualEndGame_UI(BattleResult res,MainMessageKind messageKind,KnownSubkinds subKind,EndGameRequestContext egrc) {
		}

		protected virtual void ActualOutputBotStatusMessage_UI(Message_Ui msg) {
		}
	}
}
