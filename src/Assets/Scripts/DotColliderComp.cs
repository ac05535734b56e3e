/*
 * When an Eye-tagged collider enters, links this dot with the DotComp on that collider's parent.
 */
using UnityEngine;

public class DotColliderComp : MonoBehaviour
{
    public DotComp _dot;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Eye")
        {
            _dot.TouchOthers(other.transform.parent.GetComponent<DotComp>());
        }
    }
}
