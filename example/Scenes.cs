// The scenes and prefabs, as Unity's editor would have set them: placeholder objects, no art.
using System.Text;
using UnityEngine;

public static class Scenes
{
	public const string FirstLevel = "FarmLevel1";
	static GameObject s_persistentPrefab, s_gameScriptsPrefab;

	public static void Register()
	{
		s_persistentPrefab = EngineHost.Prefab("Persistent", typeof(Persistent), typeof(RealTime), typeof(StoreManager));
		s_gameScriptsPrefab = EngineHost.Prefab("GameScripts", typeof(GameScripts), typeof(LevelTime), typeof(UnitySoundSystem));
		s_gameScriptsPrefab.GetComponent<UnitySoundSystem>().m_soundEvents = new UnitySoundSystem.SoundEvent[0];
		EngineHost.RegisterScene(FirstLevel, Level);
	}

	static void Level()
	{
		if (null == GameObject.Find("Persistent(Clone)"))
		{
			Object.Instantiate(s_persistentPrefab);
		}
		if (null == GameObject.Find("GameScripts(Clone)"))
		{
			Object.Instantiate(s_gameScriptsPrefab);
		}
	}

	public static string State()
	{
		StringBuilder sb = new StringBuilder("level " + Application.loadedLevelName + "; objects:");
		foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (null == go.transform.parent)
			{
				sb.Append(" " + go.name);
			}
		}
		return sb.ToString();
	}
}
