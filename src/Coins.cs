using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coins spent: they fly from the coin counter to where they were used. The caller has already
/// taken the gold.
/// </summary>
public static class CoinUse
{
    public static void Spawn(float amount, Vector3 position)
    {
        Fly(LevelInterface.instance.labelCoin.transform.position, position, 0, null);
    }

    internal static void Fly(Vector3 from, Vector3 to, float delay, Action onLanded)
    {
        GameObject coin = new GameObject("Coin");
        coin.AddComponent<Image>();
        coin.transform.SetParent(LevelInterface.instance.CanvasFront);
        coin.transform.position = from;
        DOTween.To(() => 0f, t => coin.transform.position = from + (to - from) * t, 1, 1).SetDelay(delay).SetEase(Ease.InCubic).OnComplete(() =>
        {
            UnityEngine.Object.Destroy(coin);
            if (onLanded != null)
            {
                onLanded();
            }
        });
    }
}

/// <summary>
/// Coins won: the gold is the player's at once, and the counter catches up as they land.
/// </summary>
public static class CoinBonus
{
    public static void Spawn(int amount, Vector3 position, float delay, GameObject source)
    {
        Main.main.player.SaveData.Gold += amount;
        Board.board.Statistics.CoinsAnimating += amount;
        CoinUse.Fly(position, LevelInterface.instance.labelCoin.transform.position, delay, () =>
        {
            Board.board.Statistics.CoinsAnimating -= amount;
        });
    }
}
