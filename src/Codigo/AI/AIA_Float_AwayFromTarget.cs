/*
 * At start, finds the tagged target and pushes the body straight away from it with an impulse of
 * impulseStrength; ApplyImpulse can be called again for more pushes.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class AIA_Float_AwayFromTarget : AI_Agent {

    public string targetTag = "Player";
    private Rigidbody2D body;
    private Transform target;

    public float impulseStrength;
	
	void Start ()
    {
        body = GetComponent<Rigidbody2D>();
        target = GameObject.FindWithTag(targetTag).transform;

        ApplyImpulse();
	}
	
	public void ApplyImpulse ()
    {
        // The negative strength turns the normalized direction toward the target into one pointing
        // away from it; if both positions coincide, the direction is zero and there is no push.
        Vector2 impulse = (target.position - transform.position).normalized * -impulseStrength;
        body.AddForce(impulse, ForceMode2D.Impulse);
    }
}
