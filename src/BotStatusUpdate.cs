/*
 * Holds one bot's identifier, power, life and end-result status; the values can be set only within
 * this assembly.
 */
using Plisky.Boondoggle2;
using System;

namespace BdDebugRenderer {
    internal class BotStatusUpdate {
        public Guid Ident { internal set; get; }
        public int Power { internal set; get; }
        public int Life { internal set; get; }
        public BotEndResultType Status { internal set; get; }
    }
}
