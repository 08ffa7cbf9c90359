/*
 * Start-scene platform holding a location resource pack and a high-score label; releasing it turns
 * off its dependant objects and hides it.
 */
using UnityEngine;


namespace Runner.GameWorld
{
    //---------------------------------------------------
    // class StartScenePlatform
    //---------------------------------------------------
    public class StartScenePlatform : Platform
    {
        public RGW_LocationResourcePack location;
		public UILabel highScoreLabel;

		//----------------------------
		// MonoBehaviour methods
		//----------------------------
        public override void Awake()
        {
            // Set before base.Awake runs, so the base setup already sees the marker found on this
            // object or its children.
            platformExitMarker = GetComponentInChildren<PlatformExitMarker>();
            base.Awake();
        }
        //-------------------------------------
        public override void release()
        {
            DeactivateDependantObjects();
            gameObject.SetActive(false);
        }

    }

}
