/*
 * Microphone contract: Start, Stop, and an Update that returns a float array.
 */
namespace Oculus.Platform
{
    public interface IMicrophone
    {
        void Start();
        void Stop();
        float[] Update();
    }
}
