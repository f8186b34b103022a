/*
 * Serializable pearl count that ShopScript writes to and reads from pearls.minerush.
 */
using System;
using UnityEngine;

[Serializable]
class PearlData
{
    public int currentPearls;
}
