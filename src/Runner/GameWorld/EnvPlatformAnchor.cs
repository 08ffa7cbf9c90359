namespace Runner.GameWorld
{
    /// <summary>
    /// A point on a road piece where a side piece stands. When the road piece turns on its objects,
    /// the anchor (in Activate, by a subclass) registers with a container of its resource pack;
    /// the container calls envPlatformFound once a piece is free and the anchor is near enough to
    /// the player. The side piece is placed at the anchor and released when the anchor is
    /// deactivated with its road piece.
    /// </summary>
    public class EnvPlatformAnchor : PlatformObject
    {
        /// <summary>The container the anchor is registered with, set by the container.</summary>
        public RGW_PlatformContainer OwnerContainer { get; set; }

        private Platform envPlatform;

        public virtual void envPlatformFound(Platform platform)
        {
            envPlatform = platform;
            platform.resourcePack = resourcePack;
            platform.cachedTransform.position = cachedTransform.position;
            platform.cachedTransform.rotation = cachedTransform.rotation;
            platform.ActivateDependantObjects();
        }

        /// <summary>
        /// Stops waiting for a piece, and gives back the piece it holds.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            if (OwnerContainer != null)
            {
                OwnerContainer.unregisterPlatformAnchor(this);
            }

            if (envPlatform != null)
            {
                envPlatform.release();
                envPlatform = null;
            }
        }
    }
}
