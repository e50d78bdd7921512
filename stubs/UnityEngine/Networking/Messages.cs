// Stand-in for Unity's UNET messages: MessageBase, NetworkMessage, MsgType, and the
// NetworkSystem ErrorMessage and EmptyMessage.
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>
    /// Unlike Unity's NetworkMessage, which also has conn and channelId, this carries only the
    /// message type and the reader.
    /// </summary>
    public class NetworkMessage
    {
        public short msgType;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var message = new TMsg();
            message.Deserialize(reader);
            return message;
        }
    }

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class ErrorMessage : MessageBase
    {
        public int errorCode;

        public override void Deserialize(NetworkReader reader) => errorCode = reader.ReadUInt16();
        public override void Serialize(NetworkWriter writer) => writer.Write((ushort)errorCode);
    }

    public class EmptyMessage : MessageBase { }
}
