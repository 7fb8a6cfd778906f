using UnityEngine;

namespace Dandara.Input {
    public class MouseInput : MonoBehaviour {

        // Update is called once per frame
        void Update() {

        }
    }
}
