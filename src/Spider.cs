/*
 * Each frame, stretches the Teia line between points that GameUtils.Translate derives from the
 * parent's position and from TeiaPonto's position.
 */
using UnityEngine;

public class Spider : MonoBehaviour
{
    public LineRenderer Teia;
    public GameObject TeiaPonto;

    public void Update()
    {
        Teia.SetPosition(0, GameUtils.Translate(transform.parent.position, 5, 30, 0));
        Teia.SetPosition(1, GameUtils.Translate(TeiaPonto.transform.position, 0, -10, 0));
    }
}
