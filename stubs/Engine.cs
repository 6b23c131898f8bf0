// Stand-in for the battle engine, which can't be had: a small working engine written from what the simulator calls.
using Plisky.Diagnostics;
using Plisky.Plumbing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace Plisky.Boondoggle2 {
	public enum MapTile { EmptyPassable, OutOfBounds }

	public class Bd2Map {
		private readonly MapTile[,] tiles;
		internal readonly List<Point> StartPositions = new List<Point>();

		public Bd2Map(Hub h,string name,int width,int height) {
			Name = name;
			Width = width;
			Height = height;
			tiles = new MapTile[width + 1,height + 1];
		}

		public string Name { get; }
		public int Width { get; }
		public int Height { get; }

		internal bool Contains(Point p) {
			return p.X >= 1 && p.Y >= 1 && p.X <= Width && p.Y <= Height;
		}

		/// <summary>
		/// Tiles run from 1 to Width and Height; anything off the map is OutOfBounds.
		/// </summary>
		public MapTile GetTileAtPosition(Point p) {
			return Contains(p) ? tiles[p.X,p.Y] : MapTile.OutOfBounds;
		}

		public void SetTileAtPosition(Point p,MapTile tile) {
			tiles[p.X,p.Y] = tile;
		}

		public void SetStartPosition(Point p) {
			StartPositions.Add(p);
		}
	}

	public abstract class bd2MapRepositoryBase {
		protected Hub h;

		protected bd2MapRepositoryBase(Hub newHub) {
			h = newHub;
		}

		public abstract Bd2Map ActualGetMap(string name);
	}

	public interface IResolveBots {
		DroneControlUnitBase GetBot(string reference);
	}

	public class bd2World {
		private readonly IResolveBots resolver;
		internal readonly List<MappedBot> Bots = new List<MappedBot>();

		public bd2World(bd2MapRepositoryBase maps,IResolveBots resolver) {
			this.resolver = resolver;
			Map = maps.ActualGetMap("default");
		}

		public Bd2Map Map { get; }

		internal MappedBot AddBot(string reference) {
			var mb = new MappedBot(resolver.GetBot(reference),Map.StartPositions[Bots.Count]);
			Bots.Add(mb);
			return mb;
		}
	}

	public class MappedBot {
		internal PowerPackEquipmentItem PowerPack;
		internal readonly Dictionary<MountPoint,EquipmentItem> Equipment = new Dictionary<MountPoint,EquipmentItem>();

		internal MappedBot(DroneControlUnitBase bot,Point start) {
			Bot = bot;
			Position = start;
		}

		public DroneControlUnitBase Bot { get; }
		public Point Position { get; set; }
		public double Heading { get; internal set; }
		public int Speed { get; internal set; }
		public int ChargeRemaining { get; internal set; } = 100;
		public int PowerRemaining { get; internal set; }
		public int LifeRemaining { get; internal set; } = 100;
		internal bool Active => LifeRemaining > 0 && PowerRemaining > 0;
	}

	/// <summary>
	/// What a bot author writes: the engine calls TakeTurn once a turn, and the protected calls act
	/// through the engine link the engine hands the bot.
	/// </summary>
	public abstract class DroneControlUnitBase {
		internal IProvideBotInteractivity Link;

		public Guid PublicId { get; } = Guid.NewGuid();
		public string Name { get; protected set; }
		public string Version { get; protected set; }

		public abstract void TakeTurn();

		protected void ChangeHeading(double byThisMuch) {
			Link.ChangeHeading(this,byThisMuch);
		}

		protected void ChangeSpeed(int byThisMuch) {
			Link.ChangeSpeed(this,byThisMuch);
		}

		protected double GetCurrentHeading() {
			return Link.GetCurrentHeading(this);
		}

		protected int GetCurrentSpeed() {
			return Link.GetCurrentSpeed(this);
		}

		protected EquipmentUseResult UseEquipmentItem(EquipmentUseDetails eud) {
			return Link.UseEquipmentItem(this,eud);
		}

		protected void SendMessage(string text) {
			Link.SendMessage(this,text);
		}
	}

	public interface IProvideBotInteractivity {
		void ChangeHeading(DroneControlUnitBase bot,double byThisMuch);
		void ChangeSpeed(DroneControlUnitBase bot,int byThisMuch);
		double GetCurrentHeading(DroneControlUnitBase bot);
		int GetCurrentSpeed(DroneControlUnitBase bot);
		EquipmentUseResult UseEquipmentItem(DroneControlUnitBase bot,EquipmentUseDetails eud);
		void SendMessage(DroneControlUnitBase bot,string text);
	}

	internal enum BotAction { ChangeHeading, ChangeSpeed, GetHeading, GetSpeed, UseEquipment, SendMessage }

	/// <summary>
	/// A bot's call, launched on the hub; the engine holding the bot answers it before Launch returns.
	/// </summary>
	internal class BotActionRequest {
		public DroneControlUnitBase Bot;
		public BotAction Action;
		public double Amount;
		public string Text;
		public EquipmentUseDetails Equipment;
		public object Answer;

		internal object LaunchOn(Hub h) {
			h.Launch(this);
			return Answer;
		}
	}

	public abstract class botEngineLinkBase : IProvideBotInteractivity {
		private readonly Hub hub;
		protected Bilge b = new Bilge(nameof(botEngineLinkBase),TraceLevel.Info);

		protected botEngineLinkBase(Hub h) {
			hub = h;
		}

		public void ChangeHeading(DroneControlUnitBase bot,double byThisMuch) {
			ActualChangeHeading(bot,byThisMuch);
		}

		public void ChangeSpeed(DroneControlUnitBase bot,int byThisMuch) {
			ActualChangeSpeed(bot,byThisMuch);
		}

		public double GetCurrentHeading(DroneControlUnitBase bot) {
			return ActualGetCurrentHeading(bot);
		}

		public int GetCurrentSpeed(DroneControlUnitBase bot) {
			return ActualGetCurrentSpeed(bot);
		}

		public EquipmentUseResult UseEquipmentItem(DroneControlUnitBase bot,EquipmentUseDetails eud) {
			return ActualUseEquipmentItem(bot,eud);
		}

		public void SendMessage(DroneControlUnitBase bot,string text) {
			Ask(bot,BotAction.SendMessage,0,text);
		}

		private protected object Ask(DroneControlUnitBase bot,BotAction action,double amount = 0,string text = null) {
			return new BotActionRequest { Bot = bot,Action = action,Amount = amount,Text = text }.LaunchOn(hub);
		}

		protected abstract void ActualChangeHeading(DroneControlUnitBase targetBot,double byThisMuch);
		protected abstract void ActualChangeSpeed(DroneControlUnitBase targetBot,int byThisMuch);
		protected abstract double ActualGetCurrentHeading(DroneControlUnitBase targetBot);
		protected abstract int ActualGetCurrentSpeed(DroneControlUnitBase targetBot);
		protected abstract EquipmentUseResult ActualUseEquipmentItem(DroneControlUnitBase targetBot,EquipmentUseDetails eud);
	}

	public abstract class equipmentEngineLinkBase {
		public abstract EquipmentUseResult UseEquipmentItem(DroneControlUnitBase bot,EquipmentUseDetails eud);
	}

	public class bd2Engine {
		private const int TicksPerTurn = 10;
		private const int TurnLimit = 30;
		private readonly Hub hub;
		private readonly EquipmentService equipment;
		private readonly IProvideBotInteractivity interactivity;
		private readonly Random random = new Random();
		private bool ended;
		protected Bilge b = new Bilge(nameof(bd2Engine),TraceLevel.Info);
		protected bd2World activeWorld;

		public bd2Engine(Hub h,bd2World aworld,EquipmentService equipmentSupport,IProvideBotInteractivity sup) {
			hub = h;
			activeWorld = aworld;
			equipment = equipmentSupport;
			interactivity = sup;
			hub.LookFor<BotActionRequest>(OnBotAction);
		}

		public int Turn { get; private set; }

		private IEnumerable<MappedBot> ActiveBots => activeWorld.Bots.Where(x => x.Active);

		public void EachBot(Action<MappedBot> action) {
			activeWorld.Bots.ForEach(action);
		}

		public void AddBot(string botReference) {
			var mb = activeWorld.AddBot(botReference);
			equipment.Fit(mb,botReference);
			mb.Bot.Link = interactivity;
			LaunchUi(KnownSubkinds.BotEnterWorld,new BotEnterWorldContext { BotName = mb.Bot.Name,BotVersion = mb.Bot.Version });
		}

		/// <summary>
		/// Runs turns until the turn limit, or until no bot has life and power left. Each turn every
		/// active bot acts, then moves its Speed in cells along its heading over the turn's ticks.
		/// </summary>
		public void RunBattle() {
			string endReason = "Turn limit reached";
			while (Turn < TurnLimit) {
				if (!ActiveBots.Any()) {
					endReason = "No bot has life or power left";
					break;
				}
				Turn++;
				OnNewTurn();
				hub.Launch(new Message_Game { MessageKind = MainMessageKind.GameMessage,SubKind = KnownSubkinds.GameStructureInfoRequest,RequestContext = new GameStructureNotificationContext() });
				foreach (var mb in ActiveBots) {
					mb.Bot.TakeTurn();
				}
				for (int tick = 0;tick < TicksPerTurn;tick++) {
					foreach (var mb in ActiveBots) {
						for (int step = mb.Speed * tick / TicksPerTurn;step < mb.Speed * (tick + 1) / TicksPerTurn;step++) {
							Move(mb);
						}
					}
					OnNewTick();
				}
				foreach (var mb in ActiveBots) {
					mb.PowerRemaining -= mb.PowerPack.DrainLevels[mb.Speed == 0 ? 0 : mb.Speed * 2 <= mb.PowerPack.MaxSpeed ? 1 : 2];
					LaunchUi(KnownSubkinds.BotStatusUpdate,StatusOf(mb));
				}
			}
			ended = true;
			var summaries = activeWorld.Bots.Select(StatusOf).ToList();
			foreach (var s in summaries) {
				LaunchUi(KnownSubkinds.BotEnd,new BotEndContext { Status = s });
			}
			LaunchUi(KnownSubkinds.EndGame,new EndGameRequestContext { Result = new BattleResult { BattleName = activeWorld.Map.Name,EndReason = endReason },BotSummaries = summaries });
			OnBattleEnd();
		}

		protected virtual void OnNewTick() {
		}

		protected virtual void OnNewTurn() {
		}

		protected virtual void OnBattleEnd() {
		}

		protected virtual void OnBotPerformsScan(ScanEquipmentUseResult result,MappedBot owningBot) {
		}

		private static BotEndStatus StatusOf(MappedBot mb) {
			var result = mb.LifeRemaining <= 0 ? BotEndResultType.Destroyed : mb.PowerRemaining <= 0 ? BotEndResultType.OutOfPower : BotEndResultType.Alive;
			return new BotEndStatus { BotId = mb.Bot.PublicId,BotEndResult = result,LifeRemaining = mb.LifeRemaining,PowerRemaining = mb.PowerRemaining };
		}

		private static Point Next(Point p,double heading) {
			double radians = heading * Math.PI / 180;
			return new Point(p.X + (int)Math.Round(Math.Sin(radians)),p.Y + (int)Math.Round(Math.Cos(radians)));
		}

		private void LaunchUi(KnownSubkinds subKind,object context) {
			hub.Launch(new Message_Ui { MessageKind = MainMessageKind.UIMessage,SubKind = subKind,RequestContext = context });
		}

		/// <summary>
		/// A step into a wall or off the map is refused and the bot stops.
		/// </summary>
		private void Move(MappedBot mb) {
			var to = Next(mb.Position,mb.Heading);
			if (activeWorld.Map.GetTileAtPosition(to) == MapTile.OutOfBounds) {
				b.Info.Log($"{mb.Bot.Name} stopped by a wall at {to}");
				mb.Speed = 0;
				return;
			}
			mb.Position = to;
			hub.Launch(new Message_Game { MessageKind = MainMessageKind.GameMessage,SubKind = KnownSubkinds.MovePerformed,RequestContext = new MapObjectPositionChangeContext { Destination = to } });
		}

		private void OnBotAction(BotActionRequest r) {
			var mb = activeWorld.Bots.Find(x => x.Bot == r.Bot);
			if (mb == null || ended) {
				return;
			}
			switch (r.Action) {
				case BotAction.ChangeHeading:
				case BotAction.ChangeSpeed:
					int acceleration = mb.PowerPack.Acceleration;
					if (r.Action == BotAction.ChangeHeading) {
						mb.Heading = ((mb.Heading + r.Amount) % 360 + 360) % 360;
					} else {
						mb.Speed = Math.Max(0,Math.Min(mb.PowerPack.MaxSpeed,mb.Speed + Math.Max(-acceleration,Math.Min(acceleration,(int)r.Amount))));
					}
					LaunchUi(KnownSubkinds.NavigationChange,new NavigationInfoContext { Heading = mb.Heading,Speed = mb.Speed });
					break;
				case BotAction.GetHeading:
					r.Answer = mb.Heading;
					break;
				case BotAction.GetSpeed:
					r.Answer = mb.Speed;
					break;
				case BotAction.SendMessage:
					LaunchUi(KnownSubkinds.BotMessage,new SystemMessageContext { BotId = mb.Bot.PublicId,Message = r.Text });
					break;
				default:
					mb.Equipment.TryGetValue(r.Equipment.InstalledPoint,out var item);
					r.Answer = item is ScannerEquipmentItem s ? Scan(mb,s) : item is OffensiveWeaponEquipmentItem w ? Fire(mb,w) : null;
					break;
			}
		}

		private ScanEquipmentUseResult Scan(MappedBot mb,ScannerEquipmentItem scanner) {
			var map = activeWorld.Map;
			var result = new ScanEquipmentUseResult();
			mb.ChargeRemaining -= scanner.ChargeConsumed;
			foreach (var offset in scanner.ScannedOffsets) {
				var p = new Point(mb.Position.X + offset.X,mb.Position.Y + offset.Y);
				result.Results[p] = !map.Contains(p) ? ScanTileResult.NoResult
					: p == mb.Position ? ScanTileResult.Occupied
					: activeWorld.Bots.Exists(x => x.Position == p) ? ScanTileResult.EnemyBot
					: map.GetTileAtPosition(p) == MapTile.OutOfBounds ? ScanTileResult.Wall : ScanTileResult.Nothing;
			}
			OnBotPerformsScan(result,mb);
			return result;
		}

		/// <summary>
		/// The shot travels along the bot's heading until a wall and hits the first live bot in line,
		/// with BaseHitChance percent.
		/// </summary>
		private EquipmentUseResult Fire(MappedBot mb,OffensiveWeaponEquipmentItem weapon) {
			MappedBot target = null;
			for (var p = Next(mb.Position,mb.Heading);target == null && activeWorld.Map.GetTileAtPosition(p) == MapTile.EmptyPassable;p = Next(p,mb.Heading)) {
				target = activeWorld.Bots.Find(x => x.Position == p && x.Active);
			}
			var combat = new UICombatContext { AttackerId = mb.Bot.PublicId,Hit = target != null && random.Next(100) < weapon.BaseHitChance };
			if (combat.Hit) {
				combat.Damage = weapon.DamageModifier + Enumerable.Range(0,weapon.D10DamageRolls).Sum(i => random.Next(1,11));
				target.LifeRemaining -= combat.Damage;
			}
			hub.Launch(new Message_GameCombat { MessageKind = MainMessageKind.CombatMessage,SubKind = KnownSubkinds.WeaponFire,RequestContext = combat });
			LaunchUi(KnownSubkinds.WeaponFire,combat);
			return new EquipmentUseResult();
		}
	}
}

