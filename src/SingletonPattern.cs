using System;

namespace DefaultNamespace
{
    /// <summary>
    /// One shared instance of T, created on first use; safe to reach from any thread.
    /// </summary>
    public class SingletonPattern<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T Instance => instance.Value;
    }
}
