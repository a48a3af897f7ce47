// Stand-in for the Flurry analytics SDK. Not the maker's code; only what the game calls: it prints
// each event it receives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Analytics
{
	public sealed class Flurry {
		public static Flurry Instance { get; } = new Flurry();

		public void StartSession(string iOSApiKey, string androidApiKey) {
			Console.WriteLine("Flurry: session started");
		}

		public void LogEvent(string eventName) {
			Console.WriteLine("Flurry: " + eventName);
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters) {
			Console.WriteLine("Flurry: " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
		}
	}
}
