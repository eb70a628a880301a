/*
 * Loads the mod. It stores the logger and config file in statics for other classes, binds the
 * setting, patches StartOfRound, and then runs the RPC registration.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Full_Darkness
{
    [BepInPlugin(modGUID, modName, modVersion)]
    public class Plugin : BaseUnityPlugin
    {
        private const string modGUID = "ModAuthor.FullDarkness";
        private const string modName = "Full Darkness";
        private const string modVersion = "1.0.1";
        private readonly Harmony harmony = new Harmony(modGUID);
        public static Plugin Instance;
        public static ManualLogSource mls;
        public static ConfigFile config;

        private void Awake()
        {
            // Only the first instance is kept in Instance; later ones still reassign the logger
            // and config.
            if (Instance == null)
            {
                Instance = this;
            }
            mls = base.Logger;
            config = base.Config;

            // Must follow the config assignment, since Load binds through Plugin.config.
            Configuration.Load();

            mls.LogDebug("Patching full darkness...");
            harmony.PatchAll(typeof(Patches.FullDarknessPatch));

            var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
            foreach (var type in types)
            {
                // Only non-public methods are searched, and each match is invoked with no target
                // or arguments; the internal static InitializeRPCS_FullDarknessManager matches, so
                // the manager's RPC handlers are registered here.
                var methods = type.GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                foreach (var method in methods)
                {
                    var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
                    if (attributes.Length > 0)
                    {
                        method.Invoke(null, null);
                    }
                }
            }
            mls.LogInfo("Full Darkness loaded.");
        }
    }
}
