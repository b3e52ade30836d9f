/*
 * Builds a three-tier level tree (top level, middle level, level) from a spreadsheet and keeps the
 * player's progress in GameData's "top_levels" JSON. LoadLevels must run first, since the other
 * methods index mTopLevelConfigs. OnCompleteLevel marks a level done, counts it toward its middle
 * level and checks whether its top level is cleared with IsMiddleLevelCompleted. It then unlocks
 * what comes next and saves. GoldenFingerUnlockLevels rewrites the same JSON to move progress to a
 * given level id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class LevelManager {
	public const int VALID_TOP_LEVELS = 7; // 开放的TopLevel数目，不开放的关卡不会加入mAllLevelConfigs
	public static List<TopLevelConfig> mTopLevelConfigs;
	public static List<LevelConfig> mAllLevelConfigs;

	public static void LoadLevels() {
		JSONArray sheet = ResourceManager.LoadSheet("levels_Sheet1");

		mTopLevelConfigs = new List<TopLevelConfig>();
		mAllLevelConfigs = new List<LevelConfig>();

		TopLevelConfig topLevel = null;
		MiddleLevelConfig middleLevel = null;
		for (int i = 0; i < sheet.Count; i++) {
			string name = (string)sheet[i]["Name"];

			// Top-Level
			if (topLevel == null || topLevel.name != name) {
				topLevel = new TopLevelConfig();
				topLevel.name = name;
				topLevel.landmark = (string)sheet[i]["Landmark"];
				topLevel.index = mTopLevelConfigs.Count;
				mTopLevelConfigs.Add(topLevel);

				middleLevel = null;
			}

			// Middle-Level
			int chapter = sheet[i]["Chapter"].AsInt - 1;
			// Chapter is 1-based in the sheet; a change of chapter within a top level starts a new
			// middle level.
			if (middleLevel == null || middleLevel.index != chapter) {
				middleLevel = new MiddleLevelConfig();
				middleLevel.index = chapter;
				middleLevel.parentIndex = topLevel.index;
				middleLevel.parent = topLevel;
				topLevel.middleLevels.Add(middleLevel);
			}

			// Level
			LevelConfig level = new LevelConfig();
			// A level's id is its row index, so ids run across all top levels in sheet order.
			level.id = i;
			level.index = sheet[i]["Level"].AsInt - 1;
			level.parentIndex = middleLevel.index;
			level.parent = middleLevel;
			level.coin = sheet[i]["coin"].AsInt;
			level.json = (string)sheet[i]["H"];
			level.versionCode = (int)sheet[i]["I"];
			level.rewardTicket = sheet[i]["RewardTicket"].AsInt;
			level.unlockTicket = sheet[i]["UnlockTicket"].AsInt;

			middleLevel.levels.Add(level);

			// Top-level indices rise with the rows, so the accepted levels form a prefix of the
			// sheet and each one's id equals its position in mAllLevelConfigs.
			if (topLevel.index < VALID_TOP_LEVELS) {
				mAllLevelConfigs.Add(level);
			}
		}
	}

	public static bool OnCompleteLevel(MiddleLevelConfig middleLevelConfig, int level) {
		int middleLevel = middleLevelConfig.index;
		int topLevel = middleLevelConfig.parentIndex;
		int gameLevel = middleLevelConfig.levels[level].id;

		TopLevelConfig topLevelConfig = mTopLevelConfigs[topLevel];

		GameData gameData = GameData.GetInstance();

		JSONObject topLevelJson = gameData.GetSubJsonInArray(null, "top_levels", topLevel);
		JSONObject middleJson = gameData.GetSubJsonInArray(topLevelJson, "middle_levels", middleLevel);
		JSONObject levelJson = gameData.GetSubJsonInArray(middleJson, "levels", level);
		// State 2 is completed; returning false here keeps a replayed level from counting twice in
		// middle_level_progress.
		if (levelJson["level_state"].AsInt == 2) {
			return false;
		}
		levelJson["level_state"].AsInt = 2;
		gameData.AddToJsonNode(middleJson, "middle_level_progress", 1);

		// Mark TopLevel as completed
		if (!topLevelJson["top_level_cleared"].AsBool && IsMiddleLevelCompleted(topLevelJson, topLevelConfig, middleLevel)) {
			bool completed = true;
			for (int i = 0; i < topLevelConfig.middleLevels.Count; i++) {
				if (!IsMiddleLevelCompleted(topLevelJson, topLevelConfig, i)) {
					completed = false;
					break;
				}
			}

			if (completed) {
				topLevelJson["top_level_cleared"].AsBool = true;
			}
		}

		// Find next level
		if (level + 1 < middleLevelConfig.levels.Count) {
			level++;
			levelJson = gameData.GetSubJsonInArray(middleJson, "levels", level);
			if (levelJson["level_state"].AsInt == 0) {
				levelJson["level_state"].AsInt = 1;
			}
		} else if (middleLevel + 1 < topLevelConfig.middleLevels.Count) {
			middleLevel++;
			middleJson = gameData.GetSubJsonInArray(topLevelJson, "middle_levels", middleLevel);
			middleJson["middle_level_unlocked"].AsBool = true;
		} else if (topLevel + 1 < mTopLevelConfigs.Count) {
			topLevel++;
			topLevelJson = gameData.GetSubJsonInArray(null, "top_levels", topLevel);
			middleLevel = 0;
			middleJson = gameData.GetSubJsonInArray(topLevelJson, "middle_levels", middleLevel);
			middleJson["middle_level_unlocked"].AsBool = true;
		}
		gameData.MaxInt("unlocked_level_id", gameLevel + 1);

		// Save
		gameData.SaveJson("top_levels");
		return true;
	}

	public static bool IsMiddleLevelCompleted(JSONObject topLevelJson, TopLevelConfig topLevelConfig, int middleLevel) {
		GameData gameData = GameData.GetInstance();
		JSONObject middleJson = gameData.GetSubJsonInArray(topLevelJson, "middle_levels", middleLevel);
		MiddleLevelConfig middleLevelConfig = topLevelConfig.middleLevels[middleLevel];
		int levelCount = middleLevelConfig.levels.Count;
		// Progress is a count of completions rather than a set, so it is compared with the level
		// count.
		return middleJson["middle_level_progress"].AsInt >= levelCount;
	}

	public static string RearrangeLetters(string letters) {
		string result = string.Empty;

		// Index 1 - mustBeOdd is read, so the input needs at least two characters. For "abcd", 'd'
		// is even, so mustBeOdd is 0; 'b' is even, so indices 0 and 2 are prepended to give "ca";
		// 'a' is odd, so indices 1 and 3 are appended to give "cabd".
		int mustBeOdd = letters[letters.Length - 1] % 2; // Must be 0 or 1
		for (int i = mustBeOdd; i < letters.Length; i += 2) {
			if (letters[1 - mustBeOdd] % 2 == 0) {
				result = letters[i] + result;
			} else {
				result = result + letters[i];
			}
		}
		for (int i = 1 - mustBeOdd; i < letters.Length; i += 2) {
			if (letters[mustBeOdd] % 2 == 0) {
				result = letters[i] + result;
			} else {
				result = result + letters[i];
			}
		}
		return result;
	}
	
	/// <summary>
	/// Marks every level before the one whose id equals levelId as completed and that level as
	/// unlocked, then stops; every middle level visited is unlocked and its progress recounted from
	/// zero.
	/// </summary>
	public static void GoldenFingerUnlockLevels(int levelId){
		GameData gameData = GameData.GetInstance();
		bool findLevel=false;
		for (int i = 0; i < mTopLevelConfigs.Count && !findLevel; i++) {
			TopLevelConfig topLevelConfig = mTopLevelConfigs[i];
			JSONObject topLevelJson = gameData.GetSubJsonInArray(null, "top_levels", i);

			for (int j = 0; j < topLevelConfig.middleLevels.Count && !findLevel; j++) {
				MiddleLevelConfig middleLevelConfig = topLevelConfig.middleLevels[j];
				JSONObject middleJson = gameData.GetSubJsonInArray(topLevelJson, "middle_levels", j);
				middleJson["middle_level_unlocked"].AsBool = true;
				middleJson["middle_level_progress"].AsInt = 0;

				for (int k = 0; k < middleLevelConfig.levels.Count && !findLevel; k++) {
					LevelConfig levelConfig = middleLevelConfig.levels[k];
					JSONObject levelJson = gameData.GetSubJsonInArray(middleJson, "levels", k);
					
					if(levelConfig.id==levelId){
						levelJson["level_state"].AsInt = 1;
						findLevel=true;
					}else{
						levelJson["level_state"].AsInt = 2;
						gameData.AddToJsonNode(middleJson, "middle_level_progress", 1);
						gameData.MaxInt("unlocked_level_id", levelConfig.id + 1);
					}
				}
			}
			// The top level holding the found level is not marked cleared, since findLevel is
			// already true.
			if(!findLevel){
				topLevelJson["top_level_cleared"].AsBool = true;
			}
		}
		gameData.SaveJson("top_levels");
	}
}
