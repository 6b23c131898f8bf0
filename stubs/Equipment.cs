// Stand-in for the battle engine's equipment, which can't be had: written only from what the simulator calls.
using Plisky.Diagnostics;
using Plisky.Plumbing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace Plisky.Boondoggle2 {
	public enum MountPoint { Front, Back, Left, Right, Top, Cargo }

	public enum ItemClassification { PowerSupply, Utility, OffenseWeapon, ScanningEquipment }

	public class BotFrame {
		internal int[] Space;
		internal int MaxWeight;
		internal int CargoCapacity;

		public string Name { get; set; }

		public void SetSpace(int front,int back,int left,int right,int top,int cargo) {
			Space = new[] { front,back,left,right,top,cargo };
		}

		public void SetMaxWeight(int weight) {
			MaxWeight = weight;
		}

		public void SetCargoCapacity(int capacity) {
			CargoCapacity = capacity;
		}
	}

	public abstract class EquipmentItem {
		internal readonly List<MountPoint> PermittedInstallPositions = new List<MountPoint> { MountPoint.Cargo };

		public int UniqueId { get; set; }
		public string DisplayName { get; set; }
		public int SpaceRequired { get; set; }
		public int AlloyCost { get; set; }
		public ItemClassification Classification { get; set; }

		public void MakeExternalInstallsPermitted() {
			PermittedInstallPositions.AddRange(new[] { MountPoint.Front,MountPoint.Back,MountPoint.Left,MountPoint.Right,MountPoint.Top });
		}

		public void AddPermittedInstallPosition(MountPoint mp) {
			PermittedInstallPositions.Add(mp);
		}
	}

	public class PowerPackEquipmentItem : EquipmentItem {
		internal int[] DrainLevels = new int[3];

		public int MaxSpeed { get; set; }
		public int Acceleration { get; set; }
		public int TotalPower { get; set; }

		/// <summary>
		/// Drain per turn when stopped, moving up to half of MaxSpeed, and faster.
		/// </summary>
		public void SetPowerDrainLevels(int stopped,int moving,int fast) {
			DrainLevels = new[] { stopped,moving,fast };
		}
	}

	public class LooterEquipmentItem : EquipmentItem {
		public int LootCapacity { get; set; }
	}

	public class OffensiveWeaponEquipmentItem : EquipmentItem {
		public int BaseHitChance { get; set; }
		public int D10DamageRolls { get; set; }
		public int DamageModifier { get; set; }
		public int MaxAmmo { get; set; }
	}

	public class ScannerEquipmentItem : EquipmentItem {
		internal readonly List<Point> ScannedOffsets = new List<Point>();

		public int ChargeConsumed { get; set; }
		public int Cooldown { get; set; }

		public void AddScannedOffsetPoint(Point offset) {
			ScannedOffsets.Add(offset);
		}
	}

	public class EquipmentUseDetails {
		public MountPoint InstalledPoint { get; set; }
	}

	public class EquipmentUseResult {
	}

	public enum ScanTileResult { NoResult, EnemyBot, Nothing, LootCache, Occupied, Wall }

	public class ScanEquipmentUseResult : EquipmentUseResult {
		internal readonly Dictionary<Point,ScanTileResult> Results = new Dictionary<Point,ScanTileResult>();

		public int LowestXValue => Results.Count == 0 ? 0 : Results.Keys.Min(p => p.X);
		public int LowestYValue => Results.Count == 0 ? 0 : Results.Keys.Min(p => p.Y);
		public int Width => Results.Count == 0 ? 0 : Results.Keys.Max(p => p.X) - LowestXValue + 1;
		public int Height => Results.Count == 0 ? 0 : Results.Keys.Max(p => p.Y) - LowestYValue + 1;

		public ScanTileResult GetResultAtPosition(Point mapPosition) {
			return Results.TryGetValue(mapPosition,out var r) ? r : ScanTileResult.NoResult;
		}
	}

	public class EquipmentTemplate {
		internal readonly EquipmentRepository Repository;
		internal readonly List<KeyValuePair<int,MountPoint>> Items = new List<KeyValuePair<int,MountPoint>>();
		internal int PowerPackId;

		public EquipmentTemplate(EquipmentRepository repository) {
			Repository = repository;
		}

		public int FrameId { get; set; }
		public int CpuId { get; set; }
		public string TemplateDisplayName { get; set; }
		public int TemplateId { get; set; }

		public void AddPowerpack(int id) {
			PowerPackId = id;
		}

		public void AddEquipment(int id,MountPoint mp) {
			Items.Add(new KeyValuePair<int,MountPoint>(id,mp));
		}
	}

	public interface IProvideTemplates {
		EquipmentTemplate GetTemplate(string templateRef);
	}

	public abstract class EquipmentRepository {
		protected Bilge b = new Bilge(nameof(EquipmentRepository),TraceLevel.Info);

		protected EquipmentRepository(Hub h) {
		}

		protected internal abstract BotFrame ActualLoadBotFrame(int idToLoad);
		protected internal abstract EquipmentItem ActualLoadEquipmentItemById(int identity);
	}

	public class EquipmentService {
		private readonly IProvideTemplates templates;

		public EquipmentService(IProvideTemplates templates) {
			this.templates = templates;
		}

		/// <summary>
		/// Loads the template's frame and items onto the bot; an item goes only where it is permitted
		/// and the frame has space left.
		/// </summary>
		internal void Fit(MappedBot mb,string templateRef) {
			var t = templates.GetTemplate(templateRef);
			var frame = t.Repository.ActualLoadBotFrame(t.FrameId);
			mb.PowerPack = (PowerPackEquipmentItem)t.Repository.ActualLoadEquipmentItemById(t.PowerPackId);
			mb.PowerRemaining = mb.PowerPack.TotalPower;
			foreach (var e in t.Items) {
				var item = t.Repository.ActualLoadEquipmentItemById(e.Key);
				if (!item.PermittedInstallPositions.Contains(e.Value) || (frame.Space[(int)e.Value] -= item.SpaceRequired) < 0) {
					throw new InvalidOperationException($"Item {e.Key} can't be installed at {e.Value}");
				}
				mb.Equipment[e.Value] = item;
			}
		}
	}
}
