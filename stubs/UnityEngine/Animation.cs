// Stand-in for Unity's Animator and legacy Animation (not Unity itself): states, parameters and
// clips advance with time; nothing is posed or drawn. The host declares the states and clips.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int fullHash, tagHash;
        internal float time;

        public int nameHash { get { return fullHash; } }
        public float normalizedTime { get { return time; } }
        public bool IsTag(string tag) { return tagHash == Animator.StringToHash(tag); }
    }

    public class Animator : Behaviour
    {
        class State
        {
            public int fullHash, shortHash, tagHash;
            public float length;
        }

        List<State> states = new List<State>();
        Dictionary<int, State> transitions = new Dictionary<int, State>();
        Dictionary<int, State> falseTransitions = new Dictionary<int, State>();
        Dictionary<int, float> values = new Dictionary<int, float>();
        State current;
        float time;

        public float speed = 1f;

        // A stable hash (FNV-1a), the same in every run.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h = (h ^ c) * 16777619;
            }
            return (int)h;
        }

        // For the host: a state by its full name ("Base Layer.Walk"); the first one is the default.
        public void AddState(string fullName, float length = 1f, string tag = "")
        {
            State s = new State { fullHash = StringToHash(fullName), shortHash = StringToHash(fullName.Substring(fullName.LastIndexOf('.') + 1)), tagHash = StringToHash(tag), length = length };
            states.Add(s);
            if (current == null)
            {
                current = s;
            }
        }

        // For the host: a Bool or Trigger parameter that, when set, moves to a state; with
        // whenSet false, a Bool that moves there when set false.
        public void AddTransition(string parameter, string fullName, bool whenSet = true)
        {
            (whenSet ? transitions : falseTransitions)[StringToHash(parameter)] = Find(StringToHash(fullName));
        }

        State Find(int hash)
        {
            return states.FirstOrDefault(s => s.fullHash == hash) ?? states.FirstOrDefault(s => s.shortHash == hash);
        }

        void Enter(State s)
        {
            if (s != null)
            {
                current = s;
                time = 0f;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            // The layer argument is ignored here; Unity reports the state of the layer given.
            return current == null ? new AnimatorStateInfo() : new AnimatorStateInfo { fullHash = current.fullHash, tagHash = current.tagHash, time = time };
        }

        /// <summary>
        /// Always false here, while Unity returns true during a blend between states.
        /// </summary>
        public bool IsInTransition(int layer) { return false; }
        public void Play(int stateHash) { Enter(Find(stateHash)); }
        /// <summary>
        /// Switches at once and ignores duration, where Unity blends over that time.
        /// </summary>
        public void CrossFade(int stateHash, float duration) { Enter(Find(stateHash)); }

        public float GetFloat(int id)
        {
            float v;
            return values.TryGetValue(id, out v) ? v : 0f;
        }

        public bool GetBool(int id) { return GetFloat(id) != 0f; }
        public void SetFloat(int id, float value) { values[id] = value; }
        public void SetInteger(int id, int value) { values[id] = value; }
        public void ResetTrigger(int id) { values[id] = 0f; }

        public void SetBool(int id, bool value)
        {
            values[id] = value ? 1f : 0f;
            State s;
            // A matching transition is entered at once here; Unity evaluates conditions during the
            // state machine's own update.
            if ((value ? transitions : falseTransitions).TryGetValue(id, out s) && current != s)
            {
                Enter(s);
            }
        }

        public void SetTrigger(int id)
        {
            State s;
            // With a transition, the state is entered at once and the trigger is not stored; Unity
            // stores the trigger until a transition consumes it.
            if (transitions.TryGetValue(id, out s))
            {
                Enter(s);
            }
            else
            {
                values[id] = 1f;
            }
        }

        internal void Advance()
        {
            if (current != null)
            {
                time += Time.deltaTime * speed / current.length;
            }
        }

        internal override void OnCloned()
        {
            values = new Dictionary<int, float>(values);
        }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, float> clips = new Dictionary<string, float>();
        string playing;
        float left;

        // For the host: a clip of the given length in seconds.
        public void AddClip(string clipName, float length) { clips[clipName] = length; }

        public bool isPlaying { get { return playing != null; } }
        public bool IsPlaying(string clipName) { return playing == clipName; }

        public bool Play(string clipName)
        {
            if (!clips.ContainsKey(clipName))
            {
                return false;
            }
            playing = clipName;
            left = clips[clipName];
            return true;
        }

        internal void Advance()
        {
            if (playing != null && (left -= Time.deltaTime) <= 0f)
            {
                playing = null;
            }
        }

        internal override void OnCloned()
        {
            clips = new Dictionary<string, float>(clips);
        }
    }
}
