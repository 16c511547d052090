/*
 * Contract for a PCM provider: fill a float buffer, set the sender ID, update, and peek the
 * element count.
 */
namespace Oculus.Platform
{
    public interface IVoipPCMSource
    {
        int GetPCM(float[] dest, int length);
        void SetSenderID(ulong senderID);
        void Update();
        int PeekSizeElements();
    }
}
