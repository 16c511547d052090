/*
 * Hand pose identifiers with explicit integer values 0 through 3.
 */
namespace OVRTouchSample
{
    public enum HandPoseId
    {
        Default = 0,
        Generic = 1,
        PingPongBall = 2,
        Controller = 3,
    }

}
