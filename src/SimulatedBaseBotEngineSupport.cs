/*
 * A botEngineLinkBase whose overrides only write a flow trace. Heading and speed changes have no
 * effect, both getters return 0, and equipment use returns null.
 */
using Plisky.Boondoggle2;
using Plisky.Plumbing;

namespace BdDebugRenderer {
	class SimulatedBaseBotEngineSupport : botEngineLinkBase {
		public SimulatedBaseBotEngineSupport(Plisky.Plumbing.Hub h,EquipmentService es) : base(h) {
		}

		protected override void ActualChangeHeading(DroneControlUnitBase targetBot,double byThisMuch) {
			this.b.Info.Flow();
		}

		protected override void ActualChangeSpeed(DroneControlUnitBase targetBot,int byThisMuch) {
			this.b.Info.Flow();
		}

		protected override double ActualGetCurrentHeading(DroneControlUnitBase droneControlUnitBase) {
			this.b.Info.Flow();
			return 0;
		}

		protected override int ActualGetCurrentSpeed(DroneControlUnitBase targetBot) {
			this.b.Info.Flow();
			return 0;
		}

		/// <summary>
		/// Callers receive null instead of an EquipmentUseResult for every item used.
		/// </summary>
		protected override EquipmentUseResult ActualUseEquipmentItem(DroneControlUnitBase targetBot,EquipmentUseDetails eud) {
			return null;
		}
	}
}
