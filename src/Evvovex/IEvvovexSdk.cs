/*
 * Wraps an external SDK; login and purchase report a success flag through callbacks instead of
 * return values.
 */
using System;

namespace Evvovex
{
    public interface IEvvovexSdk
    {
        void Init();

        void Login(Action<bool, EvvovexLoginResponse> callback);

        void Purchase(Action<bool> inCallback);

        void SetPgToolsActive(bool isActive);
    }
}
