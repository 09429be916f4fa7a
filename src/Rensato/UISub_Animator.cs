/*
 * Fires Animator triggers when this UI element is shown or closed; Start caches the Animator that
 * both handlers use.
 */
using UnityEngine;

namespace ETModel.Rensato {
    [RequireComponent(typeof(Animator))]
    public class UISub_Animator: UISub {
        public Animator anim;
        
        private void Start() {
            // Overwrites any Inspector-assigned value with the Animator on this GameObject.
            this.anim = this.GetComponent<Animator>();
        }

        public void Update() {
        }

        public override async void OnShowing() {
            // The controller needs a trigger named "Showing".
            this.anim.SetTrigger("Showing");
            Animator.StringToHash("Showing");
        }

        public override async void OnClosing() {
            this.anim.SetTrigger("Closing");
            Animator.StringToHash("Showing");
        }
    }
}
