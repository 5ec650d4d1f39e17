/*
 * Forwards login, purchase and tools-visibility calls to one SDK implementation that is created
 * and initialized on first use.
 */
using System;

namespace Evvovex
{
    // The game's entry to the Evvovex sign-in and billing SDK.
    public static class EvvovexSdk
    {
        private static IEvvovexSdk _sdk;

        static IEvvovexSdk Sdk
        {
            get
            {
                // Init runs once, right after creation and before any forwarded call reaches the
                // implementation.
                if (_sdk == null)
                {
                    _sdk = new EvvovexStandInSdk();
                    _sdk.Init();
                }
                return _sdk;
            }
        }

        public static void Login(Action<bool, EvvovexLoginResponse> inCallback)
        {
            Sdk.Login(inCallback);
        }

        public static void Purchase(Action<bool> inCallback)
        {
            Sdk.Purchase(inCallback);
        }

        public static void SetPgToolsActive(bool inIsActive)
        {
            Sdk.SetPgToolsActive(inIsActive);
        }
    }
}
