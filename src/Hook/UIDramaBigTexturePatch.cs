/*
 * After UIDramaBigTexture.UpdateUI finishes, hands the same instance to HTDispatcher for further
 * handling.
 */
using HarmonyLib;
using MIROVIA.Dispatcher;


namespace MIROVIA.Hook
{
    [HarmonyPatch(typeof(UIDramaBigTexture),"UpdateUI")]
    class UIDramaBigTexturePatch
    {
        [HarmonyPostfix]
        private static void Postfix(UIDramaBigTexture __instance)
        {
            
            HTDispatcher.UIDramaBigTextureDispatcher(__instance);
            
        }
    }

}
