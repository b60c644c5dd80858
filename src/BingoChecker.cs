/*
 * Handles the level's goal hole. When a ball enters the trigger it plays a sound, freezes the ball
 * shortly after, and plays two bingo effects at ground height. When the smaller effect finishes,
 * it resets the ball and sends OnLevelComplete.
 */
using System.Collections;
using System.Collections.Generic;
using SydaTia.Game;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// 通关洞洞的处理
    /// </summary>
    public class BingoChecker : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            BallBase ball = other.GetComponent<BallBase>();
            if (ball != null)
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("sfx_hole", false);
                StartCoroutine(CloseRigid(ball));

                // OnPassLevel goes out at once, and only when levelProgress is 4; OnLevelComplete
                // follows later, from the effect's callback.
                if (TSingleton<LevelMgr>.S.levelProgress == 4)
                {
                    TSingleton<EventSystem>.S.Send(EventID.OnPassLevel);
                }
                
                TMonoSingleton<EffectControl>.S.PlayBingoEffectBig(new Vector3(transform.position.x, 0f, transform.position.z));
                TMonoSingleton<EffectControl>.S.PlayBingoEffect(new Vector3(transform.position.x, 0f, transform.position.z),
                    () =>
                    {
                        // The ball may have been destroyed before the effect ends, so it is
                        // checked again.
                        if (ball != null)
                        {
                            ball.Reset(false);
                        }
                        TSingleton<EventSystem>.S.Send(EventID.OnLevelComplete, true);
                    });
            }
        }

        private IEnumerator CloseRigid(BallBase ball)
        {
            // The 0.2 s wait lets the ball fall into the hole before its body is made static.
            yield return new WaitForSeconds(.2f);
            ball.StaticBody = true;
        }
    }
}
