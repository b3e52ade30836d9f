/*
 * Migrates saved game data to version 2 by recomputing how many points each unlocked level's extra
 * words are worth. CheckGameDataVersionUpdate reads the stored version, stores 2, and runs Update2
 * only for older data. Update2 walks LevelManager's loaded level configs alongside the saved
 * top_levels, middle_levels and levels arrays at the same indices. It writes a
 * level_extra_word_score for each level and replaces the saved score with a total gathered from
 * completed levels. LevelManager's configs must be loaded before the check runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using SimpleJSON;

public class GameDataUpdater
{
	private static int mRows;
	private static int mCols;
	/// <summary>
	/// Sum of the points for the words found in the current level's map; Update2 resets it to 0 for
	/// each level.
	/// </summary>
	private static int mScore;

	public GameDataUpdater ()
	{
	}

	public static void CheckGameDataVersionUpdate ()
	{
		GameData gd = GameData.GetInstance ();
		int version = gd.GetInt ("version");
		// Data at version 2 or above returns at once, so Update2 runs only when the stored version
		// is below 2.
		const int CURRENT_VERSION = 2;
		if (version >= CURRENT_VERSION)
			return;

		gd.SetInt ("version", CURRENT_VERSION);
		if (version < 2) {
			Update2 (gd);
		}
	}

	//计算每个关卡的额外词获得的分值
	private static void Update2 (GameData gd)
	{
		int score = 0;
		List<TopLevelConfig> topLevelConfigs = LevelManager.mTopLevelConfigs;
		for (int i = 0; i < topLevelConfigs.Count; i++) {
			JSONObject topLevelJsonObj = gd.GetSubJsonInArray (null, "top_levels", i);
			List<MiddleLevelConfig> middleLevelConfig = topLevelConfigs [i].middleLevels;
			for (int j = 0; j < middleLevelConfig.Count; j++) {
				JSONObject middleLevelJsonObj = gd.GetSubJsonInArray (topLevelJsonObj, "middle_levels", j);
				List<LevelConfig> levels = middleLevelConfig [j].levels;
				for (int k = 0; k < levels.Count; k++) {
					JSONObject levelJsonObj = gd.GetSubJsonInArray (middleLevelJsonObj, "levels", k);
					int level_state = levelJsonObj ["level_state"].AsInt;
					//未解锁的关卡
					if (level_state == 0)
						continue;
					int levelId = levels [k].id;
					//计算出的额外词分值
					int totalScoreOfExtraWord = 0;
					//获取关卡解析出的额外词
					string extra_words = gd.GetStringInArray ("level_extra_words", levelId);
					if (extra_words == null)
						extra_words = string.Empty;
					// A missing entry becomes an empty string, and the resulting empty pieces are
					// skipped below.
					string[] words = extra_words.Split (CrosswordPanel.WORD_SPLITOR);
					foreach (string extraWord in words) {
						if (!string.IsNullOrEmpty (extraWord)) {
							// Points depend only on word length: the words "cat" and "tree" add
							// SCORE[3] + SCORE[4].
							totalScoreOfExtraWord += CrosswordMain.SCORE [extraWord.Length];
						}
					}

					//记录给玩家计算的额外词获得的分数
					mScore = 0;
					//如果状态是已完成，要从地图数据计算额外词
					if (level_state == 2) {
						List<string> words_solved = CrosswordPanel.FindWordsInMap (levels [k].json);
						foreach (string word in words_solved) {
							mScore += CrosswordMain.SCORE [word.Length];
						}
						//若关卡已经完成，则要补充玩家解析关卡时额外词失去的分值
						score += totalScoreOfExtraWord + mScore;
						// A completed level adds its extra-word and map-word points to the total
						// and stores 0; an unlocked level that is not completed stores its
						// extra-word points instead.
						gd.SetIntInArray ("level_extra_word_score", levelId, 0);
					} else {
						gd.SetIntInArray ("level_extra_word_score", levelId, totalScoreOfExtraWord);
					}
				}
			}
		}
		// Replaces the saved score rather than adding to it.
		gd.SetInt ("score", score);
	}
}
