/*
 * Behavior tree action that ends the shared sound loop at a transform. When where is empty it uses
 * this task's own transform and writes it back into the shared variable. It fails only when no
 * loop is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Sound
{
   [TaskCategory("JalviVia/Sound")]
    public class EndSoundLoop : Action
   {
       public SharedAudioSourceLoop loop;
       public  SharedTransform  where;

       public override TaskStatus OnUpdate()
       {
           if (loop.Value == null)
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

           loop.Value.EndSound(where.Value);
       }
   }
}
