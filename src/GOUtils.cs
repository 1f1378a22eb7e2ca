/*
 * Static helpers, mostly extension methods, that copy a transform's position, Euler rotation or
 * scale into the shared scratch vector _W_vector. They overwrite the chosen components and write
 * the whole vector back. The FLAGS variants change only the axes whose ModifyConstants bit is set.
 * Other helpers clone objects, copy positions with offsets, stack objects along z, centre one
 * renderer's bounds on another, and apply a sorting layer down a hierarchy.
 */
using System;
using UnityEngine;

public static class GOUtils {
	/// <summary>
	/// Scratch vector that every method refills from the transform before editing, so no value
	/// carries from one call to the next.
	/// </summary>
	private static Vector3 _W_vector;
	
	/**
	 *
	 * Object cloning
	 */
	
	public static GameObject CloneGameObject (this GameObject sourceObject, float x=0f, float y=0f, float z=0f, bool localCoords=false) {
		// Instantiate already places the clone at (x, y, z); the steps below then assign those
		// same numbers to either position or, with localCoords, localPosition.
		GameObject clonedGameObject = UnityEngine.Object.Instantiate(sourceObject, new Vector3(x, y, z), Quaternion.identity) as GameObject;
		_W_vector = localCoords ? clonedGameObject.transform.localPosition : clonedGameObject.transform.position;
		
		_W_vector.x = x;
		_W_vector.y = y;
		_W_vector.z = z;
		
		if (localCoords) {
			clonedGameObject.transform.localPosition = _W_vector;
		} else {
			clonedGameObject.transform.position = _W_vector;
		}

		return clonedGameObject;
	}

	
	
	/**
	 *
	 * Object position methods
	 */
	
	public static void SetGlobalPosTo (this GameObject targetGameObject, float x=0, float y=0, float z=0, byte FLAGS=7) {
		_W_vector = targetGameObject.transform.position;
		
		// An axis is written only when its ModifyConstants bit is present in FLAGS; other axes
		// keep the value just read from the transform.
		if ((FLAGS & ModifyConstants.Z) > 0) {
			_W_vector.z = z;
		}
		
		if ((FLAGS & ModifyConstants.Y) > 0) {
			_W_vector.y = y;
		}
		
		if ((FLAGS & ModifyConstants.X) > 0) {
			_W_vector.x = x;
		}
					
		targetGameObject.transform.position = _W_vector;
	}

	public static void SetGlobalPosTo (this GameObject targetGameObject, GameObject destinationGameObject, byte FLAGS=7) {
		// Follows the destination's world coordinates through the flagged overload, so FLAGS can
		// limit which axes move.
		SetGlobalPosTo(targetGameObject, destinationGameObject.transform.position.x, destinationGameObject.transform.position.y, destinationGameObject.transform.position.z, FLAGS);
	}

	public static void SetGlobalX (this Transform targetTransform, float x) {
		_W_vector = targetTransform.position;
		_W_vector.x = x;
		targetTransform.position = _W_vector;
	}
	
	public static void SetGlobalY (this Transform targetTransform, float y) {
		_W_vector = targetTransform.position;
		_W_vector.y = y;
		targetTransform.position = _W_vector;
	}
	
	public static void SetLocalPosTo (this GameObject targetGameObject, float x=0, float y=0, float z=0, byte FLAGS=7) {
		_W_vector = targetGameObject.transform.localPosition;
		
		if ((FLAGS & ModifyConstants.Z) > 0) {
			_W_vector.z = z;
		}
		
		if ((FLAGS & ModifyConstants.Y) > 0) {
			_W_vector.y = y;
		}
		
		if ((FLAGS & ModifyConstants.X) > 0) {
			_W_vector.x = x;
		}
					
		targetGameObject.transform.localPosition = _W_vector;
	}

	/**
	 *
	 * Object clone methods 
	 */
	 
	public static void CloneGlobalPos (this GameObject targetGameObject, GameObject sourceGameObject, float dx=0, float dy=0, float dz=0) {
		_W_vector = targetGameObject.transform.position;
		Vector3 domainCoords = sourceGameObject.transform.position;
		
		// All three axes are replaced: source (2, 3, 0) with dx 1 puts the target at (3, 3, 0).
		_W_vector.x = domainCoords.x + dx;
		_W_vector.y = domainCoords.y + dy;
		_W_vector.z = domainCoords.z + dz;
		
		targetGameObject.transform.position = _W_vector;	
	}

	/// <summary>
	/// Not an extension method, so it is called as GOUtils.CloneLocalPos.
	/// </summary>
	public static void CloneLocalPos (GameObject targetGameObject, GameObject sourceGameObject, float dx=0, float dy=0, float dz=0) {
		_W_vector = targetGameObject.transform.localPosition;
		Vector3 domainCoords = sourceGameObject.transform.localPosition;
		
		_W_vector.x = domainCoords.x + dx;
		_W_vector.y = domainCoords.y + dy;
		_W_vector.z = domainCoords.z + dz;
		
		targetGameObject.transform.localPosition = _W_vector;
	}
	
