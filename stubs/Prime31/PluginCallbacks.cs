// Stand-in for the plug-ins' native-to-game messaging: answers are delivered on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class PluginCallbacks : MonoBehaviour
	{
		static PluginCallbacks s_instance;
		List<Action> m_pending = new List<Action>();

		public static void Later(Action answer)
		{
			if (!s_instance)
			{
				GameObject go = new GameObject("PluginCallbacks");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<PluginCallbacks>();
			}
			s_instance.m_pending.Add(answer);
		}

		void Update()
		{
			Action[] due = m_pending.ToArray();
			m_pending.Clear();
			foreach (Action answer in due)
				answer();
		}
	}
}
