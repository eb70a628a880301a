// Stand-in for the game's own types that the plug-in touches.
using Unity.Netcode;

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance { get; private set; }
    public GameNetcodeStuff.PlayerControllerB[] allPlayerScripts = new GameNetcodeStuff.PlayerControllerB[0];
    public void Awake()
    {
        Instance = this;
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public UnityEngine.Light nightVision = new UnityEngine.Light();
    }
}
