// Stand-in for the Evvovex sign-in and billing SDK (an IEvvovexSdk, so it is compiled with the game): sign-in succeeds with the player id in Resources/Settings/Evvovex.txt; a purchase is unpaid unless a test sets PurchasePaid.
using System;
using UnityEngine;

namespace Evvovex
{
    public class EvvovexStandInSdk : IEvvovexSdk
    {
        // Only a test's own call sets this; nothing in the game, the start or the settings does.
        public static bool PurchasePaid;

        public static bool PgToolsActive { get; private set; }

        public void Init()
        {
        }

        public void Login(Action<bool, EvvovexLoginResponse> callback)
        {
            EvvovexLoginResponse response = new EvvovexLoginResponse();
            response.PlayerId = Resources.Load<TextAsset>("Settings/Evvovex").text.Trim();
            callback(true, response);
        }

        public void Purchase(Action<bool> inCallback)
        {
            inCallback(PurchasePaid);
        }

        public void SetPgToolsActive(bool isActive)
        {
            PgToolsActive = isActive;
        }
    }
}
