// Stand-in for the game 鬼谷八荒's units: world units and their data (property, relations, props,
// lucks, heart), the unit table, the unit actions the mod's hooks patch and the relation tool.
// The patched methods keep the game's parameter names and are never inlined.
using System.Linq;
using System.Runtime.CompilerServices;
using DataUnit;
using Il2CppSystem.Collections.Generic;
using UnhollowerBaseLib;

/// <summary>
/// Models each unit as a WorldUnitBase wrapping a UnitInfoData, which AddUnit registers in both the
/// world table and g.data.unit under one id. Lookups by id give null for a null or unknown id and,
/// unless isAll is set, for dead units; Die only sets a flag. SetRelationUnit writes matching
/// entries on both sides and adds the same intimacy each way. GetAllRelation gathers non-empty ids
/// for one type: FamilyFateMate gives spouse plus lovers, and All gives every list. Props stack per
/// prop id, and DelProps drains stacks in order, removing emptied ones. UnitActionLuckAdd appends a
/// luck with duration -1 stamped with the current month. allLuck builds a new list of born, then
/// added, lucks on each read.
/// </summary>
public enum UnitSexType
{
    None = 0, WorldUnitSex_None = 0,
    Man = 1, WorldUnitSex_Man = 1, 男 = 1,
    Woman = 2, WorldUnitSex_Woman = 2, 女 = 2,
}

public enum UnitRelationType
{
    All, Parent, Children, ChildrenPrivate, Brother, ParentBack, ChildrenBack, BrotherBack,
    Married, Lover, Master, Student, FamilyFateMate, RivalEnemy,
}

/// <summary>The world's units by id; dead units stay in the table until removed.</summary>
public class WorldUnitMgr
{
    public Dictionary<string, WorldUnitBase> allUnit = new Dictionary<string, WorldUnitBase>();

    public WorldUnitBase GetUnit(string unitID, bool isAll) =>
        unitID != null && allUnit.TryGetValue(unitID, out var unit) && (isAll || !unit.isDie) ? unit : null;

    public List<WorldUnitBase> GetUnit(List<string> unitIDs, bool isAll)
    {
        var units = new List<WorldUnitBase>();
        foreach (var id in unitIDs)
        {
            var unit = GetUnit(id, isAll);
            if (unit != null) units.Add(unit);
        }
        return units;
    }

    /// <summary>The living units, with or without the player.</summary>
    public List<WorldUnitBase> GetUnits(bool isIncludePlayer)
    {
        var units = new List<WorldUnitBase>();
        units.AddRange(allUnit.Values.Where(u => !u.isDie && (isIncludePlayer || u != g.world.playerUnit)));
        return units;
    }

    public WorldUnitBase AddUnit(UnitInfoData unitData)
    {
        var unit = new WorldUnitBase();
        unit.data.Init(unitData);
        allUnit[unitData.unitID] = unit;
        g.data.unit.allUnit[unitData.unitID] = unitData;
        return unit;
    }
}

public class WorldUnitBase
{
    public WorldUnitData data = new WorldUnitData();
    public bool isDie;

    /// <summary>Born lucks and added lucks.</summary>
    public List<WorldUnitLuckBase> allLuck
    {
        get
        {
            var lucks = new List<WorldUnitLuckBase>();
            var property = data.unitData.propertyData;
            foreach (var luck in (property.bornLuck ?? new LuckData[0]).Concat(property.addLuck))
                lucks.Add(new WorldUnitLuckBase { luckData = luck });
            return lucks;
        }
    }

    public void Die() { isDie = true; }

    public void CreateAction(UnitActionBase action, bool isCheck)
    {
        action.unit = this;
        action.OnCreate();
    }
}

public class WorldUnitData
{
    public UnitInfoData unitData;
    public PortraitModelData modelData;
    public PortraitModelData battleModelData;

    public void Init(UnitInfoData unitData) { this.unitData = unitData; }

    /// <summary>The model shown for the unit.</summary>
    public void SetModelData(PortraitModelData modelData, PortraitModelData battleModelData)
    {
        this.modelData = modelData;
        this.battleModelData = battleModelData;
    }
}

public class WorldUnitLuckBase
{
    public LuckData luckData;
}

public class UnitTableData
{
    public Dictionary<string, UnitInfoData> allUnit = new Dictionary<string, UnitInfoData>();
}

