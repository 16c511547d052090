/*
 * Achievement kinds, each value tagged through a Description attribute with an uppercase string.
 */
using System.ComponentModel;

namespace Oculus.Platform
{
    public enum AchievementType
    {
        [Description("UNKNOWN")]
        Unknown,

        [Description("SIMPLE")]
        Simple,

        [Description("BITFIELD")]
        Bitfield,

        [Description("COUNT")]
        Count,
    }
}
