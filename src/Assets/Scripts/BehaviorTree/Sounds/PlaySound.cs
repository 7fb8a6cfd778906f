/*
 * Behavior tree action that plays the shared audio source at where, storing this task's transform
 * into where when it is empty so later reads see it; it fails only when no source is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Sound
{
    [TaskCategory("JalviVia/Sound")]
    public class PlaySound : Action
    {
        public SharedAudioSource sound;
        public SharedTransform where;

        public override TaskStatus OnUpdate()
        {
            if (sound.Value == null)
            {
                return TaskStatus.Failure;
            }
            Play();
            return TaskStatus.Success;
        }

        public void Play()
        {
            if (where.Value == null)
                where.Value = transform;

            sound.Value.Play(where.Value);
        }
    }
}
