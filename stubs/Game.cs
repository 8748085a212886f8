// Stand-in for the game 鬼谷八荒 (Tale of Immortal): its global `g` (world, data, conf, events, ui,
// sounds), the saved data, the conf tables and the events. Plain behaviour only; the random tables
// pick from a few plain rows or ranges, and the host (example, tests) adds the rows its ini names.
using System;
using System.Linq;
using DataUnit;
using Il2CppSystem.Collections.Generic;

/// <summary>
/// Keeps the whole game state in static fields of g, which the static constructor fills and NewGame
/// replaces with fresh managers, dropping units, conf rows, event handlers and open UIs. Events are
/// keyed by name: On appends a handler, and Emit calls a copy of that list, so handlers added
/// during an Emit wait for the next one. Opening a UI stores it by type name, then emits
/// OneOpenUIEnd_ plus that name. DataObj maps section and key to text, with an empty string for a
/// missing key. Conf tables map id to row, replacing a repeated id and giving null for an unknown
/// one. The NPC factory gives a new unit a random dress, name and two born lucks; its beauty is the
/// sum of the five face parts' beauty.
/// </summary>
public static class g
{
    public static WorldMgr world;
    public static DataMgr data;
    public static ConfMgr conf;
    public static EventsMgr events;
    public static UIMgr ui;
    public static SoundsMgr sounds;

    static g() { NewGame(); }

    /// <summary>A new, empty game.</summary>
    public static void NewGame()
    {
        world = new WorldMgr(); data = new DataMgr(); conf = new ConfMgr();
        events = new EventsMgr(); ui = new UIMgr(); sounds = new SoundsMgr();
    }
}

public class WorldMgr
{
    public WorldUnitBase playerUnit;
    public WorldUnitMgr unit = new WorldUnitMgr();
    public WorldRun run = new WorldRun();
}

public class WorldRun
{
    public int roundMonth;
}

public class SoundsMgr
{
    public float volumeVocal = 0.8f;
}

/// <summary>Game events by name; the host fires them.</summary>
public class EGameType
{
    public readonly string name;
    public EGameType(string name) { this.name = name; }
    public static readonly EGameType SaveData = new EGameType("SaveData");
    public static readonly EGameType WorldRunEnd = new EGameType("WorldRunEnd");
    public static EGameType OneOpenUIEnd(UIType uiType) => new EGameType("OneOpenUIEnd_" + uiType.name);
}

public class EventsMgr
{
    public readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Action>> allEvents = new();

    public void On(EGameType key, Action call, int order, bool isOnce)
    {
        if (!allEvents.ContainsKey(key.name)) allEvents[key.name] = new();
        allEvents[key.name].Add(call);
    }

    public void Emit(EGameType key)
    {
        if (allEvents.TryGetValue(key.name, out var calls))
            foreach (var call in calls.ToList()) call();
    }
}

public class UIType
{
    public readonly string name;
    public UIType(string name) { this.name = name; }
    public static readonly UIType MapMain = new UIType("MapMain");
    public static readonly UIType DramaDyn = new UIType("DramaDyn");
}

public class UIMapMain { }

/// <summary>Open UIs by type; opening one fires OneOpenUIEnd for it.</summary>
public class UIMgr
{
    public readonly System.Collections.Generic.Dictionary<string, object> allUI = new();

    public T GetUI<T>(UIType uiType) where T : class => allUI.TryGetValue(uiType.name, out var ui) ? ui as T : null;

    public T OpenUI<T>(UIType uiType) where T : class, new() => Open(uiType, new T());

    public T Open<T>(UIType uiType, T ui)
    {
        allUI[uiType.name] = ui;
        g.events.Emit(EGameType.OneOpenUIEnd(uiType));
        return ui;
    }
}

public class DataMgr
{
    public DataObj obj = new DataObj();
    public DataWorld dataWorld = new DataWorld();
    public DataGloble globle = new DataGloble();
    public DataUnitDie unitDie = new DataUnitDie();
    public UnitTableData unit = new UnitTableData();
}

/// <summary>Saved key/value data of mods: section, key, text.</summary>
public class DataObj
{
    public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> data = new();

    public bool ContainsKey(string section, string key) => data.TryGetValue(section, out var keys) && keys.ContainsKey(key);
    public string GetString(string section, string key) => ContainsKey(section, key) ? data[section][key] : "";

    public void SetString(string section, string key, string value)
    {
        if (!data.ContainsKey(section)) data[section] = new();
        data[section][key] = value;
    }
}

public class DataGloble
{
    public GameSetting gameSetting = new GameSetting();

    public class GameSetting
    {
        public bool dynPortraitEnabled;
        public bool dynPortraitPlayAnimEnabled;
    }
}

