// Stand-ins for the Unity-side packages the scripts use (UI, TextMeshPro, DOTween, Thread Ninja,
// DynamicScrollView, UnityMainThreadDispatcher, SimpleJSON): only the members called, plain.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class RawImage : Component
    {
        public Texture2D texture { get; set; }
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Made here with no arguments; Unity's PointerEventData constructor takes an EventSystem.
    /// </summary>
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class TMP_InputField : Component
    {
        public string text { get; set; } = "";
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public delegate void TweenCallback();

    /// <summary>Sets its end value and calls back once its time has passed.</summary>
    public class Tween
    {
        private readonly Action apply;
        private TweenCallback onComplete;
        internal readonly float endTime;

        /// <summary>
        /// DOTween moves the value gradually over the duration and applies the ease; here the ease
        /// is ignored and the value jumps to the end in one step.
        /// </summary>
        internal Tween(Action apply, float duration)
        {
            this.apply = apply;
            endTime = Time.time + duration;
            Player.tweens.Add(this);
        }

        public Tween SetEase(Ease ease) => this;

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal void Complete()
        {
            apply();
            onComplete?.Invoke();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tween(() => target.position = endValue, duration);

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tween(() => target.localScale = endValue, duration);
    }
}

namespace CielaSpike
{
    /// <summary>The routine runs as an ordinary coroutine; the jumps only yield.</summary>
    public static class Ninja
    {
        /// <summary>
        /// In Thread Ninja, yielding JumpBack moves the routine onto a background thread and
        /// JumpToUnity back to the main thread; here the routine stays in the frame loop.
        /// </summary>
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
    }

    public class Task
    {
        private readonly MonoBehaviour owner;
        private readonly Coroutine coroutine;

        internal Task(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            coroutine = owner.StartCoroutine(routine);
        }

        public IEnumerator Wait()
        {
            yield return coroutine;
        }

        public void Cancel() => owner.StopCoroutine(coroutine);
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static void StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task) =>
            task = new Task(behaviour, routine);
    }
}

namespace Mosframe
{
    public interface IDynamicScrollViewItem
    {
        void onUpdateItem(int index);
    }

    /// <summary>Its child rows, in order, show indices 0, 1, ...; rows past the count are hidden.</summary>
    public class DynamicScrollView : MonoBehaviour
    {
        public int totalItemCount;

        public void refresh()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var row = transform.GetChild(i).gameObject;
                row.SetActive(i < totalItemCount);
                if (i < totalItemCount)
                {
                    row.GetComponent<IDynamicScrollViewItem>()?.onUpdateItem(i);
                }
            }
        }
    }
}

/// <summary>Actions queued from any thread run in the frame loop.</summary>
public class UnityMainThreadDispatcher
{
    private static readonly UnityMainThreadDispatcher instance = new UnityMainThreadDispatcher();
    private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

    public static UnityMainThreadDispatcher Instance() => instance;

    public void Enqueue(Action action) => queue.Enqueue(action);

    internal void RunQueued()
    {
        for (var count = queue.Count; count > 0 && queue.TryDequeue(out var action); count--)
        {
            action();
        }
    }
}

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Null for text that is not JSON.</summary>
        public static JSONNode Parse(string text)
        {
            try
            {
                using var document = JsonDocument.Parse(text);
                return new JSONNode(document.RootElement.Clone());
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>A missing key or index gives null.</summary>
    public class JSONNode
    {
        private readonly JsonElement element;

        internal JSONNode(JsonElement element) => this.element = element;

        /// <summary>
        /// A missing key gives real null here; SimpleJSON gives a placeholder node that compares
        /// equal to null.
        /// </summary>
        public JSONNode this[string key] =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var value) ? new JSONNode(value) : null;

        public JSONNode this[int index] =>
            element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ? new JSONNode(element[index]) : null;

        public int Count => element.ValueKind switch
        {
            JsonValueKind.Array => element.GetArrayLength(),
            JsonValueKind.Object => element.EnumerateObject().Count(),
            _ => 0
        };

        public static implicit operator string(JSONNode node) =>
            node is null ? null : node.element.ValueKind == JsonValueKind.String ? node.element.GetString() : node.element.GetRawText();

        public static bool operator ==(JSONNode node, object other) => ReferenceEquals(node, other);
        public static bool operator !=(JSONNode node, object other) => !ReferenceEquals(node, other);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => element.GetHashCode();
        /// <summary>
        /// For a string node this gives the bare string; SimpleJSON's ToString gives JSON text,
        /// with quotes.
        /// </summary>
        public override string ToString() => this;
    }
}
