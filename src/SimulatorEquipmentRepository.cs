/*
 * Serves fixed, in-code equipment for the simulator. GetTemplate ignores templateRef and always
 * builds the same template, which uses item ids 502, 503, 501 and 504. ActualLoadEquipmentItemById
 * maps exactly those ids to their builders, so a template id without a matching case throws
 * NotImplementedException.
 */
using Plisky.Boondoggle2;
using Plisky.Plumbing;
using System;
using System.Drawing;

namespace BdDebugRenderer {
	class SimulatorEquipmentRepository : EquipmentRepository,IProvideTemplates {
		public SimulatorEquipmentRepository(Hub hb) : base(hb) {
		}

		public EquipmentTemplate GetTemplate(string templateRef) {
			this.b.Verbose.Log("Request to get template "+templateRef);
			EquipmentTemplate et = new EquipmentTemplate(this) {
				FrameId = 5001,
				CpuId = 0,
				TemplateDisplayName = "Ottrta",
				TemplateId = 1,
			};
			et.AddPowerpack(502);
			et.AddEquipment(503,MountPoint.Top);
			et.AddEquipment(501,MountPoint.Cargo);
			et.AddEquipment(504,MountPoint.Left);
			this.b.Verbose.Log("Template Loaded");
			return et;
		}

		/// <summary>
		/// idToLoad is not used; every call returns a new copy of the same frame.
		/// </summary>
		protected override BotFrame ActualLoadBotFrame(int idToLoad) {
			var bf = new BotFrame();
			bf.Name = "Simulator Frame 1";
			bf.SetSpace(4,4,4,4,4,2);
			bf.SetMaxWeight(1000);
			bf.SetCargoCapacity(100);
			return bf;
			
		}

		protected override EquipmentItem ActualLoadEquipmentItemById(int identity) {
			switch (identity) {
				case 503:
					return GetSimScanner();
				case 501:
					return GetSimWeapon();
				case 502:
					return GetSimPowerPack();
				case 504 :
					return GetSimLooter();
				default:
					throw new NotImplementedException();

			}
		}

		private EquipmentItem GetSimPowerPack() {
			var p = new PowerPackEquipmentItem();
			p.MaxSpeed = 100;
			p.SpaceRequired=2;
			p.Acceleration=2;
			p.TotalPower =1000000;
			p.DisplayName = "Grid Power Pack";
			p.UniqueId = 502;
			p.Classification = ItemClassification.PowerSupply;
			p.SetPowerDrainLevels(1,5,10);
			return p;
		}

		private LooterEquipmentItem GetSimLooter() {
			var l = new LooterEquipmentItem();
			l.LootCapacity = 100;
			l.SpaceRequired=2;
			l.Classification = ItemClassification.Utility;
			l.UniqueId=504;
			l.MakeExternalInstallsPermitted();
			return l;
		}

		private OffensiveWeaponEquipmentItem GetSimWeapon() {
			var o = new OffensiveWeaponEquipmentItem();
			o.AlloyCost=0;
			o.BaseHitChance=100;
			o.Classification=ItemClassification.OffenseWeapon;
			o.UniqueId=501;
			o.D10DamageRolls=0;
			o.DamageModifier=50;
			o.MaxAmmo=100;
			o.MakeExternalInstallsPermitted();
			return o;
		}

		private ScannerEquipmentItem GetSimScanner() {
			var s = new ScannerEquipmentItem();
			s.AlloyCost=0;
			s.ChargeConsumed=0;
			s.Classification = ItemClassification.ScanningEquipment;
			s.UniqueId = 503;
			s.Cooldown=0;
			s.AddPermittedInstallPosition(MountPoint.Top);

			// Adds an 11x11 square of offsets from -5 to 5 inclusive, including (0,0), which is
			// 121 points in all.
			for (int j = -5;j <= 5;j++) {
				for (int i = -5;i <= 5;i++) {
					s.AddScannedOffsetPoint(new Point(j,i));
				}
			} //j
			return s;
		}
	}
}
