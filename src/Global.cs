/*
 * Shared static state and random helpers for the children feature. ChildrenDatas holds the child
 * records that HTMain.ReadData loads. The RandomNPC overloads, GetParents and RandomChildrenParent
 * pick parents from it by repeating random draws until the sex and pregnancy stage match. The
 * relation helpers read a unit's relation data, resolve the IDs to world units, optionally drop
 * those of the wrong sex, and return one at random or null when nothing is left. Random choices go
 * through GetRandom, which builds a new generator from a fresh Guid hash on each call.
 */
using MIROVIA.API;
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectActor;

namespace MIROVIA
{
    /// <summary>
    /// Static only; the lists and the selected units A and B are shared by every reader and writer,
    /// and ChildrenDatas starts null until HTMain.ReadData sets it.
    /// </summary>
    class Global
    {
        /// <summary>
        /// 跳过下一次双修反馈
        /// </summary>
        public static bool IsOffTrains { get; set; }

        /// <summary>
        /// 子女数据主库
        /// </summary>
        public static List<Model.ChildrenData> ChildrenDatas { get; set; }

        /// <summary>
        /// 玩家信息库
        /// </summary>
        public static List<Model.PlayerMsg> PlayerMsgs { get; set; }

        /// <summary>
        /// 堕胎记录
        /// </summary>
        public static List<Model.ParentData> AbortionUnits { get; set; }

        /// <summary>
        /// 获取音效音量
        /// </summary>
        public static float GameVolume => g.sounds.volumeVocal;

        /// <summary>
        /// 剧情函数选出的单位A
        /// </summary>
        public static WorldUnitBase UnitA { get; set; } 

        /// <summary>
        /// 剧情函数选出的单位B
        /// </summary>
        public static WorldUnitBase UnitB { get; set; }

        /// <summary>
        /// 按遗传概率决定是否继承父母的一处长相
        /// </summary>
        /// <returns></returns>
        public static bool IsFaceInherit()
        {
            // Next(1, 101) returns 1 to 100, so with FaceInherit 60 a roll of 1 to 60 inherits and
            // 61 to 100 does not; FaceInherit 0 never inherits and 100 always does.
            if (GetRandom().Next(1, 101) <= Config.FaceInherit && Config.FaceInherit != 0)
                return true;

            return false;
        }

        /// <summary>
        /// 获取玩家的关系人
        /// </summary>
        /// <param name="type"></param>
        /// <param name="sexType"></param>
        /// <returns></returns>
        public static WorldUnitBase GetPlayerRelation(UnitRelationType type, UnitSexType sexType)
        {
            //敌人
            if (type == UnitRelationType.RivalEnemy)
                return GetRandomEnemyUnit(g.world.playerUnit);

            // Rival enemies come from the enemy list whatever sexType is. Otherwise
            // WorldUnitSex_None means any sex, and any other value keeps only units of that exact
            // sex.
            if (sexType == UnitSexType.WorldUnitSex_None)
                return GetRelationUnit(g.world.playerUnit, type);
       
            return GetRelationUnit(g.world.playerUnit, type, sexType);
        }

        /// <summary>
        /// 获取Unit玩家关系
        /// </summary>
        /// <param name="relationType"></param>
        /// <returns></returns>
        public static WorldUnitBase GetUnitToPlayerRelation(UnitRelationType relationType)
        {
            // Reverse lookup: scans every world unit and keeps those whose own relation list of
            // relationType contains the player's unitID, then returns one of them at random, or
            // null if none.
            List<WorldUnitBase> units = new List<WorldUnitBase>();
            foreach (var item in g.world.unit.GetUnits(false))
            {
                var list = g.world.unit.GetUnit(item.data.unitData.relationData.GetAllRelation(relationType, false), true);
                foreach (var unit in list)
                {
                    if(unit.data.unitData.unitID == g.world.playerUnit.data.unitData.unitID)
                    {
                        units.Add(item);
                    }
                }
            }
            if(units.Count == 0)
                return null;

            return units[GetRandom().Next(0, units.Count)];
        }

