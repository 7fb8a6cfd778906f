/*
 * Changes the inherited music when any 2D collider enters and reverts it on exit, each gated by
 * its own flag.
 */
using UnityEngine;

namespace Dandara.Audio {
  public class MusicChangerTrigger : MusicChanger {

    [Header ("Triggers")]
    public bool changeOnTrigger = true;
    public bool revertOnUntrigger = true;

    public void OnTriggerEnter2D (Collider2D collision) {
      if (changeOnTrigger)
        ChangeMusic ();
    }

    public void OnTriggerExit2D (Collider2D collision) {
      if (revertOnUntrigger)
        RevertMusic ();
    }
  }
}
