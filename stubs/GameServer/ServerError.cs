// Part of the game-server stand-in: a refused request, answered as {"ErrorCode": code, "ErrorMessage": key}.
using System;
using SyreVik.Network;

namespace GameServer
{
    public class ServerError : Exception
    {
        public readonly NetworkErrorCode Code;

        // inMessageKey: a localisation key the game may show.
        public ServerError(NetworkErrorCode inCode, string inMessageKey) : base(inMessageKey)
        {
            Code = inCode;
        }
    }
}
