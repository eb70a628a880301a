// Stand-in for Unity Netcode for GameObjects: RPC plumbing over a small TCP network between a host and its clients on this machine.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Unity.Netcode
{
    public enum RpcDelivery { Reliable }
    internal enum __RpcExecStage { None, Server, Client }
    internal delegate void RpcReceiveHandler(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams);

    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }
    public class ClientRpcAttribute : Attribute
    {
    }
    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }
    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }
    public struct ClientRpcSendParams
    {
        public ulong[] TargetClientIds;
    }
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }
    internal struct __RpcParams
    {
        public ServerRpcParams Server;
        public ClientRpcParams Client;
    }

    public class FastBufferWriter
    {
        public struct ForPrimitives
        {
        }
        internal readonly MemoryStream stream = new();
        public void WriteValueSafe(in float value, ForPrimitives unused = default)
        {
            new BinaryWriter(stream).Write(value);
        }
    }

    public class FastBufferReader
    {
        private readonly BinaryReader reader;
        internal FastBufferReader(byte[] data)
        {
            reader = new BinaryReader(new MemoryStream(data));
        }
        public void ReadValueSafe(out float value, FastBufferWriter.ForPrimitives unused = default)
        {
            value = reader.ReadSingle();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        /// <summary>
        /// The round object belongs to the server.
        /// </summary>
        public bool IsOwner => NetworkManager != null && NetworkManager.IsServer;
        internal __RpcExecStage __rpc_exec_stage;
        protected internal virtual string __getTypeName() => GetType().Name;
        internal FastBufferWriter __beginSendServerRpc(uint rpcId, ServerRpcParams rpcParams, RpcDelivery delivery) => new();
        internal void __endSendServerRpc(ref FastBufferWriter writer, uint rpcId, ServerRpcParams rpcParams, RpcDelivery delivery)
        {
            NetworkManager.Send(0, rpcId, __getTypeName(), writer);
        }
        internal FastBufferWriter __beginSendClientRpc(uint rpcId, ClientRpcParams rpcParams, RpcDelivery delivery) => new();
        /// <summary>
        /// Only the listed ids are sent to, so the target list must be set; Netcode sends to every
        /// client when none are given and also runs the call on a host, while here a host has no
        /// peer with id 0.
        /// </summary>
        internal void __endSendClientRpc(ref FastBufferWriter writer, uint rpcId, ClientRpcParams rpcParams, RpcDelivery delivery)
        {
            foreach (ulong clientId in rpcParams.Send.TargetClientIds)
            {
                NetworkManager.Send(clientId, rpcId, __getTypeName(), writer);
            }
        }
    }

    /// <summary>
    /// Host (client id 0) or client over TCP on the loopback address; messages are handed to the RPC table once a frame.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        internal static readonly Dictionary<uint, RpcReceiveHandler> __rpc_func_table = new();
        public bool IsListening { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        private TcpListener listener;
        private ulong nextClientId = 1;
        private readonly Dictionary<ulong, BinaryWriter> peers = new();
        private readonly ConcurrentQueue<(ulong sender, uint rpcId, string typeName, byte[] data)> received = new();

        private void Awake()
        {
            Singleton = this;
        }
        public void StartHost(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            IsServer = IsClient = IsListening = true;
        }
        public void StartClient(int port)
        {
            var client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, port);
            }
            catch (SocketException e)
            {
                Console.WriteLine("Could not join a host on port " + port + ": " + e.Message);
                return;
            }
            Connect(0, client);
            IsClient = IsListening = true;
        }
        private void Connect(ulong clientId, TcpClient client)
        {
            peers[clientId] = new BinaryWriter(client.GetStream());
            var reader = new BinaryReader(client.GetStream());
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        received.Enqueue((clientId, reader.ReadUInt32(), reader.ReadString(), reader.ReadBytes(reader.ReadInt32())));
                    }
                }
                catch (IOException)
                {
                }
            }) { IsBackground = true }.Start();
        }
        internal void Send(ulong clientId, uint rpcId, string typeName, FastBufferWriter writer)
        {
            if (!peers.TryGetValue(clientId, out BinaryWriter peer)) return;
            byte[] data = writer.stream.ToArray();
            try
            {
                peer.Write(rpcId);
                peer.Write(typeName);
                peer.Write(data.Length);
                peer.Write(data);
                peer.Flush();
            }
            catch (IOException)
            {
                peers.Remove(clientId);
            }
        }
        private void Update()
        {
            while (listener != null && listener.Pending())
            {
                Connect(nextClientId++, listener.AcceptTcpClient());
            }
            while (received.TryDequeue(out var message))
            {
                var rpcParams = new __RpcParams { Server = new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = message.sender } } };
                // The target is the first live behaviour with that type name, and RequireOwnership
                // is never checked; Netcode finds the target by network object id and rejects a
                // server RPC from a client that does not own it.
                NetworkBehaviour target = FindObjectsOfType<NetworkBehaviour>().FirstOrDefault(b => b.__getTypeName() == message.typeName);
                if (target != null) __rpc_func_table[message.rpcId](target, new FastBufferReader(message.data), rpcParams);
            }
        }
    }
}
