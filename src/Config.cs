/*
 * Holds the mod's settings as static properties and fills them from the ini file in one pass.
 * InitConfig asks IniHelper.Read for each key under the sections OnOff, PR, Props, Logic and
 * Interface. It passes a default string that is used when the key is absent, then converts the
 * value with bool, int or float Parse. Other classes only read these values, for example
 * Global.IsFaceInherit reads FaceInherit and HTMain.Msg reads IsDebug.
 */
namespace MIROVIA
{
    /// <summary>
    /// Static only; every property keeps its type default (false, 0 or null) until InitConfig has
    /// run, which HTMain does in OnApplicationStart.
    /// </summary>
    class Config
    {
        /// <summary>
        /// When false, both HTMain.Msg overloads drop their output, so debug logging costs only
        /// this check.
        /// </summary>
        public static bool IsDebug { get; set;}

        /// <summary>
        /// 启用多子女
        /// </summary>
        public static bool IsEnableChildren { get; set; }

        /// <summary>
        /// 启用NPC性行为生子
        /// </summary>
        public static bool IsEnableNPCTrains { get; set; }

        /// <summary>
        /// 提示妻子妊娠
        /// </summary>
        public static bool IsShowMarriedPregnantTips { get; set; }

        /// <summary>
        /// 提示妻子分娩
        /// </summary>
        public static bool IsShowMarriedBrithTips { get; set; }

        /// <summary>
        /// 提示玩家情人妊娠
        /// </summary>
        public static bool IsShowLoverPregnantTips { get; set; }

        /// <summary>
        /// 提示玩家情人分娩
        /// </summary>
        public static bool IsShowLoverBrithTips { get; set; }

        /// <summary>
        /// 主城坊市出售避子药与堕胎药
        /// </summary>
        public static bool IsEnableTownMarketBuy { get; set; }

        /// <summary>
        /// 妊娠概率
        /// </summary>
        public static int PR { get; set; }

        /// <summary>
        /// 异卵双胞胎概率
        /// </summary>
        public static int TwinsPR { get; set; }

        /// <summary>
        /// 龙凤胎概率
        /// </summary>
        public static int BGTwinsPR { get; set; }

        /// <summary>
        /// 长相遗传概率
        /// </summary>
        public static int FaceInherit { get; set; }

        /// <summary>
        /// 分娩时间
        /// </summary>
        public static int BrithMonth { get; set; }

        /// <summary>
        /// 成年的月数
        /// </summary>
        public static int GrowUPMonth { get; set; }

        /// <summary>
        /// 子女对玩家的好感度
        /// </summary>
        public static float IntimToPlayer { get; set; }

        /// <summary>
        /// 避子药ID
        /// </summary>
        public static string ContraceptiveID { get; set; }

        /// <summary>
        /// 避子药数量
        /// </summary>
        public static int ContraceptiveNum { get; set; }

        /// <summary>
        /// 避子药名字
        /// </summary>
        public static string ContraceptiveName { get; set; }

        /// <summary>
        /// 堕胎药ID
        /// </summary>
        public static int AbortionID { get; set; }

        /// <summary>
        /// 堕胎药数量
        /// </summary>
        public static int AbortionNum { get; set; }

        /// <summary>
        /// 起始资金
        /// </summary>
        public static int StartMoney { get; set; }

        /// <summary>
        /// 提示已婚妻子怀孕剧情ID
        /// </summary>
        public static int MarriedPregnantTipsID { get; set; }

        /// <summary>
        /// 提示已婚妻子分娩剧情ID
        /// </summary>
        public static int MarriedBrithTipsID { get; set; }

        /// <summary>
        /// 提示情人怀孕剧情ID
        /// </summary>
        public static int LoverPregnantTipsID { get; set; }

        /// <summary>
        /// 提示情人分娩剧情ID
        /// </summary>
        public static int LoverBrithTipsID { get; set; }

        /// <summary>
        /// 提示妊娠信件ID
        /// </summary>
        public static int PregnantTipsID { get; set; }

        /// <summary>
        /// 提示分娩信件ID
        /// </summary>
        public static int BrithTipsID { get; set; }

        /// <summary>
        /// 孩子夭折月志主ID
        /// </summary>
        public static int ChildrenDieMonthLogID { get; set; }

        /// <summary>
        /// 孩子夭折月志子ID
        /// </summary>
        public static int ChildrenDieMonthLogSubID { get; set; }

        /// <summary>
        /// 生男孩的剧情
        /// </summary>
        public static int BoyDramaID { get; set; }

        /// <summary>
        /// 生女孩的剧情
        /// </summary>
        public static int GrilDramaID { get; set; }

