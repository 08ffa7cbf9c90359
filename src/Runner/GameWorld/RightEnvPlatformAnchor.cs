/*
 * Right-side environment anchor: after base activation it queues itself on its resource pack's
 * right-side container. That container hands it a platform once one is free and the anchor is
 * within render distance.
 */
using UnityEngine;

namespace Runner.GameWorld
{
    //------------------------------------------------------------
    // RightEnvPlatformAnchor
    //------------------------------------------------------------
    public class RightEnvPlatformAnchor : EnvPlatformAnchor
    {

        //-------------------------------------
        public override void Activate()
        {
            base.Activate();
            resourcePack.rightSidePlatfroms.registerPlatformAnchor(this);
        }
        //-------------------------------------
        public override string ToString()
        {
            return "RightEnvPlatformAnchor";
        }
    }

}
