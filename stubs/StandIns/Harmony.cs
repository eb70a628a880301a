// Stand-in for the one Harmony form that the loader's own Harmony build has and Lib.Harmony lacks; it hands on to Lib.Harmony.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        /// <summary>
        /// Applies the patches of one annotated class.
        /// </summary>
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }
    }
}
