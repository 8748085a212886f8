// The host's part: what the game and MelonLoader do. It builds a small world, starts the mod through
// the MelonLoader stand-in, and turns each command into the game event or action it names.
using System;
using System.IO;
using System.Linq;
using DataUnit;
using MelonLoader;
using MIROVIA;
using Newtonsoft.Json;

/// <summary>
/// Builds a fixed test world, starts the mod against it, and turns each text command into the game
/// call or event it names, printing what changed. Build resets the game and fills the conf tables
/// and units. Start must follow it, since it reads the save into the fresh data and then loads the
/// mod and fires the scene and UI events. Run then handles one command at a time and, after each,
/// prints any letters or month logs the command added to the world data. Units are found by full
/// name or fixed id through Unit.
/// </summary>
public static class Host
{
    /// <summary>
    /// Computed on every read; Start reads the save from here and the save command writes it back.
    /// </summary>
    public static string SavePath => Path.Combine(MelonUtils.GameDirectory, "save.json");

    /// <summary>A new game: the world with fixed ids and the table rows the ini's ids name.</summary>
    public static void Build()
    {
        // Replaces every manager, so all later rows and units go into a clean game; anything added
        // before this call is lost.
        g.NewGame();
        int abortionID = int.Parse(IniHelper.Read("Props", "AbortionID", "10001"));
        // Split always yields at least one entry, so contraceptiveIDs[0] below exists; an empty or
        // non-numeric entry throws FormatException, and Build runs outside the command loop's try.
        var contraceptiveIDs = IniHelper.Read("Props", "ContraceptiveID", "10001").Split(',').Select(int.Parse).ToArray();
        AddItem(abortionID, "堕胎药", IniHelper.Read("Props", "AbortionNum", "10"));
        // Every contraceptive id gets the same name and the same market amount.
        foreach (var id in contraceptiveIDs) AddItem(id, IniHelper.Read("Props", "ContraceptiveName", "避孕药"), IniHelper.Read("Props", "ContraceptiveNum", "10"));
        // This row's {0} and {1} are filled from a log's subValues when Run prints month logs.
        g.conf.roleLogLocal.AddItem(new ConfRoleLogLocalItem { id = int.Parse(IniHelper.Read("Interface", "ChildrenDieMonthLogSubID", "1435432805")), ch = "{0}与{1}的孩子没能保住。" });

        // The player also becomes the left unit of every drama command.
        var player = g.world.playerUnit = AddUnit("player", "李", "逍遥", UnitSexType.Man, 3);
        // The relation and the intimacy of 200 are written on both units.
        WorldInitNPCTool.SetRelationUnit(player, AddUnit("wife", "赵", "灵儿", UnitSexType.Woman, 3), UnitRelationType.Married, 200);
        WorldInitNPCTool.SetRelationUnit(player, AddUnit("lover", "林", "月如", UnitSexType.Woman, 3), UnitRelationType.Lover, 150);
        // Gives this unit one abortion item.
        AddUnit("anu", "阿", "奴", UnitSexType.Woman, 2).data.unitData.propData.AddProps(abortionID, 1, "");
        var sumei = AddUnit("sumei", "苏", "媚", UnitSexType.Woman, 2).data.unitData;
        // Links the first equip slot to the stack's sole id; AddProps returns the existing stack
        // if one with that prop id already exists.
        sumei.equips[0] = sumei.propData.AddProps(contraceptiveIDs[0], 1, "").soleID;
        AddUnit("jiu", "酒", "剑仙", UnitSexType.Man, 3);
    }

    /// <summary>What the game and MelonLoader do at start: read the save, load the mod, load the scenes, open the map.</summary>
    public static void Start()
    {
        // The whole mod data object is replaced before the mod loads, so code run from here on
        // sees the saved values.
        if (File.Exists(SavePath)) g.data.obj = JsonConvert.DeserializeObject<DataObj>(File.ReadAllText(SavePath));
        MelonHandler.LoadMod(typeof(HTMain).Assembly);
        MelonHandler.OnSceneWasLoaded(0, "Title");
        MelonHandler.OnSceneWasLoaded(1, "World");
        // OpenUI fires OneOpenUIEnd_MapMain, so any handler registered for it runs here, after
        // both scene calls.
        g.ui.OpenUI<UIMapMain>(UIType.MapMain);
    }

