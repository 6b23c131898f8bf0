/*
 * Resolves any bot reference to the single bot held in Program.dynamicBot, whatever the reference
 * is.
 */
using Plisky.Boondoggle2;

namespace BdDebugRenderer {
	internal class SimulatorReferenceResolver : IResolveBots {
		public DroneControlUnitBase GetBot(string reference) {
			return Program.dynamicBot;
		}
	}
}