namespace Plisky.Boondoggle2.Translation.Client {
	public class bd2MesageBasedEngineLink : botEngineLinkBase {
		private readonly equipmentEngineLinkBase equipmentLink;

		public bd2MesageBasedEngineLink(Hub h,equipmentEngineLinkBase equipmentLink) : base(h) {
			this.equipmentLink = equipmentLink;
		}

		protected override void ActualChangeHeading(DroneControlUnitBase targetBot,double byThisMuch) {
			Ask(targetBot,BotAction.ChangeHeading,byThisMuch);
		}

		protected override void ActualChangeSpeed(DroneControlUnitBase targetBot,int byThisMuch) {
			Ask(targetBot,BotAction.ChangeSpeed,byThisMuch);
		}

		protected override double ActualGetCurrentHeading(DroneControlUnitBase targetBot) {
			return (double)Ask(targetBot,BotAction.GetHeading);
		}

		protected override int ActualGetCurrentSpeed(DroneControlUnitBase targetBot) {
			return (int)Ask(targetBot,BotAction.GetSpeed);
		}

		protected override EquipmentUseResult ActualUseEquipmentItem(DroneControlUnitBase targetBot,EquipmentUseDetails eud) {
			return equipmentLink.UseEquipmentItem(targetBot,eud);
		}
	}

	public class bd2MessageBasedEquipmentLink : equipmentEngineLinkBase {
		private readonly Hub hub;

		public bd2MessageBasedEquipmentLink(Hub h) {
			hub = h;
		}

		public override EquipmentUseResult UseEquipmentItem(DroneControlUnitBase bot,EquipmentUseDetails eud) {
			return (EquipmentUseResult)new BotActionRequest { Bot = bot,Action = BotAction.UseEquipment,Equipment = eud }.LaunchOn(hub);
		}
	}
}
