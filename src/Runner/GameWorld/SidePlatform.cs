using UnityEngine;

namespace Runner.GameWorld
{
    //
    // Resource pack platform enforced for side platfroms
    //
    public class SidePlatform : Platform
    {
        /// <summary>
        /// Base Awake is not called; side platforms start hidden until a container hands them to an
        /// anchor.
        /// </summary>
        public override void Awake()
        {
            isPlatformRoad = false;
            gameObject.SetActive(false);
        }
    }

}
