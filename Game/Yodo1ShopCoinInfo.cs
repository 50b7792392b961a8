/*
 * Coin shop entry that is never locked and keeps the base IsPurchased.
 */
using System;
using UnityEngine;

[Serializable]
public class Yodo1ShopCoinInfo : Yodo1ShopInfoBase
{
    public override bool IsLocked()
    {
        return false;
    }
}
