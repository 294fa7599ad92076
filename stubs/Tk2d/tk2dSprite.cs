// Stand-in for the 2D Toolkit sprite components: keep colour, clip and frame; draw nothing.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
}

public class tk2dAnimatedSprite : tk2dSprite
{
	// What the sprite animation library holds: clip names, frames per clip, and which clips loop.
	public string[] clipNames = new string[0];
	public int[] clipFrameCounts = new int[0];
	public bool[] clipLoops = new bool[0];
	public float fps = 30f;
	public int clipId;
	bool m_playing;
	float m_time;

	public int GetClipIdByName(string name) => System.Array.IndexOf(clipNames, name);
	public void Play() => Play(clipId);
	public void Play(string name)
	{
		int id = GetClipIdByName(name);
		if (id < 0)
			Debug.LogError("Unable to find clip " + name);
		else
			Play(id);
	}
	void Play(int id) { clipId = id; m_time = 0; m_playing = true; }
	public void Stop() => m_playing = false;
	public bool isPlaying() => m_playing;
	public void SetFrame(int frame) => m_time = frame / fps;
	public int GetLastFrame() => Mathf.Min((int)(m_time * fps), FrameCount() - 1);
	int FrameCount() => clipId < clipFrameCounts.Length ? Mathf.Max(1, clipFrameCounts[clipId]) : 1;

	void Update()
	{
		if (!m_playing)
			return;
		m_time += Time.deltaTime;
		if (m_time * fps >= FrameCount())
		{
			if (clipId < clipLoops.Length && clipLoops[clipId])
				m_time %= FrameCount() / fps;
			else
			{
				m_time = (FrameCount() - 1) / fps;
				m_playing = false;
			}
		}
	}
}
