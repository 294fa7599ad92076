// Stand-in for the Unity engine: WWW and WWWForm. A request is answered on the next frame by the handler
// the host registered for the URL's host; any other host fails as with no network.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public class WWW
	{
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public WWW(string url, WWWForm form)
		{
			string host = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.Host : "";
			EngineHost.s_nextFrame.Add(() =>
			{
				if (!EngineHost.s_www.TryGetValue(host, out var handler)) error = "Could not resolve host";
				else
					try { text = handler(url, form) ?? ""; }
					catch (Exception x) { error = x.Message; }
				isDone = true;
			});
		}
	}

	public class WWWForm
	{
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => Fields[fieldName] = value;
		public void AddField(string fieldName, int i) => Fields[fieldName] = i.ToString();
	}
}
