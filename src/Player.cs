/*
 * Holds a player profile and its serializable save data. Lookups for levels, school items and
 * power-ups return the entry matching their key, or create a default entry and append it, so
 * callers get a record and the lists grow on first use. Update unlocks power-ups from
 * UnlockedLevel each time it runs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Player
{
    public PlayerSaveData SaveData;

    public Player(string name)
    {
        SaveData = new PlayerSaveData();
        SaveData.Name = name;
    }

    /// <summary>
    /// Runs every frame from Main: each power-up unlocks once the player reaches the level where
    /// LevelInterface introduces it.
    /// </summary>
    public void Update()
    {
        UnlockAt(LevelPowerUps.Wand, 4);
        UnlockAt(LevelPowerUps.Hammer, 8);
        UnlockAt(LevelPowerUps.Whirlwind, 12);
        UnlockAt(LevelPowerUps.Lightning, 16);
    }

    private void UnlockAt(LevelPowerUps powerUp, int level)
    {
        // Unlocks only once UnlockedLevel reaches the given level; for example, UnlockedLevel 8
        // unlocks Wand and Hammer but not Whirlwind. The flag is never cleared here.
        if (SaveData.UnlockedLevel >= level && !GetPowerUpSave(powerUp).Unlocked)
        {
            GetPowerUpSave(powerUp).Unlocked = true;
        }
    }

    public PowerUpSave GetPowerUpSave(LevelPowerUps powerUp)
    {
        // Find returns the first match, so a later duplicate is ignored; a missing entry is
        // created locked, at level 1.
        PowerUpSave save = SaveData.PowerUps.Find(p => p.PowerUp == powerUp);
        if (save == null)
        {
            save = new PowerUpSave { PowerUp = powerUp };
            SaveData.PowerUps.Add(save);
        }

        return save;
    }
}

[Serializable]
public class PlayerSaveData
{
    public string Name = string.Empty;
    public int Gold;
    public int Level = 1;
    public int UnlockedLevel = 1;
    public List<string> Help = new List<string>();
    public bool ShowHelp = true;
    public GameMode GameMode;
    public Difficulty Difficulty;
    public float MapOffSet;
    public PlayerDialog PlayerDialog = new PlayerDialog();
    public bool Ending;
    public bool BoughtEverything;
    public List<SchoolItemSave> SchoolItems = new List<SchoolItemSave>();
    public List<PowerUpSave> PowerUps = new List<PowerUpSave>();
    public List<LevelInfo> Levels = new List<LevelInfo>();

    /// <summary>
    /// A level not seen before gets a blank record appended, so merely reading a level adds it to
    /// Levels.
    /// </summary>
    public LevelInfo LevelInfo(int level)
    {
        LevelInfo info = Levels.Find(l => l.Level == level);
        if (info == null)
        {
            info = new LevelInfo { Level = level };
            Levels.Add(info);
        }

        return info;
    }

    /// <summary>
    /// A new item is locked unless defaultUnlocked, and not bought (-1).
    /// </summary>
    public SchoolItemSave GetSchoolItem(string itemName, bool defaultUnlocked)
    {
        SchoolItemSave item = SchoolItems.Find(i => i.ItemName == itemName);
        if (item == null)
        {
            item = new SchoolItemSave { ItemName = itemName, Locked = !defaultUnlocked };
            SchoolItems.Add(item);
        }

        return item;
    }
}

[Serializable]
public class PlayerDialog
{
    public List<string> Dialogs = new List<string>();
}

[Serializable]
public class LevelInfo
{
    public int Level;
    public bool Completed;
    public int Movements;
    public int Time;
    /// <summary>
    /// One slot per Difficulty value: casual 0, expert 1.
    /// </summary>
    public int[] DifficultyStars = new int[2];

    /// <summary>
    /// The best stars for the active player's difficulty.
    /// </summary>
    public int Stars
    {
        // Reads 0 when there is no active player; for an expert player it reads
        // DifficultyStars[1].
        get { return Main.main.player == null ? 0 : DifficultyStars[(int)Main.main.player.SaveData.Difficulty]; }
    }

    public void SetStars(int stars, Difficulty difficulty)
    {
        DifficultyStars[(int)difficulty] = stars;
    }
}

[Serializable]
public class SchoolItemSave
{
    public string ItemName;
    public bool Locked;
    /// <summary>
    /// -1 means not bought; formBuy sets 0 on purchase, and School shows the item's art for any
    /// value of 0 or more.
    /// </summary>
    public int Bought = -1;
}

[Serializable]
public class PowerUpSave
{
    public LevelPowerUps PowerUp;
    public bool Unlocked;
    public int Level = 1;
}
