/*
 * Forwards Eye-tagged trigger enter and exit events to the energy pickup, passing the DotComp on
 * the touching collider's parent.
 */
using UnityEngine;

public class EnergyColliderComp : MonoBehaviour
{
    public EnergyComp _energy;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Eye")
        {
            _energy.OnTouchEnter(other.transform.parent.GetComponent<DotComp>());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Eye")
        {
            _energy.OnTouchExit(other.transform.parent.GetComponent<DotComp>());
        }
    }
}
