/*
 * Jumper holding super-jump settings: an optional story-event requirement and a replacement
 * distance.
 */
using UnityEngine;
using DG.Tweening;

public class SuperJumper : Jumper {

    [Header("Super jump")]
    public bool needStoryEvent;
    public StoryEvent theStoryEvent;
    public float newDistance = 16f;
}
