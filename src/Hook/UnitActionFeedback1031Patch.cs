/*
 * Holds two patches. A prefix on UnitActionFeedbackBase.Init skips the original exactly once
 * whenever Global.IsOffTrains is set, clearing the flag as it does so. A postfix on
 * UnitActionFeedback1031.OnCreate runs the pregnancy check when the feedback's state is 1 and
 * children are enabled. Without the NPC option, the postfix only runs when the player is the
 * trains unit.
 */
using HarmonyLib;

using MIROVIA.Logic;
namespace MIROVIA.Hook
{
    [HarmonyPatch(typeof(UnitActionFeedbackBase), "Init")]
    class UnitActionFeedbackBasePatch
    {
        [HarmonyPrefix]
        private static bool Prefix(UnitActionFeedbackBase __instance, WorldUnitBase unit)
        {
            if (Global.IsOffTrains)
            {
                // Clearing the flag before returning false means only this one Init is skipped;
                // later feedbacks initialise normally.
                Global.IsOffTrains = false;
                return false;
            }
            return true;
        }
    }
    [HarmonyPatch(typeof(UnitActionFeedback1031),"OnCreate")]
    class UnitActionFeedback1031Patch
    {
        [HarmonyPostfix]
        private static void Postfix(UnitActionFeedback1031 __instance)
        {
            if (__instance.state == 1 && Config.IsEnableChildren)
            {
                if (Config.IsEnableNPCTrains)
                {
                    // trainsUnit is passed as the first parent and unit as the second, which is
                    // the order PregnantLogic stores in Parent[0] and Parent[1].
                    HTLogic.PregnantLogic(__instance.trainsUnit, __instance.unit);
                }
                else
                {
                    // The player is identified by comparing GetHashCode values with
                    // g.world.playerUnit.
                    if(__instance.trainsUnit.GetHashCode() == g.world.playerUnit.GetHashCode())
                    {
                        HTLogic.PregnantLogic(__instance.trainsUnit, __instance.unit);
                    }
                 
                }
            }
        }
    }


    
}