        /// <summary>
        /// 初始化Ini
        /// </summary>
        public static void InitConfig()
        {
            // Each call reopens the ini file, so loading reads it once per key. A value that is
            // present but not spelled as true or false makes bool.Parse throw a FormatException,
            // and the properties after it are then not loaded.
            IsDebug = bool.Parse(IniHelper.Read("OnOff", "IsDebug","false"));
            IsEnableChildren = bool.Parse(IniHelper.Read("OnOff", "IsEnableChildren", "false"));
            IsEnableNPCTrains = bool.Parse(IniHelper.Read("OnOff", "IsEnableNPCTrains", "false"));
            IsShowLoverBrithTips = bool.Parse(IniHelper.Read("OnOff", "IsShowLoverBrithTips", "false"));
            IsShowLoverPregnantTips = bool.Parse(IniHelper.Read("OnOff", "IsShowLoverPregnantTips", "false"));
            IsShowMarriedBrithTips = bool.Parse(IniHelper.Read("OnOff", "IsShowMarriedBrithTips", "false"));
            IsShowMarriedPregnantTips = bool.Parse(IniHelper.Read("OnOff", "IsShowMarriedPregnantTips", "false"));
            IsEnableTownMarketBuy = bool.Parse(IniHelper.Read("OnOff", "IsEnableTownMarketBuy", "false"));

            // FaceInherit is compared against a roll of 1 to 100 in Global.IsFaceInherit, so the
            // default 60 means 60 chances in 100 and 0 turns inheriting off.
            PR = int.Parse(IniHelper.Read("PR", "PR", "20"));
            TwinsPR = int.Parse(IniHelper.Read("PR", "TwinsPR", "20"));
            BGTwinsPR = int.Parse(IniHelper.Read("PR", "BGTwinsPR", "20"));
            FaceInherit = int.Parse(IniHelper.Read("PR", "FaceInherit", "60"));

            // ContraceptiveID is kept as the raw string, unlike AbortionID, which must parse as an
            // int.
            ContraceptiveID = IniHelper.Read("Props", "ContraceptiveID", "10001");
            ContraceptiveNum = int.Parse(IniHelper.Read("Props", "ContraceptiveNum", "10"));
            ContraceptiveName = IniHelper.Read("Props", "ContraceptiveName", "避孕药");
            AbortionID = int.Parse(IniHelper.Read("Props", "AbortionID", "10001"));
            AbortionNum = int.Parse(IniHelper.Read("Props", "AbortionNum", "10"));
            // int.Parse throws a FormatException for non-digits and an OverflowException for
            // values outside the Int32 range.
            StartMoney = int.Parse(IniHelper.Read("Props", "StartMoney", "100000"));

            // GrowUPMonth counts months, so the default 192 is 16 years of twelve months.
            BrithMonth = int.Parse(IniHelper.Read("Logic", "BrithMonth", "10"));
            GrowUPMonth = int.Parse(IniHelper.Read("Logic", "GrowUPMonth", "192"));
            // float.Parse follows the current culture, so a fractional value must use that
            // culture's decimal separator.
            IntimToPlayer = float.Parse(IniHelper.Read("Logic", "IntimToPlayer", "100"));

            // The four tip drama IDs default to 0 when the file does not name them.
            MarriedPregnantTipsID = int.Parse(IniHelper.Read("Interface", "MarriedPregnantTipsID", "0"));
            MarriedBrithTipsID = int.Parse(IniHelper.Read("Interface", "MarriedBrithTipsID", "0"));
            LoverPregnantTipsID = int.Parse(IniHelper.Read("Interface", "LoverPregnantTipsID", "0"));
            LoverBrithTipsID = int.Parse(IniHelper.Read("Interface", "LoverBrithTipsID", "0"));
            PregnantTipsID = int.Parse(IniHelper.Read("Interface", "PregnantTipsID", "1249367194"));
            BrithTipsID = int.Parse(IniHelper.Read("Interface", "BrithTipsID", "1249367195"));
            // Both month log IDs share the same default unless the file sets them apart.
            ChildrenDieMonthLogID = int.Parse(IniHelper.Read("Interface", "ChildrenDieMonthLogID", "1435432805"));
            ChildrenDieMonthLogSubID = int.Parse(IniHelper.Read("Interface", "ChildrenDieMonthLogSubID", "1435432805"));
            // The boy and girl drama IDs share the same default unless the file sets them apart.
            BoyDramaID = int.Parse(IniHelper.Read("Interface", "BoyDramaID", "6078"));
            GrilDramaID = int.Parse(IniHelper.Read("Interface", "GrilDramaID", "6078"));

        }
    }
}
