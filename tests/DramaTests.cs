/*
 * Calls drama functions by their "addExp_" names through Host.Drama and checks what each one sets.
 * The calls run between the player and a unit or between two named units. The results checked are
 * Global.UnitA and UnitB, the open drama's sides, relations, names, dress, deaths, pregnancies and
 * abortions. Host.BigTexture runs "|"-separated functions through the big-texture UI, and
 * Host.Market builds town markets. Game.Ends fails any call that has not returned within five
 * seconds.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataUnit;
using MelonLoader;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>Drama functions through DramaFunction.AddExp, the big-texture video, the town market.</summary>
    public class DramaTests
    {
        static DramaDynData Drama(string right, string function) => Drama("player", right, function);

        static DramaDynData Drama(string left, string right, string function) =>
            Host.Drama(Game.Unit(left), Game.Unit(right), function).data.dramaData;

        /// <summary>
        /// Null-safe, so an empty side or global compares as null.
        /// </summary>
        static string ID(WorldUnitBase unit) => unit?.data.unitData.unitID;

        static RelationData Relation(string name) => Game.Unit(name).data.unitData.relationData;

        [Fact]
        public void TwoValuesReachTheGamesAddExpAndMoreRunTheFunctionInstead()
        {
            Game.Start();
            // "addExp_100" has two underscore parts and reaches the game's own experience gain. A
            // string with more parts runs the named function with the remaining parts as
            // arguments, here side, surname and given name.
            Drama("赵灵儿", "addExp_100");
            Drama("赵灵儿", "addExp_ChangeName_right_赵_雅");
            Assert.Equal(100, Game.Unit("李逍遥").data.unitData.propertyData.exp);
            Assert.Equal("赵雅", Game.Unit("wife").data.unitData.propertyData.GetName());
        }

        [Fact]
        public void ActorFunctionsPickParentsAndRelationsForTheDrama()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            Host.Run("trains 林月如");
            var mothers = new[] { "wife", "lover" };

            // ShowUnit_1_2 places the two mothers picked by RandomMother_1 on the sides in either
            // order. OrderBy puts "wife" first before comparing.
            Drama("酒剑仙", "addExp_RandomMother_1");
            var drama = Drama("酒剑仙", "addExp_ShowUnit_1_2");
            Assert.Equal(mothers, new[] { ID(drama.unitLeft), ID(drama.unitRight) }.OrderBy(id => id != "wife"));

            Global.UnitA = Global.UnitB = null;
            // Both globals are cleared first, so the big-texture path must set them itself.
            Host.BigTexture("addExp_RandomMother");
            Assert.Equal(mothers, new[] { ID(Global.UnitA), ID(Global.UnitB) }.OrderBy(id => id != "wife"));

            // RandomParent_0_2 puts a mother in UnitB. ShowUnit_2_1_0 then shows the player on the
            // left and that mother on the right.
            Drama("酒剑仙", "addExp_RandomParent_0_2");
            Assert.Contains(ID(Global.UnitB), mothers);
            drama = Drama("酒剑仙", "addExp_ShowUnit_2_1_0");
            Assert.Equal("player", ID(drama.unitLeft));
            Assert.Contains(ID(drama.unitRight), mothers);

            // RandomNPC_0_1 leaves jiu in UnitA and UnitB empty. RandomNPC_0 picks one of the
            // three non-player units.
            Drama("酒剑仙", "addExp_RandomNPC_0_1");
            Assert.Equal(("jiu", null), (ID(Global.UnitA), ID(Global.UnitB)));
            Drama("酒剑仙", "addExp_RandomNPC_0");
            Assert.Contains(ID(Global.UnitA), new[] { "wife", "lover", "jiu" });

            // The number after 1 selects the relation: 8 finds wife, and 12 with 2 finds a mother.
            // 10 finds 阿奴 only after AddRelation has given her that number with the player.
            Drama("酒剑仙", "addExp_AbRelation_1_8");
            Assert.Equal("wife", ID(Global.UnitA));
            Drama("酒剑仙", "addExp_AbRelation_1_12_2");
            Assert.Contains(ID(Global.UnitA), mothers);
            Drama("阿奴", "addExp_AddRelation_right_10_30_0_0");
            Drama("酒剑仙", "addExp_AbRelation_1_10");
            Assert.Equal("anu", ID(Global.UnitA));
        }

        [Fact]
        public async Task ParentFunctionsKeepToTheChildsStateAndEndWhenNoneFits()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            Host.Run("month 2");
            Host.Run("trains 林月如");
            // The picks are random, so the calls are repeated ten times. ShowUnit_2_2_0 takes the
            // mother with the born child each time, and 2_1_0 the mother still pregnant.
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal("wife", ID(Drama("酒剑仙", "addExp_ShowUnit_2_2_0").unitRight));
                Assert.Equal("lover", ID(Drama("酒剑仙", "addExp_ShowUnit_2_1_0").unitRight));
            }
            Drama("酒剑仙", "addExp_RandomChildren_1_55");
            Assert.Null(g.ui.GetUI<UICustomDramaDyn>(UIType.DramaDyn));
            // RandomMother_1 returns within the time limit and picks lover, after
            // RandomChildren_1_55 opened no drama.
            Assert.True(await Game.Ends(() => Drama("酒剑仙", "addExp_RandomMother_1")));
            Assert.Equal("lover", ID(Global.UnitA));

            Assert.True(await Game.Ends(() => Drama("酒剑仙", "addExp_RandomParent_0_1")));
            Assert.Null(Global.UnitB);

            Game.Start("[Props]\nAbortionID=10002\n");
            Drama("苏媚", "赵灵儿", "addExp_Pregnant_1");
            // RandomParent also returns with UnitB empty when the pregnancy is between two women.
            Assert.True(await Game.Ends(() => Drama("酒剑仙", "addExp_RandomParent_1_1")));
            Assert.Null(Global.UnitB);
        }

        [Fact]
        public void ChildAndAbortionFunctionsNameTheDramasSides()
        {
            Game.Start("[Props]\nAbortionID=10002\n");
            Host.Run("trains 赵灵儿");
            Host.Run("month 2");
            Host.Run("force 李逍遥 阿奴");
            Host.Run("month");
            // After 阿奴's month-end abortion, SetAbortionUnitToDrama puts her on the named side.
            Assert.Equal("anu", ID(Drama("酒剑仙", "addExp_SetAbortionUnitToDrama_right").unitRight));
            Assert.Equal("anu", ID(Drama("酒剑仙", "addExp_SetAbortionUnitToDrama_left").unitLeft));

            Drama("酒剑仙", "addExp_RandomParent_1_2");
            // With a parent picked, RandomChildren_1_55 opens drama 55 and names its right side
            // after the child.
            Drama("酒剑仙", "addExp_RandomChildren_1_55");
            var shown = g.ui.GetUI<UICustomDramaDyn>(UIType.DramaDyn);
            Assert.Equal((55, Global.ChildrenDatas.Single().Property.Single().GetName()), (shown.dramaID, shown.dramaData.unitRightName));
        }

        [Fact]
        public async Task PregnantAndAbortionFunctionsStartAndEndChildren()
        {
            // PR=20 comes first, so it overrides the default. Both Pregnant dramas still add
            // records, and the two months between them let the first child be born.
            Game.Start("[PR]\nPR=20\n[Props]\nAbortionID=10002\n");
            Drama("苏媚", "addExp_Pregnant_0");
            Host.Run("month 2");
            Drama("酒剑仙", "林月如", "addExp_Pregnant_1");
            Assert.Equal(new[] { "sumei", "lover" }, Global.ChildrenDatas.Select(c => c.Parent[1]));

            // Abortion_0_1 leaves both records, while Abortion_0_2 and Abortion_2_1 end them all.
            Drama("苏媚", "addExp_Abortion_0_1");
            Assert.Equal(2, Global.ChildrenDatas.Count);
            Drama("苏媚", "addExp_Abortion_0_2");
            Drama("酒剑仙", "林月如", "addExp_Abortion_2_1");
            Assert.Empty(Global.ChildrenDatas);

            Game.Start("[PR]\nPR=0\n");
            // With PR=0 the Pregnant function still returns in time and adds one record.
            Assert.True(await Game.Ends(() => Drama("赵灵儿", "addExp_Pregnant_0")));
            Assert.Single(Global.ChildrenDatas);
        }

        [Fact]
        public void UnitFunctionsChangeLuckNameDressAndPortraits()
        {
            Game.Start();
            Drama("赵灵儿", "addExp_AddUnitFeature_right_5011");
            Assert.Contains(5011, Game.Unit("赵灵儿").allLuck.Select(l => l.luckData.id));
            Drama("赵灵儿", "addExp_ChangeName_player_张_三");
            Assert.Equal("张三", Game.Unit("player").data.unitData.propertyData.GetName());

            // ChangeDress sets both the world body and the battle body. With 99 or with no value,
            // the body ends up between 1 and 20.
            Drama("赵灵儿", "addExp_ChangeDress_right_25");
            Assert.Equal((25, 25), (Game.Unit("wife").data.unitData.propertyData.modelData.body, Game.Unit("wife").data.unitData.propertyData.battleModelData.body));
            Drama("赵灵儿", "addExp_ChangeDress_left_99");
            Drama("赵灵儿", "addExp_ChangeDress_left");
            Assert.InRange(Game.Unit("player").data.unitData.propertyData.modelData.body, 1, 20);

            // DynPortraitEnabled_1_5_8 turns the setting on. It keeps each man's body within 1 to
            // 5 and every other unit's within 1 to 8.
            Drama("赵灵儿", "addExp_DynPortraitEnabled_1_5_8");
            Assert.True(g.data.globle.gameSetting.dynPortraitEnabled);
            foreach (var unit in g.world.unit.GetUnits(true).Select(u => u.data.unitData.propertyData))
                Assert.InRange(unit.modelData.body, 1, unit.sex == UnitSexType.Man ? 5 : 8);
        }

        [Fact]
        public void RelationFunctionsAddAndClearBothWaysOrOneWay()
        {
            Game.Start();
            // AddRelation_left_9_50_0 makes the two units lovers of each other with intimacy 50.
            // ClearRelation_left_9_0 removes only the player's side and zeroes 阿奴's intimacy.
            Drama("阿奴", "addExp_AddRelation_left_9_50_0");
            Assert.Contains("anu", Relation("李逍遥").lover);
            Assert.Contains("player", Relation("阿奴").lover);
            Assert.Equal(50, Relation("阿奴").GetIntim("player"));
            Drama("阿奴", "addExp_ClearRelation_left_9_0");
            Assert.DoesNotContain("anu", Relation("李逍遥").lover);
            Assert.Contains("player", Relation("阿奴").lover);
            Assert.Equal(0, Relation("阿奴").GetIntim("player"));

            // The trailing extra 0 makes the link one-way, so only the player lists 苏媚 and holds
            // the intimacy.
            Drama("苏媚", "addExp_AddRelation_left_9_30_0_0");
            Assert.Contains("sumei", Relation("李逍遥").lover);
            Assert.Empty(Relation("苏媚").lover);
            Assert.Equal(30, Relation("李逍遥").GetIntim("sumei"));

            // ClearRelation_left_0 drops the lover but keeps the marriage. ClearRelation_right_8
            // clears the marriage on both sides.
            Drama("林月如", "addExp_ClearRelation_left_0");
            Assert.Equal(("wife", "player"), (Relation("李逍遥").married, Relation("赵灵儿").married));
            Assert.DoesNotContain("lover", Relation("李逍遥").lover);
            Drama("赵灵儿", "addExp_ClearRelation_right_8");
            Assert.Equal(("", ""), (Relation("李逍遥").married, Relation("赵灵儿").married));
        }

        [Fact]
        public void KillAndSeizeRemoveTheUnitFromTheWorld()
        {
            Game.Start();
            var jiu = Game.Unit("酒剑仙");
            // Kill and seize both record the unit as dead, in call order, and remove it from both
            // unit tables.
            Drama("酒剑仙", "addExp_KillUnit_right");
            Drama("阿奴", "addExp_SeizeUnit_left");
            Assert.True(jiu.isDie);
            Assert.Equal(new[] { "jiu", "anu" }, g.data.unitDie.allDieUnitID);
            Assert.DoesNotContain("anu", g.world.unit.allUnit.Keys.Concat(g.data.unit.allUnit.Keys));
            Assert.DoesNotContain("jiu", g.world.unit.allUnit.Keys.Concat(g.data.unit.allUnit.Keys));
        }

        [Fact]
        public void IsOffTrainsSkipsTheNextTrainsOnce()
        {
            Game.Start();
            // IsOffTrains_1 makes the next train add nothing, so ChildrenDatas stays null. The
            // train after that makes a pregnancy.
            Drama("赵灵儿", "addExp_IsOffTrains_1");
            Host.Run("trains 赵灵儿");
            Assert.Null(Global.ChildrenDatas);
            Host.Run("trains 赵灵儿");
            Assert.Single(Global.ChildrenDatas);
        }

        [Fact]
        public void PlayVideoPlaysUnderTheHiddenBackgroundAndOtherBackgroundsStay()
        {
            Game.Start();
            // The two functions run in order. PlayVideo hides the first background and adds one
            // looping video child of the given size. The file path is built under the game folder,
            // and both audio volumes are set to the vocal volume.
            var ui = Host.BigTexture("addExp_IsOffTrains_1|PlayVideo_intro_640_360_1");
            Assert.True(Global.IsOffTrains);
            Assert.False(ui.imgBG1.enabled);
            var video = ui.imgBG1.gameObject.transform.children.Single().gameObject;
            var player = video.GetComponent<VideoPlayer>();
            Assert.Equal(Path.Combine(MelonUtils.GameDirectory, "Mods", "醉仙楼", "Video", "intro.mp4"), player.url);
            Assert.True(player.isPlaying && player.isLooping);
            Assert.Equal((640f, 360f), (video.GetComponent<RectTransform>().sizeDelta.x, video.GetComponent<RectTransform>().sizeDelta.y));
            Assert.Equal((g.sounds.volumeVocal, g.sounds.volumeVocal), (video.GetComponent<AudioSource>().volume, player.directAudioVolume));
            Assert.Same(video.GetComponent<AudioSource>(), player.targetAudioSource);

            // A plain background shows the image again and removes the video.
            ui = Host.BigTexture("bg_mountain");
            Assert.True(ui.imgBG1.enabled);
            Assert.Empty(ui.imgBG1.gameObject.transform.children);
        }

        [Fact]
        public void MainTownMarketsOfTheItemsLevelSellTheItemsOnce()
        {
            Game.Start("[Props]\nAbortionID=10002\n");
            // Init runs a second time, yet each item is listed once: prop 10001 and the abortion
            // item 10002. The player count of 10002 falls between 1 and 10.
            var market = Host.Market(1, true);
            market.Init(market.town, MapBuildSubType.TownMarket, market.data);
            Assert.Equal(new[] { 10001, 10002 }, market.data.props);
            Assert.InRange(market.data.playerPropsCount[10002], 1, 10);
            Assert.Empty(Host.Market(2, true).data.props);
            Assert.Empty(Host.Market(1, false).data.props);

            // This ini line comes first, so it wins over the default that turns buying on.
            Game.Start("[OnOff]\nIsEnableTownMarketBuy=false\n");
            Assert.Empty(Host.Market(1, true).data.props);
        }
    }
}
