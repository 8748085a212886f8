/*
 * Keeps the shared Global.ChildrenDatas list and moves each entry through pregnancy, birth,
 * maturity or removal. PregnantLogic adds entries, BrithLogic marks births once Config.BrithMonth
 * months have passed, and CheckChildrenMature removes children Config.GrowUPMonth months after
 * birth. CheckChildrenDie and CheckProps remove entries when a parent dies, becomes a soul, is
 * injured before the birth, or is an NPC parent holding the abortion item. Events that involve the
 * player are queued in Global.PlayerMsgs; PlayerMsg turns them into dramas or letters and then
 * empties the queue. All times are g.world.run.roundMonth values.
 */
using MIROVIA.Model;
using System.Collections.Generic;

namespace MIROVIA.Logic
{
    class HTLogic
    {
        /// <summary>
        /// 是否怀孕逻辑处理
        /// </summary>
        /// <param name="unitA">行动单位</param>
        /// <param name="unitB">目标单位</param>
        /// <param name="isPregnant">直接怀孕</param>
        internal static void PregnantLogic(WorldUnitBase unitA,WorldUnitBase unitB,bool isPregnant = false)
        {
            // The first parent's slot-0 item is used; the second parent's is consulted only when
            // the first yields null.
            var propsData = CheckEquipProps(unitA) ?? CheckEquipProps(unitB);

            // isPregnant bypasses both the contraceptive check and the one-pregnancy-per-unit
            // check below, and it also forces the roll to succeed.
            if (CanConceive(propsData) || isPregnant)
            {
                // Only unitB is checked: if it already appears as a parent in any listed child, no
                // new pregnancy starts.
                if(CanConceive(unitB) || isPregnant)
                {
                    // With isPregnant the roll repeats until it yields something other than 没有怀孕;
                    // otherwise a single roll decides.
                    ChildrenType childrenType = isPregnant ? GetChildrenType(true) : GetChildrenType();
                  

                    // Equal unit IDs mean a unit paired with itself, and that pairing is never
                    // recorded.
                    if (childrenType != ChildrenType.没有怀孕
                        && unitA.data.unitData.unitID != unitB.data.unitData.unitID)
                    {
                        // Both shared lists are created lazily here, so callers need no setup
                        // beyond the Global fields.
                        Global.ChildrenDatas = Global.ChildrenDatas is null ? new List<ChildrenData>() : Global.ChildrenDatas;

                        var randomSex = Global.GetRandomSex();

                        // The current roundMonth is stored as the pregnancy month, and IsBirth
                        // later measures Config.BrithMonth from it.
                        Global.ChildrenDatas.Add(new ChildrenData(unitA.data.unitData.unitID
                                                                 ,unitB.data.unitData.unitID
                                                                 ,g.world.run.roundMonth
                                                                 ,randomSex, childrenType));

                        Global.PlayerMsgs = Global.PlayerMsgs is null ? new List<PlayerMsg>() : Global.PlayerMsgs;

                        if (unitA.GetHashCode() == g.world.playerUnit.GetHashCode()
                         || unitB.GetHashCode() == g.world.playerUnit.GetHashCode())
                        {
                            // The message keeps the partner rather than the player: if the player
                            // is unitB, unitA is stored, otherwise unitB.
                            Global.PlayerMsgs.Add(new PlayerMsg(unitB.GetHashCode() == g.world.playerUnit.GetHashCode() ? unitA : unitB, PlayerMsgType.Pregnant, g.world.run.roundMonth));
                        }

                        // roundMonth counts from 0, so month 25 is logged as year 3, month 2
                        // (25/12+1 and 25%12+1).
                        MelonLoader.MelonLogger.Msg("已怀孕：{0}，父母：{1}，{2}，时间：{3}年{4}月",
                            childrenType.ToString(),
                            unitA.data.unitData.propertyData.GetName(),
                            unitB.data.unitData.propertyData.GetName(),
                            g.world.run.roundMonth/12+1,
                            g.world.run.roundMonth%12+1
                            );

                        
                    }
                    else
                    {
                        MelonLoader.MelonLogger.Msg("未怀孕");
                    }
                }
                else
                {
                    MelonLoader.MelonLogger.Msg("未怀孕");
                }


            }
            else
            {
               
                // Reaching this branch means CanConceive(propsData) returned false, which requires
                // a non-null propsData, so the name lookup has an item.
                MelonLoader.MelonLogger.Msg("已装备"+g.conf.localText.allText[propsData.propsItem.name].ch+"，未怀孕");
                
            }
        }

