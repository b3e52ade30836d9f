// Stand-in for the Unity engine (leaf components): Camera, Canvas, CanvasGroup, Animator, AudioSource, ParticleSystem, renderers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled Camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public struct AnimatorClipInfo
    {
    }

    // Keeps its int parameters; plays no clips. Animation events are named by the view ("events": trigger or
    // state name -> method) and sent to the GameObject eventDelay seconds after the trigger. A key
    // "trigger,param=value" fires only while that int parameter holds the value (a transition condition).
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public Dictionary<string, string> events;
        public float eventDelay = 0.5f;
        private Dictionary<string, int> mIntegers = new Dictionary<string, int>();

        public void SetTrigger(string name)
        {
            RaiseEvent(name);
        }

        public void SetBool(string name, bool value)
        {
            if (value)
            {
                RaiseEvent(name);
            }
        }

        public void SetInteger(string name, int value)
        {
            mIntegers[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return mIntegers.TryGetValue(name, out value) ? value : 0;
        }

        public void Play(string stateName)
        {
            RaiseEvent(stateName);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        private void RaiseEvent(string key)
        {
            RaiseEventKey(key);
            foreach (KeyValuePair<string, int> p in mIntegers)
            {
                RaiseEventKey(key + "," + p.Key + "=" + p.Value);
            }
        }

        private void RaiseEventKey(string key)
        {
            string method;
            if (events != null && events.TryGetValue(key, out method))
            {
                GameObject go = gameObject;
                EngineHost.Schedule(eventDelay, () => go.SendMessage(method), this);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        private bool mPlaying;

        public bool isPlaying { get { return mPlaying; } }

        public void Play()
        {
            mPlaying = clip != null;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }

    // Nothing is drawn, so there is nothing to play.
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Pause()
        {
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
