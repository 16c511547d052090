/*
 * Launch kinds, each tagged with its uppercase Description string; Deeplink, for example, maps to
 * DEEPLINK.
 */
using System.ComponentModel;

namespace Oculus.Platform
{
    public enum LaunchType
    {
        [Description("UNKNOWN")]
        Unknown,

        [Description("NORMAL")]
        Normal,

        [Description("INVITE")]
        Invite,

        [Description("COORDINATED")]
        Coordinated,

        [Description("DEEPLINK")]
        Deeplink,
    }
}
