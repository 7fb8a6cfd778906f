/*
 * Turns the inherited snapshots on when any trigger contact begins and off when it ends.
 */
using UnityEngine;

namespace Dandara.Audio {
  [RequireComponent (typeof (Collider2D))]
  public class SnapshotChangerTrigger : SnapshotChanger {

    void OnTriggerEnter2D () {
      TurnOn();
    }

    void OnTriggerExit2D () {
      TurnOff();
    }
  }
}
