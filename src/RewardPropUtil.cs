using UnityEngine;

public class RewardPropUtil : MonoBehaviour
{
    public static int PROP_REWARD_RATE_TIME = 30;
    public static int PROP_REWARD_RATE_SHUFFLE = 20;
    public static int PROP_REWARD_RATE_HINT = 50;
    

    public static int PROP_WHITOUT_TIME_REWARD_RATE_SHUFFLE = 40;
    public static int PROP_WHITOUT_TIME_REWARD_RATE_HINT = 60;

    public enum REWARD_PROP
    {
        PropTime,
        PropShuffle,
        PropHint,
    }

    public static REWARD_PROP GetRewardRandom(bool timeUsed)
    {
        // Integer Range excludes the upper bound, so randomValue is 1 to 100 inclusive.
        int randomValue = UnityEngine.Random.Range(1, 1 + 100);
        Debug.Log("抽奖randomValue = " + randomValue);

        if (!timeUsed)
        {
            // Example: 1–30 gives PropTime, 31–50 PropShuffle, 51–100 PropHint.
            return (randomValue <= PROP_REWARD_RATE_TIME) ? REWARD_PROP.PropTime : (randomValue <= PROP_REWARD_RATE_HINT) ? REWARD_PROP.PropShuffle : REWARD_PROP.PropHint;
        }
        // Example: 1–40 gives PropShuffle, 41–100 PropHint; PropTime is never returned here.
        return (randomValue <= PROP_WHITOUT_TIME_REWARD_RATE_SHUFFLE) ? REWARD_PROP.PropShuffle : REWARD_PROP.PropHint;
    }
}
