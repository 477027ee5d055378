using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress and settings, shared by every scene. The members change the state in
/// memory; loadLocal reads it from PlayerPrefs and saveState writes it back.
/// </summary>
public class clGameState
{
    private static clGameState instance;

    /// <summary>
    /// The level that the game scene starts; set by the level select screen and not saved.
    /// </summary>
    public int currentLevelId = 1;

    private int unlockedLevelId;
    private int lastActiveLevelId;
    private int totalScore;
    private int replays;
    private bool tutorialShowed;
    private bool musicOn;
    private bool soundsOn;
    private Dictionary<int, int> levelStars = new Dictionary<int, int>();
    private Dictionary<int, int> levelScores = new Dictionary<int, int>();
    private List<string> achievements = new List<string>();

    public static clGameState getInstance()
    {
        if (instance == null)
        {
            instance = new clGameState();
        }
        return instance;
    }

    public void loadLocal()
    {
        unlockedLevelId = PlayerPrefs.GetInt("unlockedLevelId", 1);
        lastActiveLevelId = PlayerPrefs.GetInt("lastActiveLevelId", 1);
        totalScore = PlayerPrefs.GetInt("totalScore", 0);
        replays = PlayerPrefs.GetInt("replays", 0);
        tutorialShowed = PlayerPrefs.GetInt("tutorialShowed", 0) == 1;
        musicOn = PlayerPrefs.GetInt("musicOn", 1) == 1;
        soundsOn = PlayerPrefs.GetInt("soundsOn", 1) == 1;

        // Only levels up to the unlocked one can have been won.
        levelStars.Clear();
        levelScores.Clear();
        for (int levelId = 1; levelId <= unlockedLevelId; levelId++)
        {
            levelStars[levelId] = PlayerPrefs.GetInt("levelStars" + levelId, 0);
            levelScores[levelId] = PlayerPrefs.GetInt("levelScore" + levelId, 0);
        }

        achievements = new List<string>(PlayerPrefs.GetString("achievements", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
    }

    public clGameState loadState()
    {
        loadLocal();
        return this;
    }

    public void saveState()
    {
        PlayerPrefs.SetInt("unlockedLevelId", unlockedLevelId);
        PlayerPrefs.SetInt("lastActiveLevelId", lastActiveLevelId);
        PlayerPrefs.SetInt("totalScore", totalScore);
        PlayerPrefs.SetInt("replays", replays);
        PlayerPrefs.SetInt("tutorialShowed", tutorialShowed ? 1 : 0);
        PlayerPrefs.SetInt("musicOn", musicOn ? 1 : 0);
        PlayerPrefs.SetInt("soundsOn", soundsOn ? 1 : 0);
        foreach (KeyValuePair<int, int> stars in levelStars)
        {
            PlayerPrefs.SetInt("levelStars" + stars.Key, stars.Value);
        }
        foreach (KeyValuePair<int, int> score in levelScores)
        {
            PlayerPrefs.SetInt("levelScore" + score.Key, score.Value);
        }
        PlayerPrefs.SetString("achievements", string.Join(",", achievements));
        PlayerPrefs.Save();
    }

    public int getUnlockedLevelId()
    {
        return unlockedLevelId;
    }

    /// <summary>
    /// Raises the unlocked level; it is never lowered.
    /// </summary>
    public void unlockLevelId(int levelId)
    {
        unlockedLevelId = Math.Max(unlockedLevelId, levelId);
    }

    public int getLevelStars(int levelId)
    {
        int stars;
        return levelStars.TryGetValue(levelId, out stars) ? stars : 0;
    }

    /// <summary>
    /// Keeps the best stars of the level.
    /// </summary>
    public void saveLevelStars(int levelId, int stars)
    {
        levelStars[levelId] = Math.Max(getLevelStars(levelId), stars);
    }

    /// <summary>
    /// Keeps the best score of the level.
    /// </summary>
    public void saveLevelScore(int levelId, int score)
    {
        int bestScore;
        levelScores.TryGetValue(levelId, out bestScore);
        levelScores[levelId] = Math.Max(bestScore, score);
    }

    /// <summary>
    /// The total score is the sum of the levels' best scores.
    /// </summary>
    public void updateScore()
    {
        totalScore = 0;
        foreach (int score in levelScores.Values)
        {
            totalScore += score;
        }
    }

    public int getTotalScore()
    {
        return totalScore;
    }

    public void saveLastActiveLevelId(int levelId)
    {
        lastActiveLevelId = levelId;
    }

    public bool isTutorialShowed()
    {
        return tutorialShowed;
    }

    public void setTutorialShowed(bool showed)
    {
        tutorialShowed = showed;
    }

    public bool isMusicOn()
    {
        return musicOn;
    }

    public bool isSoundsOn()
    {
        return soundsOn;
    }

    public void saveMusicSettings(bool on)
    {
        musicOn = on;
    }

    public void saveSoundsSettings(bool on)
    {
        soundsOn = on;
    }

    public void incReplays()
    {
        replays++;
    }

    public int getReplays()
    {
        return replays;
    }

    /// <summary>
    /// Each achievement is kept once.
    /// </summary>
    public void addAchievement(string achievementId)
    {
        if (!achievements.Contains(achievementId))
        {
            achievements.Add(achievementId);
        }
    }
}
