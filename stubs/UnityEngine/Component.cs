// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, coroutines): script base classes.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NotCopied] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>
        /// Setting this only flips a flag; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NotCopied] internal bool m_Awoken;
        [NotCopied] internal bool m_Started;

        public void Invoke(string methodName, float time)
        {
            EngineHost.Schedule(time, () => EngineHost.Call(this, methodName), this, methodName);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.Cancel(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because " + name + " is inactive");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            EngineHost.s_Coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal bool m_Stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }
}
