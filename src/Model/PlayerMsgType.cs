/*
 * Enums for player message kinds (pregnancy, birth, maturity) and unit condition (normal, injured,
 * dead, soul).
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Il2CppSystem.Collections.Generic;

namespace MIROVIA.Model
{
    public enum PlayerMsgType
    {
        None,
        Pregnant,
        Brith,
        Mature
    }
    public enum UnitState
    {
        Nomal,
        Injury,
        Die,
        Soul
    }
}
