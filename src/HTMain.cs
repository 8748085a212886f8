/*
 * MelonLoader entry point for the children feature. Settings load once at application start. On
 * scene loads, InitChildrenData registers three game event handlers. They read the children data
 * from the save when the map UI opens, write it back when the game saves, and run the HTLogic
 * monthly checks when each world month ends. The static helpers send letters, add month log
 * entries and open drama dialogues on the game's own data, and Msg prints only in debug mode.
 */
using MelonLoader;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProjectActor;
using MIROVIA.Logic;
using MIROVIA.Model;
using Newtonsoft.Json;

namespace MIROVIA
{
    public class HTMain : MelonMod
    {
        /// <summary>
        /// Flips on every scene load in the finally block of InitChildrenData. Trace: load 1 sees
        /// false and flips to true; load 2 sees true, registers and flips to false; later loads
        /// skip because _isRegistered is already true.
        /// </summary>
        private bool _isInitChildrenData = false;
        private bool _isRegistered = false;

        public override void OnApplicationStart()
        {
            base.OnApplicationStart();
            Config.InitConfig();
        }

        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            base.OnSceneWasLoaded(buildIndex, sceneName);
            InitChildrenData();
        }

        /// <summary>
        /// 读写数据Mod
        /// </summary>
        private void InitChildrenData()
        {
            try
            {
                // Registration happens once, so no handler is added to the same event twice.
                if (_isInitChildrenData && !_isRegistered)
                {
                    _isRegistered = true;
                    Action readAction = this.ReadData;
                    Action saveAction = this.SaveData;
                    Action worldRunEnd = this.WorldRunEnd;

                    g.events.On(EGameType.OneOpenUIEnd(UIType.MapMain), readAction, -1, false); //进游戏后读
                    g.events.On(EGameType.SaveData, saveAction, 0, false); //存档后存
                    g.events.On(EGameType.WorldRunEnd, worldRunEnd, 0, false); //月结束该执行的逻辑
                }
            }
            catch(Exception e)
            {
                // The error text appears only when IsDebug is on, and the flag in finally still
                // flips.
                Msg(e.Message);

            }
            finally
            {
                _isInitChildrenData = !_isInitChildrenData;
            }

        }

        private void ReadData()
        {
            // Reads only while the map main UI exists; the save holds the list as JSON under the
            // key ChildrenData in the PELVAVEL group.
            if (g.ui.GetUI<UIMapMain>(UIType.MapMain) != null)
            {
                if (g.data.obj.ContainsKey("PELVAVEL", "ChildrenData"))
                {
                    //读数据
                    Global.ChildrenDatas = JsonConvert.DeserializeObject<List<ChildrenData>>(g.data.obj.GetString("PELVAVEL", "ChildrenData"));

                    if (Global.ChildrenDatas != null)
                    {
                        //更新子女数据属性
                        foreach (var childrenData in Global.ChildrenDatas)
                        {
                            if (childrenData.Property != null)
                            {
                                foreach (var property in childrenData.Property)
                                {
                                    // Each deserialized property is reapplied through SetProperty
                                    // after loading.
                                    property.SetProperty(); //基本属性
                                }
                            }
                        }
                    }
                    MelonLogger.Msg("已读取到子女数据...{0}", Global.ChildrenDatas.Count);
                }
                else
                    MelonLogger.Msg("未读取到子女数据");
            }
        }

        /// <summary>
        /// 保存游戏时保存
        /// </summary>
        private void SaveData()
        {
            // Nothing is written while ChildrenDatas is null.
            if (Global.ChildrenDatas != null)
            {
                g.data.obj.SetString("PELVAVEL", "ChildrenData", JsonConvert.SerializeObject(Global.ChildrenDatas));

                MelonLogger.Msg("已保存子女数据");
            }
        }

        /// <summary>
        /// 月结束
        /// </summary>
        private void WorldRunEnd()
        {
            // Runs each month end in this order: item checks, child deaths, births, maturity, then
            // player messages.
            HTLogic.CheckProps();
            HTLogic.CheckChildrenDie();
            HTLogic.BrithLogic();
            HTLogic.CheckChildrenMature();
            HTLogic.PlayerMsg();
        }

