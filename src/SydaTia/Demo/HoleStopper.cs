/*
 * Resets the linked TestMove when anything enters this trigger, because the parameterless
 * OnTriggerEnter ignores which collider it was.
 */
using UnityEngine;

namespace SydaTia.Demo
{
    public class HoleStopper : MonoBehaviour
    {
        public HoleSucker sucker;
        public TestMove mover;

        private void OnTriggerEnter()
        {
            mover.Reset();
        }
    }
}
