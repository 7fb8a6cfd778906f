using UnityEngine;
using UnityEngine.Events;
using Dandara.Minigame;
using DG.Tweening;
using Rewired;

public class HUDWeapon : MonoBehaviour
{
}
