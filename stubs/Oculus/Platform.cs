// Stand-in for the platform's sign-in service (Oculus.Platform). The signed-in user comes from the
// environment: OCULUS_ID (a number) and OCULUS_NAME. Without them the request completes with an
// error. A completed request calls its OnComplete callback at once.
using System;

namespace Oculus.Platform
{
    public static class Core
    {
        internal static bool initialized;
        public static void Initialize(string appId = null) => initialized = true;
    }

    /// <summary>A failed request (not signed in, or the platform not initialised).</summary>
    internal class Error { }

    public class Message<T>
    {
        public delegate void Callback(Message<T> message);
        public bool IsError => Error != null;
        public T Data { get; internal set; }
        internal Error Error { get; set; }
    }

    public class Request
    {
        public Request(ulong requestID) { }
        /// <summary>Delivers the answers that have come (here: they come at once).</summary>
        public static void RunCallbacks() { }
    }

    public class Request<T> : Request
    {
        Message<T> answer;
        Message<T>.Callback callback;
        public Request(ulong requestID) : base(requestID) { }

        internal void Complete(Message<T> message)
        {
            answer = message;
            callback?.Invoke(answer);
        }

        public Request<T> OnComplete(Message<T>.Callback cb)
        {
            callback = cb;
            if (answer != null) cb(answer);
            return this;
        }
    }

    public static class Users
    {
        static ulong next = 1;

        public static Request<Models.User> GetLoggedInUser()
        {
            var request = new Request<Models.User>(next++);
            string id = Environment.GetEnvironmentVariable("OCULUS_ID"), name = Environment.GetEnvironmentVariable("OCULUS_NAME");
            if (!Core.initialized || !ulong.TryParse(id, out ulong userId) || string.IsNullOrEmpty(name))
                request.Complete(new Message<Models.User> { Error = new Error() });
            else
                request.Complete(new Message<Models.User> { Data = new Models.User { ID = userId, OculusID = name } });
            return request;
        }
    }
}

namespace Oculus.Platform.Models
{
    public class User
    {
        public ulong ID { get; internal set; }
        public string OculusID { get; internal set; }
    }

    public class PlatformInitialize { }
}
