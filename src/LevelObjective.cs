/*
 * Links an objective's icon to the board level item it tracks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelObjective : MonoBehaviour
{
    public Image ObjectiveSprite;
    public BoardLevelItem ObjectiveItem;
}
