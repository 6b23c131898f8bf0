// Stand-in for the maker's message hub library, which can't be had: written only from what the simulator calls.
using Plisky.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Plisky.Plumbing {
	public class Hub {
		private readonly Dictionary<Type,List<Delegate>> listeners = new Dictionary<Type,List<Delegate>>();
		private readonly string name;
		private Bilge b;
		private TraceLevel traffic = TraceLevel.Off;

		public Hub(string name) {
			this.name = name;
		}

		/// <summary>
		/// Each launch is logged to the bilge at Info unless the traffic level is Off.
		/// </summary>
		public void InjectBilge(Bilge bilge,TraceLevel trafficLevel) {
			b = bilge;
			traffic = trafficLevel;
		}

		public void LookFor<T>(Action<T> action) {
			lock (listeners) {
				if (!listeners.TryGetValue(typeof(T),out var found)) {
					listeners[typeof(T)] = found = new List<Delegate>();
				}
				found.Add(action);
			}
		}

		public void Launch<T>(T message) {
			if (traffic != TraceLevel.Off) {
				b.Info.Log(name + " launches " + typeof(T).Name);
			}
			Delegate[] found;
			lock (listeners) {
				found = listeners.TryGetValue(typeof(T),out var list) ? list.ToArray() : new Delegate[0];
			}
			foreach (Action<T> action in found) {
				action(message);
			}
		}
	}
}
