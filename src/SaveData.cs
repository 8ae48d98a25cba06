/*
 * Serializable settings and player list. Backup snapshots the settings plus the active player's
 * mode and difficulty into private fields. Restore writes the snapshot back and reapplies it
 * through Main, and ChangedGameMode compares against it. All three need Main.main.player to be
 * non-null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SaveData {
    private bool _CustomCursor;
    private bool _FullScreen;
    private float _MusicVolume;
    private float _SfxVolume;
    private bool _ShowHelp;
    private GameMode _GameMode;
    private Difficulty _Difficulty;

    public bool CustomCursor = true;
    public bool FullScreen = true;
    public float MusicVolume = 0.7f;
    public float SfxVolume = 0.7f;
	/// <summary>
	/// -1 means no active player, and Main.player then returns null.
	/// </summary>
	public int ActivePlayerIndex = -1;
    public string GameLanguage = String.Empty;
    public List<Player> playerList = new List<Player>();
	public bool UnlockedGame = true;

    public void Backup() {
        _FullScreen = FullScreen;
        _MusicVolume = MusicVolume;
        _SfxVolume = SfxVolume;
        _CustomCursor = CustomCursor;
        _GameMode = Main.main.player.SaveData.GameMode;
        _Difficulty = Main.main.player.SaveData.Difficulty;

    }

    /// <summary>
    /// True if either the mode or the difficulty differs from the last Backup.
    /// </summary>
    public bool ChangedGameMode() {
        return _GameMode != Main.main.player.SaveData.GameMode || _Difficulty != Main.main.player.SaveData.Difficulty;
    }

    public void Restore() {
        FullScreen = _FullScreen;
        MusicVolume = _MusicVolume;
        SfxVolume = _SfxVolume;
        CustomCursor = _CustomCursor;
        Main.main.player.SaveData.GameMode = _GameMode;
        Main.main.player.SaveData.Difficulty = _Difficulty;

        // SetFullScreen also queues a resolution change.
        Main.main.SetFullScreen(FullScreen);
        Main.main.SetMusicVolume(MusicVolume);
        Main.main.SetSFXVolume(SfxVolume);
        Main.main.SetCustomCursor(CustomCursor);
    }

    /// <summary>
    /// True when any player's name equals text exactly, with case counted.
    /// </summary>
    public bool TemPlayer(string text) {
        bool temPlayer = false;
        foreach (Player p in playerList) {
            if (p.SaveData.Name == text) {
                temPlayer = true;
                break;
            }
        }

        return temPlayer;
    }
}
