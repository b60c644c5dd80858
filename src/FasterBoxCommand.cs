/*
 * A guide step whose parameter setter and start and finish hooks are all empty, adding no
 * behaviour to its base command.
 */
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class FasterBoxCommand : AbstractGuideCommand
    {
        public FasterBoxCommand()
            : base()
        {

        }

        public override void SetParam(params object[] pv)
        {

        }

        protected override void OnStart()
        {
        }

        protected override void OnFinish(bool forceClean)
        {
        }
    }
}
