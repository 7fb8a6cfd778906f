/*
 * Action that applies a steering force to a Rigidbody2D every update and never finishes on its
 * own: a constant pull toward targetPosition plus optional sine waves along and across that
 * direction, which make the motion sway. It returns Failure only when no body is set.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D
{
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class ForceRelativeToTarget : Action
    {
        [SharedRequired]
        public SharedRigidbody2D objectToMove;
        public SharedVector3 targetPosition;

        /// <summary>
        /// Seconds accumulated only while OnUpdate runs and never reset here, so the sine phase
        /// carries over between runs of the task.
        /// </summary>
        private float _time;

        [Header("About the force applied")]
        public SharedFloat forceTowards = 1;
        public SharedFloat perpendicularSinForce = 0;
        public SharedFloat perpendicularSinFrequency = 1;
        public SharedFloat towardsSinForce = 0;
        public SharedFloat towardsSinFrequency = 1;


        public override TaskStatus OnUpdate()
        {
            if (objectToMove.Value == null)
            {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }

            _time += Time.deltaTime;
            objectToMove.Value.AddForce(GetForce(targetPosition.Value));
            return TaskStatus.Running;
        }

        private Vector2 GetForce(Vector2 targetPos)
        {
            // If the body sits exactly on the target this direction is zero, and so is every term
            // built from it.
            Vector2 posDir = (targetPos - objectToMove.Value.position).normalized;
            
            Vector2 perpendicularDir = posDir;
            // rotate around Z axis 90
            perpendicularDir = perpendicularDir.Rotate(90);

            Vector2 result = Vector2.zero;

            if (forceTowards.Value != 0) //The default force, the fog locates by this
            {
                result = posDir * forceTowards.Value;
            }

            if (towardsSinForce.Value != 0)
            {
                // Mathf.Sin takes radians, so frequencies are radians per second; e.g.
                // forceTowards 1, towardsSinForce 0.5 and frequency 1 give 1.5 at _time π/2 and
                // 0.5 at 3π/2.
                result += posDir * towardsSinForce.Value * Mathf.Sin(towardsSinFrequency.Value * _time);
            }

            if(perpendicularSinForce.Value != 0)
            {
                result += perpendicularDir * perpendicularSinForce.Value * Mathf.Sin(perpendicularSinFrequency.Value * _time);
            }

            Debug.DrawRay(transform.position, result);
            return result;
        }

        
    }
}
