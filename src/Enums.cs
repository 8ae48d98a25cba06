/// <summary>
/// Enumerations for game modes, difficulty, store publisher, power-ups, obstacles, board state and
/// token kinds; the option dialogs turn button integers into GameMode and Difficulty values.
/// </summary>
public enum GameMode
{
    gmChallenge,
    gmRelaxed,
    gmTimed
}

/// <summary>
/// Its integer indexes LevelInfo.DifficultyStars, which has two slots.
/// </summary>
public enum Difficulty
{
    casual = 0,
    expert = 1
}

public enum Publisher
{
    GoogleAndroidFree,
    GoogleAndroidFull,
    AmazonAndroidFree,
    AmazonAndroidFull,
    iOSFree,
    iOSFull,
    MacAppStore,
    WindowsStore
}

/// <summary>
/// Player.Update unlocks these at levels 4, 8, 12 and 16 respectively.
/// </summary>
public enum LevelPowerUps
{
    Wand,
    Hammer,
    Whirlwind,
    Lightning
}

public enum TabObstacle
{
    None,
    Chain,
    Ice
}

public enum BoardStatus
{
    bsPlaying,
    bsCompleted
}

/// <summary>
/// GateTriangle..GateStar holds only shaped gates, and the bonus tokens come after tsBonusRow.
/// </summary>
public enum TipoToken
{
    Token,
    LevelItem,
    Rock,
    Gate,
    Metal,
    Imp,
    Key1,
    Key2,
    Key3,
    Key4,
    Lock1,
    Lock2,
    Lock3,
    Lock4,
    Bigrock_01,
    Bigrock_02,
    Bigrock_03,
    Bigrock_04,
    Bigrock_05,
    Bigrock_06,
    Bigrock_07,
    Bigrock_08,
    PowerUpHammer,
    PowerUpLightning,
    PowerUpStake,
    PowerUpTorch,
    PowerUpWand,
    PowerUpWhirlwind,
    GateTriangle,
    GateStar,
    tsBonusRow,
    PowerUp01,
    PowerUp02,
    PowerUp03A,
    PowerUp03B
}
