/*
 * A base scene object that holds one location resource pack; subclasses can override the virtual
 * resourcePack property.
 */
using UnityEngine;

namespace Runner.GameWorld
{
	public class RGW_SceneObject : RGW_MonoBehaviour
	{
		protected RGW_LocationResourcePack m_resourcePack;
		
		// PUBLIC ACCESSORS
		
		public virtual RGW_LocationResourcePack resourcePack
		{
			get
			{
				return m_resourcePack;
			}
			set
			{
				m_resourcePack = value;
			}
		}
	}
}
