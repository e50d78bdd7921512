// Stand-in for Unity's UnityEngine.Networking.NetworkWriter and NetworkReader: little-endian fixed
// integers, 1-byte bools, 7-bit varint packed uints, strings as packed byte length + UTF-8.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity prefixes strings with a ushort byte count and packs uints its own way (one byte up to
    /// 240), so these bytes differ from Unity's.
    /// </summary>
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }

        public void Write(string value) => writer.Write(value ?? "");
        public void Write(bool value) => writer.Write(value);
        public void Write(int value) => writer.Write(value);
        public void Write(ushort value) => writer.Write(value);
        public void WritePackedUInt32(uint value) => writer.Write7BitEncodedInt((int)value);
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

        public string ReadString() => reader.ReadString();
        public bool ReadBoolean() => reader.ReadBoolean();
        public int ReadInt32() => reader.ReadInt32();
        public ushort ReadUInt16() => reader.ReadUInt16();
        public uint ReadPackedUInt32() => (uint)reader.Read7BitEncodedInt();
    }
}
