// Stand-in for the Unity engine's player loop: the frame the host calls. Not the engine; see
// README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Holds the loaded objects and runs frames: Awake, then Start, of new MonoBehaviours in the
    /// order they were made; the engine's own simulation (nav agents, tweens); Update; LateUpdate;
    /// and the end of the frame's input. Messages are found by name, as the engine does.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        public static IReadOnlyList<GameObject> Objects => s_objects;
        public static int FrameCount { get; private set; }

        internal static void Register(GameObject p_object) => s_objects.Add(p_object);
        internal static void Unregister(GameObject p_object) => s_objects.Remove(p_object);

        /// <summary>Every component of type T on a loaded object.</summary>
        public static IEnumerable<T> FindAll<T>() => s_objects.ToArray().SelectMany(o => o.GetComponents<T>());

        /// <summary>Unloads everything, as when a new scene is opened alone.</summary>
        public static void Reset()
        {
            s_objects.Clear();
            FrameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Terrain.activeTerrain = null;
            Resources.ClearCache();
            DG.Tweening.DOTween.KillAll();
            InputSystem.InputSystem.Reset();
            AkSoundEngine.Reset();
        }

        public static void Frame(float p_deltaTime)
        {
            Time.deltaTime = p_deltaTime;
            Time.time += p_deltaTime;
            FrameCount++;

            foreach (MonoBehaviour behaviour in FindAll<MonoBehaviour>().Where(b => !b.m_Awoken))
            {
                behaviour.m_Awoken = true;
                SendMessage(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in Live().Where(b => !b.m_Started))
            {
                behaviour.m_Started = true;
                SendMessage(behaviour, "Start");
            }

            InputSystem.InputSystem.Update();
            foreach (AI.NavMeshAgent agent in FindAll<AI.NavMeshAgent>()) agent.Simulate(p_deltaTime);
            DG.Tweening.DOTween.Update(p_deltaTime);

            foreach (MonoBehaviour behaviour in Live()) SendMessage(behaviour, "Update");
            foreach (MonoBehaviour behaviour in Live()) SendMessage(behaviour, "LateUpdate");

            InputSystem.InputSystem.EndFrame();
        }

        private static IEnumerable<MonoBehaviour> Live() => FindAll<MonoBehaviour>().Where(b => b.enabled && b.m_Awoken).ToArray();

        /// <summary>Calls the named method, public or not, declared anywhere in the behaviour's class chain.</summary>
        internal static void SendMessage(MonoBehaviour p_behaviour, string p_methodName, object p_value = null)
        {
            Type type = p_behaviour.GetType();
            if (!s_messages.TryGetValue((type, p_methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == p_methodName && m.GetParameters().Length <= 1);
                }
                s_messages[(type, p_methodName)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(p_behaviour, method.GetParameters().Length == 1 ? new[] { p_value } : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
