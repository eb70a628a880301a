/*
 * Scales the night-vision light of every player down by a darkness intensity and keeps it there
 * each frame. The owning instance takes the intensity from its own config in Start. Any other
 * instance sends RequestDataServerRpc, and the server answers with RequestDataClientRpc addressed
 * only to that requester, which then applies the value. SetupFullDarkness records the base
 * intensity and sets setup, so that Update starts re-applying the scaled value. The static
 * handlers, registered by id, turn incoming messages into the receiving branch of each RPC method.
 */
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using DiversityLib;

namespace Full_Darkness.Manager
{
    public class FullDarknessManager : NetworkBehaviour
    {
        public static FullDarknessManager Instance { get; private set; }
        public float intensityValue = 0f;
        /// <summary>
        /// Night-vision intensity read before scaling; Update multiplies it by
        /// OneMinus(intensityValue) for every player.
        /// </summary>
        public float nightVisionValue = 0f;
        /// <summary>
        /// Stays false until SetupFullDarkness runs; it gates Update and blocks a second setup from
        /// the client RPC.
        /// </summary>
        public bool setup = false;
        private void Awake()
        {
            Instance = this;
        }
        private void Start()
        {
            // The owner uses its own config value directly and never waits for a reply.
            if (IsOwner)
            {
                Plugin.mls.LogDebug("I am the Host! Setting up full darkness locally...");
                SetupFullDarkness(Configuration.fullDarknessIntensity.Value);
            }
            else
            {
                Plugin.mls.LogDebug("I am not the Host! Requesting host's config...");
                RequestDataServerRpc();
            }
        }
        private void Update()
        {
            if (!setup) return;
            foreach (PlayerControllerB player in StartOfRound.Instance.allPlayerScripts)
            {
                // Writing only when the value differs re-applies the dimmed intensity whenever
                // something else changes a player's light, and skips the write on frames where it
                // already matches.
                if (nightVisionValue * DiversityLib.DiversityLib.OneMinus(intensityValue) != player.nightVision.intensity)
                {
                    player.nightVision.intensity = nightVisionValue * DiversityLib.DiversityLib.OneMinus(intensityValue);
                }
            }
        }

        [ServerRpc(RequireOwnership = false)]
        public void RequestDataServerRpc(ServerRpcParams serverRpcParams = default)
        {
            if (base.NetworkManager == null || !base.NetworkManager.IsListening)
            {
                return;
            }
            // On the caller's side, the request goes to the server with an empty payload, under
            // the id its handler is registered with.
            if (__rpc_exec_stage != __RpcExecStage.Server && (base.NetworkManager.IsClient || base.NetworkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(1194691710u, serverRpcParams, RpcDelivery.Reliable);
                __endSendServerRpc(ref bufferWriter, 1194691710u, serverRpcParams, RpcDelivery.Reliable);
            }
            // Reached through the handler on the server; the reply carries the server's configured
            // intensity and goes only to the requesting client's id.
            if (__rpc_exec_stage == __RpcExecStage.Server && (base.NetworkManager.IsServer || base.NetworkManager.IsHost))
            {
                ulong senderID = serverRpcParams.Receive.SenderClientId;
                var clientRpcParams = new ClientRpcParams
                {
                    Send = new ClientRpcSendParams
                    {
                        TargetClientIds = new ulong[] { senderID }
                    }
                };
                Plugin.mls.LogDebug("Client: " + senderID + " is requesting config data...");
                RequestDataClientRpc(Configuration.fullDarknessIntensity.Value, clientRpcParams);
            }
        }

        [ClientRpc]
        public void RequestDataClientRpc(float _intensityValue, ClientRpcParams clientRpcParams = default)
        {
            if (base.NetworkManager == null || !base.NetworkManager.IsListening)
            {
                return;
            }
            // On the server, the intensity float is written and sent to the clients named in
            // clientRpcParams.
            if (__rpc_exec_stage != __RpcExecStage.Client && (base.NetworkManager.IsServer || base.NetworkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(2393552199u, clientRpcParams, RpcDelivery.Reliable);
                bufferWriter.WriteValueSafe(in _intensityValue, default(FastBufferWriter.ForPrimitives));
                __endSendClientRpc(ref bufferWriter, 2393552199u, clientRpcParams, RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Client && (base.NetworkManager.IsClient || base.NetworkManager.IsHost))
            {
                // The owner already set up in Start, and a repeat would multiply the intensity
                // again and record the already dimmed value as the base.
                if (IsOwner || setup) return;
                SetupFullDarkness(_intensityValue);
            }
        }
        public void SetupFullDarkness(float _intensityValue)
        {
            Plugin.mls.LogDebug("Setting up full darkness...");
            intensityValue = _intensityValue;
            PlayerControllerB[] players = FindObjectsOfType<PlayerControllerB>();

            Plugin.mls.LogDebug("Setting full darkness for the local player to " + (intensityValue * 100) + "%.");
            foreach (PlayerControllerB player in players)
            {
                // nightVisionValue is overwritten on each pass, so it ends up holding the last
                // player's pre-scaling intensity, which Update then applies to every player; if no
                // players are found, it keeps its earlier value.
                nightVisionValue = player.nightVision.intensity;
                player.nightVision.intensity *= DiversityLib.DiversityLib.OneMinus(intensityValue);
            }
            setup = true;
        }

        #region Network Necessities
        /// <summary>
        /// Invoked by Plugin.Awake through reflection; maps each RPC id to the static handler that
        /// unpacks it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeRPCS_FullDarknessManager()
        {
            NetworkManager.__rpc_func_table.Add(1194691710u, __rpc_handler_1194691710);
            NetworkManager.__rpc_func_table.Add(2393552199u, __rpc_handler_2393552199);
        }
        private static void __rpc_handler_1194691710(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            if (target.NetworkManager == null || !target.NetworkManager.IsListening)
            {
                return;
            }
            ServerRpcParams server = rpcParams.Server;
            FullDarknessManager obj = (FullDarknessManager)target;
            // The exec stage makes the call take the server-side branch instead of sending again,
            // and it is reset to None afterwards.
            target.__rpc_exec_stage = __RpcExecStage.Server;
            obj.RequestDataServerRpc(server);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        private static void __rpc_handler_2393552199(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            if (target.NetworkManager == null || !target.NetworkManager.IsListening)
            {
                return;
            }
            reader.ReadValueSafe(out float _intensityValue, default(FastBufferWriter.ForPrimitives));
            ClientRpcParams client = rpcParams.Client;
            FullDarknessManager obj = (FullDarknessManager)target;
            target.__rpc_exec_stage = __RpcExecStage.Client;
            obj.RequestDataClientRpc(_intensityValue, client);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
        protected internal override string __getTypeName() => "FullDarknessManager";


        #endregion
    }
}
