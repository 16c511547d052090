/*
 * Initialization on Android does no work here: Initialize returns false and AsyncInitialize
 * returns a request built with id 0.
 */
using UnityEngine;

using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public class AndroidPlatform
    {
        public bool Initialize(string appId) { return false; }

        public Request<PlatformInitialize> AsyncInitialize(string appId)
        {
            return new Request<PlatformInitialize>(0);
        }
    }
}
