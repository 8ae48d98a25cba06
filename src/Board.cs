using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The level's board: its limits, statistics, objectives, level items and cells.
/// </summary>
public class Board : MonoBehaviour
{
    public static Board board;

    public BoardInfo Info = new BoardInfo();
    public BoardStatistics Statistics = new BoardStatistics();
    public BoardObjectives Objectives = new BoardObjectives();
    public BoardLevelItems LevelItems = new BoardLevelItems();
    public BoardStatus Status = BoardStatus.bsPlaying;
    public List<Token> TokenList = new List<Token>();
    public BoardTab[,] Tabs = new BoardTab[0, 0];
    public Token TokenMouseOver;
    public bool ShowingHelpSwapMode;

    /// <summary>
    /// Seconds since the last move and since the last new token.
    /// </summary>
    public float LastMovementTickCount, LastSpawnTickCount;

    void Awake()
    {
        board = this;
    }

    void FixedUpdate()
    {
        LastMovementTickCount += Time.fixedDeltaTime;
        LastSpawnTickCount += Time.fixedDeltaTime;
    }

    public bool isPlaying()
    {
        return Status == BoardStatus.bsPlaying;
    }

    /// <summary>
    /// False once a challenge-mode level has used its MovementsLimit.
    /// </summary>
    public bool HasMovementsAvailable()
    {
        return Main.main.player.SaveData.GameMode != GameMode.gmChallenge || Statistics.Movements < Info.MovementsLimit;
    }

    /// <summary>
    /// False once a timed level has used its TimeLimit.
    /// </summary>
    public bool HasTimeLeft()
    {
        return Main.main.player.SaveData.GameMode != GameMode.gmTimed || Statistics.TimePlaying < Info.TimeLimit;
    }

    /// <summary>
    /// Null off the board.
    /// </summary>
    public Token BoardTokenInColunaLinha(int coluna, int linha)
    {
        if (linha < 0 || coluna < 0 || linha >= Tabs.GetLength(0) || coluna >= Tabs.GetLength(1))
        {
            return null;
        }

        return Tabs[linha, coluna].Token;
    }

    public Sprite getTokenSprite(string name)
    {
        return Resources.Load<Sprite>("Tokens/" + name);
    }

    public void ShowHint(bool show)
    {
        LevelInterface.instance.HintArrow.gameObject.SetActive(show);
    }

    public void FadeIn()
    {
        Fade(1);
    }

    public void FadeOut()
    {
        Fade(0);
    }

    private void Fade(float alpha)
    {
        foreach (Token t in TokenList)
        {
            t.tokenSprite.DOColor(new Color(1, 1, 1, alpha), 0.5f);
        }
    }
}

[Serializable]
public class BoardInfo
{
    public int MovementsLimit;
    public int TimeLimit;
    public int Star1Moves, Star2Moves, Star3Moves;
    public int Star1Time, Star2Time, Star3Time;
}

[Serializable]
public class BoardStatistics
{
    public int Movements;
    public float TimePlaying;
    public float CoinsAnimating;
    public int Score;
    public bool QuebrouBigRock;
    public int Stars;
    public int MovementsOnLevelCompleted;
    public int TimeOnLevelCompleted;
    public int MovementsLeftOnLevelCompleted;
    public int TimeLeftOnLevelCompleted;
    public bool BoughtExtraMoves;
    public bool BoughtExtraTime;
}

[Serializable]
public class BoardObjective
{
    /// <summary>
    /// How many the level asks for; 0 when it asks for none.
    /// </summary>
    public int Qtde;
    public LevelObjective LevelObjective;

    public int Gold()
    {
        return 100;
    }
}

[Serializable]
public class BoardObjectives
{
    public BoardObjective Token1 = new BoardObjective(), Token2 = new BoardObjective(), Token3 = new BoardObjective(),
        Token4 = new BoardObjective(), Token5 = new BoardObjective(), GoldTile = new BoardObjective(),
        Metal = new BoardObjective(), Rock = new BoardObjective(), Chain = new BoardObjective(),
        Imp = new BoardObjective(), Gate = new BoardObjective(), Ice = new BoardObjective();
}

[Serializable]
public class BoardLevelItem
{
    /// <summary>
    /// The item's name, such as chest_closed or bag_gold.
    /// </summary>
    public string Item;
    public int Qtde;
}

[Serializable]
public class BoardLevelItems
{
    public List<BoardLevelItem> Items = new List<BoardLevelItem>();
}

public class BoardTab
{
    public int Coluna, Linha;
    public Token Token;
    public bool Invisible, Locked;

    public bool IsInvisibleOrLocked()
    {
        return Invisible || Locked;
    }
}