public class DataUnitDie
{
    public System.Collections.Generic.List<string> allDieUnitID = new();
    public System.Collections.Generic.Dictionary<string, UnitInfoData> allDieUnit = new();

    public void AddUnitDie(WorldUnitBase unit) => allDieUnitID.Add(unit.data.unitData.unitID);
    public void AddUnitDieInfoData(WorldUnitBase unit) => allDieUnit[unit.data.unitData.unitID] = unit.data.unitData;
}

public class DataWorld
{
    public World data = new World();

    public class World
    {
        public NewTipData newTip = new NewTipData();
        public List<LetterData> allLetter = new List<LetterData>();
        public List<DataUnitLog.LogData.LogItemData> monthLog = new List<DataUnitLog.LogData.LogItemData>();

        public class NewTipData
        {
            public Dictionary<string, GroupData> allNewTip = new Dictionary<string, GroupData>();

            public class GroupData
            {
                public List<string> openNewTip;
            }
        }

        public class LetterData
        {
            public string soleID;
            public string sendUnitName;
            public string sendUnitID;
            public int month;
            public int state;
            public UnhollowerBaseLib.Il2CppStringArray values;
            public int letterID;
        }
    }
}

public class DataUnitLog
{
    public class LogData
    {
        public class LogItemData
        {
            public int month;
            public System.Collections.Generic.List<int> mainIDs = new();
            public System.Collections.Generic.List<int> subIDs = new();
            /// <summary>each sub log's values, which fill {0}, {1}… of its text</summary>
            public System.Collections.Generic.List<string[]> subValues = new();

            public void AddLogMain(int id, string[] values, string[] units) => mainIDs.Add(id);
            public void AddLogSub(int id, string[] values, string[] units) { subIDs.Add(id); subValues.Add(values ?? new string[0]); }
        }
    }
}

public class ConfMgr
{
    public ConfRoleCreateCharacter roleCreateCharacter = new ConfRoleCreateCharacter();
    public ConfRoleCreateHobby roleCreateHobby = new ConfRoleCreateHobby();
    public ConfBase<ConfRoleLogLocalItem> roleLogLocal = new ConfBase<ConfRoleLogLocalItem>();
    public ConfLocalText localText = new ConfLocalText();
    public ConfBase<ConfTownMarketItemItem> townMarketItem = new ConfBase<ConfTownMarketItemItem>();
    public ConfBase<ConfItemPropsItem> itemProps = new ConfBase<ConfItemPropsItem>();
    public ConfRoleDress roleDress = new ConfRoleDress();
    public ConfRoleAttributeCoefficient roleAttributeCoefficient = new ConfRoleAttributeCoefficient();
}

public class ConfBaseItem
{
    public int id;
}

/// <summary>A conf table: rows by id; a missing row is null.</summary>
public class ConfBase<T> where T : ConfBaseItem
{
    public readonly System.Collections.Generic.Dictionary<int, T> allConfDic = new();

    public T GetItem(int id) => allConfDic.TryGetValue(id, out var item) ? item : null;
    public void AddItem(T item) => allConfDic[item.id] = item;

    protected System.Collections.Generic.List<T> Pick(System.Collections.Generic.IEnumerable<T> rows, int count) =>
        rows.OrderBy(_ => Random.Shared.Next()).Take(count).ToList();
}

public class ConfRoleLogLocalItem : ConfBaseItem
{
    public string ch;
}

public class ConfTownMarketItemItem : ConfBaseItem
{
    public string level;
    public int amountMin;
    public int amountMax;
}

public class ConfItemPropsItem : ConfBaseItem
{
    /// <summary>key of the item's name in localText</summary>
    public string name;
}

public class ConfLocalText
{
    public System.Collections.Generic.Dictionary<string, ConfLocalTextItem> allText = new();
}

public class ConfLocalTextItem
{
    public string ch;
}

public class ConfRoleCreateCharacterItem : ConfBaseItem
{
    /// <summary>1 inner trait, 2 outer trait</summary>
    public int type;
}

public class ConfRoleCreateCharacter : ConfBase<ConfRoleCreateCharacterItem>
{
    public ConfRoleCreateCharacter()
    {
        for (int i = 1; i <= 6; i++)
        {
            AddItem(new ConfRoleCreateCharacterItem { id = 100 + i, type = 1 });
            AddItem(new ConfRoleCreateCharacterItem { id = 200 + i, type = 2 });
        }
    }

    public System.Collections.Generic.List<ConfRoleCreateCharacterItem> RandomItem(int type, int count) =>
        Pick(allConfDic.Values.Where(item => item.type == type), count);
}

