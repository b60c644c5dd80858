/*
 * A mouse-driven slingshot for a Rigidbody. Pressing records the touch point, dragging updates the
 * impulse and a trajectory line, and releasing applies the impulse. Once the body has run longer
 * than 0.5 s and nearly stopped, it resets after another 0.5 s; R resets it at once. With bCapY
 * on, FixedUpdate and LateUpdate keep the body from rising above the play height.
 */
using System;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Demo
{
    public class TestMove : MonoBehaviour
    {
        public Rigidbody rigidbody;

        public LineRenderer line;

        private Vector3 _touchPoint;
        private Vector3 _impulse;
        private Vector3 _initPos;
        private bool _bFired;
        
        private float _fRunTime;

        /// <summary>
        /// Scales the normalized pull into the impulse size.
        /// </summary>
        private float _slingPower = 38f;

        public bool bCapY = true;
        
        void Start()
        {
            _initPos = transform.position;
            line.gameObject.SetActive(false);
            _bFired = false;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _touchPoint = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                UpdateImpulse(Input.mousePosition);
                
                UpdateTrajectory();
            }
            else if(Input.GetMouseButtonUp(0))
            {
                // _fRunTime restarts at release, so the stop check below waits 0.5 s of running
                // time.
                _bFired = true;
                _fRunTime = 0f;
                
                line.gameObject.SetActive(false);
                
                UpdateImpulse(Input.mousePosition);
                rigidbody.AddForce(_impulse, ForceMode.Impulse);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                Reset();
            }

            // The delay gives physics time to apply the impulse before the speed check; right at
            // release the velocity is still near zero.
            if (_bFired && _fRunTime > .5f)
            {
                if (rigidbody.velocity.magnitude <= 0.01f)
                {
                    // Clearing _bFired first means the delayed Reset is scheduled only once.
                    _bFired = false;
                    this.CallWithDelay(() =>
                    {
                        Reset();
                    }, .5f);
                }
            }
            _fRunTime += Time.deltaTime;
        }

        private void FixedUpdate()
        {
            if (bCapY)
            {
                Vector3 vel = rigidbody.velocity;
                // Upward velocity is clamped to zero, so the body can fall but never rises.
                vel.y = Mathf.Min(0.0f, vel.y);
                rigidbody.velocity = vel;
            }
        }

        private void LateUpdate()
        {
            if (bCapY)
            {
                Vector3 pos = transform.position;
                // Also caps the height at the ball's play height.
                pos.y = Mathf.Min(pos.y, Define.FIXED_HORIZON_Y);
                transform.position = pos;
            }
        }

        private void UpdateImpulse(Vector3 pos)
        {
            // Dragging away from the press point shoots the other way. Example: on a 1000×2000
            // screen, dragging 175 px left gives x = 175 / 350 = 0.5; that stays under length 1,
            // so it becomes 19 after × 38, giving impulse (19, 0, 0).
            Vector3 impulse = _touchPoint - pos;
            impulse.x /= Screen.width * 0.35f;
            impulse.y /= Screen.height * 0.35f;
            impulse.z = 0f;

            if (impulse.magnitude > 1f)
            {
                impulse.Normalize();
            }

            impulse *= _slingPower;

            // Screen y becomes world z, so the shot stays in the horizontal plane.
            this._impulse = new Vector3(impulse.x, 0f, impulse.y);
        }

        private void UpdateTrajectory()
        {
            line.gameObject.SetActive(true);
           
            if (line != null)
            {
                // Dividing by the sling power recovers the pull of length at most 1, so the line
                // is at most 6 units long.
                Vector3 impulse = this._impulse / this._slingPower;
                line.SetPosition(0, transform.position + Vector3.forward * 0.1f);
                line.SetPosition(1,  transform.position + impulse * 6f - Vector3.forward * 0.1f);
            }
        }

        public void Reset()
        {
            _bFired = false;
            _fRunTime = 0f;
            transform.position = _initPos;
            transform.localEulerAngles = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            // Only spin around the vertical axis stays free.
            rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
    }
}
