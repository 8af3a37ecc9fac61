// Stand-in for the Unity engine: the frame loop that the host drives. Each frame calls Start once
// before a behaviour's first Update, then Update, the coroutines, OnGUI, and last the destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
        private static readonly HashSet<MonoBehaviour> Started = new HashSet<MonoBehaviour>();
        private static readonly List<Routine> Routines = new List<Routine>();
        internal static readonly List<Object> Destroyed = new List<Object>();

        internal static GameObject Scene { get; private set; } = GameObject.NewScene();

        /// <summary>
        /// Every object in the scene, active or not, parents before their children.
        /// </summary>
        public static IEnumerable<GameObject> Objects => Scene.transform.Descendants().Select(t => t.gameObject);

        /// <summary>
        /// Empties the scene and starts time again at zero.
        /// </summary>
        public static void Reset()
        {
            Scene = GameObject.NewScene();
            Started.Clear();
            Routines.Clear();
            Destroyed.Clear();
            Input.EndFrame(true);
            Time.frameCount = 0;
            PlayerPrefs.Unload();
        }

        public static void RunFrame()
        {
            foreach (var behaviour in Behaviours().Where(b => Started.Add(b)))
            {
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours().Where(Started.Contains))
            {
                Send(behaviour, "Update");
            }
            foreach (var routine in Routines.Where(r => r.Frame <= Time.frameCount).ToList())
            {
                Routines.Remove(routine);
                StartCoroutine(routine.Owner, routine.Steps);
            }
            GUI.Drawn.Clear();
            foreach (var behaviour in Behaviours().Where(Started.Contains))
            {
                Send(behaviour, "OnGUI");
            }
            foreach (var destroyed in Destroyed)
            {
                var gameObject = destroyed as GameObject;
                if (gameObject != null)
                {
                    gameObject.transform.Detach();
                }
                else if (destroyed is Component component)
                {
                    component.gameObject.Remove(component);
                }
            }
            Destroyed.Clear();
            Input.EndFrame(false);
            Time.frameCount++;
        }

        /// <summary>
        /// Runs the routine to its first yield; it goes on in the frame after a null and in the first
        /// frame that is the given time later after a WaitForSeconds.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            if (steps.MoveNext())
            {
                var wait = steps.Current as WaitForSeconds;
                var frames = wait == null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.Seconds / Time.deltaTime - 0.001));
                Routines.Add(new Routine { Owner = owner, Steps = steps, Frame = Time.frameCount + frames });
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            Routines.RemoveAll(r => r.Owner == owner);
        }

        /// <summary>
        /// The most derived declaration of a parameterless method, whatever its access.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (!Methods.TryGetValue(type.FullName + "." + name, out method))
            {
                for (var declaring = type; method == null && declaring != null; declaring = declaring.BaseType)
                {
                    method = declaring.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Methods[type.FullName + "." + name] = method;
            }
            return method;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        private sealed class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Steps;
            public int Frame;
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            try
            {
                FindMethod(behaviour.GetType(), message)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // As the engine does, an exception in one behaviour is logged and the frame goes on.
                Debug.Log(e.InnerException);
            }
        }
    }
}
