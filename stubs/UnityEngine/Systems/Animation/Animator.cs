// Stand-in for Unity's Animator: keeps the parameters set on it so they read back; no state machine runs.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class Animator : Behaviour
    {
        // The parameter values by name hash; a class of its own so a cloned Animator gets a copy, not a share.
        sealed class Parameters
        {
            internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        }

        Parameters parameters = new Parameters();

        public float speed { get; set; } = 1f;
        public bool logWarnings { get; set; } = true;

        // A CRC-32 of the name, as the engine hashes parameter and state names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(int id)
        {
            return parameters.values.TryGetValue(id, out object v) && v is T t ? t : default;
        }

        void Set(int id, object value)
        {
            parameters.values[id] = value;
        }

        public bool GetBool(int id) => Get<bool>(id);
        public void SetBool(int id, bool value) => Set(id, value);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value);
        public int GetInteger(int id) => Get<int>(id);
        public void SetInteger(int id, int value) => Set(id, value);
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public void SetFloat(int id, float value) => Set(id, value);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value);

        // A trigger stays set until reset, as no transition consumes it here.
        public void SetTrigger(int id) => Set(id, true);
        public void SetTrigger(string name) => Set(StringToHash(name), true);
        public void ResetTrigger(string name) => Set(StringToHash(name), false);

        // Fades to a state: with no controller there are no states to go to.
        public void CrossFade(string stateName, float transitionDuration)
        {
        }

        // Advances the animation by the given seconds: with no controller there is nothing to evaluate.
        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        internal override Component ComponentCopy()
        {
            var copy = (Animator)base.ComponentCopy();
            copy.parameters = new Parameters();
            foreach (var p in parameters.values)
                copy.parameters.values[p.Key] = p.Value;
            return copy;
        }
    }
}
