using SyreVik.Framework;
using SyreVik.Pay;
using UnityEngine;

/// <summary>
/// IAP SDK Manager
/// </summary>
public class IAPManager : GameFramework
{
}
