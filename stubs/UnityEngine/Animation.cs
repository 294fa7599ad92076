// Stand-in for the Unity engine: legacy Animation with its AnimationStates, AnimationClip, AnimationCurve.
// Keeps play state (which states are playing, their time, advanced each frame); a playing clip holds its
// transform at the local position the scene gives the clip, if any; nothing else is animated.
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		public float length;
		public Vector3? localPosition;
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time, speed = 1, weight;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float length => clip ? clip.length : 0;
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
		public static implicit operator bool(AnimationState s) => s != null;
	}

	public class Animation : Behaviour, IEnumerable
	{
		class States : List<AnimationState> { public Animation owner; }
		States m_states;
		AnimationClip m_clip;

		// The states belong to this component; a copy made by Instantiate takes its own copies.
		States S
		{
			get
			{
				if (m_states == null || m_states.owner != this)
				{
					var n = new States { owner = this };
					if (m_states != null)
						foreach (AnimationState s in m_states)
							n.Add(new AnimationState { clip = s.clip, name = s.name, time = s.time, speed = s.speed, weight = s.weight, enabled = s.enabled, wrapMode = s.wrapMode, blendMode = s.blendMode });
					m_states = n;
				}
				return m_states;
			}
		}

		public AnimationClip clip
		{
			get => m_clip;
			set { m_clip = value; if (value && this[value.name] == null) AddClip(value, value.name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			S.RemoveAll(s => s.name == newName);
			S.Add(new AnimationState { clip = clip, name = newName });
		}

		public AnimationState this[string name] => S.Find(s => s.name == name);
		public IEnumerator GetEnumerator() => S.GetEnumerator();

		public bool isPlaying => S.Exists(s => s.enabled);
		public bool IsPlaying(string name) => this[name]?.enabled == true;

		public bool Play() => m_clip && Play(m_clip.name);
		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
			{
				Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in S)
				if (s != state) { s.enabled = false; s.time = 0; s.weight = 0; }
			state.enabled = true;
			state.weight = 1;
			return true;
		}

		public void Stop() { foreach (AnimationState s in S) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in S) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s) s.time = 0; }
		public void Sample() { }
		// Playing states move on by the frame's time; a clip that does not repeat stops at its end.
		internal void Advance(float dt)
		{
			foreach (AnimationState s in S)
				if (s.enabled && s.clip?.localPosition is Vector3 p) transform.localPosition = p;
			foreach (AnimationState s in S)
				if (s.enabled && (s.time += dt * s.speed) >= s.length && s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong && s.wrapMode != WrapMode.ClampForever) { s.enabled = false; s.time = 0; }
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
			=> new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		// Linear between keys, clamped to the end keys.
		public float Evaluate(float t)
		{
			if (keys == null || keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t < keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
				}
			return keys[keys.Length - 1].value;
		}
	}
}
