/*
 * Each time the component is enabled, it spawns the configured prefabs at this transform and
 * immediately deactivates itself.
 */
using UnityEngine;

public class AI_Single_InstantiatePrefab : AI_SingleMove
{
    public InstantiatePrefabsHelper toInstantiate;

	public void OnEnable ()
    {
        this.toInstantiate.Instantiate(transform);

        Deactivate();
	}
    public virtual void Instantiate() { }
}
