/*
 * When a UnitActionRoleTrains action ends and was forced, and children are enabled, runs the
 * pregnancy check with the acting unit as first parent and npcUnit as second. Without the NPC
 * option, only actions whose acting unit is the player count.
 */
using HarmonyLib;
using MIROVIA.Logic;


namespace MIROVIA.Hook
{
    [HarmonyPatch(typeof(UnitActionRoleTrains),"OnEnd")]
    class UnitActionRoleTrainsPatch
    {
        [HarmonyPostfix]
        private static void Postfix(UnitActionRoleTrains __instance)
        {
            
            if (__instance.isForceTrains&&Config.IsEnableChildren )
            {
                if (Config.IsEnableNPCTrains)
                {
                    HTLogic.PregnantLogic(__instance.unit, __instance.npcUnit);
                }
                else
                {
                    if (__instance.unit.GetHashCode() == g.world.playerUnit.GetHashCode())
                    {
                        HTLogic.PregnantLogic(__instance.unit, __instance.npcUnit);
                    }
                }
            }
        }
    }
}
