/*
 * Overrides release so a start platform only turns off its dependant objects and hides its game
 * object; it does not return to any platform container.
 */
using UnityEngine;

namespace Runner.GameWorld
{
    //---------------------------------------------------
    // class StartResourcePackPlatform
    //---------------------------------------------------
    public class StartResourcePackPlatform : Platform
    {
        public override void release()
        {
            DeactivateDependantObjects();
            gameObject.SetActive(false);
        }
    }
}
