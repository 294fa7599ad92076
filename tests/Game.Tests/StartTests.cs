using UnityEngine;
using Xunit;

// Job 1 rests on the Persistent and GameScripts singletons: created once, kept across level loads,
// and a second copy (as each level holds one) destroys itself.
public class StartTests
{
	[Fact]
	public void PersistentAndGameScriptsSurviveALevelLoad()
	{
		EngineHost.Reset();
		Persistent.m_singleton = null;
		GameScripts.m_singleton = null;
		GameObject persistentPrefab = EngineHost.Prefab("Persistent", typeof(Persistent));
		GameObject gameScriptsPrefab = EngineHost.Prefab("GameScripts", typeof(GameScripts));
		EngineHost.RegisterScene("Level", () =>
		{
			Object.Instantiate(persistentPrefab);
			Object.Instantiate(gameScriptsPrefab);
		});
		Application.LoadLevel("Level");
		EngineHost.Frame();
		Persistent persistent = Persistent.m_singleton;
		GameScripts gameScripts = GameScripts.m_singleton;
		Assert.NotNull(persistent);
		Assert.NotNull(gameScripts);

		Application.LoadLevel("Level");
		EngineHost.Frame();

		Assert.Same(persistent, Persistent.m_singleton);
		Assert.Same(gameScripts, GameScripts.m_singleton);
		Assert.True(persistent);
		Assert.Single(Object.FindObjectsOfType(typeof(Persistent)));
		Assert.Single(Object.FindObjectsOfType(typeof(GameScripts)));
	}
}