        /// <summary>
        /// 获取女性关系
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static WorldUnitBase GetRandomWomanUnit(WorldUnitBase unit)
        {
            // Only the unit's fate mates are taken, and any of them whose sex is WorldUnitSex_Man
            // is removed, so units of every other sex remain.
            var units = g.world.unit.GetUnit(unit.data.unitData.relationData.GetAllRelation(UnitRelationType.FamilyFateMate, false), true);

            for (int i = 0; i <= units.Count - 1; i++)
            {
                if (units[i].data.unitData.propertyData.sex == UnitSexType.WorldUnitSex_Man)
                {
                    units.RemoveAt(i);
                    // Stepping back after RemoveAt makes the next pass look at the element that
                    // slid into slot i; without it the element after each removed one would be
                    // skipped.
                    i--;
                }
            }

            if (units.Count == 0) //这几乎不可能发生
                return null;
            return units[GetRandom().Next(0, units.Count)];
        }

        /// <summary>
        /// 获取关系人
        /// 主角关系
        /// 传入Unit性别关系
        /// </summary>
        /// <returns></returns>
        public static WorldUnitBase GetRelationUnit(WorldUnitBase unit, UnitRelationType relationType, UnitSexType sexType)
        {
            var units = g.world.unit.GetUnit(unit.data.unitData.relationData.GetAllRelation(relationType, false), true);
            for (int i = 0; i <= units.Count - 1; i++)
            {
                // Keeps only units whose sex equals sexType exactly; GetPlayerRelation sends
                // WorldUnitSex_None to the overload without a sex filter instead.
                if (units[i].data.unitData.propertyData.sex != sexType)
                {
                    units.RemoveAt(i);
                    i--;
                }
            }
            if (units.Count == 0) //这几乎不可能发生
                return null;
            return units[GetRandom().Next(0, units.Count)];
        }
        /// <summary>
        /// 获取关系人
        /// 主角关系
        /// 不传入性别
        /// </summary>
        /// <returns></returns>
        public static WorldUnitBase GetRelationUnit(WorldUnitBase unit, UnitRelationType relationType)
        {
            // Same lookup without a sex filter; an empty relation list gives null.
            var units = g.world.unit.GetUnit(unit.data.unitData.relationData.GetAllRelation(relationType, false), true);
            if (units.Count == 0) //这几乎不可能发生
                return null;
            return units[GetRandom().Next(0, units.Count)];
        }

        /// <summary>
        /// 随机敌人
        /// </summary>
        /// <returns></returns>
        public static WorldUnitBase GetRandomEnemyUnit(WorldUnitBase unit)
        {
            // The enemy list comes from the unit's intimacy data, and a missing or empty list
            // yields null instead of an index error.
            var enemyUnits = unit.data.unitData.relationData.GetIntimUnitData(false, false).enemyUnits;

            if (enemyUnits == null) return null;
            if (enemyUnits.Count == 0) return null;
            return enemyUnits[GetRandom().Next(0, enemyUnits.Count)];
        }

        /// <summary>
        /// 获取随机人物
        /// </summary>
        /// <param name="gradeID"></param>
        /// <param name="sexType"></param>
        /// <returns></returns>
        public static WorldUnitBase GetRandomUnit(int gradeID, UnitSexType sexType)
        {
            List<WorldUnitBase> units = new List<WorldUnitBase>();
            foreach (var unit in g.world.unit.GetUnits(false))
            {
                //不包括玩家 境界 性别
                if(unit.data.unitData.propertyData.gradeID == gradeID && (sexType == UnitSexType.WorldUnitSex_None || unit.data.unitData.propertyData.sex == sexType))
                {
                    units.Add(unit);
                }
            }
            if (units.Count == 0) 
                return null;
            return units[GetRandom().Next(0, units.Count)];
        }

