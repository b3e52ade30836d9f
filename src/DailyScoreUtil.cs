/*
 * Keeps daily-challenge progress in GameData, keyed by a packed dayHash. Each day's best score and
 * each day's success flag are stored as string fields of two JSON objects, which are saved as
 * strings. A running monthly total lives in its own int key. UpdateMonthlyScore adjusts that total
 * by the gap between a new best and the old best. Both it and GetMonthlyScore first reset the
 * total to 0 when the hash's month differs from the stored month.
 */
using UnityEngine;
using System;
using SimpleJSON;
public class DailyScoreUtil
{
    /// <summary>
    /// The day hash is appended to each prefix to form a field name. Changing a prefix's value
    /// leaves entries saved under the old name unreadable.
    /// </summary>
    public  const string PREFIX_KEY_DAILY_HAIGHTEST_SCORE = "daily_hightest_score_hash";

    public  const string PREFIX_KEY_DAILY_CHALLENGE_SUCCESS = "daily_challenge_success_hash";

    public static void SaveScore( int dayHash, int score )
    {
        UpdateMonthlyScore( dayHash, score );
    }

    public static void UpdateMonthlyScore( int dayHash, int score )
    {
        GameData gd = GameData.GetInstance();
        // A hash from another month resets the total to 0 before the score counts, so bests from
        // an earlier month never reach the new total. The same happens on first use, when the
        // stored month is -1.
        if ( !IsCurrentMonth(dayHash) )
        {
            MonthChange( dayHash / 32 );
        }

        int currentMonthlyScore = gd.GetInt( KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, 0 );

        // Example: with a stored best of 100 for this day and a monthly total of 250, a new score
        // of 120 passes the check, and the total becomes 250 - 100 + 120 = 270. A score of 80
        // fails it and changes nothing.
        if ( IsDailyHightestScore( dayHash, score ) )
        {
            // With no best stored for the day this subtracts 0, so the whole score is added.
            currentMonthlyScore -= GetDailyHightestScore( dayHash );
            currentMonthlyScore += score;
            SaveDailyHightestScore( dayHash, score );
            gd.SetInt( KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, currentMonthlyScore );
        }
    }

    public static void SaveDailyHightestScore( int dayHash, int score )
    {
        GameData gd = GameData.GetInstance();
        string jsonStr = gd.GetString( KeyDef.GD_DAILY_CHALLENGE_HIGHTEST_SCORE_JSONARRAY, string.Empty );
        JSONNode jsonArray;
        // An empty string means nothing has been saved yet, so a new object is started. Otherwise
        // the whole object is parsed, updated and written back as one string.
        if ( jsonStr == string.Empty )
        {
            jsonArray = new JSONObject();
        }
        else
        {
          jsonArray = JSONNode.Parse( jsonStr );
       }
        // SimpleJSON's JSONObject.Add replaces an existing field with the same name, so each day
        // keeps a single entry. The score is stored as a string.
        jsonArray.Add( PREFIX_KEY_DAILY_HAIGHTEST_SCORE + dayHash, string.Empty + score );
        gd.SetString( KeyDef.GD_DAILY_CHALLENGE_HIGHTEST_SCORE_JSONARRAY, jsonArray.ToString() );
    }

    public static bool IsDailyHightestScore( int dayHash, int score )
    {
        GameData gd= GameData.GetInstance();
        string jsonStr = gd.GetString( KeyDef.GD_DAILY_CHALLENGE_HIGHTEST_SCORE_JSONARRAY, string.Empty );
        // With nothing stored, any score counts as a new best.
        if ( jsonStr==string.Empty )
        {
            return true;
        }
        JSONNode jsonArray = JSONNode.Parse( jsonStr );
        // A day with no entry converts to 0, so its first non-negative score passes. An equal
        // score also passes, which rewrites the same value and leaves the monthly total unchanged.
        if ( (int)jsonArray[PREFIX_KEY_DAILY_HAIGHTEST_SCORE + dayHash] <= score )
        {
            return true;
        }
        return false;
    }

    public static int GetDailyHightestScore( int dayHash )
    {
        int result=0;
        GameData gd = GameData.GetInstance();
        string jsonStr = gd.GetString( KeyDef.GD_DAILY_CHALLENGE_HIGHTEST_SCORE_JSONARRAY, string.Empty );
        if ( jsonStr == string.Empty )
        {
            return 0;
        }
        JSONNode jsonArray = JSONNode.Parse( jsonStr );
        // The string saved by SaveDailyHightestScore converts back to int here; a day with no
        // entry gives 0.
        result = (int)jsonArray[PREFIX_KEY_DAILY_HAIGHTEST_SCORE + dayHash];

        return result;
    }