public class ConfRoleCreateHobbyItem : ConfBaseItem { }

public class ConfRoleCreateHobby : ConfBase<ConfRoleCreateHobbyItem>
{
    public ConfRoleCreateHobby()
    {
        for (int i = 1; i <= 8; i++) AddItem(new ConfRoleCreateHobbyItem { id = 300 + i });
    }

    public System.Collections.Generic.List<ConfRoleCreateHobbyItem> RandomItem(int count) => Pick(allConfDic.Values, count);
}

public class ConfRoleDress
{
    public class DressData
    {
        public PortraitModelData modelData;
        public PortraitModelData battleModelData;
    }

    /// <summary>A random dress: body 1..20, face parts and their beauty at random.</summary>
    public DressData RandomDress(int sex, bool isPlayer, int grade, bool isNew)
    {
        var r = Random.Shared;
        var model = new PortraitModelData
        {
            body = r.Next(1, 21), eyes = r.Next(1, 21), eyebrows = r.Next(1, 21), mouth = r.Next(1, 21), nose = r.Next(1, 21), head = r.Next(1, 21),
            eyesBeauty = r.Next(0, 201), eyebrowsBeauty = r.Next(0, 201), mouthBeauty = r.Next(0, 201), noseBeauty = r.Next(0, 201), headBeauty = r.Next(0, 201),
        };
        return new DressData { modelData = model, battleModelData = new PortraitModelData { body = model.body } };
    }

    /// <summary>Beauty of a face: the sum of its parts' beauty.</summary>
    public int GetBeautyValue(PortraitModelData m) => m.eyesBeauty + m.eyebrowsBeauty + m.mouthBeauty + m.noseBeauty + m.headBeauty;
}

public class PortraitModelData
{
    public int body, head, headBeauty;
    public int eyes, eyesBeauty, eyebrows, eyebrowsBeauty, mouth, mouthBeauty, nose, noseBeauty;
    public float eyesOffsetY, eyebrowsOffsetY, mouthOffsetY, noseOffsetY;
}

public class ConfRoleAttributeCoefficient
{
    private static readonly string[] surnames = { "李", "王", "张", "刘", "陈", "杨" };
    private static readonly string[] givenNames = { "云", "月", "青", "霜", "风", "雪", "安", "宁" };

    /// <summary>A new NPC's data: new id, random name, the sex and grade, a random dress, two born lucks.</summary>
    public UnitInfoData RandomInitNPCUnit(int sex, int grade, int level)
    {
        var r = Random.Shared;
        var dress = g.conf.roleDress.RandomDress(sex, false, grade, true);
        var data = new UnitInfoData();
        data.unitID = System.Guid.NewGuid().ToString("N");
        data.propertyData.sex = (UnitSexType)sex;
        data.propertyData.gradeID = grade;
        data.propertyData.name = new[] { surnames[r.Next(surnames.Length)], givenNames[r.Next(givenNames.Length)] };
        data.propertyData.modelData = dress.modelData;
        data.propertyData.battleModelData = dress.battleModelData;
        data.propertyData.beauty = g.conf.roleDress.GetBeautyValue(dress.modelData);
        data.propertyData.bornLuck = new[] { new LuckData { id = r.Next(400, 410), duration = -1 }, new LuckData { id = r.Next(410, 420), duration = -1 } };
        return data;
    }

    /// <summary>Random attributes, up to the given level.</summary>
    public void UnitRandomProperty(UnitInfoData data, int level)
    {
        var r = Random.Shared;
        var p = data.propertyData;
        p.moodMax = r.Next(50, level + 51); p.healthMax = r.Next(50, level + 51); p.energyMax = r.Next(50, level + 51);
        p.hpMax = r.Next(100, level * 10 + 101); p.mpMax = r.Next(100, level * 10 + 101); p.spMax = r.Next(100, level * 10 + 101);
        p.luck = r.Next(0, level + 1); p.talent = r.Next(0, level + 1); p.reputation = r.Next(0, level + 1);
        p.attack = r.Next(10, level + 11); p.defense = r.Next(10, level + 11);
        p.basisBlade = r.Next(0, level + 1); p.basisSpear = r.Next(0, level + 1); p.basisSword = r.Next(0, level + 1);
        p.basisFist = r.Next(0, level + 1); p.basisPalm = r.Next(0, level + 1); p.basisFinger = r.Next(0, level + 1);
        p.basisFire = r.Next(0, level + 1); p.basisWind = r.Next(0, level + 1); p.basisThunder = r.Next(0, level + 1);
        p.basisEarth = r.Next(0, level + 1); p.basisWood = r.Next(0, level + 1); p.basisFroze = r.Next(0, level + 1);
    }
}
