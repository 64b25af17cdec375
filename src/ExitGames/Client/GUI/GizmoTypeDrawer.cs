/*
 * Draws one scene-view gizmo of the chosen shape at a point, in the given colour. Solid and wire
 * variants share the same sizing, and any other shape value draws nothing.
 */
using UnityEngine;

namespace ExitGames.Client.GUI
{
    public class GizmoTypeDrawer
    {
        /// <summary>
        /// Draws a gizmo representation of the type in the scene view. (Editor only)
        /// </summary>
        public static void Draw(Vector3 center, GizmoType type, Color color, float size)
        {
            // The colour is set on the shared Gizmos state, so it stays in effect for any gizmo
            // drawn after this call.
            Gizmos.color = color;
            switch (type)
            {
                case GizmoType.Cube:
                    Gizmos.DrawCube(center, Vector3.one * size);
                    break;
                case GizmoType.Sphere:
                    // Halving the size gives a sphere whose diameter matches the cube's edge
                    // length for the same size value.
                    Gizmos.DrawSphere(center, size*0.5f);
                    break;
                case GizmoType.WireCube:
                    Gizmos.DrawWireCube(center, Vector3.one * size);
                    break;
                case GizmoType.WireSphere:
                    Gizmos.DrawWireSphere(center, size*0.5f);
                    break;
                default:
                    break;
            }
        }
    }
}