    /// <summary>
    /// Adds the item to the props, local text and market tables. For id 10001 the props row's name
    /// is the key "item_10001", which maps to the given text. A repeated id overwrites its rows.
    /// </summary>
    private static void AddItem(int id, string name, string amountMax)
    {
        g.conf.itemProps.AddItem(new ConfItemPropsItem { id = id, name = "item_" + id });
        g.conf.localText.allText["item_" + id] = new ConfLocalTextItem { ch = name };
        g.conf.townMarketItem.AddItem(new ConfTownMarketItemItem { id = id, level = "1", amountMin = 1, amountMax = int.Parse(amountMax) });
    }

    private static WorldUnitBase AddUnit(string id, string surname, string name, UnitSexType sex, int grade)
    {
        // The random id and name made here are overwritten below, so commands can name the unit by
        // a fixed id such as "wife" or by a full name such as "赵灵儿".
        var data = g.conf.roleAttributeCoefficient.RandomInitNPCUnit((int)sex, grade, 100);
        g.conf.roleAttributeCoefficient.UnitRandomProperty(data, 100);
        data.unitID = id;
        data.propertyData.name = new[] { surname, name };
        return g.world.unit.AddUnit(data);
    }

    /// <summary>
    /// Matches the surname plus given name or the unit id and takes the first match; no match
    /// throws ArgumentException, whose message the command loop prints.
    /// </summary>
    public static WorldUnitBase Unit(string name) =>
        g.world.unit.allUnit.Values.FirstOrDefault(u => u.data.unitData.propertyData.GetName() == name || u.data.unitData.unitID == name)
        ?? throw new ArgumentException("没有这个角色：" + name);

    /// <summary>One command: a thing that happens in the game; prints what the player would see.</summary>
    public static void Run(string line)
    {
        // A blank line returns at once; a command missing its arguments throws
        // IndexOutOfRangeException when words[1] or words[2] is read.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Counts taken before the command, so the loops at the end print only entries the command
        // appended.
        int letters = g.data.dataWorld.data.allLetter.Count, logs = g.data.dataWorld.data.monthLog.Count;
        switch (words[0])
        {
            case "trains":
                // Init stores the named unit and calls OnCreate, with the player as trainsUnit and
                // state 1.
                new UnitActionFeedback1031 { state = 1, trainsUnit = g.world.playerUnit }.Init(Unit(words[1]));
                break;
            case "force":
                new UnitActionRoleTrains { unit = Unit(words[1]), npcUnit = Unit(words[2]), isForceTrains = true }.OnEnd();
                break;
            case "month":
                // The count defaults to 1; zero or a negative count runs no month, yet the date
                // still prints.
                for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                {
                    g.world.run.roundMonth++;
                    g.events.Emit(EGameType.WorldRunEnd);
                }
                // roundMonth counts from 0: a value of 13 prints year 2, month 2.
                Console.WriteLine("第{0}年{1}月", g.world.run.roundMonth / 12 + 1, g.world.run.roundMonth % 12 + 1);
                break;
            case "save":
                // Fired before serializing, so handlers can write into g.data.obj and have it
                // saved.
                g.events.Emit(EGameType.SaveData);
                File.WriteAllText(SavePath, JsonConvert.SerializeObject(g.data.obj));
                Console.WriteLine("已存档：" + SavePath);
                break;
            case "drama":
                // words[2] such as "addExp_30" is split into "addExp" and "30", and the drama's
                // AddExp adds 30 to the player's exp.
                var drama = Drama(g.world.playerUnit, Unit(words[1]), words[2]);
                Console.WriteLine("剧情左:{0} 右:{1} 玩家经验:{2}", Name(drama.data.dramaData.unitLeft), Name(drama.data.dramaData.unitRight), g.world.playerUnit.data.unitData.propertyData.exp);
                break;
            case "bigtexture":
                var ui = BigTexture(words[1]);
                Console.WriteLine("背景图显示:{0}", ui.imgBG1.enabled);
                // Lists each child of the background image with its video player and rect size.
                foreach (var child in ui.imgBG1.gameObject.transform.children)
                {
                    var video = child.gameObject.GetComponent<UnityEngine.Video.VideoPlayer>();
                    var rect = child.gameObject.GetComponent<UnityEngine.RectTransform>();
                    Console.WriteLine("视频:{0} 大小:{1}x{2} 循环:{3} 音量:{4} 播放:{5}", video.url, rect.sizeDelta.x, rect.sizeDelta.y, video.isLooping, video.directAudioVolume, video.isPlaying);
                }
                break;
            case "market":
                // The level comes from words[1], and the town is always the main town.
                var market = Market(int.Parse(words[1]), true);
                Console.WriteLine("坊市商品：" + string.Join("，", market.data.props.Select(id => id + "×" + market.data.playerPropsCount[id])));
                break;
            case "units":
                foreach (var unit in g.world.unit.allUnit.Values) PrintUnit(unit);
                break;
            default:
                Console.WriteLine("未知命令：" + words[0]);
                break;
        }
        foreach (var letter in g.data.dataWorld.data.allLetter.Skip(letters))
            Console.WriteLine("[信件] {0} 寄来 {1}", letter.sendUnitName, letter.letterID);
        // Each sub log id's text gets its own values. With the row added in Build and values 李逍遥
        // and 赵灵儿, this prints 李逍遥与赵灵儿的孩子没能保住。; an id with no row prints empty text.
        foreach (var log in g.data.dataWorld.data.monthLog.Skip(logs))
            Console.WriteLine("[月志] " + string.Join(" ", log.subIDs.Select((id, i) => string.Format(g.conf.roleLogLocal.GetItem(id)?.ch ?? "", log.subValues[i]))));
    }

