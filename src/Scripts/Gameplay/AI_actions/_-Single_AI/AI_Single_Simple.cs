/*
 * A plain AI_SingleMove subclass that adds no fields or behaviour.
 */
using UnityEngine;

public class AI_Single_Simple : AI_SingleMove
{
}