        /// <summary>
        /// List<WorldUnitBase>
        /// 境界 性别
        /// </summary>
        /// <param name="gradeID"></param>
        /// <param name="sexType"></param>
        /// <returns></returns>
        public static List<WorldUnitBase> GetUnits(int gradeID, UnitSexType sexType)
        {
            List<WorldUnitBase> units = new List<WorldUnitBase>();
            // Unlike GetRandomUnit, sexType has no wildcard here. Each match is returned as a
            // newly built WorldUnitBase initialised from the unit's data, not as the world's own
            // unit object.
            foreach (var unit in g.world.unit.GetUnits(true))
            {
                if (unit.data.unitData.propertyData.gradeID == gradeID && unit.data.unitData.propertyData.sex == sexType)
                {
                    WorldUnitBase worldUnit = new WorldUnitBase();
                    worldUnit.data.Init(unit.data.unitData);
                    units.Add(worldUnit);
                }
            }
            return units;
        }

        /// <summary>
        /// 随机父母
        /// UnitType类型 ParentType性别
        /// </summary>
        /// <returns></returns>
        public static WorldUnitBase RandomNPC(ParentType parentType, UnitType unitType)
        {
            WorldUnitBase unit = null;
            ParentType pickedParentType = ParentType.None;
            UnitType pickedUnitType = UnitType.None;

            // Checking first that some parent of the wanted sex and stage exists gives the loop
            // below something to find. The loop then draws a random child record and a random
            // parent from it until both match.
            if (GetParents(parentType, unitType).Count == 0)
                return unit;
            // UnitType.None accepts either stage, so in that case the loop waits only for the
            // parent sex to match.
            while((pickedUnitType != unitType && unitType != UnitType.None) || pickedParentType != parentType)
            {
                int index = GetRandom().Next(0, ChildrenDatas.Count);

                // A record whose BrithMonth is 0 or below counts as Pregnant and any positive
                // value as Brith; GetParents uses the same split.
                if (ChildrenDatas[index].BrithMonth <= 0)
                    pickedUnitType = UnitType.Pregnant;
                else
                    pickedUnitType = UnitType.Brith;

                unit = g.world.unit.GetUnit(ChildrenDatas[index].Parent[GetRandom().Next(0, ChildrenDatas[index].Parent.Length)], true);
                pickedParentType = GetParentType(unit);
            }
            return unit;
        }

        /// <summary>
        /// 随机父母
        /// </summary>
        /// <returns></returns>
        public static WorldUnitBase RandomNPC(ParentType type)
        {
            WorldUnitBase worldUnit = null;
            ParentType parentType  = ParentType.None;

            // Returns null when ChildrenDatas is null or no parent of that sex exists; otherwise
            // records are drawn at random until one holds a parent of the wanted sex.
            if (ChildrenDatas != null && GetParents(type, UnitType.None).Count > 0)
            {
                while (parentType != type)
                {
                    var data = ChildrenDatas[GetRandom().Next(0, ChildrenDatas.Count)];

                    for (int i = 0; i < data.Parent.Length; i++)
                    {
                        worldUnit = g.world.unit.GetUnit(data.Parent[i], true);
                        parentType = GetParentType(worldUnit);

                        // Stops at the first matching parent in the record, so within one record
                        // an earlier parent is chosen over a later one.
                        if (parentType == type)
                        {
                            break;
                        }
                    }
                }
            }
            return worldUnit;
        }

        /// <summary>
        /// 子女数据中的父母
        /// UnitType类型（None为全部） ParentType性别
        /// </summary>
        /// <returns></returns>
        public static List<string> GetParents(ParentType parentType, UnitType unitType)
        {
            // ChildrenDatas must not be null here. Example: with unitType Pregnant only records
            // with BrithMonth <= 0 are kept. Their parent IDs are flattened, Distinct removes IDs
            // shared by several records, and each ID is resolved and kept if its sex gives the
            // wanted ParentType.
            return ChildrenDatas.Where(data => unitType == UnitType.None || unitType == (data.BrithMonth <= 0 ? UnitType.Pregnant : UnitType.Brith))
                .SelectMany(data => data.Parent).Distinct()
                .Where(id => GetParentType(g.world.unit.GetUnit(id, true)) == parentType).ToList();
        }

