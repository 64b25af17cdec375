using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Extension to get the active flag as GameObject method (not as variable in Unity User version patch 4+)
    /// </summary>
    public static bool GetActive(this GameObject target)
    {
        // An active object under an inactive parent reports false here.
        return target.activeInHierarchy;
    }
}
