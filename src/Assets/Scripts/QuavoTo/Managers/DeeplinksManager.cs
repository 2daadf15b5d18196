/*
 * Turns a deep-link URL into an app command: the URL host becomes the command name, and the query
 * string becomes a key/value dictionary passed to AppManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DeeplinksManager : QuavoTo.SingletonMonoBehaviour<DeeplinksManager> {
	void Start() {
	}

	public void ParseLink(string url)
	{
		if (string.IsNullOrEmpty(url))
			return;

		var uri = new Uri(url);

		var host = uri.Host;

		var rawQuery = uri.Query.TrimStart(new char[] { '?' });
		var queryDict = new Dictionary<string, string>();

		if(rawQuery.Length > 0){
			rawQuery.Split('&') // keyvalue sets
				.Select(p=>p.Split('=')) //raw key/value
				.ToList().ForEach(p=>queryDict[p[0]] = p.Length>1?Uri.UnescapeDataString(p[1]):null); } // a repeated key keeps its last value

		if (!string.IsNullOrEmpty (host)) {
			QuavoTo.AppManager.Instance.AddCommand (host, queryDict);
		}
	}

	// Unityで呼ぶ
	public void onDeeplink(string deeplink)
	{
	}
}
