using JetBrains.Annotations;
using UnityEngine;

namespace EpicSim3
{
    public static class PhysicsExtensions
    {
        /// <summary>
        /// Shared 100-slot buffer; OverlapSphereNonAlloc fills at most that many, so colliders
        /// beyond the first 100 are never tested.
        /// </summary>
        private static Collider[] _colliders = new Collider[100];


        public static int ConeCastAllNonAlloc(Vector3 origin, float maxRadius, Vector3 forwardDirection, Collider[] results, float coneAngle)
        {
            var numColliders = Physics.OverlapSphereNonAlloc(origin, maxRadius, _colliders);

            var numFinal = 0;

            for (var i = 0; i < numColliders; i++)
            {
                // Both the target direction and the forward direction are flattened onto the XZ
                // plane, so height differences do not affect the angle.
                var directionBetween = Vector3.ProjectOnPlane(_colliders[i].transform.position - origin, Vector3.up).normalized;

                float angle = Vector3.SignedAngle(directionBetween, Vector3.ProjectOnPlane(forwardDirection, Vector3.up).normalized, Vector3.up);

                // coneAngle is a half-angle: 30 accepts targets up to 30° on either side of
                // forward, a 60° cone. The results array must be large enough to hold every match.
                if (!(Mathf.Abs(angle) <= coneAngle)) continue;
                
                results[numFinal] = _colliders[i];
                numFinal++;
            }

            return numFinal;
        }
    }
}