    public static bool IsCurrentMonth(int dayHash)
    {
        GameData gd = GameData.GetInstance();
        // The -1 default never equals a real dayHash / 32, so before any month is stored this
        // always reports a different month.
        int currentDate = gd.GetInt( KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTH, -1 );      
        // The year and month fields are compared (dayHash / 32), so the same month of a different
        // year is another month.
        return currentDate == dayHash / 32;
    }
    public static void MonthChange( int newMonth )
    {
        GameData gd = GameData.GetInstance();

        // The year and month are stored together here, as Year*16 + Month.
        gd.SetInt( KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTH, newMonth );
        // Only the total is reset. Per-day bests and results stay, and because their keys include
        // the year and month they cannot clash with the new month's days.
        gd.SetInt( KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, 0 );
    }


    public static int GetMonthlyScore( int dayHash )
    {
        GameData gd = GameData.GetInstance();

        // Reading has a side effect: for a new month it writes that month and a zero total before
        // returning 0.
        if ( !IsCurrentMonth(dayHash) )
        {
            MonthChange( dayHash / 32 );
        }
        return gd.GetInt( KeyDef.GD_DAILY_CHALLENGE_CURRENT_MONTHLY_SCORE, 0 );
    }
    public static void SetDailyChallengeResult( int dayHash, bool result )
    {
        GameData gd = GameData.GetInstance();
        string jsonStr = gd.GetString( KeyDef.GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY, string.Empty );
        JSONNode jsonArray;
        if ( jsonStr == string.Empty )
        {
            jsonArray = new JSONObject();
        }
        else
        {
            jsonArray = JSONNode.Parse( jsonStr );
        }
        // The flag is stored as "True" or "False", the string form of a bool, which bool.Parse in
        // GetDailyChallengeResult reads back.
        jsonArray.Add( PREFIX_KEY_DAILY_CHALLENGE_SUCCESS + dayHash, string.Empty + result );
        gd.SetString( KeyDef.GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY, jsonArray.ToString() );
    }

    public static bool GetDailyChallengeResult( int dayHash )
    {
        GameData gd = GameData.GetInstance();
        string jsonStr = gd.GetString( KeyDef.GD_DAILY_CHALLENGE_SUCCESS_JSONARRAY, string.Empty );
        if ( jsonStr == string.Empty )
        {
            return false;
        }
        JSONNode jsonArray = JSONNode.Parse( jsonStr );

        // For a missing field SimpleJSON returns a placeholder node that compares equal to null,
        // so a day with no record reads as false and never reaches bool.Parse.
        if ( jsonArray[PREFIX_KEY_DAILY_CHALLENGE_SUCCESS + dayHash] ==null )
        {
            return false;
        }

        return bool.Parse((string)jsonArray[PREFIX_KEY_DAILY_CHALLENGE_SUCCESS + dayHash]);
    }
    public static int GetYearDayHash(int dayHash)
    {
        // dayHash = date.Year * 512 + date.Month * 32 + date.Day;
        return dayHash/512;
    }

    public static int GetMonthDayHash( int dayHash )
    {
        // Example: for month 3 and day 15, removing the year part leaves 96 + 15 = 111, and 111 /
        // 32 gives month 3.
        dayHash -= GetYearDayHash( dayHash ) * 512;
        return dayHash/32;
    }

    public static int GetDayDayHash( int dayHash )
    {
        // date.Year * 512 + date.Month * 32 + date.Day;
        dayHash -= GetYearDayHash( dayHash ) * 512;
        // Once the year part is removed the value is below 512, so GetMonthDayHash subtracts no
        // year of its own. Example: 111 - 3 * 32 = 15.
        dayHash -= GetMonthDayHash( dayHash ) * 32;
        return dayHash;
    }

    public static int DateToDayHash( DateTime date )
    {
        // The day (1 to 31) stays below 32 and the month (1 to 12) stays below 16, so the three
        // fields never overlap and the decode methods recover each one exactly.
        return date.Year * 512 + date.Month * 32 + date.Day;
    }
}
