/*
 * Gathers the values shown for a battle: life, power and status text, log and blackbox lines,
 * position, a map and a scan image, slowdown settings and scale factors. The constructor fills
 * defaults, and SetImage changes the map while counting the change.
 */
using Plisky.Boondoggle2;
using System.Collections.Generic;
using System.Drawing;

namespace BdDebugRenderer {
    public class DisplayData {
        /// <summary>
        /// The current life in the battle
        /// </summary>
        public int Life { set; get; }
        /// <summary>
        /// The current power in the battle.
        /// </summary>
        public int Power { set; get; }
        /// <summary>
        /// Displayed in the generic battle info portion.
        /// </summary>
        public string Status { set; get; }
        public List<string> SysLog { set; get; }
        public List<string> Blackbox { set; get; }
        public int LocationX { set; get; }
        public int LocationY { set; get; }
        public string BattleStatusText { set; get; }
        public int Slowdown { set; get; }
        public int SlowdownTick { set; get; }
        /// <summary>
        /// Counts how many times the map was replaced through SetImage; assigning TheMap directly
        /// leaves this count unchanged.
        /// </summary>
        public int ImageUpdateIndex { set; get; }
        public Image TheMap { set; get; }
        public BotQuickStatus BotStatus { set; get; }
        public string OverallBattleStatus { set; get; }
        public int ScanImageIndex { set; get; }
        public Image ScanImage { set; get; }
        public int SizeMultiplier { set; get; }
        public int SizeMultiplierMap { set; get; }

        /// <summary>
        /// Stores the new map before raising the count, so a raised count always comes with its
        /// image; a null image still raises the count.
        /// </summary>
        public void SetImage( Image newOne) {
            this.TheMap = newOne;
            ImageUpdateIndex++;
        }
        
        public DisplayData() {
            // Life and Power start at -1 and Status reads "Not Updated" to mark values not yet
            // filled from a battle; both log lists start empty rather than null.
            Life = -1;
            Power = -1;
            Status = "Not Updated";
            SysLog = new List<string>();
            Blackbox = new List<string>();
            Slowdown = 500;
            SlowdownTick = 100;
            ImageUpdateIndex = 0;
            SizeMultiplier = 9;
            SizeMultiplierMap = 3;
        }
    }
}
