namespace BdDebugRenderer {
	/// <summary>
	/// One bot's figures at the latest tick, as SimulatorEngine publishes them for the form.
	/// </summary>
	public class BotQuickStatus {
		public double Charge { get; set; }
		public double Speed { get; set; }
		public double Heading { get; set; }
		public int Power { get; set; }
		public string Identity { get; set; }
		public int PosX { get; set; }
		public int PosY { get; set; }
		public int Life { get; set; }
	}
}
