/*
 * Runs the original DramaFunction.AddExp when its string array has two or fewer entries; longer
 * arrays go to HTDispatcher, whose boolean result decides whether the original still runs.
 */
using HarmonyLib;
using MIROVIA.Dispatcher;
using UnhollowerBaseLib;

namespace MIROVIA.Hook
{

    [HarmonyPatch(typeof(DramaFunction), "AddExp")]
    class DramaFunctionPatch
    {
        [HarmonyPrefix]
        private static bool Prefix(DramaFunction __instance,
            Il2CppStringArray __0)
        {
            return __0.Count <= 2 || HTDispatcher.DramaFunctionDispatcher(__instance, __0);
        }
    }
}
