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
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        public static IReadOnlyList<GameObject> Objects => _objects;
        public static int FrameCount { get; private set; }

        internal static void Register(GameObject p_object) => _objects.Add(p_object);
        internal static void Unregister(GameObject p_object) => _objects.Remove(p_object);

        /// <summary>Every component of type T on a loaded object.</summary>
        public static IEnumerable<T> FindAll<T>() => _objects.ToArray().SelectMany(p_gameObject => p_gameObject.GetComponents<T>());

        /// <summary>Unloads everything, as when a new scene is opened alone.</summary>
        public static void Reset()
        {
            _objects.Clear();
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

            foreach (MonoBehaviour behaviour in FindAll<MonoBehaviour>().Where(p_behaviour => !p_behaviour._awoken))
            {
                behaviour._awoken = true;
                SendMessage(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in Live().Where(p_behaviour => !p_behaviour._started))
            {
                behaviour._started = true;
                SendMessage(behaviour, "Start");
            }

            InputSystem.InputSystem.Update();
            foreach (AI.NavMeshAgent agent in FindAll<AI.NavMeshAgent>()) agent.Simulate(p_deltaTime);
            DG.Tweening.DOTween.Update(p_deltaTime);

            foreach (MonoBehaviour behaviour in Live()) SendMessage(behaviour, "Update");
            foreach (MonoBehaviour behaviour in Live()) SendMessage(behaviour, "LateUpdate");

            InputSystem.InputSystem.EndFrame();
        }

        private static IEnumerable<MonoBehaviour> Live() => FindAll<MonoBehaviour>().Where(p_behaviour => p_behaviour.enabled && p_behaviour._awoken).ToArray();

        /// <summary>Calls the named method, public or not, declared anywhere in the behaviour's class chain.</summary>
        internal static void SendMessage(MonoBehaviour p_behaviour, string p_methodName, object p_value = null)
        {
            Type type = p_behaviour.GetType();
            if (!_messages.TryGetValue((type, p_methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(p_method => p_method.Name == p_methodName && p_method.GetParameters().Length <= 1);
                }
                _messages[(type, p_methodName)] = method;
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
