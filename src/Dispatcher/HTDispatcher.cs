/*
 * Turns text commands from drama scripts into calls on HTAPI. A command string is split on '|'
 * into separate commands, and each command is split on '_' into tokens. The command name comes
 * from token 0, or from token 1 when token 0 is "addExp". The name is matched to a handler. Each
 * handler reads its arguments by position, picks units from the DramaFunction's drama data or from
 * the player, and calls the matching HTAPI method. Every handler returns false and an unknown name
 * returns true, so the combined result is false whenever any known command ran.
 */
using MIROVIA.API;
using System;
using UnhollowerBaseLib;

namespace MIROVIA.Dispatcher
{
    class HTDispatcher
    {

        /// <summary>
        /// The array is joined with '_' and then split again on '_' later, so every handler sees
        /// one flat token list. For example, values {"addExp","Pregnant","1"} become
        /// "addExp_Pregnant_1", which routes to Pregnant with token 2 equal to "1".
        /// </summary>
        internal static bool DramaFunctionDispatcher(DramaFunction __instance, Il2CppStringArray values)
        {
            return Dispatcher(__instance, String.Join("_", values));
        }

        /// <summary>
        /// Runs the item's backgroud, openFunction and function strings in that order through the
        /// same parser. The results are discarded, so a false result here has no effect on the
        /// caller.
        /// </summary>
        internal static void UIDramaBigTextureDispatcher(UIDramaBigTexture __instance)
        {
            Dispatcher(__instance, __instance.item.backgroud);
            Dispatcher(__instance, __instance.item.openFunction);
            Dispatcher(__instance, __instance.item.function);
        }

        //调度
        private static bool Dispatcher(object __instance, string value)
        {
            // Each '|'-separated part is one command, so "A_1|B_2" runs A and then B.
            var functions = value.Split('|');
            var result = true;
            foreach (var temp in functions)
            {
                // Handlers index into this array directly. Arguments start at index 2, except in
                // PlayVideo, which starts at 1.
                var values = temp.Split('_');
                // With an "addExp" prefix the real command name is the second token. The full
                // array is still passed, so handler arguments keep the same positions.
                if(values[0] == "addExp")
                {
                    // The call comes before && so that every command still runs after an earlier
                    // one returned false. Writing result && ... would short-circuit and skip the
                    // remaining commands.
                    result = Dispatcher(__instance, values[1], values) && result;
                    continue;
                }
                result = Dispatcher(__instance, values[0], values) && result;
            }
            return result;
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively. Each handler receives the whole token
        /// array, including the leading name tokens.
        /// </summary>
        private static bool Dispatcher(object __instance, string method, string[] param)
        {
            HTMain.Msg("我是调度器...{0},{1}", method, String.Join("_", param));
            switch (method)
            {
                case "RandomMother":
                    return RandomMother(param);
                case "RandomParent":
                    return RandomParent(param);
                case "Pregnant":
                    return Pregnant(__instance, param);
                case "Abortion":
                    return Abortion(__instance, param);
                case "ShowUnit":
                    return ShowUnit(__instance, param);
                case "AddUnitFeature":
                    return AddUnitFeature(__instance, param);
                case "PlayVideo":
                    return PlayVideo(__instance, param);
                case "ChangeName":
                    return ChangeName(__instance, param);
                case "ChangeDress":
                    return ChangeDress(__instance, param);
                case "RandomNPC":
                    return RandomNPC(param);
                case "AbRelation":
                    return AbRelation(param);
                case "RandomChildren":
                    return RandomChildren(param);
                case "KillUnit":
                    return KillUnit(__instance, param);
                case "AddRelation":
                    return AddRelation(__instance, param);
                case "ClearRelation":
                    return ClearRelation(__instance, param);
                case "SeizeUnit":
                    return SeizeUnit(__instance, param);
                case "DynPortraitEnabled":
                    return DynPortraitEnabled(param);
                case "SetAbortionUnitToDrama":
                    return SetAbortionUnitToDrama(__instance, param);
                case "IsOffTrains":
                    return IsOffTrains(param);
                default:
                    break;
            }
            // Unrecognised names are ignored and report true, so only known commands can make the
            // overall result false.
            return true;
        }

        private static bool IsOffTrains(string[] values)
        {
            // The logged count leaves out the first two tokens, so it shows only the argument
            // tokens. This check guards only the log line, not the reads that follow.
            if (values.Length >= 2)
            {
                HTMain.Msg("我是IsOffTrains翻译器...参数数量：{0}", values.Length - 2);
            }

            // Any text other than "0" counts as true.
            HTAPI.IsOffTrains(values[2] != "0");
            HTMain.Msg("IsOffTrains翻译结束");
            return false;
        }

        private static bool SetAbortionUnitToDrama(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是SetAbortionUnitToDrama翻译器...参数数量：{0}", values.Length - 2);
            }

            // Token 2 is passed through as raw text, together with the calling instance, whatever
            // its type.
            HTAPI.SetAbortionUnitToDrama(__instance, values[2]);
            HTMain.Msg("SetAbortionUnitToDrama翻译结束");
            return false;
        }