namespace DataUnit
{
    public class UnitInfoData
    {
        public string unitID = System.Guid.NewGuid().ToString("N");
        public int pointX, pointY;
        public PropertyData propertyData = new PropertyData();
        public RelationData relationData = new RelationData();
        public Il2CppStringArray equips = new[] { "", "", "" };
        public DataProps propData = new DataProps();
        public TaoistHeart heart = new TaoistHeart();
    }

    public class LuckData
    {
        public int id;
        public int duration;
        public int createTime;
    }

    public class PropertyData
    {
        public UnitSexType sex;
        public int gradeID = 1;
        public Il2CppStringArray name = new[] { "", "" };
        public Il2CppReferenceArray<LuckData> bornLuck;
        public System.Collections.Generic.List<LuckData> addLuck = new();
        public PortraitModelData modelData = new PortraitModelData();
        public PortraitModelData battleModelData = new PortraitModelData();
        public Il2CppStructArray<int> hobby;
        public int beauty, inTrait, outTrait1, outTrait2, age, exp;
        public int moodMax, healthMax, energyMax, hpMax, mpMax, spMax, luck, talent, reputation, attack, defense;
        public int basisBlade, basisSpear, basisSword, basisFist, basisPalm, basisFinger;
        public int basisFire, basisWind, basisThunder, basisEarth, basisWood, basisFroze;

        public string GetName() => name[0] + name[1];
    }

    public class RelationData
    {
        public Il2CppStringArray parent = new[] { "", "" };
        public string married = "";
        public List<string> children = new List<string>(), childrenPrivate = new List<string>(), brother = new List<string>();
        public List<string> parentBack = new List<string>(), childrenBack = new List<string>(), brotherBack = new List<string>();
        public List<string> lover = new List<string>(), master = new List<string>(), student = new List<string>();
        public Dictionary<string, float> intimToUnit = new Dictionary<string, float>();
        public float intimToPlayerUnit;

        /// <summary>The ids of one kind of relation; FamilyFateMate is spouse and lovers.</summary>
        public List<string> GetAllRelation(UnitRelationType type, bool isDie)
        {
            var ids = new List<string>();
            void Add(System.Collections.Generic.IEnumerable<string> list) => ids.AddRange(list.Where(id => !string.IsNullOrEmpty(id)));
            if (type == UnitRelationType.Parent || type == UnitRelationType.All) Add(parent);
            if (type == UnitRelationType.Children || type == UnitRelationType.All) Add(children);
            if (type == UnitRelationType.ChildrenPrivate || type == UnitRelationType.All) Add(childrenPrivate);
            if (type == UnitRelationType.Brother || type == UnitRelationType.All) Add(brother);
            if (type == UnitRelationType.ParentBack || type == UnitRelationType.All) Add(parentBack);
            if (type == UnitRelationType.ChildrenBack || type == UnitRelationType.All) Add(childrenBack);
            if (type == UnitRelationType.BrotherBack || type == UnitRelationType.All) Add(brotherBack);
            if (type is UnitRelationType.Married or UnitRelationType.FamilyFateMate or UnitRelationType.All) Add(new[] { married });
            if (type is UnitRelationType.Lover or UnitRelationType.FamilyFateMate or UnitRelationType.All) Add(lover);
            if (type == UnitRelationType.Master || type == UnitRelationType.All) Add(master);
            if (type == UnitRelationType.Student || type == UnitRelationType.All) Add(student);
            return ids;
        }

        /// <summary>Enemies: the units this one's intimacy to is below zero.</summary>
        public IntimUnitData GetIntimUnitData(bool isDie, bool isPlayer)
        {
            var intim = new IntimUnitData();
            intim.enemyUnits.AddRange(intimToUnit.Where(i => i.Value < 0).Select(i => g.world.unit.GetUnit(i.Key, true)).Where(u => u != null));
            return intim;
        }

        public void AddIntim(string unitID, float value, int type, string reason, bool isShow) =>
            intimToUnit[unitID] = GetIntim(unitID) + value;

        public float GetIntim(string unitID) => intimToUnit.TryGetValue(unitID, out var value) ? value : 0;

        public void ClearIntim(string unitID) => intimToUnit.Remove(unitID);

        public class IntimUnitData
        {
            public List<WorldUnitBase> enemyUnits = new List<WorldUnitBase>();
        }
    }

    public class TaoistHeart
    {
        public enum HeartState { None, 修行中 }

        public HeartState state;

        public bool IsHeroes() => state != HeartState.None;
        public void InitHeart(WorldUnitBase unit, object heroesData, int a, int b) { }
        public void InitSkillHeart(WorldUnitBase unit) { }
        public void InitHeroesLevel(WorldUnitBase unit) { }
    }
}

