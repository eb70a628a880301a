// Stand-in for the game and its loader: `host|client PORT LEVEL...` loads the plug-in, starts the network,
// makes one player per level and the round object, runs frames and prints the players' night vision.
using System.Globalization;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

new GameObject().AddComponent<Full_Darkness.Plugin>();
var network = new GameObject().AddComponent<NetworkManager>();
int port = int.Parse(args[1]);
bool host = args[0] == "host";
if (host) network.StartHost(port); else network.StartClient(port);
float[] levels = args.Skip(2).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
PlayerControllerB[] players = levels.Select(_ => new GameObject().AddComponent<PlayerControllerB>()).ToArray();
SetLevels();
new GameObject().AddComponent<StartOfRound>().allPlayerScripts = players;

void SetLevels()
{
    for (int i = 0; i < levels.Length; i++) players[i].nightVision.intensity = levels[i];
}
void Frames(int count)
{
    for (int i = 0; i < count; i++)
    {
        MonoBehaviour.RunFrame();
        Thread.Sleep(16);
    }
}
void Print() => Console.WriteLine("night vision: " + string.Join(" ", players.Select(p => p.nightVision.intensity.ToString(CultureInfo.InvariantCulture))));

Frames(60);
Print();
SetLevels();
Frames(1);
Print();
while (host) Frames(1);
