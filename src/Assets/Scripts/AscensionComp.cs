/*
 * On the first trigger entry by any collider, asks the level manager to ascend, only once.
 */
using UnityEngine;

public class AscensionComp : MonoBehaviour
{
    private bool hasAscend = false;
    
    private void OnTriggerEnter(Collider other)
    {
        if (!hasAscend)
        {
            LevelMgr.Instance.Ascend();
            hasAscend = true;
        }
    }
}