    /// <summary>A drama with these units left and right runs its function addExp_…</summary>
    public static DramaFunction Drama(WorldUnitBase left, WorldUnitBase right, string function)
    {
        var drama = new DramaFunction();
        drama.data.dramaData.unitLeft = left;
        drama.data.dramaData.unitRight = right;
        drama.AddExp(function.Split('_'));
        return drama;
    }

    public static UIDramaBigTexture BigTexture(string background)
    {
        var ui = new UIDramaBigTexture();
        // The field name backgroud is spelled as the conf item's field is.
        ui.item.backgroud = background;
        ui.UpdateUI();
        return ui;
    }

    /// <summary>A town's market of that level is built.</summary>
    public static MapBuildTownMarket Market(int level, bool isMainTown)
    {
        var town = new MapBuildTown();
        town.buildTownData.isMainTown = isMainTown;
        town.buildData.level = level;
        var market = new MapBuildTownMarket();
        // The sub data starts empty, so any props the market command prints were added while Init
        // ran.
        market.Init(town, MapBuildSubType.TownMarket, new DataBuildBase.BuildSubData());
        return market;
    }

    /// <summary>
    /// A null unit gives null, so callers can fall back to the id.
    /// </summary>
    private static string Name(WorldUnitBase unit) => unit?.data.unitData.propertyData.GetName();

    private static void PrintUnit(WorldUnitBase unit)
    {
        var data = unit.data.unitData;
        // All and FamilyFateMate are skipped because GetAllRelation would repeat ids already
        // listed under the other types. RivalEnemy is skipped too, since it has no list there. Ids
        // of units not in the table print as the raw id.
        var relations = Enum.GetValues<UnitRelationType>().Where(t => t is not (UnitRelationType.All or UnitRelationType.FamilyFateMate or UnitRelationType.RivalEnemy))
            .Select(t => (t, ids: data.relationData.GetAllRelation(t, true))).Where(r => r.ids.Count > 0)
            .Select(r => r.t + ":" + string.Join("/", r.ids.Select(id => Name(g.world.unit.GetUnit(id, true)) ?? id)));
        Console.WriteLine("{0} {1} {2} 境界{3} {4} 关系[{5}] 气运[{6}] 道具[{7}] 颜值{8} 身形{9}", data.unitID, data.propertyData.GetName(), data.propertyData.sex,
            data.propertyData.gradeID, unit.isDie ? "已死" : "在世", string.Join(" ", relations),
            string.Join(" ", unit.allLuck.Select(l => l.luckData.id)), string.Join(" ", data.propData.allProps.Select(p => p.propsID + "×" + p.propsCount)), data.propertyData.beauty, data.propertyData.modelData.body);
    }
}
