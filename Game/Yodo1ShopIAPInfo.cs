/*
 * IAP shop entry that is never locked and reports purchased exactly when SliceIsUnlock returns
 * true.
 */
using System;
using UnityEngine;

[Serializable]
public class Yodo1ShopIAPInfo : Yodo1ShopInfoBase
{
    public override bool IsLocked()
    {
        return false;
    }

    public override bool IsPurchased()
    {
        if (SliceIsUnlock())
        {
            return true;
        }

        return false;
    }
}
