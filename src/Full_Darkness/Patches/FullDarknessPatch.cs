/*
 * Adds one FullDarknessManager to the StartOfRound object before that object's own Awake runs, and
 * skips this when a manager is already attached.
 */
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace Full_Darkness.Patches
{
    [HarmonyPatch(typeof(StartOfRound))]
    internal class FullDarknessPatch
    {
        [HarmonyPatch(typeof(StartOfRound), "Awake")]
        [HarmonyPrefix]
        static void Awake(StartOfRound __instance)
        {
            if (!__instance.gameObject.GetComponent<Manager.FullDarknessManager>())
            {
                __instance.gameObject.AddComponent<Manager.FullDarknessManager>();
            }
        }
    }
}
