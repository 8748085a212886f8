// Stand-in for the game 鬼谷八荒's dramas (drama functions, the dynamic drama UI, the big-texture
// drama UI) and the town market. UICustomDramaDyn.OpenUI() shows the drama on the console.
// The patched methods keep the game's parameter names and are never inlined.
using System;
using System.Runtime.CompilerServices;
using Il2CppSystem.Collections.Generic;
using UnhollowerBaseLib;

/// <summary>
/// Holds the drama, big-texture and town-market types. AddExp adds values[1] to the player's exp
/// when it parses as an integer. OpenUI prints the drama, then registers it as the DramaDyn UI.
/// UpdateUI only enables the background image, and market Init only stores the town and sub data.
/// </summary>
public class DramaDynData
{
    public WorldUnitBase unitLeft;
    public WorldUnitBase unitRight;
    public string unitLeftName;
    public string unitRightName;
    public Dictionary<int, string> dialogueText = new Dictionary<int, string>();
}

public class DramaData
{
    public DramaDynData dramaData = new DramaDynData();
}

public class DramaFunction
{
    public DramaData data = new DramaData();

    /// <summary>The game's own addExp: the player gains the experience in values[1].</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddExp(Il2CppStringArray values)
    {
        if (values.Count > 1 && int.TryParse(values[1], out var exp))
            g.world.playerUnit.data.unitData.propertyData.exp += exp;
    }
}

public class UICustomDramaDyn
{
    public int dramaID;
    public DramaDynData dramaData = new DramaDynData();

    public UICustomDramaDyn(int dramaID) { this.dramaID = dramaID; }

    public void OpenUI()
    {
        string Name(WorldUnitBase unit, string name) => name ?? unit?.data.unitData.propertyData.GetName() ?? "";
        Console.WriteLine("[剧情] {0} 左:{1} 右:{2} {3}", dramaID, Name(dramaData.unitLeft, dramaData.unitLeftName),
            Name(dramaData.unitRight, dramaData.unitRightName), string.Join(" ", dramaData.dialogueText.Values));
        g.ui.Open(UIType.DramaDyn, this);
    }
}

public class ConfDramaBigTextureItem
{
    public string backgroud = "";
    public string openFunction = "";
    public string function = "";
}

public class UIDramaBigTexture
{
    public ConfDramaBigTextureItem item = new ConfDramaBigTextureItem();
    public UnityEngine.UI.Image imgBG1 = new UnityEngine.GameObject("imgBG1").AddComponent<UnityEngine.UI.Image>();

    /// <summary>Shows the drama's background image.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateUI() { imgBG1.enabled = true; }
}

public enum MapBuildSubType { TownMarket }

public class DataBuildBase
{
    public int level;

    public class BuildSubData
    {
        public List<int> props = new List<int>();
        public Dictionary<int, int> playerPropsCount = new Dictionary<int, int>();
    }
}

public class DataBuildTown
{
    public bool isMainTown;
}

public class MapBuildBase
{
    public DataBuildBase buildData = new DataBuildBase();
}

public class MapBuildTown : MapBuildBase
{
    public DataBuildTown buildTownData = new DataBuildTown();
}

public class MapBuildTownMarket
{
    public MapBuildTown town;
    public DataBuildBase.BuildSubData data;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(MapBuildBase mainBuild, MapBuildSubType buildType, DataBuildBase.BuildSubData buildData)
    {
        town = (MapBuildTown)mainBuild;
        data = buildData;
    }
}
