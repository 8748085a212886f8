/*
 * After a town market finishes Init, adds contraceptive and abortion items to its stock, but only
 * when both the children and the market-buy options are on. Candidate items are the
 * comma-separated ids in Config.ContraceptiveID plus Config.AbortionID, looked up in
 * g.conf.townMarketItem. Only a main town receives them, and only items whose level matches the
 * town's current build level. Each item id is added once, and a player purchase count is rolled
 * for it the first time it appears.
 */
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

                var props = new Il2CppSystem.Collections.Generic.List<ConfTownMarketItemItem>();

                // Every entry must be a plain integer, because int.Parse throws on anything else,
                // including an empty entry left by a stray comma.
                foreach (var contraceptiveID in Config.ContraceptiveID.Split(','))
                {

                    var item = g.conf.townMarketItem.GetItem(int.Parse(contraceptiveID));
                    // Ids with no table entry are skipped silently.
                    if (item is not null)
                    {
                        props.Add(item);
                    }
                }

                var abortionItem = g.conf.townMarketItem.GetItem(Config.AbortionID);
                if (abortionItem is not null)
                {
                    props.Add(abortionItem);
                }

                if (__instance.town.buildTownData.isMainTown)
                {
                    foreach (var prop in props)
                    {
                        // prop.level is a string, so it is parsed before comparing: a level-3 main
                        // town only gains items whose level text is "3".
                        if (__instance.town.buildData.level == int.Parse(prop.level))
                        {
                            
                            // The duplicate check keeps a repeated Init from listing the same item
                            // twice.
                            if (!IsHaveProp(__instance.data.props, prop.id))
                            {
                                __instance.data.props.Add(prop.id);
                                if (!__instance.data.playerPropsCount.ContainsKey(prop.id))
                                {
                                    // Random.Next excludes its upper bound, so the +1 makes
                                    // amountMax reachable: with min 2 and max 5, the count is
                                    // between 2 and 5 inclusive.
                                    __instance.data.playerPropsCount.Add(prop.id, Global.GetRandom().Next(prop.amountMin, prop.amountMax + 1));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan over the market's item ids; returns true on the first equal id.
        /// </summary>
        private static bool IsHaveProp(Il2CppSystem.Collections.Generic.List<int> props,int id)
        {
            foreach(var prop in props)
            {
                if (prop == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
