/*
 * Base for timed switches: subclasses supply TurnOn and TurnOff and this class calls them around a
 * Time.time timer. The order is TurnOff in OnAwake unless dontTurnOffOnAwake is set, TurnOn in
 * OnStart, Running until amountOfTime has passed, then Success and TurnOff in OnEnd.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia
{
    public abstract class TurnOnForAWhileAction : Action
    {
        public SharedFloat amountOfTime;
        public SharedBool dontTurnOffOnAwake;

        private float timeRightNow;
        private bool alreadyStarted;
        protected abstract void TurnOn();
        protected abstract void TurnOff();

        public override void OnAwake()
        {
            base.OnAwake();

            if (!dontTurnOffOnAwake.Value)
                TurnOff();
        }

        public override void OnStart()
        {
            base.OnStart();
            timeRightNow = Time.time;
            TurnOn();
        }

        public override TaskStatus OnUpdate()
        {
            // Uses scaled Time.time; e.g. started at 5 with amountOfTime 2 it runs until 7, and an
            // amountOfTime of 0 succeeds on the first update.
            float timePassed = Time.time - timeRightNow;
            if (timePassed < amountOfTime.Value)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            TurnOff();
        }
    }
}