	/**
	 *
	 * Rotation methods
	 *
	 */
	
	public static void SetRotation (Transform targetObject, float rotationX=0.0f, float rotationY=0.0f, float rotationZ=0.0f, byte FLAGS=7) {
		// Flagged axes replace the current Euler angles, then the result is turned back into a
		// quaternion and assigned.
		_W_vector = targetObject.rotation.eulerAngles;
		
		if ((FLAGS & ModifyConstants.Z) > 0) {
			_W_vector.z = rotationZ;
		}
		
		if ((FLAGS & ModifyConstants.Y) > 0) {
			_W_vector.y = rotationY;
		}
		
		if ((FLAGS & ModifyConstants.X) > 0) {
			_W_vector.x = rotationX;
		}

		Quaternion transformRotation = targetObject.rotation;
		transformRotation.eulerAngles = _W_vector;
		targetObject.rotation = transformRotation;
	}

	/**
	 *
	 * z-axis methods
	 *
	 */
	 
	public static void SetObjectAbove (GameObject targetObject, GameObject sourceObject, float zChange=0.1f) {
		// Source z 5 with the default 0.1 gives 4.9; SetObjectBelow adds instead, giving 5.1.
		SetGlobalObjectZ(targetObject, sourceObject.transform.position.z - zChange);
	}
	 
	public static void SetObjectBelow (GameObject targetObject, GameObject sourceObject, float zChange=0.1f) {
		SetGlobalObjectZ(targetObject, sourceObject.transform.position.z + zChange);
	}
	
	public static void SetGlobalObjectZ (GameObject targetObject, float newZ) {
		_W_vector = targetObject.transform.position;
		_W_vector.z = newZ;
		targetObject.transform.position = _W_vector;
	}

	public static void CenterObjectRelativeTo (GameObject targetObject, GameObject sourceObject) {
		Bounds sourceBounds = sourceObject.renderer.bounds;
		Bounds targetBounds = targetObject.renderer.bounds;
	
		float newX;
		float newY;
		
		// Shifts the source's min corner by half the size difference: source min x 0, width 10 and
		// target width 4 give 3, leaving 3 units on each side. The value goes to
		// transform.position, so the bounds line up when the target's origin sits at its own min
		// corner.
		newX = sourceBounds.min.x + (sourceBounds.size.x - targetBounds.size.x)*0.5f;
		newY = sourceBounds.min.y + (sourceBounds.size.y - targetBounds.size.y)*0.5f;

		// Keeps the target's own z; the default FLAGS applies all three axes.
		GOUtils.SetGlobalPosTo(targetObject, newX, newY,targetObject.transform.position.z);
	}	
	
	
	public static void AddObjectPosition (this Transform targetObject, float addX=0.0f, float addY=0.0f, float addZ=0.0f) {
		// Deltas are added in parent space through localPosition.
		_W_vector = targetObject.localPosition;
		
		_W_vector.x += addX;
		_W_vector.y += addY;
		_W_vector.z += addZ;
		
		targetObject.localPosition = _W_vector;
	}
	
	
	/**
	 * 
	 * Scaling methods
	 *
	 */
	 
	 public static void SetObjectScale (this Transform targetObject, float scaleX=1.0f, float scaleY=1.0f, float scaleZ=1.0f, byte FLAGS=7) {
	 	_W_vector = targetObject.localScale;
	 	
		if ((FLAGS & ModifyConstants.Z) > 0) {
			_W_vector.z = scaleZ;
		}
		
		if ((FLAGS & ModifyConstants.Y) > 0) {
			_W_vector.y = scaleY;
		}
		
		if ((FLAGS & ModifyConstants.X) > 0) {
			_W_vector.x = scaleX;
		}
		
		targetObject.localScale = _W_vector;
	 }
	 
	 public static void SetObjectScale (this Transform targetObject, Transform destObject, byte FLAGS=7) {
	 	// Copies the other transform's localScale, not its world scale.
	 	SetObjectScale(targetObject, destObject.transform.localScale.x, destObject.transform.localScale.y, destObject.transform.localScale.z, FLAGS);
	 }
	 
	 public static void SetSortingLayer (Transform targetObject, string sortingLayer) {
		// Walks the hierarchy depth-first; a null transform ends that branch, and a node without a
		// renderer is skipped while its children are still visited.
		if (targetObject != null) {
			if (targetObject.gameObject.renderer != null) {
				targetObject.gameObject.renderer.sortingLayerName = sortingLayer;
			}
			
			for (int index = 0; index < targetObject.childCount; index++) {
				Transform childObject = targetObject.GetChild(index);
				SetSortingLayer(childObject, sortingLayer);
			}
		}
	}
}
