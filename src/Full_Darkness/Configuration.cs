/*
 * Declares the single float setting for darkness intensity, bound under "Full Darkness" with a
 * default of 1.0.
 */
using BepInEx.Configuration;

namespace Full_Darkness
{
    public class Configuration
    {
        public static ConfigEntry<float> fullDarknessIntensity;
        public static void Load()
        {
            fullDarknessIntensity = Plugin.config.Bind<float>("Full Darkness", "Full Darkness Intensity", 1.0F, "How intense should full darkness be?");
        }
    }
}
