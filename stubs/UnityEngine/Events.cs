// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and the parameterless UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners are run-time state: a clone gets a fresh, empty event.
    public class UnityEvent
    {
        private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in mListeners.ToArray())
            {
                call();
            }
        }
    }
}
