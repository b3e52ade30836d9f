using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin balance changes and flying coins shared by the screens that show a coin counter.
/// </summary>
public static class CoinUtil
{
    /// <summary>
    /// Spawns count coins at from, each flying to target on its own Bezier path (later coins take
    /// longer). It credits nothing: each arriving coin calls onReach with the given layer as its
    /// entrance; only the first coin asks for the sound and only the last is flagged last.
    /// </summary>
    public static void PlayAwingCoinAnim(GameObject from, GameObject target, GameObject coinPrefab, int count,
        AwingCoinController.OnAwingCoinReach onReach, int layer = 0)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject awingCoin = Object.Instantiate(coinPrefab, from.transform.position, coinPrefab.transform.rotation);
            AwingCoinController awingCoinController = awingCoin.GetComponent<AwingCoinController>();
            awingCoinController.setoOrigin(awingCoin.transform);
            awingCoinController.setTerminus(target.transform);
            awingCoinController.initBezier(20 + (i + 1) * 10);
            awingCoinController.setCurrentLayer(layer);
            awingCoinController.setFirstAwingCoin(i == 0);
            awingCoinController.setLastAwingCoin(i == count - 1);
            awingCoinController.setAwingCoinReachListener(onReach);
        }
    }

    /// <summary>
    /// Same limits as CrosswordMain.AddCoin: returns false and changes nothing for a zero amount,
    /// for a result over GD_MAX_COINS or below 0. Otherwise saves the new total and shows it.
    /// </summary>
    public static bool AddCoin(int add, bool playSound, Text coinText)
    {
        GameData data = GameData.GetInstance();
        int coins = data.GetInt(KeyDef.GD_COINS);
        if (add == 0 || add > KeyDef.GD_MAX_COINS || coins + add > KeyDef.GD_MAX_COINS || coins + add < 0)
        {
            return false;
        }
        if (playSound)
        {
            GameMain.PlaySound("get_coin");
        }
        coins += add;
        data.SetInt(KeyDef.GD_COINS, coins);
        coinText.text = coins + string.Empty;
        return true;
    }

    public static bool AddCoin(int add, Text coinText)
    {
        return AddCoin(add, true, coinText);
    }
}
