/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Rewired;

public class HUDWeapon : MonoBehaviour
{
}