        /// <summary>
        /// 单位作为父母的性别
        /// </summary>
        /// <returns></returns>
        private static ParentType GetParentType(WorldUnitBase unit)
        {
            // Any sex other than WorldUnitSex_Woman, including none, maps to Father.
            return unit.data.unitData.propertyData.sex == UnitSexType.WorldUnitSex_Woman ? ParentType.Mother : ParentType.Father;
        }

        /// <summary>
        /// hasPlayer 包含主角
        /// </summary>
        /// <param name="hasPlayer"></param>
        /// <returns></returns>
        public static WorldUnitBase RandomChildrenParent(bool hasPlayer)
        {
            WorldUnitBase unit = null;

            // Picks one child record at random, so ChildrenDatas must hold at least one record.
            var data = ChildrenDatas[GetRandom().Next(0, ChildrenDatas.Count)];

            if (hasPlayer)
            {
                unit = g.world.unit.GetUnit(data.Parent[GetRandom().Next(0, data.Parent.Length)], true);
            }
            else
            {
                // Without the player, parents of that record are redrawn until one comes up whose
                // hash code differs from the player unit's.
                bool isPlayer = true;
                while (isPlayer)
                {
                    unit = g.world.unit.GetUnit(data.Parent[GetRandom().Next(0, data.Parent.Length)], true);
                    if (unit.GetHashCode() != g.world.playerUnit.GetHashCode())
                    {
                        isPlayer = false;
                    }
                }
            }
            return unit;
        }

        /// <summary>
        /// 随机性别
        /// </summary>
        /// <returns></returns>
        public static UnitSexType GetRandomSex()
        {
            // Next(1, 101) gives 1 to 100, of which 50 are odd, so woman and man are equally
            // likely. This generator is seeded with the current millisecond rather than through
            // GetRandom.
            if (new Random(DateTime.Now.Millisecond).Next(1, 101) % 2 != 0)
                return UnitSexType.WorldUnitSex_Woman;
            return UnitSexType.WorldUnitSex_Man;
        }

        /// <summary>
        /// 获取性格特征
        /// </summary>
        /// <returns></returns>
        public static int[] GetRandomTrait()
        {
            // Returns three IDs: the first item from the first call and the first two from the
            // second.
            var trait1 = g.conf.roleCreateCharacter.RandomItem(1, 1);
            var trait2 = g.conf.roleCreateCharacter.RandomItem(2, 2);
            return new int[] { trait1[0].id, trait2[0].id, trait2[1].id };
        }

        /// <summary>
        /// 获取爱好
        /// </summary>
        /// <returns></returns>
        public static UnhollowerBaseLib.Il2CppStructArray<int> GetRandomHobby()
        {
            var hobby = g.conf.roleCreateHobby.RandomItem(3);
            // The int[] is converted to the Il2Cpp array type on return.
            return new int[] { hobby[0].id, hobby[1].id, hobby[2].id };
        }

        /// <summary>
        /// 获取随机种子
        /// </summary>
        /// <returns></returns>
        public static Il2CppSystem.Random GetRandom()
        {
            // Each call makes a new generator seeded from a fresh Guid's hash, so the seed does
            // not depend on the clock.
            return new Il2CppSystem.Random(Il2CppSystem.Guid.NewGuid().GetHashCode());
        }

        /// <summary>
        /// 获取SoleID
        /// </summary>
        /// <returns></returns>
        public static string GetUUID()
        {
            // Builds a six-character ID by drawing from these 62 letters and digits; AddLetter
            // uses it both as the letter's soleID and as its new-tip entry.
            string s = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            int max = s.Length;
            Il2CppSystem.Random random = new Il2CppSystem.Random(Il2CppSystem.Guid.NewGuid().GetHashCode());
            string value = string.Empty;
            // i runs from 0 to 5 inclusive, which gives six characters.
            for (int i = 0; i <= 5; i++)
            {
                value += s[random.Next(0, max)];
            }
            return value;
        }
    }
}
