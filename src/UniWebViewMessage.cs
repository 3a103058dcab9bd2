using UnityEngine;
using System.Collections.Generic;

public struct UniWebViewMessage {
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	public UniWebViewMessage(string rawMessage) {
		// A struct constructor must assign every field before using property setters. A message
		// without "://" therefore returns early with path and args still null.
		this = default(UniWebViewMessage);
		this.rawMessage = rawMessage;
		var splitedMessage = rawMessage.Split(new string[] { "://" }, 2, System.StringSplitOptions.None);
		if (splitedMessage.Length < 2) {
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
			return;
		}
		scheme = splitedMessage[0];
		// Only the first "://" splits, so the rest keeps any further ones.
		var rest = splitedMessage[1];

		var pathArgsArray = rest.Split(new char[]{"?"[0]});
		path = pathArgsArray[0].TrimEnd(new char[]{"/"[0]});
		args = new Dictionary<string, string>();
		if (pathArgsArray.Length > 1) {
			var argsArray = pathArgsArray[1].Split(new char[]{"&"[0]});
			foreach (var arg in argsArray) {
				// A limit of 2 keeps any later '=' inside the value. Pairs without '=' are
				// dropped, and a repeated key keeps its last value: "a=1&a=2" gives a = "2".
				var kvArray = arg.Split(new char[]{"="[0]}, 2);

				if (kvArray.Length > 1) {
					args[kvArray[0]] = WWW.UnEscapeURL(kvArray[1]);
				}
			}
		}
	}
}
