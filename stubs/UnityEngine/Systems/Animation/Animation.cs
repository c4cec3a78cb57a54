// Stand-in for Unity's Animation: the legacy player, a list of clip states that each play for their length; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The states, in a class of their own so a cloned Animation gets copies, not shares.
        sealed class States
        {
            internal readonly List<AnimationState> list = new List<AnimationState>();
        }

        States states = new States();
        AnimationClip defaultClip;

        public bool playAutomatically { get; set; } = true;

        // The default clip; it also joins the states, as a clip set in the editor does.
        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && this[value.name] == null)
                    AddClip(value, value.name);
            }
        }

        public AnimationState this[string name] => states.list.Find(s => s.name == name);

        public bool isPlaying => states.list.Exists(s => s.isPlaying);

        public void AddClip(AnimationClip clip, string newName)
        {
            states.list.RemoveAll(s => s.name == newName);
            states.list.Add(new AnimationState(clip, newName));
        }

        public int GetClipCount() => states.list.Count;

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.isPlaying;
        }

        public bool Play() => defaultClip != null && Play(defaultClip.name);

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        // Stops the others (all, or those of its layer); a state already playing goes on without rewinding.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null)
                return false;
            foreach (AnimationState other in states.list)
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer))
                    other.Stop();
            s.Start();
            return true;
        }

        // Fading takes no time here: the state plays at once and the others of its layer stop.
        public void CrossFade(string animation)
        {
            Play(animation, PlayMode.StopSameLayer);
        }

        // Blending in starts the state beside what already plays.
        public void Blend(string animation)
        {
            this[animation]?.Start();
        }

        // The queued state starts at once beside what plays, as nothing here waits for a clip's end.
        public AnimationState PlayQueued(string animation)
        {
            AnimationState s = this[animation];
            s?.Start();
            return s;
        }

        public void Stop()
        {
            foreach (AnimationState s in states.list)
                s.Stop();
        }

        public void Stop(string name)
        {
            this[name]?.Stop();
        }

        // Applies the states' current poses: there is nothing to pose here.
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator() => states.list.ToArray().GetEnumerator();

        internal override Component ComponentCopy()
        {
            var copy = (Animation)base.ComponentCopy();
            copy.states = new States();
            foreach (AnimationState s in states.list)
                copy.states.list.Add(s.Copy());
            return copy;
        }
    }
}
