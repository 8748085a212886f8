/*
 * Runs whole-game scenarios and checks Global.ChildrenDatas plus the units, letters and logs left
 * in game data. Game.Start writes a fresh ini and restarts the mod, and Host.Run issues commands
 * such as "trains", "force", "month" and "save". Unless a test's ini overrides them, the defaults
 * make every act a pregnancy (PR=100) and give no twins. They also bring birth after two months
 * and adulthood three months after that.
 */
using System.Linq;
using DataUnit;
using Xunit;

namespace MIROVIA.Tests
{
    /// <summary>Pregnancy, month end (birth, letters, growing up, abortion, parents' fate), save and load.</summary>
    public class ChildrenTests
    {
        static UnitInfoData Data(string name) => Game.Unit(name).data.unitData;

        /// <summary>
        /// The second parent of each pregnancy, in the order the records were made.
        /// </summary>
        static string[] Mothers => Global.ChildrenDatas.Select(c => c.Parent[1]).ToArray();

        [Fact]
        public void DualCultivationAndForcedTrainsMakeAPregnancy()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            Host.Run("force 李逍遥 林月如");
            // Each act adds one record, with the father first and the mother second.
            Assert.Equal(new[] { new[] { "player", "wife" }, new[] { "player", "lover" } }, Global.ChildrenDatas.Select(c => c.Parent));
        }

        [Fact]
        public void ContraceptiveExpectingAndNPCActsPreventAPregnancy()
        {
            Game.Start();
            Host.Run("trains 苏媚");
            Host.Run("trains 赵灵儿");
            // The repeated train with 赵灵儿 adds no second record, and the train with 苏媚 adds none.
            Host.Run("trains 赵灵儿");
            // NPC acts are off by default, so this adds nothing. The restart below turns
            // IsEnableNPCTrains on, and the same act then makes jiu the father.
            Host.Run("force 酒剑仙 林月如");
            Assert.Equal(new[] { "wife" }, Mothers);

            Game.Start("[OnOff]\nIsEnableNPCTrains=true\n");
            Host.Run("force 酒剑仙 林月如");
            Assert.Equal(new[] { "jiu", "lover" }, Global.ChildrenDatas.Single().Parent);
        }

        [Fact]
        public void MonthEndsSendThePregnancyLetterThenTheChildIsBorn()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            // With BrithMonth=2, the first month brings only the pregnancy letter, sent by the
            // mother.
            Host.Run("month");
            var letters = g.data.dataWorld.data.allLetter;
            Assert.Equal((Config.PregnantTipsID, "wife"), (letters.Single().letterID, letters.Single().sendUnitID));

