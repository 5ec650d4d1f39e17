/*
 * Plain inspector data for a box button: whether it is open, its type, and what opening it costs
 * in keys, cash and each of five elements. It has no behavior of its own.
 */
using SyreVik.Framework;
using SyreVik.UUI;
using SyreVik.Util;

using UnityEngine;
using GameStage;

using UI;

public class BoxButton : MonoBehaviour
{
    public bool Open = false;

    public int BoxType = 0;

    public int KeyCost = 0;

    public int CashCost = 0;

    public int FireCost = 0;

    public int WaterCost = 0;

    public int WoodCost = 0;

    public int LightCost = 0;

    public int DarkCost = 0;
}
