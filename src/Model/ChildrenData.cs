/*
 * Models the children of two world units, from pregnancy through birth to adulthood. A
 * ChildrenData is built with the two parent ids and a pregnancy month. ChildrenBrith later fills
 * Property with one or two ChildrenProperty records, WorldRunEnd ages them, and ChildrenMature
 * turns each record's UnitInfo into a world unit linked to its parents. ChildrenProperty keeps the
 * child's stats in plain properties for serialization, while UnitInfo, which is left out of JSON,
 * holds the live unit data: InitProperty builds both at birth and SetProperty rebuilds UnitInfo
 * from the saved fields. ParentData and PlayerMsg are small holders for a pair of units and for a
 * dated message.
 */
using DataUnit;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MIROVIA.Model
{
    /// <summary>
    /// 孩子数据
    /// </summary>
    public class ChildrenData
    {
        /// <summary>
        /// 有孕月数
        /// </summary>
        public int PregnantMonth { get; set; }
        /// <summary>
        /// 出生月数
        /// </summary>
        public int BrithMonth { get; set; }
        /// <summary>
        /// 父母
        /// </summary>
        public string[] Parent { get; set; }
        /// <summary>
        /// 孩子属性
        /// </summary>
        public List<ChildrenProperty> Property { get; set; }
        /// <summary>
        /// 孩子类型
        /// </summary>
        public ChildrenType ChildrenType { get; set; }
        /// <summary>
        /// 生孩子存档时候的性别
        /// </summary>
        public UnitSexType SexType { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChildrenData(string father, string mother, int pregnantMonth, UnitSexType sexType, ChildrenType childrenType)
        {
            // Parent[0] is the first argument and Parent[1] the second. Later code finds the
            // player, the mate and the face donor by id, hash code and sex rather than by
            // position, except that Parent[0] is checked first for IsHeroes in ChildrenMature.
            this.Parent = new string[] { father, mother };
            this.PregnantMonth = pregnantMonth;
            this.SexType = sexType;
            this.ChildrenType = childrenType;
        }
        /// <summary>
        /// 孩子出生
        /// </summary>
        public void ChildrenBrith(string firstName)
        {
            // The birth month is the world's current roundMonth. The list is created anew, so
            // calling this again replaces earlier records. A ChildrenType other than the three
            // handled values leaves Property empty but non-null, and later loops over it do
            // nothing.
            this.BrithMonth = g.world.run.roundMonth;
            this.Property = new List<ChildrenProperty>();
            if (this.ChildrenType == ChildrenType.一胎)
            {
                var property = new ChildrenProperty();
                this.ChildrenBrith(property, this.SexType, firstName);
                this.Property.Add(property);
            }
            else if (this.ChildrenType == ChildrenType.双胞胎)
            {
                // Both 双胞胎 records use the same SexType and firstName, but each gets its own
                // random unit and its own born-luck picks in the private overload.
                var property = new ChildrenProperty();
                var property2 = new ChildrenProperty();
                this.ChildrenBrith(property, this.SexType, firstName);
                this.ChildrenBrith(property2, this.SexType, firstName);
                this.Property.Add(property);
                this.Property.Add(property2);
            }
            else if (this.ChildrenType == ChildrenType.龙凤胎)
            {
                // 龙凤胎 ignores the stored SexType and always yields one 男 record followed by one 女
                // record.
                var property = new ChildrenProperty();
                var property2 = new ChildrenProperty();
                this.ChildrenBrith(property, UnitSexType.男, firstName);
                this.ChildrenBrith(property2, UnitSexType.女, firstName);
                this.Property.Add(property);
                this.Property.Add(property2);
            }
        }
        /// <summary>
        /// 孩子长大
        /// </summary>
        public void ChildrenMature()
        {
            // A null Property means ChildrenBrith has not run yet, so there is nothing to turn
            // into units.
            if (this.Property == null)
                return;
            WorldUnitBase unitPlayer = null;
            WorldUnitBase unitMate = null;
            WorldUnitBase unitHeroes = null;
            var unitA = g.world.unit.GetUnit(this.Parent[0],true);
            var unitB = g.world.unit.GetUnit(this.Parent[1],true);
            // The player is found by comparing hash codes with g.world.playerUnit. The other
            // parent counts as the mate only if it is the player's married id or is in the
            // player's lover list. If neither parent is the player, unitPlayer stays null and the
            // final else branch handles the relations.
            if(unitA.GetHashCode() == g.world.playerUnit.GetHashCode())
            {
                unitPlayer = unitA;
                if (unitPlayer.data.unitData.relationData.married == unitB.data.unitData.unitID
                || unitPlayer.data.unitData.relationData.lover.Contains(unitB.data.unitData.unitID))
                {
                    unitMate = unitB;
                }
            }
            else if(unitB.GetHashCode() == g.world.playerUnit.GetHashCode())
            {
                unitPlayer = unitB;
                if (unitPlayer.data.unitData.relationData.married == unitA.data.unitData.unitID
                || unitPlayer.data.unitData.relationData.lover.Contains(unitA.data.unitData.unitID))
                {
                    unitMate = unitA;
                }
            }
            for (int i = 0; i < this.Property.Count; i++)
            {
                // Each child is placed at point (0, 3) and starts with 300 intimacy toward both
                // parents. relationData.parent receives the same array instance as this.Parent,
                // not a copy, so changing one changes both.
                this.Property[i].UnitInfo.pointX = 0;
                this.Property[i].UnitInfo.pointY = 3;
                this.Property[i].UnitInfo.relationData.parent = this.Parent;
                this.Property[i].UnitInfo.relationData.intimToUnit.Add(this.Parent[0],300);
                this.Property[i].UnitInfo.relationData.intimToUnit.Add(this.Parent[1], 300);
                // AddUnit must come before the GetUnit call below, which fetches the live world
                // unit by the child's id. The heart, props and dress changes are then applied to
                // that fetched unit.
                g.world.unit.AddUnit(this.Property[i].UnitInfo);
                // unitA is tested first, so if both parents pass IsHeroes the child inherits from
                // Parent[0]. unitHeroes is not reset between iterations, but the same parents give
                // the same result each time.
                if(unitA.data.unitData.heart.IsHeroes())
                {
                    unitHeroes = unitA;
                }
                else if(unitB.data.unitData.heart.IsHeroes())
                {
                    unitHeroes = unitB;
                }
                var childrenUnit = g.world.unit.GetUnit(this.Property[i].UnitInfo.unitID,true);
                if(unitHeroes != null)
                {
                    // The child's heart, skill heart and heroes level are initialised from the
                    // heroes parent, and its state is set to 修行中.
                    childrenUnit.data.unitData.heart.InitHeart(unitHeroes,null,0,0);
                    childrenUnit.data.unitData.heart.InitSkillHeart(unitHeroes);
                    childrenUnit.data.unitData.heart.InitHeroesLevel(unitHeroes);
                    childrenUnit.data.unitData.heart.state = DataUnit.TaoistHeart.HeartState.修行中;
                }
                // Every child receives Config.StartMoney of item 10001, whether or not the player
                // is a parent.
                childrenUnit.data.unitData.propData.AddProps(10001, Config.StartMoney, "");
                // There are three relation cases. With the player and a mate, both list the child
                // under children. With the player and no mate, the player lists it under
                // childrenPrivate and the other parent under children. Without the player, both
                // parents list it under children. In every case both parents add 300 intimacy
                // toward the child.
                if(unitPlayer != null)
                {
                    if(unitMate != null)
                    {
                        unitPlayer.data.unitData.relationData.children.Add(this.Property[i].UnitInfo.unitID);
                        unitPlayer.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                        unitMate.data.unitData.relationData.children.Add(this.Property[i].UnitInfo.unitID);
                        unitMate.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                    }
                    else
                    {
                        unitPlayer.data.unitData.relationData.childrenPrivate.Add(this.Property[i].UnitInfo.unitID);
                        unitPlayer.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                        // When there is no mate, the other parent is picked by checking whether
                        // the player's hash code matches unitA's.
                        if(unitPlayer.GetHashCode() == unitA.GetHashCode())
                        {
                            unitB.data.unitData.relationData.children.Add(this.Property[i].UnitInfo.unitID);
                            unitB.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                        }
                        else
                        {
                            unitA.data.unitData.relationData.children.Add(this.Property[i].UnitInfo.unitID);
                            unitA.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                        }
                    }
                    //随机化孩子外貌
                    ConfRoleDress.DressData dress = this.RandomRoleDress(childrenUnit.data.unitData.propertyData.sex, 600);
                    // Only the player's children get a random dress, redrawn until its beauty
                    // exceeds 600. It is written to propertyData and to the unit through
                    // SetModelData, and beauty is recomputed from the new modelData.
                    childrenUnit.data.unitData.propertyData.modelData = dress.modelData;
                    childrenUnit.data.unitData.propertyData.battleModelData = dress.battleModelData;
                    childrenUnit.data.unitData.propertyData.beauty = g.conf.roleDress.GetBeautyValue(dress.modelData);
                    childrenUnit.data.SetModelData(dress.modelData, dress.battleModelData);
                }
                else
                {
                    // Neither parent is the player, so both parents record the child as their own
                    // with no private or mate distinction.
                    unitA.data.unitData.relationData.children.Add(this.Property[i].UnitInfo.unitID);
                    unitB.data.unitData.relationData.children.Add(this.Property[i].UnitInfo.unitID);
                    unitA.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                    unitB.data.unitData.relationData.intimToUnit.Add(this.Property[i].UnitInfo.unitID, 300);
                }
                // This runs for every child after the relation branches. For the player's
                // children, inherited face parts can therefore overwrite parts of the random dress
                // chosen above, and beauty is recomputed again.
                this.SetChildrenDress(this.Parent, childrenUnit);
                // Logs both parents' names and the child's name once for each child that comes of
                // age.
                MelonLoader.MelonLogger.Msg("有孩子长大成人...父母:{0},{1},姓名:{2}", unitA.data.unitData.propertyData.GetName(), unitB.data.unitData.propertyData.GetName(), this.Property[i].UnitInfo.propertyData.GetName());
            }
            
        }
        /// <summary>
        /// 月年度结束
        /// </summary>
        public void WorldRunEnd()
        {
            // Before birth there are no records to age. Each call adds one to Age on every record.
            // UnitInfo's own age is not touched here, and SetProperty later copies Age into it.
            if (this.Property == null)
                return;
            foreach (var item in this.Property)
            {
                item.Age++;
            }
        }
        /// <summary>
        /// 设置孩子长相
        /// </summary>
        private void SetChildrenDress(string[] parent, WorldUnitBase children)
        {
            // Parents are sorted by sex, not by array position. Because unitB is checked after
            // unitA, when both share a sex unitB takes that role and the other role stays null.
            // For example, with two 女 parents mother is unitB and father is null, so a 男 child
            // falls back to the mother through the ?? operator.
            WorldUnitBase father = null;
            WorldUnitBase mother = null;
            var unitA = g.world.unit.GetUnit(parent[0], true);
            var unitB = g.world.unit.GetUnit(parent[1], true);
            if (unitA.data.unitData.propertyData.sex == UnitSexType.男)
            {
                father = unitA;
            }
            if (unitB.data.unitData.propertyData.sex == UnitSexType.男)
            {
                father = unitB;
            }
            if (unitA.data.unitData.propertyData.sex == UnitSexType.女)
            {
                mother = unitA;
            }
            if (unitB.data.unitData.propertyData.sex == UnitSexType.女)
            {
                mother = unitB;
            }
            // A 男 child copies from the father and any other sex copies from the mother, each
            // falling back to the other parent when its own match is null.
            if (children.data.unitData.propertyData.sex == UnitSexType.男)
            {
                this.SetChildrenDress(father ?? mother,children);
            }
            else
            {
                this.SetChildrenDress(mother ?? father, children);
            }
        }
        /// <summary>
        /// 设置孩子长相
        /// </summary>
        private void SetChildrenDress(WorldUnitBase unit, WorldUnitBase children)
        {
            // Each facial group is gated by its own call to Global.IsFaceInherit, five calls in
            // total. If that call can return different values, one child may take some parts from
            // the parent and keep others from its own model.
            if (Global.IsFaceInherit())
            {
                children.data.unitData.propertyData.modelData.eyes = unit.data.unitData.propertyData.modelData.eyes;
                children.data.unitData.propertyData.modelData.eyesBeauty = unit.data.unitData.propertyData.modelData.eyesBeauty;
                children.data.unitData.propertyData.modelData.eyesOffsetY = unit.data.unitData.propertyData.modelData.eyesOffsetY;
            }
            if (Global.IsFaceInherit())
            {
                children.data.unitData.propertyData.modelData.eyebrows = unit.data.unitData.propertyData.modelData.eyebrows;
                children.data.unitData.propertyData.modelData.eyebrowsBeauty = unit.data.unitData.propertyData.modelData.eyebrowsBeauty;
                children.data.unitData.propertyData.modelData.eyebrowsOffsetY = unit.data.unitData.propertyData.modelData.eyebrowsOffsetY;
            }
            if (Global.IsFaceInherit())
            {
                children.data.unitData.propertyData.modelData.mouth = unit.data.unitData.propertyData.modelData.mouth;
                children.data.unitData.propertyData.modelData.mouthBeauty = unit.data.unitData.propertyData.modelData.mouthBeauty;
                children.data.unitData.propertyData.modelData.mouthOffsetY = unit.data.unitData.propertyData.modelData.mouthOffsetY;
            }
            if (Global.IsFaceInherit())
            {
                children.data.unitData.propertyData.modelData.nose = unit.data.unitData.propertyData.modelData.nose;
                children.data.unitData.propertyData.modelData.noseBeauty = unit.data.unitData.propertyData.modelData.noseBeauty;
                children.data.unitData.propertyData.modelData.noseOffsetY = unit.data.unitData.propertyData.modelData.noseOffsetY;
            }
            if (Global.IsFaceInherit())
            {
                // The head group copies only the shape and its beauty value; unlike the other
                // groups, no vertical offset is copied.
                children.data.unitData.propertyData.modelData.head = unit.data.unitData.propertyData.modelData.head;
                children.data.unitData.propertyData.modelData.headBeauty = unit.data.unitData.propertyData.modelData.headBeauty;
            }
            // Beauty is recomputed from the merged modelData, so the stored value matches the face
            // after any inherited parts.
            children.data.unitData.propertyData.beauty = g.conf.roleDress.GetBeautyValue(children.data.unitData.propertyData.modelData);
        }
        /// <summary>
        /// The loop redraws until a dress's beauty is strictly greater than the threshold. With
        /// beauty 600, a draw valued 600 is rejected and a draw valued 601 is returned. dressBeauty
        /// starts at 0, so any non-negative threshold forces at least one draw, and the returned
        /// dress is the last one drawn.
        /// </summary>
        private ConfRoleDress.DressData RandomRoleDress(UnitSexType sexType,int beauty)
        {
            int dressBeauty = 0;
            ConfRoleDress.DressData dress = null;
            while (dressBeauty <= beauty)
            {
                dress = g.conf.roleDress.RandomDress((int)sexType, false, 1, false);
                dressBeauty = g.conf.roleDress.GetBeautyValue(dress.modelData);
            }
            return dress;
        }
        /// <summary>
        /// 孩子出生
        /// </summary>
        private void ChildrenBrith(ChildrenProperty property, UnitSexType sexType, string firstName)
        {
            // Player parentage is checked by comparing unit ids directly. It only decides the
            // starting IntimToPlayer passed to InitProperty.
            bool isPlayer = false;
            if (this.Parent[0] == g.world.playerUnit.data.unitData.unitID || this.Parent[1] == g.world.playerUnit.data.unitData.unitID)
                isPlayer = true;
            
            // One born-luck id is taken from each parent. Random.Next(0, Count) excludes its upper
            // bound, so the index is always valid for a non-empty list. The result always holds
            // two ids, Parent[0]'s first, and they may be equal.
            List<int> bornLuck = new List<int>();
            var unit1 = g.world.unit.GetUnit(this.Parent[0],true);
            var unit2 = g.world.unit.GetUnit(this.Parent[1],true);
            bornLuck.Add(unit1.data.unitData.propertyData.bornLuck[Global.GetRandom().Next(0, unit1.data.unitData.propertyData.bornLuck.Count)].id);
            bornLuck.Add(unit2.data.unitData.propertyData.bornLuck[Global.GetRandom().Next(0, unit2.data.unitData.propertyData.bornLuck.Count)].id);
            // InitProperty creates the record's UnitInfo and Name, so the log line after it can
            // read the child's name and sex.
            property.InitProperty(sexType, firstName, isPlayer, bornLuck);
            MelonLoader.MelonLogger.Msg("有孩子出生...父母:{0},{1},姓名:{2},性别:{3}", g.world.unit.GetUnit(Parent[0],true).data.unitData.propertyData.GetName(), g.world.unit.GetUnit(Parent[1],true).data.unitData.propertyData.GetName(), property.GetName(),property.SexType.ToString());
        }
    }
    /// <summary>
    /// 孩子配置数据
    /// </summary>
    public class ChildrenProperty
    {
        /// <summary>
        /// UnitInfo is not written to JSON. After loading, it is null until SetProperty rebuilds
        /// it, and ChildrenMature reads it directly.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public UnitInfoData UnitInfo { get; set;}
        /// <summary>
        /// 姓名
        /// </summary>
        public string[] Name { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public UnitSexType SexType { get; set; }
        /// <summary>
        /// 出身
        /// </summary>
        public List<int> BornLuck { get; set; }
        /// <summary>
        /// 道具
        /// </summary>
        public List<int> Props { get; set; }
        /// <summary>
        /// 爱好
        /// </summary>
        public int[] Hobby { get; set; }
        /// <summary>
        /// 性格
        /// </summary>
        public int InTrait { get; set; }
        /// <summary>
        /// 外向性格1
        /// </summary>
        public int OutTrait1 { get; set; }
        /// <summary>
        /// 外向性格2
        /// </summary>
        public int OutTrait2 { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        public int Age { get; set; }
        /// <summary>
        /// 精神最大值
        /// </summary>
        public int MoodMax { get; set; }
        /// <summary>
        /// 体力最大值
        /// </summary>
        public int HealthMax { get; set; }
        /// <summary>
        /// 精力最大值
        /// </summary>
        public int EnergyMax { get; set; }
        /// <summary>
        /// 血量最大值
        /// </summary>
        public int HPMax { get; set; }
        /// <summary>
        /// 内力最大值
        /// </summary>
        public int MPMax { get; set; }
        /// <summary>
        /// 体力最大值
        /// </summary>
        public int SPMax { get; set; }
        /// <summary>
        /// 幸运
        /// </summary>
        public int Luck { get; set; }
        /// <summary>
        /// 天赋
        /// </summary>
        public int Talent { get; set; }
        /// <summary>
        /// 容貌
        /// </summary>
        public int Beauty { get; set; }
        /// <summary>
        /// 名望
        /// </summary>
        public int Reputation { get; set; }
        /// <summary>
        /// 攻击
        /// </summary>
        public int Attack { get; set; }
        /// <summary>
        /// 防御
        /// </summary>
        public int Defense { get; set; }
        /// <summary>
        /// 刀修为
        /// </summary>
        public int BasBlade { get; set; }
        /// <summary>
        /// 枪修为
        /// </summary>
        public int BasSpear { get; set; }
        /// <summary>
        /// 剑修为
        /// </summary>
        public int BasSword { get; set; }
        /// <summary>
        /// 拳修为
        /// </summary>
        public int BasFist { get; set; }
        /// <summary>
        /// 掌修为
        /// </summary>
        public int BasPalm { get; set; }
        /// <summary>
        /// 指修为
        /// </summary>
        public int BasFinger { get; set; }
        /// <summary>
        /// 火修为
        /// </summary>
        public int BasFire { get; set; }
        /// <summary>
        /// 风修为
        /// </summary>
        public int BasWind { get; set; }
        /// <summary>
        /// 雷修为
        /// </summary>
        public int BasThunder { get; set; }
        /// <summary>
        /// 土修为
        /// </summary>
        public int BasEarth { get; set; }
        /// <summary>
        /// 木修为
        /// </summary>
        public int BasWood { get; set; }
        /// <summary>
        /// 冰修为
        /// </summary>
        public int BasFroze { get; set; }
        /// <summary>
        /// 玩家亲密
        /// </summary>
        public float IntimToPlayer { get; set; }
        /// <summary>
        /// 获得姓名
        /// </summary>
        public string GetName()
        {
            // Joins the two name parts with no separator. For example, Name {"A", "B"} gives "AB".
            // Name[0] is the firstName given at birth and Name[1] comes from the generated unit.
            return this.Name[0] + this.Name[1];
        }
        /// <summary>
        /// 随机生成属性
        /// </summary>
        public void SetProperty()
        {
            // A fresh random unit of SexType is generated and then overwritten with the saved
            // fields. Anything not copied here, such as model data or Props, comes from the new
            // random draw rather than from the saved record.
            this.UnitInfo = g.conf.roleAttributeCoefficient.RandomInitNPCUnit((int)this.SexType, 1, 100);
            g.conf.roleAttributeCoefficient.UnitRandomProperty(this.UnitInfo, 100);
            // The Name and Hobby arrays are assigned by reference, so the record and UnitInfo
            // share the same instances.
            this.UnitInfo.propertyData.name = this.Name;
            this.UnitInfo.propertyData.hobby = this.Hobby;
            this.UnitInfo.propertyData.inTrait = this.InTrait;
            this.UnitInfo.propertyData.outTrait1 = this.OutTrait1;
            this.UnitInfo.propertyData.outTrait2 = this.OutTrait2;
            this.UnitInfo.propertyData.age = this.Age;
            this.UnitInfo.propertyData.moodMax = this.MoodMax;
            this.UnitInfo.propertyData.healthMax = this.HealthMax;
            this.UnitInfo.propertyData.energyMax = this.EnergyMax;
            this.UnitInfo.propertyData.hpMax = this.HPMax;
            this.UnitInfo.propertyData.mpMax = this.MPMax;
            this.UnitInfo.propertyData.spMax = this.SPMax;
            this.UnitInfo.propertyData.luck = this.Luck;
            this.UnitInfo.propertyData.talent = this.Talent;
            this.UnitInfo.propertyData.beauty = this.Beauty;
            this.UnitInfo.propertyData.reputation = this.Reputation;
            this.UnitInfo.propertyData.attack = this.Attack;
            this.UnitInfo.propertyData.defense = this.Defense;
            this.UnitInfo.propertyData.basisBlade = this.BasBlade;
            this.UnitInfo.propertyData.basisSpear = this.BasSpear;
            this.UnitInfo.propertyData.basisSword = this.BasSword;
            this.UnitInfo.propertyData.basisFist = this.BasFist;
            this.UnitInfo.propertyData.basisPalm = this.BasPalm;
            this.UnitInfo.propertyData.basisFinger = this.BasFinger;
            this.UnitInfo.propertyData.basisFire = this.BasFire;
            this.UnitInfo.propertyData.basisWind = this.BasWind;
            this.UnitInfo.propertyData.basisThunder = this.BasThunder;
            this.UnitInfo.propertyData.basisEarth = this.BasEarth;
            this.UnitInfo.propertyData.basisWood = this.BasWood;
            this.UnitInfo.propertyData.basisFroze = this.BasFroze;
            this.UnitInfo.relationData.intimToPlayerUnit = this.IntimToPlayer;
            // Born luck is rebuilt from BornLuck, with createTime set to the month of this call,
            // not the birth month.
            this.SetBornLuck();
        }
        /// <summary>
        /// 赋值属性
        /// </summary>
        public void InitProperty(UnitSexType sexType,string firstName,bool isPlayer, List<int> bornLuck)
        {
            // This works the other way from SetProperty: it generates a random unit, overwrites
            // its identity fields, then reads the generated stats back into the record so they
            // survive saving.
            this.UnitInfo = g.conf.roleAttributeCoefficient.RandomInitNPCUnit((int)sexType, 1, 100);
            g.conf.roleAttributeCoefficient.UnitRandomProperty(this.UnitInfo, 100);
            var traits = Global.GetRandomTrait();
            this.Age = 0;
            // The generated unit's second name part is kept, and the first part is replaced by
            // firstName.
            this.Name = new string[] { firstName, UnitInfo.propertyData.name[1] };
            this.SexType = sexType;
            this.BornLuck = bornLuck;
            this.Props = new List<int>();
            this.Hobby = Global.GetRandomHobby();
            this.InTrait = traits[0];
            this.OutTrait1 = traits[1];
            this.OutTrait2 = traits[2];
            // A child of the player starts at Config.IntimToPlayer intimacy with the player; any
            // other child starts at 0.
            if (isPlayer)
                this.IntimToPlayer = Config.IntimToPlayer;
            else
                this.IntimToPlayer = 0;
            this.UnitInfo.propertyData.name = this.Name;
            this.UnitInfo.propertyData.inTrait = this.InTrait;
            this.UnitInfo.propertyData.outTrait1 = this.OutTrait1;
            this.UnitInfo.propertyData.outTrait2 = this.OutTrait2;
            this.UnitInfo.propertyData.hobby = this.Hobby;
            this.UnitInfo.propertyData.age = this.Age;
            this.UnitInfo.relationData.intimToPlayerUnit = this.IntimToPlayer;
            // SetBornLuck writes into UnitInfo, so it must run after UnitInfo is created above.
            this.SetBornLuck();
            //属性
            this.MoodMax = this.UnitInfo.propertyData.moodMax;
            // These copies keep the randomly generated stats on the record, so SetProperty can
            // restore the same values after a load.
            this.HealthMax = this.UnitInfo.propertyData.healthMax;
            this.EnergyMax = this.UnitInfo.propertyData.energyMax;
            this.HPMax = this.UnitInfo.propertyData.hpMax;
            this.MPMax = this.UnitInfo.propertyData.mpMax;
            this.SPMax = this.UnitInfo.propertyData.spMax;
            this.Luck = this.UnitInfo.propertyData.luck;
            this.Talent = this.UnitInfo.propertyData.talent;
            this.Beauty = this.UnitInfo.propertyData.beauty;
            this.Reputation = this.UnitInfo.propertyData.reputation;
            this.Attack = this.UnitInfo.propertyData.attack;
            this.Defense = this.UnitInfo.propertyData.defense;
            //修为
            this.BasBlade = this.UnitInfo.propertyData.basisBlade;
            this.BasSpear = this.UnitInfo.propertyData.basisSpear;
            this.BasSword = this.UnitInfo.propertyData.basisSword;
            this.BasFist = this.UnitInfo.propertyData.basisFist;
            this.BasPalm = this.UnitInfo.propertyData.basisPalm;
            this.BasFinger = this.UnitInfo.propertyData.basisFinger;
            this.BasFire = this.UnitInfo.propertyData.basisFire;
            this.BasWind = this.UnitInfo.propertyData.basisWind;
            this.BasThunder = this.UnitInfo.propertyData.basisThunder;
            this.BasEarth = this.UnitInfo.propertyData.basisEarth;
            this.BasWood = this.UnitInfo.propertyData.basisWood;
            this.BasFroze = this.UnitInfo.propertyData.basisFroze;
        }
        /// <summary>
        /// 设置出身
        /// </summary>
        private void SetBornLuck()
        {
            // A null BornLuck leaves the generated unit's born luck unchanged. An empty list
            // replaces it with an empty array. Each id becomes a LuckData with duration -1 and
            // createTime set to the current roundMonth.
            if(this.BornLuck != null)
            {
                var luck = new DataUnit.LuckData[this.BornLuck.Count];
                for (int i = 0; i < BornLuck.Count; i++)
                {
                    luck[i] = new DataUnit.LuckData
                    {
                        id = this.BornLuck[i],
                        duration = -1,
                        createTime = g.world.run.roundMonth
                    };
                }
                this.UnitInfo.propertyData.bornLuck = luck;
            }
        }
    }
    /// <summary>
    /// Holds two units as a pair, stored exactly as passed to the constructor.
    /// </summary>
    public class ParentData
    {
        public WorldUnitBase UnitA{ get; set; }
        public WorldUnitBase UnitB{ get; set; }
        public ParentData(WorldUnitBase unitA, WorldUnitBase unitB)
        {
            this.UnitA = unitA;
            this.UnitB = unitB;
        }
        
    }
    class PlayerMsg
    {
        public WorldUnitBase UnitB { get; set; }
        public PlayerMsgType MsgType { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }


        /// <summary>
        /// Converts an absolute month count into a 1-based year and month. For example, 25 gives
        /// Year 3 (25 / 12 = 2, plus 1) and Month 2 (25 % 12 = 1, plus 1), and 0 gives Year 1,
        /// Month 1.
        /// </summary>
        public PlayerMsg(WorldUnitBase unitB, PlayerMsgType msgType, int month)
        {
            this.UnitB = unitB;
            this.MsgType = msgType;
            this.Year = (month / 12) + 1;
            this.Month = (month % 12) + 1;
        }
    }
}
