using UnityEngine;

namespace Runner.GameWorld
{
    /// <summary>
    /// Base of the world's scripts: Awake and Start are public virtual so the subclasses override
    /// them, and the transform is cached on first use.
    /// </summary>
    public class RGW_MonoBehaviour : MonoBehaviour
    {
        private Transform m_cachedTransform;

        public Transform cachedTransform
        {
            get
            {
                if (m_cachedTransform == null)
                {
                    m_cachedTransform = transform;
                }
                return m_cachedTransform;
            }
        }

        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }
    }
}
