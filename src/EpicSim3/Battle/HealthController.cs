/*
 * Keeps a unit's health and applies incoming battle events to it. Awake subscribes to melee,
 * ranged, ability, feat and heal events. Every instance receives every event and ignores those
 * whose defender is not its unit. Damage is reduced by Defense percent, clamped, sent to other
 * clients through a newHealth RPC, and the health bar is refreshed. At 0, Die posts death events,
 * stops behaviour, spawns a death effect and schedules deactivation or network destruction.
 */
using Prime31.MessageKitLite;
using UnityEngine;
using Debug = UnityEngine.Debug;
using My_Network;
using My_General;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof (Unit))]
    public class HealthController : MonoBehaviour, IMessageReceiver<Unit, Unit>,
        IMessageReceiver<AbilityAttackData>, IMessageReceiver<HealCastData>, IMessageReceiver<FeatAttackData>
    {
        public float Health { get; private set; }
        /// <summary>
        /// Public but hidden in the Inspector; assigned in Awake.
        /// </summary>
        [HideInInspector]
        public Unit _unit;
        private TextMesh _textMesh;
        private VisualEffectsController _vfxController;
        private UI_SetUnitHealthBar _unitHealthBar;

        [SerializeField]
        private float deathDelay;
		/// <summary>
		/// Prefab name under Resources/DeathEffects spawned by Die; DeathEffectScale multiplies the
		/// unit's scale for it.
		/// </summary>
		public string DeathEffectName;
		public float DeathEffectScale;

        void Awake()
        {
            _unit = GetComponent<Unit>();
            _vfxController = GetComponent<VisualEffectsController>();
            _unitHealthBar = GetComponent<UI_SetUnitHealthBar>();
            this.AddObserver<Unit, Unit>(this, Events.UnitMeleeAttack, Events.UnitRangedAttack);
            this.AddObserver<AbilityAttackData>(this, Events.UnitAbilityAttack);
            this.AddObserver<FeatAttackData>(this, Events.UnitFeatAttack);
            this.AddObserver<HealCastData>(this, Events.UnitHeal);
            My_Network.NetworkManager.OnPlayerConnected += PlayerConnected;
        }

        private void PlayerConnected(PhotonPlayer PlayerIn)
        {
            // Players joining mid-battle receive the master's current health for non-minion units.
            if (PhotonNetwork.isMasterClient && Timer.Instance.ThisGameState == PublicEnums.GameState.Battle)
            {
                Minion TestMinion = gameObject.GetComponent<Minion>();
                if (!TestMinion)
                {
                    My_General.MessageValues TempMessageValue = new My_General.MessageValues();
                    TempMessageValue.Floats.Add(Health);
                    My_Network.RPCManager.Instance.AddCall(gameObject.name, "newHealth", TempMessageValue, "Others");
                }
            }
        }

        void OnDestroy()
        {
            this.RemoveObserver<Unit, Unit>(this, Events.UnitMeleeAttack, Events.UnitRangedAttack);
            this.RemoveObserver<AbilityAttackData>(this, Events.UnitAbilityAttack);
            this.RemoveObserver<FeatAttackData>(this, Events.UnitFeatAttack);
            this.RemoveObserver<HealCastData>(this, Events.UnitHeal);
            My_Network.NetworkManager.OnPlayerConnected -= PlayerConnected;
        }

        void OnDisable()
        {
            // Minions are reused by deactivation, so their health bar is removed whenever the
            // object is disabled.
            var minion = GetComponent<Minion>();
            if (minion)
            {
                // Fetches the bar again in case it was not cached yet.
                if (_unitHealthBar == null) 
                    _unitHealthBar = GetComponent<UI_SetUnitHealthBar>();
                if (_unitHealthBar != null)
                {
                    _unitHealthBar.DeleteHealthBar();
                }
            }
        }

        void Update()
        {
            // Cheat!
            if (Application.isEditor && Input.GetKeyDown(KeyCode.F1))
            {
                Health = 1;
            }

            // The text shows only when a text mesh exists and a main camera is present, and it
            // turns to face that camera each frame.
            if (Camera.main && _textMesh)
            {
                _textMesh.text = string.Format("{0}/{1}", System.Math.Round(Health, 2), _unit.Data.Health);
                _textMesh.transform.rotation = Camera.main.transform.rotation;
            }
        }


        /// <summary>
        /// Must run before any damage, since takeDamage clamps against the data maximum starting
        /// from this value.
        /// </summary>
        public void Init()
        {
            Health = _unit.Data.Health;
        }

        void spawnTextMesh()
        {
            _textMesh = new GameObject("health").AddComponent<TextMesh>();
            _textMesh.transform.SetParent(transform);
            _textMesh.transform.localPosition = new Vector3(0, 2.2f, 0);
            _textMesh.transform.localScale = Vector3.one * 0.05f;
            _textMesh.fontSize = 100;
            _textMesh.fontStyle = FontStyle.Bold;
            _textMesh.color = Color.red;
            _textMesh.text = "10/10";
            _textMesh.alignment = TextAlignment.Center;
            _textMesh.anchor = TextAnchor.MiddleCenter;
        }

        void takeDamage(float damage, bool selfInflicted=false)
        {
            // Ignore attacks on invulnerable targets
            float reducedDamage = damage * (100.0f - _unit.Defense) / 100;
            // Defense is a percentage: damage 20 with Defense 25 gives 20 * 75 / 100 = 15; only
            // Defense above 100 makes the result negative.
            if (reducedDamage < 0)
            {
                return;
            }

            // Health 10 taking 15 ends at 0 rather than -5.
            Health = Mathf.Clamp(Health - reducedDamage, 0, _unit.Data.Health);

            // Other clients overwrite their value through newHealth instead of computing the
            // damage themselves.
            if (PhotonNetwork.offlineMode == false)
            {
                // let the other clients know that this unit's health needs to be changed
                var messageValue = new My_General.MessageValues();
                messageValue.Floats.Add(Health);
                My_Network.RPCManager.Instance.AddCall(gameObject.name, "newHealth", messageValue, "Others");
            }

            // refresh unit's health bar
            if (_unitHealthBar)
                _unitHealthBar.RefreshHealthBar();

            if (Health <= 0)
                Die(selfInflicted);
        }

        /// <summary>
        /// Called remotely on receiving clients: the sender's value is taken as is, and a value of
        /// 0 or less calls Die locally.
        /// </summary>
        public void newHealth(My_General.MessageValues values)
        {
            Health = values.Floats[0];

            if (Health <= 0)
                Die();

            // refresh unit's health bar
            if (_unitHealthBar)
                _unitHealthBar.RefreshHealthBar();
        }

        void applyFeats(Unit attacker)
        {
            foreach (var feat in attacker.Data.Feats)
            {
                // Random.value lies in [0, 1], so Chance 0.25 applies the feat when the roll is at
                // most 0.25, and Chance 1 always applies it.
                if (Random.value > feat.Chance) continue;
                var featInstance = (IFeat) System.Activator.CreateInstance(ClassMaps.FeatsMap[feat.Type]);
                featInstance.Apply(attacker, _unit, feat);
            }
        }

        void healDamage(float healAmount, bool overheal)
        {
            // With overheal the upper bound is float.MaxValue, so health can exceed the data
            // maximum; healing never calls Die.
            Health = Mathf.Clamp(Health + healAmount, 0,
                overheal ? float.MaxValue : _unit.Data.Health);

            _vfxController.PlayHealReceived();

            // refresh unit's health bar
            if (_unitHealthBar)
                _unitHealthBar.RefreshHealthBar();

            if (PhotonNetwork.offlineMode == false)
            {
                // Let the other clients know that the health needs to be changed
                var messageValue = new My_General.MessageValues();
                messageValue.Floats.Add(Health);
                My_Network.RPCManager.Instance.AddCall(gameObject.name, "newHealth", messageValue, "Others");
            }
        }

        public void Die(bool selfInflicted=false)
        {
            var minion = _unit.GetComponent<Minion>();
            if (minion != null)
                this.Post(Events.MinionDeath, minion);
            // UnitDeath is posted twice with different payload shapes, the second also carrying
            // selfInflicted, so listeners of either signature are notified.
            this.Post(Events.UnitDeath, _unit);
            this.Post(Events.UnitDeath, _unit, selfInflicted);
            GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().StopBehaviour(true);
            // Also ends stun coroutines running on this unit.
            _unit.StopAllCoroutines();
            // Dirty, but a better solution is too hard.
            gameObject.SendMessage("StopAllParticles",SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("PlayDeathAudio",SendMessageOptions.DontRequireReceiver);

			if (DeathEffectName != string.Empty) {
				if (PhotonNetwork.offlineMode) {
					// Offline, the effect spawns locally one unit above the pivot; online, only
					// the master spawns it through NetworkInstantiate.
					var deathEffect = Instantiate (Resources.Load("DeathEffects/" + DeathEffectName), transform.position + new Vector3 (0, 1, 0), Quaternion.identity) as GameObject;
					deathEffect.transform.localScale = transform.localScale * DeathEffectScale;
				} else {
					if (My_Network.NetworkMethods.IsMaster ()) {
						My_Network.NetworkInstantiate.Instance.InstantiateAtNet ("DeathEffects/" + DeathEffectName, transform.position + new Vector3 (0, 1, 0),
						Quaternion.identity,string.Empty,DeathEffectScale);
					}
				}
			}
            // Stop the corpse from blocking units
            if(gameObject.activeSelf)
                StartCoroutine(destroyAfterDelay());

            // The Death flag is set only when an animator controller is assigned.
            if (gameObject.GetComponent<Animator>() && gameObject.GetComponent<Animator>().runtimeAnimatorController != null)
            {
                gameObject.GetComponent<Animator>().SetBool("Death", true);
            }
        }

        System.Collections.IEnumerator destroyAfterDelay()
        {
            yield return new WaitForSeconds(deathDelay);
            // Minions are deactivated for reuse; offline units are stopped, moved to the parent's
            // origin and deactivated; online, only the master destroys the object.
            if (GetComponent<Minion>()) {
                GeneralCalls.DeactivateItem(gameObject);
            }
            else if (PhotonNetwork.offlineMode)
            {
                gameObject.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().StopBehaviour(true);
                transform.localPosition = Vector3.zero;
                GeneralCalls.DeactivateItem(gameObject);
            }
            else
            {
                if (PhotonNetwork.isMasterClient)
                    PhotonNetwork.Destroy(gameObject);
            }
        }

        public void onMessageReceived(int messageType, Unit attacker, Unit defender)
        {
            if (defender != _unit)
            {
                return;
            }
            switch ((Events) messageType)
            {
                case Events.UnitMeleeAttack:
                case Events.UnitRangedAttack:
                    // Melee and ranged hits both use the attacker's current Damage, so stat buffs
                    // count; feats roll for these and ability hits, never for feat hits or heals.
                    takeDamage(attacker.Damage);
                    applyFeats(attacker);
                    break;
            }
        }

        public void onMessageReceived(int messageType, AbilityAttackData payload)
        {
            if (payload.Defender != _unit)
            {
                return;
            }
            if (messageType != (int) Events.UnitAbilityAttack)
            {
                return;
            }
            takeDamage(payload.Damage);
            applyFeats(payload.Attacker);
        }

        public void onMessageReceived(int messageType, HealCastData payload)
        {
            if (payload.Defender != _unit)
            {
                return;
            }
            switch ((Events) messageType)
            {
                case Events.UnitHeal:
                    healDamage(payload.Damage, payload.Overheal);
                    break;
            }
        }

        public void onMessageReceived(int messageType, FeatAttackData payload)
        {
            if (payload.Defender != _unit)
            {
                return;
            }
            if (messageType != (int) Events.UnitFeatAttack)
            {
                return;
            }
            gameObject.SendMessage("PlayFeatAttack", SendMessageOptions.DontRequireReceiver);
            // Self-inflicted when a feat's attacker is also its defender, as in SuicideFeat; Die
            // receives that flag.
            takeDamage(payload.Damage, payload.Attacker == payload.Defender);
        }
    }
}
