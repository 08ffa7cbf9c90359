/*
 * Every frame after movement, places the shadow at the object's local x and y, mapped to x and z,
 * at a fixed height of 0.32.
 */
using UnityEngine;

public class ShopShadow : MonoBehaviour {
	public Transform objectTransform;
	public Transform shadowTransform;

	void Start () {
		if ( objectTransform != null ) {
			if ( shadowTransform == null ) {
			}
		}
	}

	void LateUpdate () {
		shadowTransform.localPosition = new Vector3 ( objectTransform.localPosition.x, 0.32f, objectTransform.localPosition.y );
	}

}
