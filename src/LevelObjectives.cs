using UnityEngine;

/// <summary>
/// The objectives bar of the level screen; ChestObjective is the level's chest, if it has one.
/// </summary>
public class LevelObjectives : MonoBehaviour
{
    public static LevelObjectives instance;

    public LevelObjective ChestObjective;

    void Awake()
    {
        instance = this;
    }
}
