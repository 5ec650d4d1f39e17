using SyreVik.Framework;
using UnityEngine;

/// <summary>
/// IAP SDK Manager
/// </summary>
public class IAPManager : GameFramework
{
}
