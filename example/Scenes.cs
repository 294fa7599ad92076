// Registers a scene builder for each level in the level data, and prints the game's state.
using System.Linq;
using System.Text;
using UnityEngine;

public static class Scenes
{
	public static string FirstLevel;

	public static void Register()
	{
		Prefabs.Build();
		foreach (string name in Prefabs.LevelNames)
		{
			// The foreach variable is fresh on each pass, so each builder builds its own level
			// only when that scene loads.
			EngineHost.RegisterScene(name, () => Level.Build(name));
		}
		// An empty level list throws here.
		FirstLevel = Prefabs.LevelNames[0];
		OtherScenes.Register();
	}

	public static string State()
	{
		StringBuilder sb = new StringBuilder("level " + Application.loadedLevelName);
		GameObject gc = GameObject.Find("Game Controller");
		// Scenes without a Game Controller report no take state or score.
		if (gc)
		{
			sb.Append("; state " + gc.GetComponent<GameController>().GetState());
			sb.Append("; score " + GameObject.Find("Score").GetComponent<Score>().GetTotalScore());
		}
		// Until a save is loaded, credits and level statuses are left out.
		if (null != SaveGame.m_singleton && null != SaveGame.m_singleton.m_saveGameData)
		{
			SaveGameData save = SaveGame.m_singleton.m_saveGameData;
			sb.Append("; credits " + save.GetCredits() + "; levels");
			foreach (string name in Prefabs.LevelNames)
			{
				sb.Append(" " + name + "=" + save.GetLevelStatus(name));
			}
		}
		sb.Append("; screens");
		// Each screen object found is named, giving a line like "level L; state S; score N;
		// screens A B".
		foreach (GUIScreen screen in (GUIScreen[])Object.FindObjectsOfType(typeof(GUIScreen)))
		{
			sb.Append(" " + screen.name);
		}
		return sb.ToString();
	}
}
