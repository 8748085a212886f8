/*
 * Pregnancy outcome codes: not pregnant, single child, twins, mixed-sex twins.
 */
using Il2CppSystem.Collections.Generic;

namespace MIROVIA.Model
{
    public enum ChildrenType
    {
        没有怀孕 = 0,
        一胎 = 1,
        双胞胎 = 2,
        龙凤胎 = 3
    }
}