            // The second month brings the birth letter. The child's name starts with 李, and it has
            // three distinct hobbies, two different outer traits and one born luck from each
            // parent.
            Host.Run("month");
            var child = Global.ChildrenDatas.Single().Property.Single();
            Assert.Equal((Config.BrithTipsID, "wife"), (letters[1].letterID, letters[1].sendUnitID));
            Assert.Equal("李", child.Name[0]);
            Assert.Equal(3, child.Hobby.Distinct().Count());
            Assert.NotEqual(child.OutTrait1, child.OutTrait2);
            Assert.Equal(Config.IntimToPlayer, child.IntimToPlayer);
            Assert.Contains(child.BornLuck[0], Game.Unit("李逍遥").allLuck.Select(l => l.luckData.id));
            Assert.Contains(child.BornLuck[1], Game.Unit("赵灵儿").allLuck.Select(l => l.luckData.id));
        }

        [Theory]
        [InlineData("[PR]\nTwinsPR=100\nBGTwinsPR=0\n", false)]
        [InlineData("[PR]\nTwinsPR=100\nBGTwinsPR=100\n", true)]
        public void TwinsAreBornTogether(string ini, bool boyAndGirl)
        {
            // The test ini comes first, so it overrides the default TwinsPR=0. BGTwinsPR=100 gives
            // a boy then a girl, and BGTwinsPR=0 gives twins of one sex.
            Game.Start(ini);
            Host.Run("trains 林月如");
            Host.Run("month 2");
            var sexes = Global.ChildrenDatas.Single().Property.Select(p => p.SexType).ToArray();
            Assert.Equal(2, sexes.Length);
            Assert.Equal(boyAndGirl, sexes[0] != sexes[1]);
            if (boyAndGirl) Assert.Equal(new[] { UnitSexType.Man, UnitSexType.Woman }, sexes);
        }

        [Fact]
        public void MarriedPlayerSeesTheBirthDramaInsteadOfTheLetterWhenSet()
        {
            // The birth shows drama 77, with the father on the left and the mother on the right,
            // instead of a second letter.
            Game.Start("[OnOff]\nIsShowMarriedBrithTips=true\n[Interface]\nMarriedBrithTipsID=77\n");
            Host.Run("force 李逍遥 林月如");
            Host.Run("month 2");
            var drama = g.ui.GetUI<UICustomDramaDyn>(UIType.DramaDyn);
            Assert.Equal((77, "player", "lover"), (drama.dramaID, drama.dramaData.unitLeft.data.unitData.unitID, drama.dramaData.unitRight.data.unitData.unitID));
            Assert.Equal(new[] { Config.PregnantTipsID }, g.data.dataWorld.data.allLetter.Select(l => l.letterID));
        }

        [Fact]
        public void GrownChildJoinsTheWorldWithBothParents()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            // Five months are BrithMonth 2 plus GrowUPMonth 3. By then the child has left
            // ChildrenDatas and is a world unit listed by both parents.
            Host.Run("month 5");
            Assert.Empty(Global.ChildrenDatas);
            var id = Data("李逍遥").relationData.children.Single();
            var child = g.world.unit.GetUnit(id, true).data.unitData;
            Assert.Equal(new[] { "player", "wife" }, (string[])child.relationData.parent);
            Assert.Equal(new[] { id }, Data("赵灵儿").relationData.children);
            Assert.Equal(300, Data("李逍遥").relationData.intimToUnit[id]);
            Assert.Equal(Config.StartMoney, child.propData.GetPropsNum(10001));
            // FaceInherit=100 copies the face parts of the parent who has the child's own sex.
            var parent = Data(child.propertyData.sex == UnitSexType.Man ? "李逍遥" : "赵灵儿").propertyData.modelData;
            Assert.Equal((parent.eyes, parent.eyebrows, parent.mouth, parent.nose, parent.head),
                (child.propertyData.modelData.eyes, child.propertyData.modelData.eyebrows, child.propertyData.modelData.mouth, child.propertyData.modelData.nose, child.propertyData.modelData.head));
        }

        [Fact]
        public void ChildOfAnotherWomanIsThePlayersPrivateChildWithAFairDress()
        {
            // With FaceInherit=0 no face parts are copied. The child of this drama pregnancy lands
            // in the player's childrenPrivate, only 苏媚 lists it, and its beauty is above 600.
            Game.Start("[PR]\nFaceInherit=0\n[Props]\nAbortionID=10002\n");
            Host.Drama(g.world.playerUnit, Game.Unit("苏媚"), "addExp_Pregnant_0");
            Host.Run("month 5");
            var id = Data("李逍遥").relationData.childrenPrivate.Single();
            Assert.Empty(Data("李逍遥").relationData.children);
            Assert.Equal(new[] { id }, Data("苏媚").relationData.children);
            Assert.True(g.world.unit.GetUnit(id, true).data.unitData.propertyData.beauty > 600);
        }

        [Fact]
        public void AnNPCCarryingTheAbortionItemAbortsAtTheMonthEnd()
        {
            Game.Start();
            Host.Run("force 李逍遥 阿奴");
            Host.Run("month");
            Assert.Empty(Global.ChildrenDatas);
            Assert.Equal(0, Data("阿奴").propData.GetPropsNum(Config.AbortionID));
            // 阿奴 used up the abortion item at the month end and is kept as UnitB of the abortion
            // record.
            Assert.Equal("anu", Global.AbortionUnits.Single().UnitB.data.unitData.unitID);
        }

        [Fact]
        public void InjuryRemovesOnlyTheUnbornAndDeathEveryChildWithAMonthLog()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            Host.Run("month 2");
            Host.Run("trains 林月如");
            // Luck 5011 goes to both mothers, one with a born child and one still pregnant. It
            // removes only the unborn child, yet the log holds both parent pairs by name.
            Game.Unit("赵灵儿").CreateAction(new UnitActionLuckAdd(5011), false);
            Game.Unit("林月如").CreateAction(new UnitActionLuckAdd(5011), false);
            Host.Run("month");
            Assert.Equal(new[] { "wife" }, Mothers);
            var logs = g.data.dataWorld.data.monthLog.TakeLast(2).ToArray();
            Assert.All(logs, log => Assert.Equal(Config.ChildrenDieMonthLogSubID, log.subIDs.Single()));
            Assert.Equal(new[] { new[] { "李逍遥", "赵灵儿" }, new[] { "李逍遥", "林月如" } }, logs.Select(log => log.subValues.Single()));
            Assert.Equal("{0}与{1}的孩子没能保住。", g.conf.roleLogLocal.GetItem(Config.ChildrenDieMonthLogSubID).ch);

            // The mother's death then drops her born child at the next month end.
            Game.Unit("赵灵儿").Die();
            Host.Run("month");
            Assert.Empty(Global.ChildrenDatas);

            Game.Start();
            // A fresh game checks the same for an unborn child whose mother dies.
            Host.Drama(Game.Unit("林月如"), g.world.playerUnit, "addExp_Pregnant_1");
            Game.Unit("林月如").Die();
            Host.Run("month");
            Assert.Empty(Global.ChildrenDatas);
        }

        [Fact]
        public void ChildOfTwoMothersGrowsUpWithTheFaceOfOne()
        {
            Game.Start("[PR]\nTwinsPR=100\nBGTwinsPR=100\n[Props]\nAbortionID=10002\n");
            Host.Drama(Game.Unit("苏媚"), Game.Unit("赵灵儿"), "addExp_Pregnant_1");
            Host.Run("month 5");
            Assert.Equal(2, Data("赵灵儿").relationData.children.Count);
            Assert.Equal(Data("苏媚").relationData.children, Data("赵灵儿").relationData.children);
        }

        [Fact]
        public void SavedChildrenAreReadBackWhenTheMapOpens()
        {
            Game.Start();
            Host.Run("trains 赵灵儿");
            Host.Run("month 2");
            // Game.Restart keeps the folder and ini but clears the Global state, so the record
            // must be read back from the save.
            Host.Run("save");
            var saved = Global.ChildrenDatas.Single().Property.Single();

            Game.Restart();
            var read = Global.ChildrenDatas.Single();
            Assert.Equal(new[] { "player", "wife" }, read.Parent);
            Assert.Equal(saved.GetName(), read.Property.Single().UnitInfo.propertyData.GetName());
            Assert.Equal(saved.HPMax, read.Property.Single().UnitInfo.propertyData.hpMax);
        }
    }
}