        private static bool DynPortraitEnabled(string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是DynPortraitEnabled翻译器...参数数量：{0}", values.Length - 2);
            }

            bool enabled;
            // Only the exact text "0" disables; anything else enables. Tokens 3 and 4 must parse
            // as integers.
            if(values[2] == "0")
            {
                enabled = false;
            }
            else
            {
                enabled = true;
            }

            HTAPI.DynPortraitEnabled(enabled, int.Parse(values[3]), int.Parse(values[4]));
            HTMain.Msg("DynPortraitEnabled翻译结束");
            return false;
        }

        private static bool SeizeUnit(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是Seize翻译器...参数数量：{0}", values.Length - 2);
            }

            // Only DramaFunction callers are handled; for any other instance type, nothing but the
            // logs happens.
            var df = __instance as DramaFunction;
            if (df != null)
            {
                // The default order is left then right. The argument "right" swaps the pair, so
                // for "...Seize_right" HTAPI gets (unitRight, unitLeft).
                var one = df.data.dramaData.unitLeft;
                var two = df.data.dramaData.unitRight;
                if (values[2] == "right")
                {
                    two = df.data.dramaData.unitLeft;
                    one = df.data.dramaData.unitRight;
                }

                HTAPI.SeizeUnit(one, two);
            }
            HTMain.Msg("Seize翻译结束");
            return false;
        }

        private static bool AddRelation(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是AddRelation翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                WorldUnitBase unit0 = null;
                WorldUnitBase unit1 = null;
                // "left" pairs the player with the right-hand unit, and "right" reverses that
                // order. Any other value leaves both units null.
                if (values[2] == "left")
                {
                    unit0 = g.world.playerUnit;
                    unit1 = df.data.dramaData.unitRight;
                }
                if (values[2] == "right")
                {
                    unit0 = df.data.dramaData.unitRight;
                    unit1 = g.world.playerUnit;
                }

                var useOne = true;
                // Token 6 is optional. It is read only when present, so useOne stays true unless
                // that token is exactly "0".
                if (values.Length > 6 && values[6] == "0")
                {
                    useOne = false;
                }

                // Token 3 is cast to UnitRelationType. Token 4 is parsed with the invariant
                // culture, so "0.5" reads the same on every system locale. Token 5 is an integer.
                HTAPI.AddRelation(unit0, unit1, (UnitRelationType)int.Parse(values[3]), float.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture), int.Parse(values[5]), useOne);
            }

            HTMain.Msg("AddRelation翻译结束");
            return false;
        }

        private static bool ClearRelation(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是ClearRelation翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                WorldUnitBase unit0 = null;
                WorldUnitBase unit1 = null;
                // The unit pairing is the same as in AddRelation: "left" gives (player, right
                // unit), "right" gives (right unit, player), and anything else gives nulls.
                if (values[2] == "left")
                {
                    unit0 = g.world.playerUnit;
                    unit1 = df.data.dramaData.unitRight;
                }
                if (values[2] == "right")
                {
                    unit0 = df.data.dramaData.unitRight;
                    unit1 = g.world.playerUnit;
                }
                var useOne = true;
                // Token 4 is optional here. Its absence keeps useOne true, and only "0" turns it
                // off.
                if(values.Length > 4 && values[4] == "0")
                {
                    useOne = false;
                }
                HTAPI.ClearRelation(unit0, unit1,(UnitRelationType)int.Parse(values[3]),useOne);
            }

            HTMain.Msg("ClearRelation翻译结束");
            return false;
        }


        private static bool KillUnit(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是KillUnit翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                // Only "left" targets the left unit; every other value kills the right-hand unit.
                if(values[2] == "left")
                {
                    HTAPI.KillUnit(df.data.dramaData.unitLeft);
                }
                else
                {
                    HTAPI.KillUnit(df.data.dramaData.unitRight);
                }
            }

            HTMain.Msg("KillUnit翻译结束");
            return false;
        }

        private static bool AbRelation(string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是AbRelation翻译器...参数数量：{0}", values.Length - 2);
            }

            // With exactly four tokens no sex is given and default(UnitSexType) is passed. With
            // more tokens, token 4 is cast. Non-numeric tokens make int.Parse throw a
            // FormatException out of the dispatcher.
            if (values.Length == 4)
            {
                HTAPI.AbRelation(int.Parse(values[2]), (UnitRelationType)int.Parse(values[3]), default(UnitSexType));
            }
            else
            {
                HTAPI.AbRelation(int.Parse(values[2]), (UnitRelationType)int.Parse(values[3]), (UnitSexType)int.Parse(values[4]));
            }
            HTMain.Msg("AbRelation翻译结束");
            return false;
        }

        private static bool RandomNPC(string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是RandomNPC翻译器...参数数量：{0}", values.Length - 2);
            }

            // Three tokens mean a count only. Longer lists add token 3 as a UnitSexType.
            if (values.Length == 3)
            {
                HTAPI.RandomNPC(int.Parse(values[2]));
            }
            else
            {
                HTAPI.RandomNPC(int.Parse(values[2]), (UnitSexType)int.Parse(values[3]));
            }
            HTMain.Msg("RandomNPC翻译结束");
            return false;
        }

        private static bool ChangeDress(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是ChangeDress翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                // The left unit is the default. "right" and "player" are compared
                // case-insensitively, so "Player" also selects the player unit.
                var unit = df.data.dramaData.unitLeft;
                if (values[2].ToLower() == "right")
                {
                    unit = df.data.dramaData.unitRight;
                }
                else if (values[2].ToLower() == "player")
                {
                    unit = g.world.playerUnit;
                }

                // Exactly one argument (four tokens including the names) calls the no-index
                // overload. Otherwise token 3 is parsed as the dress index.
                if (values.Length - 2 == 1)
                {
                    HTAPI.ChangeDress(unit);
                }
                else 
                {
                    HTAPI.ChangeDress(unit, int.Parse(values[3]));
                }
            }
            // Unlike most handlers, this one logs no completion message.
            return false;
        }

        private static bool ChangeName(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是ChangeName翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                var unit = df.data.dramaData.unitLeft;
                if (values[2].ToLower() == "right")
                {
                    unit = df.data.dramaData.unitRight;
                }
                else if (values[2].ToLower() == "player")
                {
                    unit = g.world.playerUnit;
                }
                // Tokens 3 and 4 are passed as text, so neither part of the new name can contain
                // '_' or '|' without being split.
                HTAPI.ChangeName(unit, values[3], values[4]);
            }
            HTMain.Msg("ChangeName翻译结束");
            return false;
        }

        private static bool PlayVideo(object __instance, string[] values)
        {
            // Arguments start at index 1 here, not 2. For example "PlayVideo_clip_1_2_0" gives the
            // name "clip", the integers 1 and 2, and sound off.
            if (values.Length >= 1)
            {
                HTMain.Msg("我是PlayVideo翻译器...参数数量：{0}", values.Length - 1);
            }

            // Only UIDramaBigTexture callers can play video. The same command from a DramaFunction
            // does nothing beyond the log.
            var bigTexture = __instance as UIDramaBigTexture;
            if (bigTexture != null)
            {
                var sound = true;
                // Token 4 is parsed as an integer. Zero turns sound off and any other number keeps
                // it on.
                if(int.Parse(values[4]) == 0)
                {
                    sound = false;
                }

                HTAPI.PlayVideo(bigTexture,values[1], int.Parse(values[2]), int.Parse(values[3]), sound);
            }
            return false;
        }

        private static bool AddUnitFeature(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是AddUnitFeature翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                // The unit is chosen as in ChangeDress: left by default, "right" or "player"
                // case-insensitively. Token 3 is the integer passed to HTAPI.AddUnitFeature.
                var unit = df.data.dramaData.unitLeft;
                if (values[2].ToLower() == "right")
                {
                    unit = df.data.dramaData.unitRight;
                }
                else if (values[2].ToLower() == "player")
                {
                    unit = g.world.playerUnit;
                }
                HTAPI.AddUnitFeature(unit, int.Parse(values[3]));
            }
            return false;
        }


        private static bool ShowUnit(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是ShowUnit翻译器...参数数量：{0}", values.Length - 2);
            }
            // Four tokens select the two-integer overload. Five tokens select the ParentType,
            // UnitType and integer overload. Any other count logs and does nothing.
            if (values.Length == 4)
            {
                // The instance is passed whatever its type, so both caller kinds reach HTAPI.
                HTAPI.ShowUnit(__instance, int.Parse(values[2]), int.Parse(values[3]));
            }

            if (values.Length == 5)
            {
                HTAPI.ShowUnit(__instance, (ParentType)int.Parse(values[2]), (UnitType)int.Parse(values[3]), int.Parse(values[4]));
            }
            HTMain.Msg("ShowUnit翻译结束");
            return false;
        }


        private static bool Abortion(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是Abortion翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                // The player is the default. "1" selects the left unit and "2" the right one, so
                // "0" or any other text keeps the player.
                var one = g.world.playerUnit;
                if (values[2] == "1")
                {
                    one = df.data.dramaData.unitLeft;
                }
                if (values[2] == "2")
                {
                    one = df.data.dramaData.unitRight;
                }

                // Token 3 is cast to UnitType without a range check.
                HTAPI.Abortion(one, (UnitType)int.Parse(values[3]));
            }
            HTMain.Msg("Abortion翻译结束");
            return false;
        }

        private static bool Pregnant(object __instance, string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是Pregnant翻译器...参数数量：{0}", values.Length - 2);
            }

            var df = __instance as DramaFunction;
            if (df != null)
            {
                // "1" makes the left unit the first party; otherwise it is the player. The second
                // party is always the right-hand unit.
                var one = g.world.playerUnit;
                if (values[2] == "1")
                {
                    one = df.data.dramaData.unitLeft;
                }
                var other = df.data.dramaData.unitRight;

                HTAPI.Pregnant(one, other);
            }
            HTMain.Msg("Pregnant翻译结束");
            return false;
        }

        private static bool RandomMother(string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是RandomMother翻译器...参数数量：{0}", values.Length - 2);
            }

            // Two tokens, meaning no arguments, call the parameterless overload. Otherwise token 2
            // is cast to UnitType.
            if (values.Length == 2)
            {
                HTAPI.RandomMother();
            }
            else
            {
                HTAPI.RandomMother((UnitType)int.Parse(values[2]));
            }
            HTMain.Msg("RandomMother翻译结束");
            return false;
        }

        private static bool RandomParent(string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是RandomParent翻译器...参数数量：{0}", values.Length - 2);
            }

            // Only exactly four tokens act; other counts just log. Token 2 equal to "1" sets the
            // player as father, and any other value leaves it false.
            if (values.Length == 4)
            {
                var childFatherIsPlayer = false;
                if (values[2] == "1")
                {
                    childFatherIsPlayer = true;
                }
                HTAPI.RandomParent(childFatherIsPlayer, (ParentType)int.Parse(values[3]));
            }
            HTMain.Msg("RandomParent翻译结束");
            return false;
        }

        private static bool RandomChildren(string[] values)
        {
            if (values.Length >= 2)
            {
                HTMain.Msg("我是RandomChildren翻译器...参数数量：{0}", values.Length - 2);
            }

            // Runs only with exactly four tokens, passing tokens 2 and 3 as integers. Any other
            // count just logs.
            if (values.Length == 4)
            {
                HTAPI.RandomChildren(int.Parse(values[2]), int.Parse(values[3]));
            }
            HTMain.Msg("RandomChildren翻译结束");
            return false;
        }
    }
}
