using UnityEngine;
using UnityEngine.UI;

public static class ScrollRectExtensions
{
	// The content localPosition that puts child at the scroll rect's pivot (child may sit anywhere under content).
	public static Vector2 GetSnapToPositionToBringChildIntoView (this ScrollRect instance, RectTransform child)
	{
		Vector3 offset = child.position - instance.transform.position;
		Vector3 content = instance.content.localPosition;
		return new Vector2 (content.x - offset.x, content.y - offset.y);
	}
}