        /// <summary>
        /// 儿女出生逻辑
        /// </summary>
        internal static void BrithLogic()
        {
            // Run periodically, this walks every listed child and marks the due ones as born.
            if (Global.ChildrenDatas != null&&Global.ChildrenDatas.Count > 0)
            {
                Global.PlayerMsgs = Global.PlayerMsgs is null ? new List<PlayerMsg>() : Global.PlayerMsgs;
                for (int i = 0; i < Global.ChildrenDatas.Count; i++)
                {
                    // A child is born only when its due month has come and no birth month is set
                    // yet, so each child is born once.
                    if (IsBirth(Global.ChildrenDatas[i].PregnantMonth)
                     && Global.ChildrenDatas[i].BrithMonth<=0)
                    {
                        WorldUnitBase playerUnit = null;
                        WorldUnitBase noPlayerUnit = null;
                        var unitA = g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[0], true);
                        var unitB = g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[1], true);
                        // Whichever parent is the player becomes playerUnit; if neither is, both
                        // locals stay null and the NPC branch below runs.
                        if (unitA.GetHashCode() == g.world.playerUnit.GetHashCode())
                        {
                            playerUnit = unitA;
                            noPlayerUnit = unitB;
                        }
                        else if (unitB.GetHashCode() == g.world.playerUnit.GetHashCode())
                        {
                            playerUnit = unitB;
                            noPlayerUnit = unitA;
                        }

                        if (playerUnit is not null)
                        {
                            Global.PlayerMsgs = Global.PlayerMsgs is null ? new List<PlayerMsg>() : Global.PlayerMsgs;
                            // The child receives the first entry of the player's name array, and
                            // the queued birth message names the other parent.
                            Global.ChildrenDatas[i].ChildrenBrith(playerUnit.data.unitData.propertyData.name[0]);
                            Global.PlayerMsgs.Add(new PlayerMsg(noPlayerUnit, PlayerMsgType.Brith, g.world.run.roundMonth));
                        }
                        else
                        {
                            // For a couple without the player, unitA's name entry is used and no
                            // message is queued.
                            Global.ChildrenDatas[i].ChildrenBrith(unitA.data.unitData.propertyData.name[0]);
                        }
                        // Setting BrithMonth both marks the child as born and starts the countdown
                        // that CheckChildrenMature measures.
                        Global.ChildrenDatas[i].BrithMonth = g.world.run.roundMonth;

                    }
                }
            }
        }

        /// <summary>
        /// 检查儿女死亡逻辑
        /// </summary>
        internal static void CheckChildrenDie()
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 0)
            {
                //遍历儿女
                for (int i = 0; i < Global.ChildrenDatas.Count; i++)
                {

                    // targetUnit stays null when the player is not a parent, so those children can
                    // still be removed but never produce a month log.
                    WorldUnitBase targetUnit = null;

                    //当玩家是第一个父母时获取第二个父母
                    if(Global.ChildrenDatas[i].Parent[0] == g.world.playerUnit.data.unitData.unitID)
                    {
                        targetUnit = g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[1], true);
                    }
                    //当玩家是第二个父母时获取第一个父母
                    if (Global.ChildrenDatas[i].Parent[1] == g.world.playerUnit.data.unitData.unitID)
                    {
                        targetUnit = g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[0], true);
                    }

                    // The state comes from the parent who is not the player; for a child without a
                    // player parent, that is Parent[1].
                    UnitState unitState = GetUnitState(Global.ChildrenDatas[i], g.world.playerUnit.data.unitData.unitID);

                    //当父母死亡或灵魂化，删除这个孩子
                    if (unitState==UnitState.Die || unitState == UnitState.Soul)
                    {
                        // RemoveAt followed by i-- makes the next pass revisit index i, which now
                        // holds the element that shifted down.
                        Global.ChildrenDatas.RemoveAt(i);
                        i--;
                    }
                    //当孩子未出生父母重伤，删除这个孩子
                    if (unitState == UnitState.Injury && Global.ChildrenDatas[i].BrithMonth <= 0)
                    {
                        // Injury excludes Die and Soul, so this second removal never runs in the
                        // same pass as the first.
                        Global.ChildrenDatas.RemoveAt(i);
                        i--;
                    }

                    //当状态不是正常就生成月志
                    if (unitState != UnitState.Nomal && targetUnit is not null)
                    {
                        // Any non-normal state writes the month log, including Injury after a
                        // birth, where the child is kept.
                        HTMain.Msg("孩子父母状态：{0},{1}", targetUnit.data.unitData.propertyData.GetName(), unitState.ToString());
                        HTMain.AddMonthLog(Config.ChildrenDieMonthLogID, Config.ChildrenDieMonthLogSubID, targetUnit);

                    }

                }

            }
        }

        /// <summary>
        /// 检查儿女成年逻辑
        /// </summary>
        internal static void CheckChildrenMature()
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 0)
            {
                for (int i = 0; i < Global.ChildrenDatas.Count; i++)
                {
                    // A BrithMonth of 0 is treated as unborn and skipped; a child born in month 40
                    // with GrowUPMonth 200 matures at month 240.
                    if (g.world.run.roundMonth >= (Global.ChildrenDatas[i].BrithMonth + Config.GrowUPMonth) 
                        &&Global.ChildrenDatas[i].BrithMonth != 0)
                    {
                        // ChildrenMature runs before the entry leaves the list, so the die,
                        // abortion and conception checks stop seeing that child afterwards.
                        Global.ChildrenDatas[i].ChildrenMature();
                        Global.ChildrenDatas.RemoveAt(i);
                        i--;
                    }
                   
                }
            }
        }

        /// <summary>
        /// 打胎器具逻辑
        /// </summary>
        internal static void CheckProps()
        {
            if (Global.ChildrenDatas != null)
            {
                // AbortionUnits is cleared on every call, so it only holds the parent pairs
                // removed during this run.
                Global.AbortionUnits = Global.AbortionUnits == null ? new List<ParentData>() : Global.AbortionUnits;
                Global.AbortionUnits.Clear();
                foreach(var unit in g.world.unit.GetUnits(true))
                {
                    // The player is excluded; only NPCs use the item on their own.
                    if(unit.data.unitData.propData.GetPropsNum(Config.AbortionID)>0 
                        && unit.GetHashCode()!=g.world.playerUnit.GetHashCode())
                    {
                        // The item count is rechecked on every step, so an NPC holding one item
                        // ends at most one pregnancy per call.
                        for (int i = 0; i < Global.ChildrenDatas.Count && unit.data.unitData.propData.GetPropsNum(Config.AbortionID) > 0; i++)
                        {
                            // Only unborn children of this unit qualify; a child who is already
                            // born is never removed here.
                            if ((unit.data.unitData.unitID == Global.ChildrenDatas[i].Parent[0]
                             || unit.data.unitData.unitID == Global.ChildrenDatas[i].Parent[1])
                             && Global.ChildrenDatas[i].BrithMonth <= 0)
                            {
                                // Both parents are resolved before RemoveAt, because the entry is
                                // gone afterwards.
                                Global.AbortionUnits.Add(new ParentData(g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[0], true)
                                                                      , g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[1], true)));
                                Global.ChildrenDatas.RemoveAt(i);
                                i--;
                                // One item is consumed for each child removed.
                                unit.data.unitData.propData.DelProps(Config.AbortionID, 1);
                                MelonLoader.MelonLogger.Msg("成功打胎...{0}",unit.data.unitData.propertyData.GetName());
                               
                            }
                        }
                    }

                }


            }
        }

        /// <summary>
        /// 回合结束后玩家消息
        /// </summary>
        internal static void PlayerMsg()
        {
            if (Global.ChildrenDatas != null)
            {
                foreach(var children in Global.ChildrenDatas)
                {
                    // Every child's WorldRunEnd runs before any queued message is shown.
                    children.WorldRunEnd();
                }
            }
            if (Global.PlayerMsgs != null)
            {

                // One message can trigger one drama or one letter, chosen by its type.
                foreach (var msg in Global.PlayerMsgs)
                {
                    if (msg.MsgType == PlayerMsgType.Pregnant)
                    {
                        PregnantMsg(msg);
                    }
                    if (msg.MsgType == PlayerMsgType.Brith)
                    {
                        BrithMsg(msg);
                    }
                    if (msg.MsgType == PlayerMsgType.Mature)
                    {
                        MatureMsg(msg);
                    }
                }
                // Clearing after the loop means each queued message is shown exactly once.
                Global.PlayerMsgs.Clear();
            }
        }
        /// <summary>
        /// 检查单位体外防护
        /// </summary>
        /// <param name="unit">被检测单位</param>
        /// <returns></returns>
        private static DataProps.PropsData CheckEquipProps(WorldUnitBase unit)
        {
            // Only equipment slot 0 is checked; a null or empty id there counts as nothing
            // equipped.
            if (!string.IsNullOrEmpty(unit.data.unitData.equips[0]))
            {
                return unit.data.unitData.propData.GetProps(unit.data.unitData.equips[0]);
            }

            return null;
        }
        /// <summary>
        /// 成年提示
        /// </summary>
        /// <param name="msg"></param>
        private static void MatureMsg(PlayerMsg msg)
        {
        }
        /// <summary>
        /// 出生提示
        /// </summary>
        /// <param name="msg"></param>
        private static void BrithMsg(PlayerMsg msg)
        {
            // The player counts as married when the married id resolves to a unit; married and
            // unmarried players each have their own drama switch and id. With the switch off, both
            // cases fall back to the same BrithTipsID letter.
            if (g.world.unit.GetUnit(g.world.playerUnit.data.unitData.relationData.married, true) is not null)
            {
                if (Config.IsShowMarriedBrithTips)
                {
                    HTMain.OpenDrama(msg.UnitB, Config.MarriedBrithTipsID);
                }
                else
                {
                   HTMain.AddLetter(msg.UnitB, Config.BrithTipsID);
                }
            }
            else
            {
                if (Config.IsShowLoverBrithTips)
                {
                    HTMain.OpenDrama(msg.UnitB, Config.LoverBrithTipsID);
                }
                else
                {
                    HTMain.AddLetter(msg.UnitB, Config.BrithTipsID);
                }
            }


        }

        /// <summary>
        /// 怀孕提示
        /// </summary>
        /// <param name="msg"></param>
        private static void PregnantMsg(PlayerMsg msg)
        {
            // Same married/unmarried split as BrithMsg, using the pregnancy tip ids; the
            // PregnantTipsID letter is the fallback in both cases.
            if (g.world.unit.GetUnit(g.world.playerUnit.data.unitData.relationData.married, true) is not null)
            {
                if (Config.IsShowMarriedPregnantTips)
                {
                    HTMain.OpenDrama(msg.UnitB, Config.MarriedPregnantTipsID);
                }
                else
                {
                    HTMain.AddLetter(msg.UnitB, Config.PregnantTipsID);
                }
            }
            else
            {
                if (Config.IsShowLoverPregnantTips)
                {
                    HTMain.OpenDrama(msg.UnitB, Config.LoverPregnantTipsID);
                }
                else
                {
                    HTMain.AddLetter(msg.UnitB, Config.PregnantTipsID);
                }
            }



        }

        /// <summary>
        /// 获取儿女父母的状态
        /// </summary>
        /// <param name="children">玩家儿女数据</param>
        /// <param name="playerID">玩家ID</param>
        /// <returns></returns>
        private static UnitState GetUnitState(ChildrenData children, string playerID)
        {
           
            // Parent[0] is checked only when the player is Parent[1]; in every other case
            // Parent[1] is checked.
            if (children.Parent[1] != playerID)
            {
                return GetUnitState(g.world.unit.GetUnit(children.Parent[1], true));
            }

            return GetUnitState(g.world.unit.GetUnit(children.Parent[0], true));
        }
        /// <summary>
        /// 获取对应单位状态
        /// </summary>
        /// <param name="unit">需要获取的单位</param>
        /// <returns></returns>
        private static UnitState GetUnitState(WorldUnitBase unit)
        {
            // A unit that cannot be resolved falls through to the final return and counts as Die.
            if (unit is not null)
            {
                if (unit.isDie)
                {
                    return UnitState.Die;
                }
                // Lucks are checked in list order, and the first matching one decides: ids 101 and
                // 1011 to 1013 give Soul, 5011 gives Injury.
                foreach (var luck in unit.allLuck)
                {
                    if (luck.luckData.id == 101
                        || luck.luckData.id == 1011
                        || luck.luckData.id == 1012
                        || luck.luckData.id == 1013)
                    {
                        return UnitState.Soul;
                    }

                    if (luck.luckData.id == 5011)
                    {
                        return UnitState.Injury;
                    }
                }
                return UnitState.Nomal;
            }
     
            return UnitState.Die;
            
        }

        /// <summary>
        /// 是否可以出生
        /// </summary>
        /// <param name="pregnantMonth">怀孕月份</param>
        /// <returns></returns>
        private static bool IsBirth(int pregnantMonth)
        {
     
            // Example: pregnant at month 30 with Config.BrithMonth 10, birth is allowed from month
            // 40 onward.
            return g.world.run.roundMonth>= (pregnantMonth+Config.BrithMonth);
        }

        /// <summary>
        /// 获取儿女类型
        /// </summary>
        /// <param name="isPregnant">是否一定怀孕</param>
        /// <returns></returns>
        private static ChildrenType GetChildrenType(bool isPregnant)
        {
            ChildrenType childrenType = GetChildrenType();
            while (isPregnant && childrenType == ChildrenType.没有怀孕)
            {
                // When PR is 0 a roll can never succeed, so 一胎 is set directly and the loop ends
                // instead of spinning.
                childrenType = Config.PR != 0 ? GetChildrenType() : ChildrenType.一胎;
            }
            return childrenType;
        }

        /// <summary>
        /// 获取儿女类型
        /// </summary>
        /// <returns></returns>
        private static ChildrenType GetChildrenType()
        {
            // Three nested percentage rolls, each from 1 to 100 inclusive. With PR 30, TwinsPR 10
            // and BGTwinsPR 50, the odds are 一胎 27%, 双胞胎 1.5% and 龙凤胎 1.5%.
            if (Global.GetRandom().Next(1, 101) <= Config.PR
                && Config.PR !=0 )
            {
                if (Global.GetRandom().Next(1, 101) <= Config.TwinsPR
                    && Config.TwinsPR != 0)
                {
                    if (Global.GetRandom().Next(1, 101) <= Config.BGTwinsPR
                        && Config.TwinsPR != 0)
                    {
                        return ChildrenType.龙凤胎;
                    }
                    return ChildrenType.双胞胎;
                }
                return ChildrenType.一胎;
            }

            return ChildrenType.没有怀孕;

        }

        /// <summary>
        /// Any listed entry naming this unit as a parent blocks it, born or not, until that child
        /// matures or is removed.
        /// </summary>
        private static bool CanConceive(WorldUnitBase unitB)
        {
            if(Global.ChildrenDatas!=null && Global.ChildrenDatas.Count > 0)
            {
                foreach(var children in Global.ChildrenDatas)
                {
                    if(children.Parent[0] == unitB.data.unitData.unitID
                      || children.Parent[1]==unitB.data.unitData.unitID)
                    {
                       return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// A null prop means nothing is equipped, so conception is allowed. Matching any id in the
        /// comma list blocks conception, and a non-numeric entry makes int.Parse throw.
        /// </summary>
        private static bool CanConceive(DataProps.PropsData prop)
        {
            if (prop is not null)
            {
                foreach (var contraceptiveID in Config.ContraceptiveID.Split(','))
                {
                    if(int.Parse(contraceptiveID) == prop.propsID)
                    {
                        HTMain.Msg(contraceptiveID);
                        return false;
                    }
                }
            }
            return true;
        }

    }
}
