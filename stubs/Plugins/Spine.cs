// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton whose animations (names and durations) are serialized in its component; it keeps the animation of each track; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
	[Serializable]
	public class Animation
	{
		[SerializeField]
		string name;
		[SerializeField]
		float duration;

		Animation()
		{
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>Seconds.</summary>
		public float Duration
		{
			get { return duration; }
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class ExposedList<T>
	{
		readonly List<T> _items;

		internal ExposedList(IEnumerable<T> items)
		{
			_items = new List<T>(items);
		}

		public T[] ToArray()
		{
			return _items.ToArray();
		}
	}

	public class SkeletonData
	{
		internal SkeletonData(IEnumerable<Animation> animations)
		{
			Animations = new ExposedList<Animation>(animations);
		}

		public ExposedList<Animation> Animations { get; private set; }
	}

	public class Skeleton
	{
		internal Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public SkeletonData Data { get; private set; }

		/// <summary>Puts the bones and slots back in their setup pose; this stand-in has no bones or slots to move.</summary>
		public void SetToSetupPose()
		{
		}
	}

	/// <summary>The animation playing on a track, and how far it has played (seconds, scaled by the component's timeScale).</summary>
	public class TrackEntry
	{
		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			Loop = loop;
		}

		public Animation Animation { get; private set; }
		public bool Loop { get; private set; }
		public float TrackTime { get; internal set; }
	}

	public class AnimationState
	{
		readonly SortedDictionary<int, TrackEntry> _tracks = new SortedDictionary<int, TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null)
			{
				throw new ArgumentNullException("animation");
			}
			TrackEntry entry = new TrackEntry(animation, loop);
			_tracks[trackIndex] = entry;
			return entry;
		}

		public void ClearTracks()
		{
			_tracks.Clear();
		}

		/// <summary>The track's current entry, or null.</summary>
		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return _tracks.TryGetValue(trackIndex, out entry) ? entry : null;
		}

		internal void Update(float delta)
		{
			foreach (TrackEntry entry in _tracks.Values)
			{
				entry.TrackTime += delta;
			}
		}

		/// <summary>The tracks as "0: Idle (loop)", comma separated.</summary>
		public override string ToString()
		{
			return string.Join(", ", _tracks.Select(track => track.Key + ": " + track.Value.Animation.Name + (track.Value.Loop ? " (loop)" : "")));
		}
	}
}

namespace Spine.Unity
{
	/// <summary>An asset sets the animations: {"type": "SkeletonAnimation", "animations": [{"name": "Idle", "duration": 1.5}, ...]}.</summary>
	public class SkeletonRenderer : MonoBehaviour
	{
		[SerializeField]
		List<Animation> animations = new List<Animation>();

		Skeleton _skeleton;

		public Skeleton skeleton
		{
			get
			{
				if (_skeleton == null)
				{
					_skeleton = new Skeleton(new SkeletonData(animations));
				}
				return _skeleton;
			}
		}

		public Skeleton Skeleton
		{
			get { return skeleton; }
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;

		AnimationState _state;

		public AnimationState AnimationState
		{
			get
			{
				if (_state == null)
				{
					_state = new AnimationState();
				}
				return _state;
			}
		}

		void Update()
		{
			if (_state != null)
			{
				_state.Update(Time.deltaTime * timeScale);
			}
		}
	}
}
