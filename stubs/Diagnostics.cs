// Stand-in for the maker's logging library, which can't be had: written only from what the simulator calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Plisky.Diagnostics {
	public interface IBilgeMessageHandler {
		void HandleMessage(string line);
	}

	public class Bilge {
		private static readonly List<IBilgeMessageHandler> handlers = new List<IBilgeMessageHandler>();

		public Bilge(string name,TraceLevel level) {
			Info = new BilgeWriter(name,TraceLevel.Info,level);
			Warning = new BilgeWriter(name,TraceLevel.Warning,level);
			Verbose = new BilgeWriter(name,TraceLevel.Verbose,level);
		}

		public BilgeWriter Info { get; }
		public BilgeWriter Warning { get; }
		public BilgeWriter Verbose { get; }

		public void AddHandler(IBilgeMessageHandler handler) {
			lock (handlers) {
				handlers.Add(handler);
			}
		}

		internal static void Write(string line) {
			lock (handlers) {
				foreach (var h in handlers) {
					h.HandleMessage(line);
				}
			}
		}
	}

	public class BilgeWriter {
		private readonly string prefix;
		private readonly bool enabled;

		internal BilgeWriter(string name,TraceLevel writes,TraceLevel bilgeLevel) {
			prefix = name + " " + writes + ": ";
			enabled = writes <= bilgeLevel;
		}

		public void Log(string text) {
			if (enabled) {
				Bilge.Write(prefix + text);
			}
		}

		public void Flow([CallerMemberName] string member = "") {
			Log(member);
		}

		public void Dump(Exception ex,string context) {
			Log(context + ": " + ex);
		}
	}
}

namespace Plisky.Diagnostics.Listeners {
	public class TCPHandler : IBilgeMessageHandler {
		private readonly string host;
		private readonly int port;
		private StreamWriter writer;

		public TCPHandler(string host,int port) {
			this.host = host;
			this.port = port;
		}

		/// <summary>
		/// Connects on first use and again after a failure; with nothing listening the line is dropped.
		/// </summary>
		public void HandleMessage(string line) {
			try {
				if (writer == null) {
					writer = new StreamWriter(new TcpClient(host,port).GetStream()) { AutoFlush = true };
				}
				writer.WriteLine(line);
			} catch (SocketException) {
				writer = null;
			} catch (IOException) {
				writer = null;
			}
		}
	}
}
