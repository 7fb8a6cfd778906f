/*
 * Makes its own Collider2D a trigger in Awake, then calls ToggleEverything whenever any 2D
 * collider enters it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ToggleActiveOnTrigger : ToggleActive
{
    protected override void Awake()
    {
        base.Awake();
        this.GetComponent<Collider2D>().isTrigger = true;
    }

    public virtual void OnTriggerEnter2D(Collider2D collision)
    {
        ToggleEverything();  
    }
}
