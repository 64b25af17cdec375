// Stand-in for Unity's Animator (a parameter store playing one looping state with its StateMachineBehaviours); not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { this.name = name; }
    }
    public class AnimatorOverrideController : RuntimeAnimatorController { public RuntimeAnimatorController runtimeAnimatorController; }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Tag;
        internal float m_Time, m_Length, m_Speed;
        public float normalizedTime => m_Time;
        public float length => m_Length;
        public float speed => m_Speed;
        /// <summary>
        /// Every state reads as looping here, where in Unity this follows the state's clip.
        /// </summary>
        public bool loop => true;
        public int nameHash => m_Path;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        internal sealed class Param { public string name; public int hash; public AnimatorControllerParameterType type; public bool declared, b; public float f; public int i; }
        List<Param> m_Params = new List<Param>();
        List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        [NonSerialized] bool m_Entered;
        [NonSerialized] float m_Time;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        // Non-Unity: the one state this stand-in plays (name, tag, length in seconds).
        public string StateName = "Base Layer.Idle", StateTag = "";
        public float StateLength = 1f;

        // Non-Unity: declare a parameter, as the controller asset would.
        public void AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            var p = Find(StringToHash(name)) ?? New(name, StringToHash(name));
            p.name = name; p.type = type; p.declared = true;
            p.f = defaultValue; p.i = (int)defaultValue; p.b = defaultValue != 0f;
        }
        // Non-Unity: attach a StateMachineBehaviour to the playing state.
        public void AddBehaviour(StateMachineBehaviour behaviour) { if (behaviour != null) m_Behaviours.Add(behaviour); }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => m_Behaviours.OfType<T>().FirstOrDefault();
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => m_Behaviours.OfType<T>().ToArray();

        public AnimatorControllerParameter[] parameters => m_Params.Where(p => p.declared).Select(p => new AnimatorControllerParameter { name = p.name, type = p.type, defaultBool = p.b, defaultFloat = p.f, defaultInt = p.i }).ToArray();

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte x in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        Param Find(int hash) { foreach (var p in m_Params) if (p.hash == hash) return p; return null; }
        Param New(string name, int hash) { var p = new Param { name = name, hash = hash }; m_Params.Add(p); return p; }
        /// <summary>
        /// Setting a parameter that was never declared creates it. Setting a declared one of
        /// another type writes that type's field. Unity instead warns that the parameter does not
        /// exist or has the wrong type, and it changes nothing.
        /// </summary>
        Param Get(string name, int hash, AnimatorControllerParameterType type)
        {
            var p = Find(hash);
            if (p == null) { p = New(name, hash); p.type = type; }
            else if (p.name == null) p.name = name;
            return p;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value, name);
        public void SetBool(int id, bool value) => SetBool(id, value, null);
        void SetBool(int id, bool value, string name) => Get(name, id, AnimatorControllerParameterType.Bool).b = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Find(id)?.b ?? false;
        /// <summary>
        /// Triggers are plain bools here and stay true until ResetTrigger, since no transition ever
        /// consumes them as Unity's do.
        /// </summary>
        public void SetTrigger(string name) => SetBool(StringToHash(name), true, name);
        public void SetTrigger(int id) => SetBool(id, true, null);
        public void ResetTrigger(string name) => SetBool(StringToHash(name), false, name);
        public void ResetTrigger(int id) => SetBool(id, false, null);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value, name);
        public void SetFloat(int id, float value) => SetFloat(id, value, null);
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, unlike Unity, which
        /// moves the float toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        void SetFloat(int id, float value, string name) => Get(name, id, AnimatorControllerParameterType.Float).f = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Find(id)?.f ?? 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value, name);
        public void SetInteger(int id, int value) => SetInteger(id, value, null);
        void SetInteger(int id, int value, string name) => Get(name, id, AnimatorControllerParameterType.Int).i = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Find(id)?.i ?? 0;

        AnimatorStateInfo Info
        {
            get
            {
                int dot = StateName.LastIndexOf('.');
                return new AnimatorStateInfo { m_Name = StringToHash(dot >= 0 ? StateName.Substring(dot + 1) : StateName), m_Path = StringToHash(StateName), m_Tag = StringToHash(StateTag), m_Time = m_Time, m_Length = StateLength, m_Speed = speed };
            }
        }
        /// <summary>
        /// The layer is ignored; there is one state on one layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Exit();
            if (!string.IsNullOrEmpty(stateName)) StateName = stateName.Contains('.') ? stateName : "Base Layer." + stateName;
            m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        void Each(Action<StateMachineBehaviour, AnimatorStateInfo> a)
        {
            foreach (var b in m_Behaviours.ToArray())
                if (b != null)
                    try { a(b, Info); } catch (Exception e) { Debug.LogException(e); }
        }
        void Exit()
        {
            if (!m_Entered) return;
            m_Entered = false;
            Each((b, i) => b.OnStateExit(this, i, 0));
        }
        void Update()
        {
            if (!m_Entered) { m_Entered = true; m_Time = 0f; Each((b, i) => b.OnStateEnter(this, i, 0)); }
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (StateLength > 0f) m_Time += dt * speed / StateLength;
            Each((b, i) => b.OnStateUpdate(this, i, 0));
        }
        void OnDisable() => Exit();
        internal override void OnCloned(Object original)
        {
            for (int k = 0; k < m_Behaviours.Count; k++) if (m_Behaviours[k] != null) m_Behaviours[k] = Instantiate(m_Behaviours[k]);
        }
    }
}
