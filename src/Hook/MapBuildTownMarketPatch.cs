using HarmonyLib;
using System.Collections.Generic;

namespace MIROVIA.Hook
{
    [HarmonyPatch(typeof(MapBuildTownMarket), "Init")]
    class MapBuildTownMarketPatch
    {
        [HarmonyPostfix]

        private static void Postfix(MapBuildTownMarket __instance, MapBuildBase mainBuild, MapBuildSubType buildType, DataBuildBase.BuildSubData buildData)
        {
            if (Config.IsEnableChildren && Config.IsEnableTownMarketBuy)
            {

                var porps = new Il2CppSystem.Collections.Generic.List<ConfTownMarketItemItem>();

                foreach (var contraceptiveID in Config.ContraceptiveID.Split(','))
                {

                    var item = g.conf.townMarketItem.GetItem(int.Parse(contraceptiveID));
                    if (item is not null)
                    {
                        porps.Add(item);
                    }
                }

                var abortionItem = g.conf.townMarketItem.GetItem(Config.AbortionID);
                if (abortionItem is not null)
                {
                    porps.Add(abortionItem);
                }

                if (__instance.town.buildTownData.isMainTown)
                {
                    foreach (var porp in porps)
                    {
                        if (__instance.town.buildData.level == int.Parse(porp.level))
                        {
                            
                            if (!IsHaveProp(__instance.data.props, porp.id))
                            {
                                __instance.data.props.Add(porp.id);
                                if (!__instance.data.playerPropsCount.ContainsKey(porp.id))
                                {
                                    __instance.data.playerPropsCount.Add(porp.id, Global.GetRandom().Next(porp.amountMin, porp.amountMax + 1));
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool IsHaveProp(Il2CppSystem.Collections.Generic.List<int> porps,int id)
        {
            foreach(var porp in porps)
            {
                if (porp == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
