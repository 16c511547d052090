/*
 * Kinds of key-value pair values, each tagged with a Description string; Int, for example, maps to
 * INTEGER.
 */
using System.ComponentModel;

namespace Oculus.Platform
{
    public enum KeyValuePairType
    {
        [Description("STRING")]
        String,

        [Description("INTEGER")]
        Int,

        [Description("DOUBLE")]
        Double,

        [Description("UNKNOWN")]
        Unknown,
    }
}