        /// <summary>
        /// 主角送信
        /// </summary>
        public static void AddLetter(WorldUnitBase unit, int id)
        {
            bool hasTip = false;
            string uuid = Global.GetUUID();

            // New-tip groups are keyed by name; the uuid is added to the existing Email group, or
            // a new group holding only this uuid is created below.
            foreach (var item in g.data.dataWorld.data.newTip.allNewTip)
            {
                if(item.Key == "Email")
                {
                    hasTip = true;
                    g.data.dataWorld.data.newTip.allNewTip["Email"].openNewTip.Add(uuid);
                    break;
                }
            }

            if (hasTip == false)
            {
                DataWorld.World.NewTipData.GroupData groupData = new DataWorld.World.NewTipData.GroupData();
                groupData.openNewTip = new Il2CppSystem.Collections.Generic.List<string>();
                groupData.openNewTip.Add(uuid);
                g.data.dataWorld.data.newTip.allNewTip.Add("Email", groupData);
            }

            var letter = new DataWorld.World.LetterData();
            letter.soleID = uuid;
            letter.sendUnitName = unit.data.unitData.propertyData.GetName();
            letter.sendUnitID = unit.data.unitData.unitID;
            // The letter is stamped with the current world month and carries no text values.
            letter.month = g.world.run.roundMonth;
            letter.state = 1;
            letter.values = new UnhollowerBaseLib.Il2CppStringArray(0);
            letter.letterID = id;
            g.data.dataWorld.data.allLetter.Add(letter);
        }

        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="mainID"></param>
        /// <param name="subID"></param>
        public static void AddMonthLog(int mainID,int subID, WorldUnitBase npcUnit)
        {
            // The player's name and the NPC's name (null when npcUnit is null) fill the sub
            // entry's values; the main entry gets none.
            string[] values = { g.world.playerUnit.data.unitData.propertyData.GetName(), npcUnit?.data.unitData.propertyData.GetName() };

            DataUnitLog.LogData.LogItemData log = new DataUnitLog.LogData.LogItemData();
            log.month = g.world.run.roundMonth;
            log.AddLogMain(mainID, null, null);
            log.AddLogSub(subID, values, null);
            g.data.dataWorld.data.monthLog.Add(log);

        }

        /// <summary>
        /// 打开Drama对话
        /// </summary>
        /// <param name="right"></param>
        /// <param name="dramaID"></param>
        public static void OpenDrama(WorldUnitBase right, int dramaID)
        {
            // The player goes on the left and right on the right; nothing opens when right is
            // null.
            UICustomDramaDyn drama = new UICustomDramaDyn(dramaID);

            if (drama != null && right != null)
            {
                drama.dramaData.unitLeft = g.world.playerUnit;
                drama.dramaData.unitRight = right;
                drama.OpenUI();
            }
        }

        /// <summary>
        /// 改变bubble文本，5.4新加入
        /// </summary>
        /// <param name="left"></param>
        /// <param name="dramaID"></param>
        public static void OpenDrama(WorldUnitBase left, int dramaID, string name, string value)
        {
            UICustomDramaDyn drama = new UICustomDramaDyn(dramaID);

            if (drama != null && left != null)
            {
                drama.dramaData.unitLeft = left;
                drama.dramaData.unitRightName = name;
                // The right side shows only the given name, and the dialogue text for dramaID is
                // replaced with value before opening.
                drama.dramaData.dialogueText[dramaID] = value;
                drama.OpenUI();
            }
        }

        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="values"></param>
        public static new void Msg(string values)
        {
            // Output goes to the MelonLoader log only when IsDebug is true.
            if(Config.IsDebug)
                MelonLogger.Msg(values);
        }

        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="values"></param>
        public static new void Msg(string values, params object[] args)
        {
            if (Config.IsDebug)
                MelonLogger.Msg(values, args);
        }
    }
}
