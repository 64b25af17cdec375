using UnityEngine;
using My_General;

// Extension forms of GeneralCalls.ActivateItem/DeactivateItem (null-safe, only change the flag when needed).
public static class GameObjectActivateExtensions
{
	public static void ActivateItem (this GameObject target)
	{
		GeneralCalls.ActivateItem (target);
	}

	public static void DeactivateItem (this GameObject target)
	{
		GeneralCalls.DeactivateItem (target);
	}
}
