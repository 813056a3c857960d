// Stand-in for the Spine runtime's AnimationState, TrackEntry and Animation: keeps the animation set on each track and fires start/complete/end as time passes; nothing is posed.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>An animation known by name only; every one lasts <see cref="DefaultDuration"/> seconds.</summary>
    public class Animation
    {
        public const float DefaultDuration = 1f;
        public Animation(string name, float duration = DefaultDuration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        public override string ToString() => Name;
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    /// <summary>One animation on a track: its loop flag, the time it has played, and the entry queued after it.</summary>
    public class TrackEntry
    {
        internal TrackEntry(int track, Animation animation, bool loop) { TrackIndex = track; Animation = animation; Loop = loop; }
        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        /// <summary>Seconds to wait (for a queued entry: after its predecessor started) before it plays.</summary>
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public TrackEntry Next { get; internal set; }
        public event TrackEntryDelegate Start, Complete, End;
        internal void OnStart() => Start?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        public override string ToString() => Animation.Name;
    }

    /// <summary>The tracks of one skeleton; <see cref="Update"/> advances them.</summary>
    public class AnimationState
    {
        readonly List<TrackEntry> _tracks = new List<TrackEntry>();
        public event TrackEntryDelegate Start, Complete, End;
        public float TimeScale { get; set; } = 1f;
        public IList<TrackEntry> Tracks => _tracks;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

        /// <summary>Plays the animation now, replacing what the track had and dropping its queue.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (string.IsNullOrEmpty(animationName)) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            var entry = new TrackEntry(trackIndex, new Animation(animationName), loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues the animation after the track's last one: <paramref name="delay"/> seconds after that one starts,
        /// or when it ends if delay &lt;= 0. On an empty track it plays after the delay.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (string.IsNullOrEmpty(animationName)) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            var entry = new TrackEntry(trackIndex, new Animation(animationName), loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = Math.Max(0, delay);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.Next != null) last = last.Next;
            if (delay <= 0)
            {
                float d = last.Animation.Duration;
                delay += last.Loop && d > 0 ? d * (1 + (int)(last.TrackTime / d)) : Math.Max(d, last.TrackTime);
            }
            entry.Delay = Math.Max(0, delay);
            last.Next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            _tracks[trackIndex] = null;
            FireEnd(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < _tracks.Count; i++) ClearTrack(i);
            _tracks.Clear();
        }

        /// <summary>Advances every track by <paramref name="delta"/> seconds, switching to queued entries and firing events.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                var entry = _tracks[i];
                if (entry == null) continue;
                float d = delta * entry.TimeScale;
                if (entry.Delay > 0)
                {
                    entry.Delay -= d;
                    if (entry.Delay > 0) continue;
                    d = -entry.Delay; entry.Delay = 0;
                }
                Advance(entry, d);
                // Hand over to queued entries whose start time has come (several in one step if they are short).
                while (entry.Next != null && entry.TrackTime >= entry.Next.Delay && _tracks[i] == entry)
                {
                    var next = entry.Next;
                    float carry = entry.TrackTime - next.Delay;
                    next.Delay = 0;
                    _tracks[i] = next;
                    FireEnd(entry);
                    FireStart(next);
                    Advance(next, carry);
                    entry = next;
                }
            }
        }

        void Advance(TrackEntry entry, float d)
        {
            float before = entry.TrackTime, dur = entry.Animation.Duration;
            entry.TrackTime += d;
            if (dur <= 0) { if (before == 0 && d > 0) FireComplete(entry); return; }
            if (entry.Loop)
            {
                for (int n = (int)(entry.TrackTime / dur) - (int)(before / dur); n > 0; n--) FireComplete(entry);
            }
            else if (before < dur && entry.TrackTime >= dur) FireComplete(entry);
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            var old = _tracks[trackIndex];
            _tracks[trackIndex] = entry;
            if (old != null) FireEnd(old);
            FireStart(entry);
        }

        void FireStart(TrackEntry e) { e.OnStart(); Start?.Invoke(e); }
        void FireComplete(TrackEntry e) { e.OnComplete(); Complete?.Invoke(e); }
        void FireEnd(TrackEntry e) { e.OnEnd(); End?.Invoke(e); }
    }
}
