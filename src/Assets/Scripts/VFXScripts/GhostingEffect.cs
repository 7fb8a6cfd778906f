/*
 * Leaves fading copies of a sprite behind a moving object. While the component is active and
 * enabled, StartGhost reschedules itself every timeBetweenEachCreation seconds in unscaled time.
 * Each call takes a free pooled ghost or creates one, copies the current sprite and pose into it,
 * and tweens its color from colorPure to colorTransparent over timeEachCopyExists. When the tween
 * ends the ghost's renderer is disabled, which marks it free for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GhostingEffect : MonoBehaviour
{	
	[System.Serializable]
	public class GhostingEffectParameters
	{
		public float timeEachCopyExists;
		public float timeBetweenEachCreation;

		public Color colorPure;
		public Color colorTransparent;

		public AnimationCurve 	colorOverTime;

		public GhostingEffectParameters()
		{
			timeEachCopyExists = 0.1f;
			timeBetweenEachCreation = 0.0125f;

			colorPure = Color.black;
			colorTransparent = Color.white;

			colorOverTime = AnimationCurve.EaseInOut(0, 0, 1, 1);
		}
	}

    public GhostingEffectParameters parameters;
	public SpriteRenderer spriteToCopy;

	private float count;

	private int ghostCounter;
    [ReadOnly, SerializeField]
    int		invalidCounter;

    List<Ghost> ghosts = new List<Ghost>(50);
    LinkedList<Ghost> toRemove = new LinkedList<Ghost>();

    public enum Kind { Normal, Creation, Super };

	/// <summary>
	/// Wraps the SpriteRenderer of a separate root GameObject; the renderer's enabled flag doubles
	/// as the in-use marker.
	/// </summary>
	private class Ghost
    {
        public string name { get { if(sprite != null) return sprite.name; else return "NULL"; } }

		public bool IsValid	   { get { return sprite.enabled == true;  } }
		/// <summary>
		/// Uses Unity's overloaded equality, so this becomes true once the renderer has been
		/// destroyed.
		/// </summary>
		public bool IsDestroyed{ get { return sprite == null; } }

		private Vector3 initialPosition;

		private SpriteRenderer sprite;

		private Tweener tween;

		public Ghost(SpriteRenderer newSprite, SpriteRenderer original)
		{
			sprite = newSprite;

            Revalidate(original);
		}

		public Tweener TweenColor(Color finalColor, float time)
		{
			return sprite.DOColor(finalColor, time).OnComplete(Unvalid);
		}

		public void SetPosition(Transform original, float ratio)
		{
			sprite.transform.position = Vector3.Lerp(initialPosition, original.position, ratio);
		}

		public void SetColor(Color color)
		{
			sprite.color = color;
		}

        public void Unvalid()
        {
            sprite.enabled = false;
        }

        public void Revalidate(SpriteRenderer original)
        {
            initialPosition = original.transform.position;

            sprite.sprite = original.sprite;
            sprite.transform.position = initialPosition;
            sprite.transform.rotation = original.transform.rotation;
            // The ghost has no parent, so copying lossyScale into localScale reproduces the
            // original's world scale.
            sprite.transform.localScale = original.transform.lossyScale;
            sprite.enabled = true;
        }
	}

    public void Reset()
    {
        spriteToCopy = this.GetComponentInChildren<SpriteRenderer>();
    }

	private void OnEnable()
	{
		StartGhost();
	}

    private Ghost CreateNewGhost()
    {
        // The counter keeps ghost names distinct.
        GameObject spriteGo = new GameObject(this.name + "_ghost" + ghostCounter);
        ghostCounter++;

        var sprite = spriteGo.AddComponent<SpriteRenderer>();

        return new Ghost(sprite, spriteToCopy);
    }

	private Color GetGhostColor(float timeRatio)
	{
		return Color.Lerp(parameters.colorPure, parameters.colorTransparent, parameters.colorOverTime.Evaluate(timeRatio));
	}

	private void StartGhost()
	{
		// The chain of delayed calls ends here once the component is disabled; OnEnable then
		// starts a new chain.
		if(!CanStartNewGhost()) return;

        Ghost ghost = GetNextGhost();

		// Set first so the tween starts from the pure color even when a reused ghost ended
		// transparent.
		ghost.SetColor(parameters.colorPure);

		var tween = ghost.TweenColor(parameters.colorTransparent, parameters.timeEachCopyExists).SetEase(parameters.colorOverTime);

		// With the defaults, a 0.1 s lifetime and 0.0125 s spacing, about eight ghosts are visible
		// at once, so the pool settles near that size.
		DOVirtual.DelayedCall(parameters.timeBetweenEachCreation, StartGhost, ignoreTimeScale: true);
	}

	private Ghost GetNextGhost()
	{
        // Returns the first ghost whose tween has finished; destroyed ghosts found on the way are
        // queued for removal.
        foreach (var ghost in ghosts)
        {
            if(ghost.IsDestroyed)
            {
               toRemove.AddFirst(ghost);
                continue;
            }

            if (!ghost.IsValid)
            {
                ghost.Revalidate(spriteToCopy);
                return ghost;
            }
        }

        // Removed after the scan because changing a List during foreach throws
        // InvalidOperationException.
        foreach(var ghost in toRemove)
            ghosts.Remove(ghost);

        toRemove.Clear();

        Ghost newGhost = CreateNewGhost();
        ghosts.Add(newGhost);

        return newGhost;
	}

	private bool CanStartNewGhost()
	{
		return this.isActiveAndEnabled;
	}
}
