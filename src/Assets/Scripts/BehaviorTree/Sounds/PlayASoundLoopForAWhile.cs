/*
 * Sound loop hooks for the base timed action: TurnOn starts the loop at where and TurnOff ends it
 * at the same place. TurnOn fills an empty where with this task's transform, so TurnOff then uses
 * that transform too. A missing loop makes both hooks do nothing.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Sound
{
    [TaskCategory("JalviVia/Sound")]
    public class PlayASoundLoopForAWhile : TurnOnForAWhileAction
    {
        public SharedAudioSourceLoop soundLoop;
        public SharedTransform where;

        protected override void TurnOn()
        {
            if (where.Value == null)
                where.Value = transform;

            if (soundLoop.Value != null)
                soundLoop.Value.BeginSound(where.Value);
        }

        protected override void TurnOff()
        {
            if (soundLoop.Value != null)
                soundLoop.Value.EndLoop(where.Value);
        }
    }
}
