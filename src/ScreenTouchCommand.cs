/*
 * A guide step that ends on the first screen touch. It subscribes to EasyTouch's touch-start event
 * when started and unsubscribes when finished, so later touches no longer reach this step.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class ScreenTouchCommand : AbstractGuideCommand
    {
        public ScreenTouchCommand()
            : base()
        {

        }

        public override void SetParam(params object[] pv)
        {

        }

        protected override void OnStart()
        {
            EasyTouch.On_TouchStart += OnTouchStart;
        }

        protected override void OnFinish(bool forceClean)
        {
            EasyTouch.On_TouchStart -= OnTouchStart;
        }

        private void OnTouchStart(Gesture ges)
        {
            FinishStep();
        }
    }
}
