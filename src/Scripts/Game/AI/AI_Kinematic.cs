using UnityEngine;

/// <summary>
/// Base of the AIs that move a kinematic Rigidbody2D by themselves, one velocity per physics step.
/// </summary>
public abstract class AI_Kinematic : AI_Agent
{
    protected Rigidbody2D body;

    protected override void Awake()
    {
        base.Awake();
        body = GetComponentInParent<Rigidbody2D>();
        if (body == null) Debug.LogError("AI_Kinematic in " + name + " needs a RigidBody2D in it or its parents!");
        else body.isKinematic = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (body != null)
            body.velocity = Vector2.zero;
    }

    protected void MoveFixedUpdate(Vector2 velocity)
    {
        body.MovePosition(body.position + velocity * Time.fixedDeltaTime);
    }
}