/// <summary>A unit's props: counts by prop id, each stack with a sole id.</summary>
public class DataProps
{
    public List<PropsData> allProps = new List<PropsData>();

    public class PropsData
    {
        public string soleID = System.Guid.NewGuid().ToString("N");
        public int propsID;
        public int propsCount;
        public ConfItemPropsItem propsItem => g.conf.itemProps.GetItem(propsID);
    }

    public int GetPropsNum(int propsID) => allProps.Where(p => p.propsID == propsID).Sum(p => p.propsCount);

    public PropsData GetProps(string soleID) => allProps.FirstOrDefault(p => p.soleID == soleID);

    public PropsData AddProps(int propsID, int count, string source)
    {
        var props = allProps.FirstOrDefault(p => p.propsID == propsID);
        if (props == null) allProps.Add(props = new PropsData { propsID = propsID });
        props.propsCount += count;
        return props;
    }

    public void DelProps(int propsID, int count)
    {
        foreach (var props in allProps.Where(p => p.propsID == propsID).ToList())
        {
            var del = System.Math.Min(count, props.propsCount);
            props.propsCount -= del;
            count -= del;
            if (props.propsCount == 0) allProps.Remove(props);
        }
    }
}

public class WorldInitNPCTool
{
    /// <summary>Sets a relation both ways, with the intimacy both ways.</summary>
    public static void SetRelationUnit(WorldUnitBase unitA, WorldUnitBase unitB, UnitRelationType type, int intim)
    {
        RelationData a = unitA.data.unitData.relationData, b = unitB.data.unitData.relationData;
        string idA = unitA.data.unitData.unitID, idB = unitB.data.unitData.unitID;
        void SetParent(RelationData child, string parentID) { child.parent[child.parent[0] == "" ? 0 : 1] = parentID; }
        switch (type)
        {
            case UnitRelationType.Parent: SetParent(a, idB); b.children.Add(idA); break;
            case UnitRelationType.Children: a.children.Add(idB); SetParent(b, idA); break;
            case UnitRelationType.ChildrenPrivate: a.childrenPrivate.Add(idB); SetParent(b, idA); break;
            case UnitRelationType.Brother: a.brother.Add(idB); b.brother.Add(idA); break;
            case UnitRelationType.ParentBack: a.parentBack.Add(idB); b.childrenBack.Add(idA); break;
            case UnitRelationType.ChildrenBack: a.childrenBack.Add(idB); b.parentBack.Add(idA); break;
            case UnitRelationType.BrotherBack: a.brotherBack.Add(idB); b.brotherBack.Add(idA); break;
            case UnitRelationType.Married: a.married = idB; b.married = idA; break;
            case UnitRelationType.Lover: a.lover.Add(idB); b.lover.Add(idA); break;
            case UnitRelationType.Master: a.master.Add(idB); b.student.Add(idA); break;
            case UnitRelationType.Student: a.student.Add(idB); b.master.Add(idA); break;
        }
        a.AddIntim(idB, intim, 0, "", false);
        b.AddIntim(idA, intim, 0, "", false);
    }
}

public class UnitActionBase
{
    public WorldUnitBase unit;
    public virtual void OnCreate() { }
}

public class UnitActionFeedbackBase : UnitActionBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(WorldUnitBase unit)
    {
        this.unit = unit;
        OnCreate();
    }
}

/// <summary>Feedback to dual cultivation: state 1 is accepted.</summary>
public class UnitActionFeedback1031 : UnitActionFeedbackBase
{
    public int state;
    public WorldUnitBase trainsUnit;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnCreate() { }
}

public class UnitActionRoleTrains : UnitActionBase
{
    public bool isForceTrains;
    public WorldUnitBase npcUnit;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnd() { }
}

public class BattleSkillValueData
{
    public WorldUnitBase unit;
    public BattleSkillValueData(WorldUnitBase unit) { this.unit = unit; }
}

/// <summary>Adds a luck to the unit it is created on.</summary>
public class UnitActionLuckAdd : UnitActionBase
{
    public int luckID;
    public BattleSkillValueData skillValueData;

    public UnitActionLuckAdd(int luckID) { this.luckID = luckID; }

    public override void OnCreate() =>
        unit.data.unitData.propertyData.addLuck.Add(new LuckData { id = luckID, duration = -1, createTime = g.world.run.roundMonth });
}
