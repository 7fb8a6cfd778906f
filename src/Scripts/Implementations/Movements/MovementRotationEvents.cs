/*
 * Mirrors a sibling MovementRotation's direction onto two Enablers: whenPositiveMovement is
 * enabled from start to end of a forward move, whenNegativeMovement for a return. Both start
 * disabled, and handlers stay attached only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MovementRotation))]
public class MovementRotationEvents : MonoBehaviour {

    private MovementRotation move;
    public Enabler whenPositiveMovement, whenNegativeMovement;

    private void Awake()
    {
        move = GetComponent<MovementRotation>();
        whenPositiveMovement.SetEnabled(false);
        whenNegativeMovement.SetEnabled(false);
    }

    private void OnEnable()
    {
        // Awake runs before OnEnable, so move is already set here.
        move.OnStartMovementEvent += OnBeginMovement;
        move.OnEndMovementEvent += OnEndMovement;
    }
    private void OnDisable()
    {
        move.OnStartMovementEvent -= OnBeginMovement;
        move.OnEndMovementEvent -= OnEndMovement;
    }

    private void OnBeginMovement(bool isReturningMovement)
    {
        if (isReturningMovement)
        {
            whenNegativeMovement.SetEnabled(true);
        }
        else
        {
            whenPositiveMovement.SetEnabled(true);
        }
    }
    private void OnEndMovement(bool isReturningMovement)
    {
        if (isReturningMovement)
        {
            whenNegativeMovement.SetEnabled(false);
        }
        else
        {
            whenPositiveMovement.SetEnabled(false);
        }
    }
}
