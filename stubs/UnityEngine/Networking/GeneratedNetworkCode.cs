// Stand-in for the Unity.GeneratedNetworkCode class Unity's weaver generates: array writers and
// readers (ushort count, then the elements; a null array is written as empty and read back empty).
using System;
using UnityEngine.Networking;

namespace Unity
{
    public static class GeneratedNetworkCode
    {
        public static void _WriteArrayString_None(NetworkWriter writer, string[] value) => WriteArray(writer, value, writer.Write);
        public static void _WriteArrayBoolean_None(NetworkWriter writer, bool[] value) => WriteArray(writer, value, writer.Write);
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value) => WriteArray(writer, value, writer.Write);
        public static string[] _ReadArrayString_None(NetworkReader reader) => ReadArray(reader, reader.ReadString);
        public static bool[] _ReadArrayBoolean_None(NetworkReader reader) => ReadArray(reader, reader.ReadBoolean);
        public static int[] _ReadArrayInt32_None(NetworkReader reader) => ReadArray(reader, reader.ReadInt32);

        static void WriteArray<T>(NetworkWriter writer, T[] value, Action<T> write)
        {
            writer.Write((ushort)(value?.Length ?? 0));
            foreach (T item in value ?? Array.Empty<T>())
                write(item);
        }

        static T[] ReadArray<T>(NetworkReader reader, Func<T> read)
        {
            var value = new T[reader.ReadUInt16()];
            for (int i = 0; i < value.Length; i++)
                value[i] = read();
            return value;
        }
    }
}
