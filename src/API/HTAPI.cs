/*
 * Static helpers that drama and event hooks call to act on game units: they kill units, add or
 * remove relationship entries and intimacy, rename units, change outfits, grant luck features,
 * play a video inside a drama background and pick NPCs for dramas. The pickers share state through
 * Global: RandomNPC, AbRelation, RandomMother and RandomParent write Global.UnitA and
 * Global.UnitB, and ShowUnit and RandomChildren read those fields to fill a drama's left and right
 * portraits, so a picker has to run before the display call. Pregnancy records live in
 * Global.ChildrenDatas, which Abortion trims and the pickers sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnhollowerBaseLib;
using MIROVIA.Model;
using MIROVIA.Logic;

namespace MIROVIA.API
{
    /// <summary>
    /// Selects which parent of a pregnancy record Global.RandomNPC and Global.GetParents look at.
    /// </summary>
    public enum ParentType
    {
        None,
        Father,
        Mother
    };
    /// <summary>
    /// Filter on a pregnancy record's stage. In Abortion, Pregnant matches records whose BrithMonth
    /// is zero or less, and Brith matches records whose BrithMonth is above zero.
    /// </summary>
    public enum UnitType { None, Pregnant, Brith }
    class HTAPI
    {
        /// <summary>
        /// Only stores the flag in Global; the code that reads Global.IsOffTrains decides what it
        /// changes.
        /// </summary>
        internal static void IsOffTrains(bool state)
        {
            Global.IsOffTrains = state;
        }

        /// <summary>
        /// Collects every partner the player shares an abortion record with and puts one of them,
        /// chosen at random, into the drama's left slot when LR is "left", and into the right slot
        /// for any other LR value. If no record involves the player, or __instance is not a
        /// DramaFunction, the drama is left as it was.
        /// </summary>
        internal static void SetAbortionUnitToDrama(object __instance, string LR)
        {
            if (Global.AbortionUnits != null && Global.AbortionUnits.Count > 0)
            {
                HTMain.Msg("打胎的人数量...{0}", Global.AbortionUnits.Count);
                List<WorldUnitBase> units = new List<WorldUnitBase>();
                foreach (ParentData parentData in Global.AbortionUnits)
                {
                    // Units are matched by GetHashCode against the player. The partner is
                    // whichever side is not the player. A record with the player on both sides
                    // adds the player twice.
                    if (parentData.UnitA.GetHashCode() == g.world.playerUnit.GetHashCode())
                    {
                        units.Add(parentData.UnitB);
                    }
                    if (parentData.UnitB.GetHashCode() == g.world.playerUnit.GetHashCode())
                    {
                        units.Add(parentData.UnitA);
                    }
                }
                if (units.Count > 0)
                {
                    DramaFunction drama = __instance as DramaFunction;
                    if (drama != null)
                    {
                        if (LR == "left")
                        {
                            // Random.Next(0, Count) excludes the upper bound, so the index stays
                            // within 0..Count-1.
                            drama.data.dramaData.unitLeft = units[Global.GetRandom().Next(0, units.Count)];
                        }
                        else
                        {
                            drama.data.dramaData.unitRight = units[Global.GetRandom().Next(0, units.Count)];
                        }
                    }
                }
            }
            else
            {
                HTMain.Msg("该月没有打胎的人。");
            }
        }

        /// <summary>
        /// Sets both portrait flags to the same value. When enabling, every unit whose body ID is
        /// above the cap for its sex gets new random outfits until the body ID is at or below the
        /// cap. For example, with boyMaxID 20, a man wearing body 35 keeps getting outfits until
        /// one with body 20 or lower comes up.
        /// </summary>
        internal static void DynPortraitEnabled(bool isEnable, int boyMaxID, int girlMaxID)
        {
            g.data.globle.gameSetting.dynPortraitEnabled = isEnable;
            g.data.globle.gameSetting.dynPortraitPlayAnimEnabled = isEnable;
            if (isEnable)
            {
                foreach (WorldUnitBase unit in g.world.unit.GetUnits(true))
                {
                    if (unit.data.unitData.propertyData.sex == UnitSexType.Man)
                    {
                        while (unit.data.unitData.propertyData.modelData.body > boyMaxID)
                        {
                            ChangeDress(unit);
                        }
                    }
                    else
                    {
                        while (unit.data.unitData.propertyData.modelData.body > girlMaxID)
                        {
                            ChangeDress(unit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only unitB is affected; it is handed to KillUnit.
        /// </summary>
        internal static void SeizeUnit(WorldUnitBase unitA, WorldUnitBase unitB)
        {
            KillUnit(unitB);
        }

        /// <summary>
        /// Runs the unit's own death first and records it in the game's death lists while the unit
        /// data is still complete. Only then does it drop the unitID key from both the saved data
        /// table and the live world table, so the unit no longer appears in either lookup.
        /// </summary>
        internal static void KillUnit(WorldUnitBase unit)
        {
            unit.Die();
            g.data.unitDie.AddUnitDie(unit);
            g.data.unitDie.AddUnitDieInfoData(unit);
            g.data.unit.allUnit.Remove(unit.data.unitData.unitID);
            g.world.unit.allUnit.Remove(unit.data.unitData.unitID);
        }

        /// <summary>
        /// In two-way mode the game's WorldInitNPCTool.SetRelationUnit sets up the relation, with
        /// intim truncated to an int (for example 12.7 becomes 12). In one-way mode only unitA's
        /// lists gain unitB's ID. Intimacy is then added on unitA's side only, unless type is All.
        /// </summary>
        internal static void AddRelation(WorldUnitBase unitA, WorldUnitBase unitB, UnitRelationType type, float intim, int index, bool isTwoWay = true)
        {
            HTMain.Msg("给{0}添加{1}关系，关系对象:{2},是否双向{3}", unitA.data.unitData.propertyData.GetName(), type.ToString(), unitB.data.unitData.propertyData.GetName(), isTwoWay.ToString());
            if (isTwoWay)
            {
                WorldInitNPCTool.SetRelationUnit(unitA, unitB, type, (int)intim);
            }
            else
            {
                switch (type)
                {
                    case UnitRelationType.Parent:
                        // Parent is a fixed set of slots, so index picks which slot to overwrite
                        // instead of appending. No other relation type reads index.
                        unitA.data.unitData.relationData.parent[index] = unitB.data.unitData.unitID;
                        break;
                    case UnitRelationType.Children:
                        unitA.data.unitData.relationData.children.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.ChildrenPrivate:
                        unitA.data.unitData.relationData.childrenPrivate.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.Married:
                        // Married holds one ID, so this replaces any earlier spouse rather than
                        // adding another.
                        unitA.data.unitData.relationData.married = unitB.data.unitData.unitID;
                        break;
                    case UnitRelationType.Brother:
                        unitA.data.unitData.relationData.brother.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.ParentBack:
                        unitA.data.unitData.relationData.parentBack.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.ChildrenBack:
                        unitA.data.unitData.relationData.childrenBack.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.BrotherBack:
                        unitA.data.unitData.relationData.brotherBack.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.Lover:
                        unitA.data.unitData.relationData.lover.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.Master:
                        unitA.data.unitData.relationData.master.Add(unitB.data.unitData.unitID);
                        break;
                    case UnitRelationType.Student:
                        unitA.data.unitData.relationData.student.Add(unitB.data.unitData.unitID);
                        break;
                }
                if (type != UnitRelationType.All)
                {
                    unitA.data.unitData.relationData.AddIntim(unitB.data.unitData.unitID, intim, 0, "", true);
                    HTMain.Msg("添加好感度...{0}", unitA.data.unitData.relationData.GetIntim(unitB.data.unitData.unitID));
                }
            }
            HTMain.Msg("添加关系结束");
        }

        /// <summary>
        /// Removes the chosen relation, or every relation when type is All. Intimacy is then
        /// cleared in both directions even when isTwoWay is false.
        /// </summary>
        internal static void ClearRelation(WorldUnitBase unitA, WorldUnitBase unitB, UnitRelationType type, bool isTwoWay = true)
        {
            HTMain.Msg("解除{0}与{1}的{2}关系，是否双向:{3}", unitA.data.unitData.propertyData.GetName(), unitB.data.unitData.propertyData.GetName(), type.ToString(), isTwoWay.ToString());
            switch (type)
            {
                // All runs each specific clear helper in turn, so the pair ends with none of the
                // listed relations toward each other.
                case UnitRelationType.All:
                    ClearParent(unitA, unitB, isTwoWay);
                    ClearChildren(unitA, unitB, isTwoWay);
                    ClearChildrenPrivate(unitA, unitB, isTwoWay);
                    ClearBrother(unitA, unitB, isTwoWay);
                    ClearParentBack(unitA, unitB, isTwoWay);
                    ClearChildrenBack(unitA, unitB, isTwoWay);
                    ClearBrotherBack(unitA, unitB, isTwoWay);
                    ClearMarried(unitA, unitB, isTwoWay);
                    ClearLover(unitA, unitB, isTwoWay);
                    ClearMaster(unitA, unitB, isTwoWay);
                    ClearStudent(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Parent:
                    ClearParent(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Children:
                    ClearChildren(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.ChildrenPrivate:
                    ClearChildrenPrivate(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Brother:
                    ClearBrother(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.ParentBack:
                    ClearParentBack(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.ChildrenBack:
                    ClearChildrenBack(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.BrotherBack:
                    ClearBrotherBack(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Married:
                    ClearMarried(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Lover:
                    ClearLover(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Master:
                    ClearMaster(unitA, unitB, isTwoWay);
                    break;
                case UnitRelationType.Student:
                    ClearStudent(unitA, unitB, isTwoWay);
                    break;
            }
            unitA.data.unitData.relationData.ClearIntim(unitB.data.unitData.unitID);
            unitB.data.unitData.relationData.ClearIntim(unitA.data.unitData.unitID);
            HTMain.Msg("好感度清0...{0}", unitA.data.unitData.relationData.GetIntim(unitB.data.unitData.unitID));
            HTMain.Msg("解除关系结束");
        }

        /// <summary>
        /// Grants the luck feature with the given id by building a UnitActionLuckAdd and running it
        /// through the unit's own action queue. The action needs a BattleSkillValueData built from
        /// the same unit before CreateAction is called. A null unit is only logged.
        /// </summary>
        internal static void AddUnitFeature(WorldUnitBase unit, int id)
        {
            if (unit != null)
            {
                HTMain.Msg("给{0}增加气运：{1}", unit.data.unitData.propertyData.GetName(), id);
                UnitActionLuckAdd action = new UnitActionLuckAdd(id);
                action.skillValueData = new BattleSkillValueData(unit);
                unit.CreateAction(action, false);
            }
            else
            {
                HTMain.Msg("指定角色为空。");
            }
        }

        /// <summary>
        /// Plays &lt;name&gt;.mp4 from the mod's Video folder under the game directory, sized x by
        /// y. For example, name "intro" resolves to ...\Video\intro.mp4.
        /// </summary>
        internal static void PlayVideo(UIDramaBigTexture __instance, string name, float x, float y, bool isLooping)
        {
            var path = Il2CppSystem.IO.Path.Combine(MelonLoader.MelonUtils.GameDirectory, "Mods\\醉仙楼\\Video\\") + name + ".mp4";
            HTMain.Msg("开始播放视频：{0}", path);
            // The static background image is hidden and the video is attached as its child, so the
            // video takes the background's place and position in the drama UI.
            __instance.imgBG1.enabled = false;
            GameObject goVideoCanvas = new GameObject("HTVideo");
            goVideoCanvas.transform.SetParent(__instance.imgBG1.gameObject.transform, false);

            RectTransform rectTransform = goVideoCanvas.AddComponent<RectTransform>();
            // The pivot is centred and the local position is zero, so the x-by-y rectangle sits in
            // the middle of the hidden background.
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.localPosition = new Vector3(0f, 0f);
            rectTransform.sizeDelta = new Vector2(x, y);
            RawImage img1 = goVideoCanvas.AddComponent<RawImage>();
            var video = goVideoCanvas.AddComponent<VideoPlayer>();
            var goAudioSource = goVideoCanvas.AddComponent<AudioSource>();
            video.isLooping = isLooping;
            video.url = path;
            video.renderMode = VideoRenderMode.RenderTexture;
            // The render texture is sized by converting x and y to int with rounding to the
            // nearest whole number, so a RawImage of the same size shows the frames at 1:1.
            video.targetTexture = new RenderTexture(Il2CppSystem.Convert.ToInt32(x), Il2CppSystem.Convert.ToInt32(y), 0);
            img1.texture = video.targetTexture;

            // Audio goes through an AudioSource on track 0 rather than straight to the device, so
            // it can follow the game's volume. Both the source and the direct track volume are set
            // from Global.GameVolume.
            video.audioOutputMode = VideoAudioOutputMode.AudioSource;
            video.SetTargetAudioSource(0, goAudioSource);

            goAudioSource.volume = Global.GameVolume;
            video.SetDirectAudioVolume(0, Global.GameVolume);

            video.Play();
        }

        /// <summary>
        /// The name is stored as a two-part string array (name1, name2). The log shows the two
        /// parts joined, for example "Li" + "Hua" prints "LiHua".
        /// </summary>
        internal static void ChangeName(WorldUnitBase unit, string name1, string name2)
        {
            if (unit != null)
            {
                HTMain.Msg("开始修改{0}的名字为{1}", unit.data.unitData.propertyData.GetName(), name1 + name2);
                unit.data.unitData.propertyData.name = new Il2CppStringArray(new string[] { name1, name2 });
            }
            else
            {
                HTMain.Msg("指定角色为空。");
            }
        }

        /// <summary>
        /// Rolls a random outfit from the dress config that fits the unit's sex and grade. Both
        /// world and battle models get the new body, and beauty is recomputed from the new model
        /// before SetModelData applies it. DynPortraitEnabled calls this in a loop until the body
        /// ID is under its cap.
        /// </summary>
        internal static void ChangeDress(WorldUnitBase unit)
        {
            if (unit != null)
            {
                HTMain.Msg("开始给{0}换随机一套衣服。", unit.data.unitData.propertyData.GetName());
                var propertyData = unit.data.unitData.propertyData;
                // The dress config takes sex as 1 for men and 2 for everything else.
                int sex = propertyData.sex == UnitSexType.Man ? 1 : 2;
                int grade = propertyData.gradeID;
                ConfRoleDress.DressData data = g.conf.roleDress.RandomDress(sex, false, grade, true);
                propertyData.modelData.body = data.modelData.body;
                propertyData.battleModelData.body = data.battleModelData.body;
                propertyData.beauty = g.conf.roleDress.GetBeautyValue(data.modelData);
                unit.data.SetModelData(data.modelData, data.battleModelData);
                HTMain.Msg("换衣服结束。");
            }
            else
            {
                HTMain.Msg("指定的角色为空。");
            }
        }

        /// <summary>
        /// Writes the given body id straight into both the world and battle models, with no check
        /// against the dress config. Beauty is then recomputed from the updated model.
        /// </summary>
        internal static void ChangeDress(WorldUnitBase unit, int id)
        {
            if (unit != null)
            {
                HTMain.Msg("开始给{0}换{1}衣服。", unit.data.unitData.propertyData.GetName(), id);
                var propertyData = unit.data.unitData.propertyData;
                propertyData.modelData.body = id;
                propertyData.battleModelData.body = id;
                propertyData.beauty = g.conf.roleDress.GetBeautyValue(unit.data.unitData.propertyData.modelData);
                unit.data.SetModelData(propertyData.modelData, propertyData.battleModelData);
                HTMain.Msg("换衣服结束。");
            }
            else
            {
                HTMain.Msg("指定的角色为空。");
            }
        }

        /// <summary>
        /// Picks a random NPC near the player's grade into Global.UnitA and a female relative of it
        /// into Global.UnitB.
        /// </summary>
        internal static void RandomNPC(int upGrade, UnitSexType sexType = UnitSexType.None)
        {
            // Random.Next excludes its upper bound. With player grade 10 and upGrade 3, Next(7,
            // 13) gives 7..12. With upGrade 0, Next(10, 10) returns 10.
            var grade = Global.GetRandom().Next(g.world.playerUnit.data.unitData.propertyData.gradeID - upGrade, g.world.playerUnit.data.unitData.propertyData.gradeID + upGrade);
            // The result is clamped to 1..44, so a player at grade 2 with upGrade 5 draws from
            // -3..6, and any result below 1 becomes 1.
            if (grade > 44)
            {
                grade = 44;
            }
            if (grade < 1)
            {
                grade = 1;
            }
            HTMain.Msg("开始随机NPC...");
            Global.UnitA = Global.GetRandomUnit(grade, sexType);
            if (Global.UnitA != null)
            {
                HTMain.Msg("已随机到NPC...{0}", Global.UnitA.data.unitData.propertyData.GetName());
            }
            else
            {
                HTMain.Msg("未随机到NPC...");
                // On failure Global.UnitB is not touched and keeps whatever an earlier picker
                // stored.
                return;
            }
            // This can be null when the NPC has no female relative found; UnitA stays set either
            // way.
            Global.UnitB = RandomWomanNPC(Global.UnitA);
        }

        /// <summary>
        /// Looks for a unit through Global.GetPlayerRelation first and, if none, through
        /// Global.GetUnitToPlayerRelation. The match goes into Global.UnitA and a female relative
        /// of it into Global.UnitB.
        /// </summary>
        internal static void AbRelation(int isPlayer, UnitRelationType relationType, UnitSexType sexType = UnitSexType.None)
        {
            Global.UnitA = Global.GetPlayerRelation(relationType, sexType);
            if (Global.UnitA != null)
            {
                HTMain.Msg("已随机到与玩家关系是{0}的NPC...{1}", relationType.ToString(), Global.UnitA.data.unitData.propertyData.GetName());
            }
            else
            {
                Global.UnitA = Global.GetUnitToPlayerRelation(relationType);
                if (Global.UnitA != null)
                {
                    HTMain.Msg("已随机到对玩家关系是{0}的NPC...{1}", relationType.ToString(), Global.UnitA.data.unitData.propertyData.GetName());
                }
                else
                {
                    HTMain.Msg("未随机到NPC...");
                    return;
                }
            }
            Global.UnitB = RandomWomanNPC(Global.UnitA);
        }

        /// <summary>
        /// Needs at least two pregnancy records. It draws two mothers and, when more than one
        /// mother candidate exists, redraws both until they differ by hash code. Both results go
        /// into Global.UnitA and Global.UnitB, even if null. With one record or none, the globals
        /// are left unchanged.
        /// </summary>
        internal static void RandomMother()
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 1)
            {
                WorldUnitBase unitA = Global.RandomNPC(ParentType.Mother);
                WorldUnitBase unitB = Global.RandomNPC(ParentType.Mother);
                if (unitA != null && unitB != null)
                {
                    if (Global.ChildrenDatas != null && Global.GetParents(ParentType.Mother, UnitType.None).Count > 1)
                    {
                        while (unitA.GetHashCode() == unitB.GetHashCode())
                        {
                            unitA = Global.RandomNPC(ParentType.Mother);
                            unitB = Global.RandomNPC(ParentType.Mother);
                        }
                    }
                }
                Global.UnitA = unitA;
                Global.UnitB = unitB;
            }
        }

        /// <summary>
        /// Same as the overload above, but both the draws and the candidate count are filtered by
        /// the pregnancy stage type.
        /// </summary>
        internal static void RandomMother(UnitType type)
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 1)
            {
                WorldUnitBase unitA = Global.RandomNPC(ParentType.Mother, type);
                WorldUnitBase unitB = Global.RandomNPC(ParentType.Mother, type);
                if (unitA != null && unitB != null && Global.GetParents(ParentType.Mother, type).Count > 1)
                {
                    while (unitA.GetHashCode() == unitB.GetHashCode())
                    {
                        unitA = Global.RandomNPC(ParentType.Mother, type);
                        unitB = Global.RandomNPC(ParentType.Mother, type);
                    }
                }
                Global.UnitA = unitA;
                Global.UnitB = unitB;
            }
        }

        /// <summary>
        /// Draws one parent of the given type into Global.UnitB. With hasPlayer false, a draw that
        /// lands on the player is repeated while more than one candidate exists; with only one
        /// candidate, UnitB becomes null instead.
        /// </summary>
        internal static void RandomParent(bool hasPlayer, ParentType type)
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 0)
            {
                WorldUnitBase unit = Global.RandomNPC(type);
                if (!hasPlayer)
                {
                    if (unit != null && unit.GetHashCode() == g.world.playerUnit.GetHashCode())
                    {
                        while (unit != null && unit.GetHashCode() == g.world.playerUnit.GetHashCode())
                        {
                            unit = Global.GetParents(type, UnitType.None).Count > 1 ? Global.RandomNPC(type) : null;
                        }
                    }
                }
                Global.UnitB = unit;
            }
        }

        /// <summary>
        /// Uses the first pregnancy record that has Global.UnitB as either parent and non-null
        /// child data. It opens a new drama dramaID with one of that record's children, chosen at
        /// random, named on the left side when left is 0 and on the right otherwise, then stops.
        /// Nothing opens if UnitB is null or no record matches.
        /// </summary>
        internal static void RandomChildren(int left, int dramaID)
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 0 && Global.UnitB != null)
            {
                foreach (ChildrenData childData in Global.ChildrenDatas)
                {
                    if ((childData.Parent[0] == Global.UnitB.data.unitData.unitID || childData.Parent[1] == Global.UnitB.data.unitData.unitID) && childData.Property != null)
                    {
                        UICustomDramaDyn drama = new UICustomDramaDyn(dramaID);
                        if (drama != null)
                        {
                            if (left == 0)
                            {
                                drama.dramaData.unitLeftName = childData.Property[Global.GetRandom().Next(0, childData.Property.Count)].GetName();
                            }
                            else
                            {
                                drama.dramaData.unitRightName = childData.Property[Global.GetRandom().Next(0, childData.Property.Count)].GetName();
                            }
                            drama.OpenUI();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the pair to HTLogic.PregnantLogic, always with true as the third argument.
        /// </summary>
        internal static void Pregnant(WorldUnitBase unitA, WorldUnitBase unitB)
        {
            HTLogic.PregnantLogic(unitA, unitB, true);
        }

        /// <summary>
        /// Removes the unit's pregnancy records at the given stage: Pregnant removes those with
        /// BrithMonth at or below zero, Brith removes those above zero, and None removes nothing.
        /// </summary>
        internal static void Abortion(WorldUnitBase unit, UnitType unitType)
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 0)
            {
                for (int i = 0; i < Global.ChildrenDatas.Count; i++)
                {
                    // Each record stores parent IDs, so the units are looked up in the world and
                    // compared to the given unit by hash code.
                    if (g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[0], true).GetHashCode() == unit.GetHashCode() || g.world.unit.GetUnit(Global.ChildrenDatas[i].Parent[1], true).GetHashCode() == unit.GetHashCode())
                    {
                        if (unitType == UnitType.Pregnant && Global.ChildrenDatas[i].BrithMonth <= 0)
                        {
                            Global.ChildrenDatas.RemoveAt(i);
                            // Stepping i back after RemoveAt makes the loop check the record that
                            // shifted into slot i. For example, with records [X, Y], removing X at
                            // i 0 sets i to -1, and the loop's increment reads Y at 0.
                            i--;
                        }
                        else if (unitType == UnitType.Brith && Global.ChildrenDatas[i].BrithMonth > 0)
                        {
                            Global.ChildrenDatas.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a unit matching the parent and stage filters into Global.UnitB. The drama then
        /// shows the player on the left and UnitB on the right. Nothing changes when there are no
        /// pregnancy records.
        /// </summary>
        internal static void ShowUnit(object __instance, ParentType parentType, UnitType unitType, int argument)
        {
            if (Global.ChildrenDatas != null && Global.ChildrenDatas.Count > 0)
            {
                Global.UnitB = Global.RandomNPC(parentType, unitType);

                ShowUnit(__instance, 0, 2);
            }
        }

        /// <summary>
        /// Side codes are 0 for the player, 1 for Global.UnitA and 2 for Global.UnitB. Any other
        /// code, or a null stored unit, leaves that side of the drama as it was. Only a
        /// DramaFunction instance is changed.
        /// </summary>
        internal static void ShowUnit(object __instance, int left, int right)
        {
            if (Global.UnitA != null)
            {
                HTMain.Msg("已保存的npc情况：UnitA：{0}", Global.UnitA.data.unitData.propertyData.GetName());
            }
            if (Global.UnitB != null)
            {
                HTMain.Msg("已保存的npc情况：UnitB：{0}", Global.UnitB.data.unitData.propertyData.GetName());
            }
            DramaFunction drama = __instance as DramaFunction;
            if (drama != null)
            {
                if (left == 0)
                {
                    drama.data.dramaData.unitLeft = g.world.playerUnit;
                }
                if (left == 1)
                {
                    if (Global.UnitA != null)
                    {
                        drama.data.dramaData.unitLeft = Global.UnitA;
                    }
                }
                if (left == 2)
                {
                    if (Global.UnitB != null)
                    {
                        drama.data.dramaData.unitLeft = Global.UnitB;
                    }
                }
                if (right == 0)
                {
                    drama.data.dramaData.unitRight = g.world.playerUnit;
                }
                if (right == 1)
                {
                    if (Global.UnitA != null)
                    {
                        drama.data.dramaData.unitRight = Global.UnitA;
                    }
                }
                if (right == 2)
                {
                    if (Global.UnitB != null)
                    {
                        drama.data.dramaData.unitRight = Global.UnitB;
                    }
                }
            }


        }

        /// <summary>
        /// Removes unitB from unitA's students. In two-way mode it also removes unitA from unitB's
        /// masters, the inverse list.
        /// </summary>
        private static void ClearStudent(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.student.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.master.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// Inverse of ClearStudent: unitB leaves unitA's masters and, in two-way mode, unitA leaves
        /// unitB's students.
        /// </summary>
        private static void ClearMaster(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.master.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.student.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// Lover is symmetric, so two-way mode removes the same entry from both sides.
        /// </summary>
        private static void ClearLover(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.lover.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.lover.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// The spouse field is blanked only when it points at the other unit, so a marriage to a
        /// third unit is kept.
        /// </summary>
        private static void ClearMarried(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            if (unitA.data.unitData.relationData.married == unitB.data.unitData.unitID)
            {
                unitA.data.unitData.relationData.married = "";
            }
            if (isTwoWay && unitB.data.unitData.relationData.married == unitA.data.unitData.unitID)
            {
                unitB.data.unitData.relationData.married = "";
            }
        }

        /// <summary>
        /// BrotherBack is symmetric, so two-way mode clears it on both sides.
        /// </summary>
        private static void ClearBrotherBack(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.brotherBack.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.brotherBack.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// The inverse of childrenBack is parentBack, so two-way mode removes unitA from unitB's
        /// parentBack.
        /// </summary>
        private static void ClearChildrenBack(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.childrenBack.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.parentBack.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// The inverse of parentBack is childrenBack, so two-way mode removes unitA from unitB's
        /// childrenBack.
        /// </summary>
        private static void ClearParentBack(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.parentBack.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.childrenBack.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// Parent slots matching unitB are blanked to an empty string rather than removed, so slot
        /// positions, which AddRelation writes by index, stay fixed. In two-way mode unitA leaves
        /// both of unitB's child lists, public and private.
        /// </summary>
        private static void ClearParent(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            for (int i = 0; i < unitA.data.unitData.relationData.parent.Count; i++)
            {
                if (unitA.data.unitData.relationData.parent[i] == unitB.data.unitData.unitID)
                {
                    unitA.data.unitData.relationData.parent[i] = "";
                }
            }
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.children.Remove(unitA.data.unitData.unitID);
                unitB.data.unitData.relationData.childrenPrivate.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// The inverse of a child entry is a parent slot, so two-way mode blanks any of unitB's
        /// parent slots that hold unitA.
        /// </summary>
        private static void ClearChildren(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.children.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                for (int i = 0; i < unitB.data.unitData.relationData.parent.Count; i++)
                {
                    if (unitB.data.unitData.relationData.parent[i] == unitA.data.unitData.unitID)
                    {
                        unitB.data.unitData.relationData.parent[i] = "";
                    }
                }
            }
        }

        /// <summary>
        /// Private children map back to the same parent slots as public children, so the two-way
        /// step matches ClearChildren.
        /// </summary>
        private static void ClearChildrenPrivate(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.childrenPrivate.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                for (int i = 0; i < unitB.data.unitData.relationData.parent.Count; i++)
                {
                    if (unitB.data.unitData.relationData.parent[i] == unitA.data.unitData.unitID)
                    {
                        unitB.data.unitData.relationData.parent[i] = "";
                    }
                }
            }
        }

        /// <summary>
        /// Brother is symmetric, so two-way mode clears it on both sides.
        /// </summary>
        private static void ClearBrother(WorldUnitBase unitA, WorldUnitBase unitB, bool isTwoWay = true)
        {
            unitA.data.unitData.relationData.brother.Remove(unitB.data.unitData.unitID);
            if (isTwoWay)
            {
                unitB.data.unitData.relationData.brother.Remove(unitA.data.unitData.unitID);
            }
        }

        /// <summary>
        /// Returns a female relative of the unit from Global.GetRandomWomanUnit, or null when the
        /// unit is null or none is found. Both outcomes are logged.
        /// </summary>
        private static WorldUnitBase RandomWomanNPC(WorldUnitBase unit)
        {
            if (unit != null)
            {
                WorldUnitBase sub = Global.GetRandomWomanUnit(unit);
                if (sub != null)
                {
                    HTMain.Msg("已随机到女性亲属...{0}", sub.data.unitData.propertyData.GetName());
                    return sub;
                }
            }
            HTMain.Msg("未随机到女性亲属...");
            return null;
        }
    }
}
