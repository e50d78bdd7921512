// Stand-in for Unity's UnityEngine.Networking.NetworkClient over TCP: frames are ushort payload length,
// short msgType, payload. Connect, Disconnect, Error and received messages reach the handlers on the player loop.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    /// <summary>
    /// This runs over a plain TCP socket with its own framing, not Unity's UDP-based
    /// NetworkTransport with channels, so it can only talk to peers that read and write
    /// NetworkFrame.
    /// </summary>
    public class NetworkClient
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        readonly ConcurrentQueue<(short type, byte[] payload)> received = new ConcurrentQueue<(short, byte[])>();
        ConnectionConfig config = new ConnectionConfig();
        TcpClient socket; // the current attempt or connection, null when there is none
        bool connected;   // as seen from the player loop: set when Connect/Disconnect are delivered

        public NetworkClient()
        {
            Player.BeforeUpdate += Deliver;
            Player.Resetting += Drop;
        }

        public bool isConnected => connected;

        /// <summary>
        /// maxConnections is ignored here, while Unity builds the client's host topology from it
        /// together with the config.
        /// </summary>
        public bool Configure(ConnectionConfig config, int maxConnections)
        {
            this.config = config;
            return true;
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

        public void Connect(string serverIp, int serverPort) => Start(client => client.ConnectAsync(serverIp, serverPort));

        public void Connect(EndPoint secureTunnelEndPoint) => Start(client => client.Client.ConnectAsync(secureTunnelEndPoint));

        public bool Send(short msgType, MessageBase msg)
        {
            TcpClient client = socket;
            if (!connected || client == null)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            byte[] frame = NetworkFrame.Write(msgType, msg);
            try
            {
                lock (client)
                    client.GetStream().Write(frame);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Another Connect while an attempt or a connection is open does nothing.
        void Start(Func<TcpClient, Task> connect)
        {
            var client = new TcpClient();
            lock (received)
            {
                if (socket != null)
                    return;
                socket = client;
            }
            Task.Run(() => Run(client, connect));
        }

        async Task Run(TcpClient client, Func<TcpClient, Task> connect)
        {
            try
            {
                // One connect attempt runs under a single deadline of ConnectTimeout times
                // MaxConnectionAttempt milliseconds (2000 and 10 give 20 s; 0 attempts count as
                // 1). Unity instead resends the connection request up to MaxConnectionAttempt
                // times, ConnectTimeout apart.
                using var timeout = new CancellationTokenSource((int)(config.ConnectTimeout * Math.Max((byte)1, config.MaxConnectionAttempt)));
                await connect(client).WaitAsync(timeout.Token);
            }
            catch (Exception)
            {
                var writer = new NetworkWriter();
                new ErrorMessage { errorCode = (int)NetworkError.Timeout }.Serialize(writer);
                received.Enqueue((MsgType.Error, writer.ToArray()));
                Finish(client);
                return;
            }
            received.Enqueue((MsgType.Connect, Array.Empty<byte>()));
            try
            {
                NetworkStream stream = client.GetStream();
                while (true)
                    received.Enqueue(await NetworkFrame.ReadAsync(stream));
            }
            catch (Exception)
            {
                Finish(client);
            }
        }

        void Finish(TcpClient client)
        {
            lock (received)
                if (socket == client)
                    socket = null;
            client.Dispose();
            received.Enqueue((MsgType.Disconnect, Array.Empty<byte>()));
        }

        void Deliver()
        {
            while (received.TryDequeue(out var message))
            {
                if (message.type == MsgType.Connect || message.type == MsgType.Disconnect)
                    connected = message.type == MsgType.Connect;
                if (!handlers.TryGetValue(message.type, out NetworkMessageDelegate handler))
                {
                    if (message.type != MsgType.Connect && message.type != MsgType.Disconnect)
                        Debug.LogError("Unknown message ID " + message.type);
                    continue;
                }
                handler(new NetworkMessage { msgType = message.type, reader = new NetworkReader(message.payload) });
            }
        }

        // Player.Reset: the client stops (as when the player quits), closing its socket quietly.
        void Drop()
        {
            Player.BeforeUpdate -= Deliver;
            Player.Resetting -= Drop;
            lock (received)
            {
                socket?.Dispose();
                socket = null;
            }
        }
    }

    // The stand-in's wire format, shared with the match servers of stubs/GameServices: each message is a
    // ushort payload length and a short message type (little-endian), then the payload NetworkWriter wrote.
    public static class NetworkFrame
    {
        public static byte[] Write(short msgType, MessageBase message)
        {
            var writer = new NetworkWriter();
            message.Serialize(writer);
            byte[] payload = writer.ToArray();
            var frame = new byte[4 + payload.Length];
            BinaryPrimitives.WriteUInt16LittleEndian(frame, (ushort)payload.Length);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(2), msgType);
            payload.CopyTo(frame, 4);
            return frame;
        }

        public static async Task<(short type, byte[] payload)> ReadAsync(Stream stream)
        {
            var header = new byte[4];
            await stream.ReadExactlyAsync(header);
            var payload = new byte[BinaryPrimitives.ReadUInt16LittleEndian(header)];
            await stream.ReadExactlyAsync(payload);
            return (BinaryPrimitives.ReadInt16LittleEndian(header.AsSpan(2)), payload);
        }
    }
}
