/*
 * Projects a world-space Bounds onto the screen by passing all eight box corners through a camera.
 * It flips y to a top-left origin and takes the per-axis minimum and maximum to get an enclosing
 * Rect. The viewport variant rescales that Rect by the screen size.
 */
using UnityEngine;

public static class BoundsExtensions
{
	#region Extension Methods

	public static Rect ToScreenRect(this Bounds bounds, Camera relativeToCamera = null)
	{
		Bounds currentBounds = bounds;
		// With no camera given, Camera.main is used.
		Camera camera = relativeToCamera ?? Camera.main;
		// Only the box centre is tested: if it lies behind the camera (negative depth), an
		// all-zero Rect is returned instead of a projection.
		if (camera.WorldToScreenPoint(currentBounds.center).z < 0)
		{
			return new Rect();
		}
		Vector3[] screenSpaceCorners = new Vector3[8];
		screenSpaceCorners[0] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x + currentBounds.extents.x, currentBounds.center.y + currentBounds.extents.y, currentBounds.center.z + currentBounds.extents.z));
		screenSpaceCorners[1] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x + currentBounds.extents.x, currentBounds.center.y + currentBounds.extents.y, currentBounds.center.z - currentBounds.extents.z));
		screenSpaceCorners[2] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x + currentBounds.extents.x, currentBounds.center.y - currentBounds.extents.y, currentBounds.center.z + currentBounds.extents.z));
		screenSpaceCorners[3] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x + currentBounds.extents.x, currentBounds.center.y - currentBounds.extents.y, currentBounds.center.z - currentBounds.extents.z));
		screenSpaceCorners[4] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x - currentBounds.extents.x, currentBounds.center.y + currentBounds.extents.y, currentBounds.center.z + currentBounds.extents.z));
		screenSpaceCorners[5] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x - currentBounds.extents.x, currentBounds.center.y + currentBounds.extents.y, currentBounds.center.z - currentBounds.extents.z));
		screenSpaceCorners[6] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x - currentBounds.extents.x, currentBounds.center.y - currentBounds.extents.y, currentBounds.center.z + currentBounds.extents.z));
		screenSpaceCorners[7] = camera.WorldToScreenPoint(new Vector3(currentBounds.center.x - currentBounds.extents.x, currentBounds.center.y - currentBounds.extents.y, currentBounds.center.z - currentBounds.extents.z));
		// WorldToScreenPoint measures y up from the bottom, and subtracting from Screen.height
		// measures it down from the top, so on a 600-pixel screen y=100 becomes 500.
		for (int index = 0; index < screenSpaceCorners.Length; index++) screenSpaceCorners[index].y = Screen.height - screenSpaceCorners[index].y;
		Vector3 min = screenSpaceCorners[0];
		Vector3 max = screenSpaceCorners[0];
		// The running min and max over the eight corners give the smallest axis-aligned rectangle
		// enclosing them.
		for (int i = 1; i < screenSpaceCorners.Length; i++)
		{
			min = Vector3.Min(min, screenSpaceCorners[i]);
			max = Vector3.Max(max, screenSpaceCorners[i]);
		}
		return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
	}

	public static Rect ToViewportRect(this Bounds bounds, Camera relativeToCamera = null)
	{
		Rect screenRect = bounds.ToScreenRect(relativeToCamera);
		// For example, x=640 and width=320 on a 1280-wide screen give 0.5 and 0.25; y keeps
		// ToScreenRect's top-left origin.
		return new Rect(screenRect.x / Screen.width, screenRect.y / Screen.height, screenRect.width / Screen.width, screenRect.height / Screen.height);
	}

	#endregion
}
