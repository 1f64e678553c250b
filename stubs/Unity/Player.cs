// Stand-in for the Unity player's loop: wakes the scene and runs one frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<DG.Tweening.Tween> tweens = new List<DG.Tweening.Tween>();
        private static readonly HashSet<Component> woken = new HashSet<Component>();

        public static bool QuitRequested { get; internal set; }

        [ModuleInitializer]
        internal static void KeepThreadExceptionsLogged()
        {
            // As in the Unity player, an exception that ends a script's thread is logged, not fatal.
            ExceptionHandling.SetUnhandledExceptionHandler(e =>
            {
                Debug.LogError(e);
                return true;
            });
        }

        /// <summary>Awake, then Start, on each component of the active objects not woken before.</summary>
        public static void Wake()
        {
            var active = Object.FindObjectsOfType<Component>().Where(woken.Add).ToList();
            active.ForEach(c => Call(c, "Awake"));
            active.ForEach(c => Call(c, "Start"));
        }

        /// <summary>Queued actions, Update, coroutines, then tweens.</summary>
        public static void RunFrame()
        {
            UnityMainThreadDispatcher.Instance().RunQueued();
            foreach (var component in Object.FindObjectsOfType<Component>())
            {
                Call(component, "Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                // As in Unity, a routine ends when its object is deactivated.
                coroutine.done |= !coroutine.owner.gameObject.activeInHierarchy;
                if (!coroutine.done && coroutine.Ready)
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var tween in tweens.ToList().Where(t => Time.time >= t.endTime))
            {
                tweens.Remove(tween);
                tween.Complete();
            }
        }

        private static void Call(Component component, string method) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(component, null);
    }
}
