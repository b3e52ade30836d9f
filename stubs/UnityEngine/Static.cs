// Stand-in for the Unity engine: Time, Input, KeyCode, Application, Debug, SceneManager, AsyncOperation, AndroidJavaClass.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime;

        public static float deltaTime { get { return s_DeltaTime; } }

        // Game time: the stand-in has no wall clock.
        public static float realtimeSinceStartup { get { return (float)EngineHost.s_Time; } }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            // GetKey reads the same released-key set as GetKeyUp, so it is true only when a key is
            // released; Unity's GetKey is true on every frame the key is held.
            return EngineHost.s_KeysUp.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return EngineHost.s_KeysUp.Contains(key);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            EngineHost.OpenURLHandler?.Invoke(url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    // Calls go to EngineHost.AndroidBridge (the Player's native side).
    public class AndroidJavaClass
    {
        private readonly string mClassName;

        public AndroidJavaClass(string className)
        {
            mClassName = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            EngineHost.AndroidBridge?.Invoke(mClassName, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = EngineHost.AndroidBridge?.Invoke(mClassName, methodName, args);
            return result == null ? default(T) : (T)result;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // There is one scene: loading another does nothing.
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return new AsyncOperation();
        }
    }
}
