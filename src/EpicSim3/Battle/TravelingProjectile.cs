/*
 * A pooled projectile that flies from a start point to an end point along an arc. Trigger sets the
 * endpoints, speed and arc height, then starts the travel coroutine, which moves and orients the
 * object each frame. On arrival it plays the death particles and raises OnTargetReached. Park and
 * Unpark deactivate and reactivate the pooled object, and on the master client they also forward
 * themselves as buffered Photon RPCs to other clients. Park also stops the flight and clears
 * subscribers so a reused instance starts clean.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EpicSim3.Battle;
using My_Network;
using UnityEngine;

namespace EpicSim3.Battle
{
    public class TravelingProjectile : MonoBehaviour, IProjectile, IPoolable
    {
        [SerializeField]
        private Renderer renderer;

        [SerializeField]
        private float destroyAfter = 2f;

        [SerializeField]
        private FloatRange heightIncrease = new FloatRange(0f, 5f);

        [SerializeField]
        private List<ParticleSystem> deathParticles = new List<ParticleSystem>();

        public Vector3 _endPosition;
        private float _travelSpeed;
        private float _currentHeightIncrease;
        /// <summary>
        /// Cleared by Park, so listeners must subscribe again after each reuse.
        /// </summary>
        public event Action OnTargetReached;

        public float DestroyAfter
        {
            get { return destroyAfter; }
        }

        public Transform Transform
        {
            get { return transform; }
        }

        private void onTargetReached()
        {
            if (deathParticles.Count > 0)
                PlayDeathParticles();

            if (OnTargetReached != null)
                OnTargetReached();
        }

        void PlayDeathParticles()
        {
            // The master also asks the other clients, through the RPC manager, to play the
            // particles.
            if (NetworkMethods.IsMaster() && transform != null)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayDeathParticles", "Others");
            }

            // Hides the mesh so only the particles remain visible at impact.
            if (renderer != null)
                renderer.enabled = false;
            deathParticles.ForEach(x => x.Play());
        }

        private IEnumerator travel()
        {
            float progress = 0f;
            Vector3 startPosition = transform.position;
            // Speeds below 0.1 are replaced with 1, which also keeps the travelTime division away
            // from zero.
            if (_travelSpeed < 0.1f)
            {
                _travelSpeed = 1.0f;
            }

            // When position is synchronized over Photon, remote interpolation is switched to lerp
            // at the travel speed.
            if (gameObject.GetComponent<PhotonTransformView>() &&
                gameObject.GetComponent<PhotonTransformView>().m_PositionModel.SynchronizeEnabled)
            {
                gameObject.GetComponent<PhotonTransformView>().m_PositionModel.InterpolateOption =
                    PhotonTransformViewPositionModel.InterpolateOptions.Lerp;
                gameObject.GetComponent<PhotonTransformView>().m_PositionModel.InterpolateLerpSpeed =
                    _travelSpeed;
            }

            // Example: a distance of 10 at speed 5 gives a 2-second flight.
            float travelTime = Vector3.Distance(startPosition, _endPosition) / _travelSpeed;
            BroadcastMessage("PlayParticle", SendMessageOptions.DontRequireReceiver);
            while (progress < travelTime)
            {
                progress += Time.deltaTime;

                float progressPercent = progress / travelTime;
                // p − p² is 0 at both ends and peaks at 0.25 when p = 0.5. So a height increase of
                // 4 lifts the midpoint 1 unit above the straight line.
                float positionY = (progressPercent - (progressPercent * progressPercent)) * _currentHeightIncrease;

                transform.position = Vector3.Lerp(startPosition, _endPosition, progressPercent) +
                                     new Vector3(0, positionY, 0);
                // The projectile faces the next predicted point only while another frame fits, so
                // the final frame keeps the previous orientation.
                if ((progress + Time.deltaTime) < travelTime)
                {
                    float nextPercent = progressPercent + (Time.deltaTime / travelTime);
                    float nextPositionY = (nextPercent - (nextPercent * nextPercent)) * _currentHeightIncrease;

                    transform.LookAt(Vector3.Lerp(startPosition, _endPosition, nextPercent) +
                                     new Vector3(0, nextPositionY, 0));
                }


                yield return new WaitForEndOfFrame();
            }

            onTargetReached();
        }


        [PunRPC]
        public void Park()
        {
            // Without a GameObject or PhotonView, Park does nothing at all.
            if (gameObject == null || gameObject.GetPhotonView() == null)
                return;

            if (NetworkMethods.IsMaster())
            {
                gameObject.GetPhotonView().RPC("Park", PhotonTargets.OthersBuffered);
            }

            gameObject.SetActive(false);
            StopAllCoroutines();
            // Dropping all subscribers keeps a pooled instance from notifying a previous shooter.
            OnTargetReached = null;
        }

        [PunRPC]
        public void Unpark()
        {
            if (gameObject == null || gameObject.GetPhotonView() == null)
                return;

            if (renderer != null)
                renderer.enabled = true;

            if (NetworkMethods.IsMaster())
            {
                gameObject.GetPhotonView().RPC("Unpark", PhotonTargets.OthersBuffered);
            }

            gameObject.SetActive(true);
        }

        public void Trigger(ProjectileAttackData attackData)
        {
            _endPosition = attackData.EndPosition;
            _travelSpeed = attackData.TravelSpeed;
            // Arc height scales with how much of the attacker's range the shot covers. For
            // example, range 10, distance 5 and range 0–5 give 2.5. Mathf.Lerp clamps, so shots
            // beyond range use Max.
            _currentHeightIncrease = Mathf.Lerp(heightIncrease.Min, heightIncrease.Max,
                Vector3.Distance(_endPosition, attackData.Attacker.transform.position) / attackData.Attacker.AttackRange);

            // The position is set before the coroutine starts, because travel reads it as the
            // start point.
            transform.position = attackData.StartPosition;
            StartCoroutine(travel());
        }

        /// <summary>
        /// Explicit IPoolable member exposing the component's GameObject.
        /// </summary>
        GameObject IPoolable.gameObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Serializable so Min and Max can be edited in the inspector.
        /// </summary>
        [Serializable]
        public class FloatRange
        {
            public float Min;
            public float Max;

            public FloatRange(float min, float max)
            {
                Min = min;
                Max = max;
            }
        }
    }
}
