/*
 * Turns this wall off as soon as a ball collides with it, through WallBase's OnSomeThingHit hook.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class EnableFlyWall : WallBase
    {
        public override void OnSomeThingHit(Collision collision)
        {
            BallBase ballBase = collision.gameObject.GetComponent<BallBase>();
            if (ballBase != null)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
