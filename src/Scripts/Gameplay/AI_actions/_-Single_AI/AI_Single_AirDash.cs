/*
 * An AI_SingleMove that requires a Rigidbody2D and adds nothing else.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class AI_Single_AirDash : AI_SingleMove
{
}
