// Stand-in for the IL2CPP runtime's managed side (UnhollowerBaseLib arrays, Il2CppSystem): plain
// .NET types under the names the game's interop assemblies give them.
using System.Collections;
using System.Collections.Generic;

namespace UnhollowerBaseLib
{
    public class Il2CppArrayBase<T> : IEnumerable<T>
    {
        protected readonly T[] items;
        /// <summary>
        /// Unlike UnhollowerBaseLib, whose arrays live in IL2CPP memory and are filled by copying,
        /// this stub wraps the given managed array itself, so writes through the indexer change
        /// that array.
        /// </summary>
        public Il2CppArrayBase(T[] items) { this.items = items; }
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Length;
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Il2CppStringArray : Il2CppArrayBase<string>
    {
        public Il2CppStringArray(long size) : base(new string[size]) { }
        public Il2CppStringArray(string[] items) : base(items) { }
        public static implicit operator Il2CppStringArray(string[] items) => items == null ? null : new Il2CppStringArray(items);
        public static implicit operator string[](Il2CppStringArray array) => array?.items;
    }

    public class Il2CppStructArray<T> : Il2CppArrayBase<T> where T : unmanaged
    {
        public Il2CppStructArray(T[] items) : base(items) { }
        public static implicit operator Il2CppStructArray<T>(T[] items) => items == null ? null : new Il2CppStructArray<T>(items);
        public static implicit operator T[](Il2CppStructArray<T> array) => array?.items;
    }

    public class Il2CppReferenceArray<T> : Il2CppArrayBase<T> where T : class
    {
        public Il2CppReferenceArray(T[] items) : base(items) { }
        public static implicit operator Il2CppReferenceArray<T>(T[] items) => items == null ? null : new Il2CppReferenceArray<T>(items);
        public static implicit operator T[](Il2CppReferenceArray<T> array) => array?.items;
    }
}

namespace Il2CppSystem
{
    public class Random : System.Random
    {
        public Random(int seed) : base(seed) { }
    }

    public static class Guid
    {
        public static System.Guid NewGuid() => System.Guid.NewGuid();
    }

    public static class Convert
    {
        public static int ToInt32(float value) => System.Convert.ToInt32(value);
    }

    namespace IO
    {
        /// <summary>如游戏运行的 Windows 运行时，'\' 也是路径分隔符</summary>
        public static class Path
        {
            /// <summary>
            /// Only the second argument has its backslashes turned into the host separator, so on a
            /// host where '\' is no separator, a backslash in the first argument stays as it is.
            /// </summary>
            public static string Combine(string a, string b) =>
                System.IO.Path.Combine(a, b.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }
    }

    namespace Collections.Generic
    {
        public class List<T> : System.Collections.Generic.List<T> { }
        public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> { }
    }
}
