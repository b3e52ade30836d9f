using System.Collections.Generic;
using LitJson;
using UnityEngine;

//关卡状态
public class LevelState
{
    public const int Locked = 0;                //未解锁
    public const int Normal = 1;                //已解锁
    public const int Completed = 2;             //完成状态
}

/// <summary>
/// Settings for one level; parent is the object form of parentIndex and is not set here.
/// </summary>
public class LevelConfig
{
    public int index;
    public int parentIndex;
    public MiddleLevelConfig parent;
    public int id;
    public int rewardTicket;
    public int unlockTicket;
    public int coin;
    public string json;
    public int versionCode;
}

/// <summary>
/// A chapter group (sheet column "Name"); index is its place in LevelManager.mTopLevelConfigs.
/// </summary>
public class TopLevelConfig
{
    public string name;
    public string landmark;
    public int index;
    public List<MiddleLevelConfig> middleLevels = new List<MiddleLevelConfig>();
}

/// <summary>
/// A chapter (sheet column "Chapter"); parent is the object form of parentIndex.
/// </summary>
public class MiddleLevelConfig
{
    public int index;
    public int parentIndex;
    public TopLevelConfig parent;
    public List<LevelConfig> levels = new List<LevelConfig>();
}
