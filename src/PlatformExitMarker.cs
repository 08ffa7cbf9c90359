/*
 * Marks where the next platform spawns; ToString names its parent platform.
 */
using UnityEngine;
using Runner.GameWorld;

public class PlatformExitMarker : SpawnPlatformObject
{
	public override string ToString()
	{
		return "PlatformExitMarker in '" + cachedTransform.parent.GetComponent<Platform>() + "'";
	}
}
