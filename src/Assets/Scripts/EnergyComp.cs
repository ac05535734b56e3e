/*
 * A draggable energy pickup: it follows the mouse while held, remembers the first dot whose eye it
 * overlaps, and on release feeds that dot and destroys itself.
 */
using UnityEngine;

public class EnergyComp : MonoBehaviour
{
    [SerializeField]
    private float _moveSpeed;
    
    [SerializeField]
    private RandomMoveComp _randMove;

    private Vector3 _velocity;

    private Vector3 _tempMouseWorldPos;

    private bool _isSeeking = false;

    private DotComp _currentDot;

    void Update()
    {
        if (_isSeeking == true)
        {
            _tempMouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _tempMouseWorldPos.z = 0;

            // Full cursor offset per frame, twice the pull a dot gets.
            _velocity += (_tempMouseWorldPos - transform.position);
        }

        transform.position += _velocity * Time.deltaTime * _moveSpeed;
        _velocity *= 0.9f;
    }

    private void OnMouseDown()
    {
        _isSeeking = true;
        // Stops the idle wandering tween so it does not fight the drag.
        LeanTween.cancel(gameObject);
    }

    private void OnMouseUp()
    {
        _isSeeking = false;

        if (_currentDot != null)
        {
            _currentDot.AddEnergy();
            Destroy(gameObject, 0.1f);
        }

        _randMove.StartMove();
    }

    public void OnTouchEnter(DotComp dot)
    {
        if (_currentDot == null)
        {
            _currentDot = dot;
        }
    }

    /// <summary>
    /// Only the remembered dot can clear the slot, so overlapping a second dot does not steal it.
    /// </summary>
    public void OnTouchExit(DotComp dot)
    {
        if (_currentDot == dot)
        {
            _currentDot = null;
        }
    }
}
