// Stand-in for the Unity engine, written for this project: legacy Animation bookkeeping (states and their clocks; no poses).
using System.Collections.Generic;

namespace UnityEngine {

public enum WrapMode { Loop = 2 }
public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

public class TrackedReference { }

// length 1 s when the model has no data
public sealed class AnimationClip : Object {
	internal float length_ = 1f;
}

public sealed class AnimationState : TrackedReference {
	internal string name_;
	internal float time_, speed_ = 1f, length_ = 1f;
	internal int layer_;
	internal WrapMode wrap;
	internal bool playing, queued;

	public WrapMode wrapMode => wrap;
	public float time { get { return time_; } set { time_ = value; } }
	public float speed { set { speed_ = value; } }
	public float length => length_;
	public int layer { set { layer_ = value; } }

	internal AnimationState copy() => (AnimationState)MemberwiseClone();
}

// A state exists for every name asked for. While playing, a state's time advances by
// deltaTime * speed each StandIn.frame. A Loop state keeps counting past its length (Unity's
// time does; the pose wraps); any other state stops at its end and its time returns to 0.
// Play and CrossFade stop the other states of the same layer at once (no weights or fades);
// Blend starts a state beside the others; PlayQueued starts it when nothing else plays.
public sealed class Animation : Behaviour {
	internal List<AnimationState> states = new List<AnimationState>();
	internal AnimationClip clip_;
	internal bool play_auto = true, auto_done;
	internal bool loop_wait;	// placeholder models: states named "wait…" loop
	internal AnimationCullingType culling;

	public AnimationClip clip => clip_;
	public bool playAutomatically { set { play_auto = value; } }
	public AnimationCullingType cullingType { set { culling = value; } }

	public AnimationState this[string name] => state(name);

	public bool Play(string animation)
	{
		AnimationState s = state(animation);
		foreach (AnimationState o in states) if (o != s && o.layer_ == s.layer_ && o.playing) stop(o);
		s.playing = true;
		s.queued = false;
		return true;
	}

	public void CrossFade(string animation, float fadeLength) { Play(animation); }

	public void Blend(string animation, float targetWeight, float fadeLength)
	{
		AnimationState s = state(animation);
		s.playing = true;
		s.queued = false;
	}

	public AnimationState PlayQueued(string animation)
	{
		AnimationState s = state(animation);
		if (states.Exists(o => o.playing)) s.queued = true;
		else Play(animation);
		return s;
	}

	public void Stop(string name) { stop(state(name)); }

	public void Rewind(string name) { state(name).time_ = 0f; }

	public bool IsPlaying(string name)
	{
		AnimationState s = states.Find(o => o.name_ == name);
		return s != null && s.playing;
	}

	static void stop(AnimationState s)
	{
		s.playing = false;
		s.queued = false;
		s.time_ = 0f;
	}

	AnimationState state(string name)
	{
		AnimationState s = states.Find(o => o.name_ == name);
		if (s == null) {
			s = new AnimationState { name_ = name };
			if (clip_ != null && clip_.name == name) s.length_ = clip_.length_;
			if (loop_wait && name != null && name.StartsWith("wait")) s.wrap = WrapMode.Loop;
			states.Add(s);
		}
		return s;
	}

	// called by StandIn.frame
	internal void step(float dt)
	{
		if (!auto_done) {
			auto_done = true;
			if (play_auto && clip_ != null && !states.Exists(o => o.playing)) Play(clip_.name);
		}
		foreach (AnimationState s in states) {
			if (!s.playing) continue;
			s.time_ += dt * s.speed_;
			if (s.wrap != WrapMode.Loop && (s.speed_ >= 0f ? s.time_ >= s.length_ : s.time_ <= 0f)) stop(s);
		}
		if (!states.Exists(o => o.playing)) {
			AnimationState q = states.Find(o => o.queued);
			if (q != null) {
				q.queued = false;
				q.time_ = 0f;
				q.playing = true;
			}
		}
	}

	internal override Component clone_for(GameObject owner)
	{
		Animation a = (Animation)base.clone_for(owner);
		a.states = states.ConvertAll(s => s.copy());
		a.auto_done = false;
		return a;
	}
}

}
