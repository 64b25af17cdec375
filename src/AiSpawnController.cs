/*
 * Moves a networked spawned soldier or minion from spawn to the start of battle. Incoming messages
 * fill in its stats, level, owning side and home area marker, and only the master client ever
 * steers its NavMeshAgent. Before the global "Ready" call, Update on the master walks non-minion
 * units to their area marker, tracks their arrival and turns them to face their side's direction.
 * "Ready" ends that loop, halts the agent and turns the collider back on. When the object is
 * destroyed on the master, it queues a call that passes EnergyCost to the owning army's
 * RemovePowerToArmy method.
 */
using UnityEngine;
using UnityEngine.AI;
using My_General;
using My_Network;
using System;
using System.Collections;
using System.Collections.Generic;
using EpicSim3.Battle;
using EpicSim3.Battle.SinglePlayer;

/// <summary>
/// Unity adds the agent and the three Photon view components automatically, but Animator, Unit,
/// Minion and Collider are not required, so several methods check for them before use.
/// </summary>
[RequireComponent(typeof(NavMeshAgent)), RequireComponent(typeof(PhotonTransformView)), RequireComponent(typeof(PhotonAnimatorView)), RequireComponent(typeof(PhotonView))]
public class AiSpawnController : Photon.MonoBehaviour {
     /// <summary>
     /// Stays false until the "Ready" call arrives. While it is false, Update on the master keeps
     /// walking the unit to its area marker.
     /// </summary>
     [HideInInspector]
	public bool isEnabled;
	Transform Target;
	private NavMeshAgent _navAgent;
	private Animator _anim;
    public float AttackRange;
	/// <summary>
	/// Transform of the area marker built by AssignGoToPos. It is null until then, so Update does
	/// not walk anywhere before a marker exists.
	/// </summary>
	[HideInInspector]
	public Transform Base;
	/// <summary>
	/// Set by the first SetDestination on the master. Until then pathComplete reports false, so a
	/// unit that was never given a target never counts as arrived.
	/// </summary>
	bool AssignedBase;
     /// <summary>
     /// Last distance that _pathComplete measured to curDestination, kept public so it can be
     /// inspected.
     /// </summary>
     public float Distance;
     /// <summary>
     /// Becomes true at the first arrival at the base and is never cleared in this class. After
     /// that, being pushed away starts the return timer instead of a normal walk.
     /// </summary>
     public bool Reached;
    /// <summary>
    /// Seconds spent away from the base after it was first reached. It is reset on arrival, on
    /// teleport and during the first walk.
    /// </summary>
    float TimeAwayFromBase;
	public int CurHealth = 2;
	/// <summary>
	/// Sent with the power-removal call that OnDestroy queues.
	/// </summary>
	public int EnergyCost = 1;
	public int Level = 1;
	/// <summary>
	/// Flattened target of the last SetDestination, which _pathComplete measures against.
	/// </summary>
	[SerializeField]
	Vector3 curDestination = Vector3.zero;

	#region General Simple Methods	
	void Awake()
    {
		_anim = GetComponent<Animator>();
        _navAgent = GetComponent<NavMeshAgent>();
        if(GetComponent<PhotonAnimatorView>())
        {
            List<PhotonAnimatorView.SynchronizedParameter> Params = GetComponent<PhotonAnimatorView>().GetSynchronizedParameters();
        }
    }
	
	/// <summary>
	/// Reads Strings[0] as the animator parameter name, so the message must hold at least one
	/// string.
	/// </summary>
	public void SetAnimTrigger(MessageValues values)
	{
		StartCoroutine("SetAnimTriggerEnum", values.Strings[0]);
	}
	
	IEnumerator SetAnimTriggerEnum(string parameterName)
	{
		// Waits one frame first, then pulses a bool: it is set true for half a second and then
		// false again.
		yield return null;
		// Looks the name up in the parameter list, so a name the Animator lacks is ignored and
		// nothing gets set.
		for(int i = 0; i < _anim.parameters.Length; i++)
		{
			if(_anim.parameters[i].name == parameterName)
			{
				_anim.SetBool(parameterName, true);
				yield return new WaitForSeconds(0.5f);
				_anim.SetBool(parameterName, false);
				break;
			}
		}
	}
	/// <summary>
	/// Non-minion agents get a stopping distance of 0.1, which is the arrival threshold that
	/// _pathComplete compares against. Minions keep their configured value.
	/// </summary>
	void Start () {
        if(!GetComponent<Minion>())
        {
            GetComponent<NavMeshAgent>().stoppingDistance = 0.1f;
        }
    }
	
    void OnEnable()
    {
		MainCallManager.OnCallMethod += Call;
        NetworkManager.OnRoomLeft += LeaveRoom;
	}
	
	void OnDestroy()
	{
		// Both OnDisable and OnDestroy remove these handlers. Removing a handler that is not
		// attached does nothing for a C# event, so the second removal has no effect.
		MainCallManager.OnCallMethod -= Call;
        NetworkManager.OnRoomLeft -= LeaveRoom;
        // Only the master queues the power change, so it is sent once per destroyed unit rather
        // than once per client.
        if (NetworkMethods.IsMaster())
        {
            // Player1 units go to army 1 and every other alliance goes to army 2. Both branches
            // need a live SpawnManager, an active room and an RPCManager, or nothing is sent.
            if (GetComponent<Unit>().Data.Alliance == Alliances.Player1)
            {
                if (SpawnManager.Instance && NetworkMethods.IsInRoom())
                {
                    MessageValues values = new MessageValues();
                    values.Integers.Add(EnergyCost);
                    if (RPCManager.Instance)
                    {
                        RPCManager.Instance.AddCall(SpawnManager.Instance.name, "RemovePowerToArmy1", values, "AllB");
                    }
                }
            }
            else
            {
                if (SpawnManager.Instance && NetworkMethods.IsInRoom())
                {
                    MessageValues values = new MessageValues();
                    values.Integers.Add(EnergyCost);
                    if (RPCManager.Instance)
                    {
                        RPCManager.Instance.AddCall(SpawnManager.Instance.name, "RemovePowerToArmy2", values, "AllB");
                    }
                }
            }
        }

    }
    void OnDisable()
    {
		MainCallManager.OnCallMethod -= Call;
        NetworkManager.OnRoomLeft -= LeaveRoom;
    }
    void LeaveRoom()
    {
        // Destroying the object here runs OnDestroy, whose IsInRoom check decides whether a power
        // call is still queued.
        Destroy(gameObject);
    }
    
    #endregion
    void Call(CallValues values)
    {
		// "Ready" ends the pre-battle phase. The master stops the agent by targeting the spot
		// where it stands, isEnabled stops Update's walking, and the collider disabled in
		// AssignStats comes back on.
		if(values.ID == "Ready")
		{
            if (_navAgent.isActiveAndEnabled && _navAgent.isOnNavMesh && NetworkMethods.IsMaster())
            {
                _navAgent.SetDestination(transform.position);
            }
            isEnabled = true;
			if(GetComponent<Collider>())
			GetComponent<Collider>().enabled = true;
		}
    }
    /// <summary>
    /// Builds the unit's home area marker from a message, using Vector3s[0] as its position and
    /// Floats[0] as its uniform scale.
    /// </summary>
    void AssignGoToPos(MessageValues values)
    {
		string BaseName = transform.name + "area";
		Quaternion quat = Quaternion.identity;
		// A 90 degree turn about X lays the marker flat on the ground.
		quat.eulerAngles = new Vector3(90f, 0, 0);
		GameObject TargetBase = Instantiate(Resources.Load("AreaSet"), values.Vector3s[0], quat) as GameObject;
		// Keeps the marker's X and Z but sets its height to 0.1 above the unit. For example, a
		// unit at y 2 gets a marker at y 2.1.
		TargetBase.transform.position = new Vector3(TargetBase.transform.position.x, transform.position.y + 0.1f, TargetBase.transform.position.z);
		TargetBase.transform.localScale = Vector3.one * values.Floats[0];
		TargetBase.GetComponent<BaseOfSoldier>().Soldier = transform;
		// The marker is named after the unit plus "area", so "Soldier3" becomes "Soldier3area",
		// and it is registered under that name below.
		TargetBase.name = BaseName;
		// This only moves the agent on the master, because SetDestination returns early elsewhere.
		// Other clients still create the marker.
		SetDestination(new Vector3(TargetBase.transform.position.x, transform.position.y, TargetBase.transform.position.z));
		Base = TargetBase.transform;
		NetworkInstantiate.Instance.AddObjectAndName(TargetBase, TargetBase.name);
    }
    void AssignLevel(MessageValues values)
    {
        Level = values.Integers[0];
		// DontRequireReceiver means no error is raised when nothing on the object handles
		// RefreshHealthBar.
		gameObject.SendMessage("RefreshHealthBar", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Copies a stat message onto the unit or minion. Strings: 0 death effect, 1 ability id, 2
    /// comma-separated feat ids. Floats: 0 health, 1 movement speed, 2 attack range, 3 defense, 4
    /// attack delay, 5 damage, 6 AoE range, 7 death effect scale, 8 projectile travel speed, 9
    /// rigidbody mass. Integers: 0 projectile type, 1 projectile details. Booleans: 0 AoE flag.
    /// Each RetListsValues call names an index and passes a default as its second argument.
    /// </summary>
    void AssignStats(MessageValues values)
    {
        if (gameObject.GetComponent<HealthController>())
		{
            gameObject.GetComponent<HealthController>().DeathEffectName = values.Strings.RetListsValues(0, string.Empty);
            gameObject.GetComponent<HealthController>().DeathEffectScale = values.Floats.RetListsValues(7, 1f);
        }
        if(gameObject.GetComponent<Rigidbody>())
		{
            gameObject.GetComponent<Rigidbody>().mass = values.Floats.RetListsValues(9, 0f);
        }
        // Applies only to non-minion units. The collider is switched off here and switched back on
        // by the "Ready" call.
        if (gameObject.GetComponent<Unit>() && !gameObject.GetComponent<Minion>())
		{
			if(GetComponent<Collider>())
				GetComponent<Collider>().enabled = false;
			if(PlayerInfos.Instance)
			{
				// Audio names come from the card found by the unit's Id. This path reads the keys
				// "AbilityAudio" and "AttackAudio", while the minion path reads "AbilitySound" and
				// "AttackSound".
				string Spawn = PlayerInfos.Instance.AllCards.RetCard(gameObject.GetComponent<Unit>().Data.Id.ToString()).DataValue("SpawnAudio", string.Empty);
				string Ability = PlayerInfos.Instance.AllCards.RetCard(gameObject.GetComponent<Unit>().Data.Id.ToString()).DataValue("AbilityAudio", string.Empty);
				string Attack = PlayerInfos.Instance.AllCards.RetCard(gameObject.GetComponent<Unit>().Data.Id.ToString()).DataValue("AttackAudio", string.Empty);
				string Death = PlayerInfos.Instance.AllCards.RetCard(gameObject.GetComponent<Unit>().Data.Id.ToString()).DataValue("DeathAudio", string.Empty);
                // Adds the audio component when it is missing, so the four assignments and
                // PlaySpawnAudio always have a target.
                if (!GetComponent<AudioEffectsController>())
                {
                    gameObject.AddComponent<AudioEffectsController>();
                }
                gameObject.GetComponent<AudioEffectsController>().SpawnAudio = Spawn;
                gameObject.GetComponent<AudioEffectsController>().AbilityAudio = Ability;
                gameObject.GetComponent<AudioEffectsController>().AttackAudio = Attack;
                gameObject.GetComponent<AudioEffectsController>().DeathAudio = Death;
                gameObject.GetComponent<AudioEffectsController>().PlaySpawnAudio();
            }
			gameObject.GetComponent<Unit>().Data.Health = values.Floats.RetListsValues(0, 1f);
            gameObject.GetComponent<Unit>().Data.MovementSpeed = values.Floats.RetListsValues(1, 1f);
            gameObject.GetComponent<Unit>().Data.Attack.Range = values.Floats.RetListsValues(2, 1f);
            gameObject.GetComponent<Unit>().Data.Defense = values.Floats.RetListsValues(3, 1f);
            gameObject.GetComponent<Unit>().Data.Attack.Delay = values.Floats.RetListsValues(4, 1f);
            gameObject.GetComponent<Unit>().Data.Attack.Damage = values.Floats.RetListsValues(5, 1f);
            gameObject.GetComponent<Unit>().Data.Attack.IsAoe = values.Booleans.RetListsValues(0, false);
            gameObject.GetComponent<Unit>().Data.Attack.AoeRange = values.Floats.RetListsValues(6, 0f);
            gameObject.GetComponent<Unit>().Data.Attack.Projectile.Type = (ProjectileTypes)values.Integers.RetListsValues(0, 0);
            gameObject.GetComponent<Unit>().Data.Attack.Projectile.Details = (ProjectileDetails)values.Integers.RetListsValues(1, 0);
			gameObject.GetComponent<Unit>().Data.Attack.Projectile.TravelSpeed = values.Floats.RetListsValues(8, 0f);
            // The ability changes only when the id is non-empty and AllCards knows it. Otherwise
            // the existing Ability is kept.
            if (values.Strings.RetListsValues(1, string.Empty) != string.Empty && PlayerInfos.Instance.AllCards.HasAbility(values.Strings.RetListsValues(1, string.Empty)))
            {
                gameObject.GetComponent<Unit>().Data.Ability = PlayerInfos.Instance.AllCards.RetAbility(values.Strings.RetListsValues(1, string.Empty)).Data;
            }
            if(values.Strings.RetListsValues(2, string.Empty) != string.Empty)
            {
                // For example, "a,b,c" splits into three ids, and the list is rebuilt from only
                // those HasFeat accepts. An empty string keeps the previous Feats.
                string[] Feats = values.Strings.RetListsValues(2, string.Empty).Split(',');
                gameObject.GetComponent<Unit>().Data.Feats = new List<FeatData>();
                for(int i = 0; i < Feats.Length; i++)
                {
                    if (PlayerInfos.Instance.AllCards.HasFeat(Feats[i]))
                    {
                        gameObject.GetComponent<Unit>().Data.Feats.Add(PlayerInfos.Instance.AllCards.RetFeat(Feats[i]).Data);
                    }
                }
            }
			// Init is called only after every field above has been written.
			gameObject.GetComponent<Unit>().Init();
		}
		// Minions read the same message layout as units but use RetSummon for their audio lookups.
		if (gameObject.GetComponent<Minion>())
		{

			gameObject.GetComponent<Minion>().Data.Health = values.Floats.RetListsValues(0, 1f);
			gameObject.GetComponent<Minion>().Data.MovementSpeed = values.Floats.RetListsValues(1, 1f);
			gameObject.GetComponent<Minion>().Data.Attack.Range = values.Floats.RetListsValues(2, 1f);
			gameObject.GetComponent<Minion>().Data.Defense = values.Floats.RetListsValues(3, 1f);
			gameObject.GetComponent<Minion>().Data.Attack.Delay = values.Floats.RetListsValues(4, 1f);
			gameObject.GetComponent<Minion>().Data.Attack.Damage = values.Floats.RetListsValues(5, 1f);
			gameObject.GetComponent<Minion>().Data.Attack.IsAoe = values.Booleans.RetListsValues(0, false);
			gameObject.GetComponent<Minion>().Data.Attack.AoeRange = values.Floats.RetListsValues(6, 0f);
			gameObject.GetComponent<Minion>().Data.Attack.Projectile.Type = (ProjectileTypes)values.Integers.RetListsValues(0, 0);
			gameObject.GetComponent<Minion>().Data.Attack.Projectile.Details = (ProjectileDetails)values.Integers.RetListsValues(1, 0);
			gameObject.GetComponent<Minion>().Data.Attack.Projectile.TravelSpeed = values.Floats.RetListsValues(8, 0f);
			if(PlayerInfos.Instance)
			{
				string Spawn = PlayerInfos.Instance.AllCards.RetSummon(gameObject.GetComponent<Minion>().Data.Id.ToString()).DataValue("SpawnAudio", string.Empty);
				string Ability = PlayerInfos.Instance.AllCards.RetSummon(gameObject.GetComponent<Minion>().Data.Id.ToString()).DataValue("AbilitySound", string.Empty);
				string Attack = PlayerInfos.Instance.AllCards.RetSummon(gameObject.GetComponent<Minion>().Data.Id.ToString()).DataValue("AttackSound", string.Empty);
				string Death = PlayerInfos.Instance.AllCards.RetSummon(gameObject.GetComponent<Minion>().Data.Id.ToString()).DataValue("DeathAudio", string.Empty);
				if(!GetComponent<AudioEffectsController>())
				{
					gameObject.AddComponent<AudioEffectsController>();
				}
				gameObject.GetComponent<AudioEffectsController>().SpawnAudio = Spawn;
				gameObject.GetComponent<AudioEffectsController>().AbilityAudio = Ability;
				gameObject.GetComponent<AudioEffectsController>().AttackAudio = Attack;
				gameObject.GetComponent<AudioEffectsController>().DeathAudio = Death;
				gameObject.GetComponent<AudioEffectsController>().PlaySpawnAudio();
			}
            // Here the feats are read only inside the ability-id check. A minion whose message has
            // no ability id keeps its previous feats even when Strings[2] holds some.
            if (values.Strings.RetListsValues(1, string.Empty) != string.Empty)
            {
                if (PlayerInfos.Instance.AllCards.HasAbility(values.Strings.RetListsValues(1, string.Empty)))
                {
                    gameObject.GetComponent<Minion>().Data.Ability = PlayerInfos.Instance.AllCards.RetAbility(values.Strings.RetListsValues(1, string.Empty)).Data;
                }
                if (values.Strings.RetListsValues(2, string.Empty) != string.Empty)
                {
                    string[] Feats = values.Strings.RetListsValues(2, string.Empty).Split(',');
                    gameObject.GetComponent<Minion>().Data.Feats = new List<FeatData>();
                    for (int i = 0; i < Feats.Length; i++)
                    {
                        if (PlayerInfos.Instance.AllCards.HasFeat(Feats[i]))
                        {
                            gameObject.GetComponent<Minion>().Data.Feats.Add(PlayerInfos.Instance.AllCards.RetFeat(Feats[i]).Data);
                        }
                    }
                }
            }
			gameObject.GetComponent<Minion>().Init();
		}

	}
	/// <summary>
	/// Registers the object for Player1. It goes into SoldiersSpawned on the client whose PlayerId
	/// is 0 and into SoldiersSpawnedEnemy on any other client, then its alliance, health bar and
	/// materials are set.
	/// </summary>
	void AssignItToPlayer1()
	{
        if (NetworkCalls.PlayerId == 0)
        {
            SpawnManager.Instance.SoldiersSpawned.Add(gameObject);
        }
        else
        {
            SpawnManager.Instance.SoldiersSpawnedEnemy.Add(gameObject);
        }
        if (gameObject.GetComponent<Minion>())
        {
            gameObject.GetComponent<Minion>().Data.Alliance = Alliances.Player1;
            gameObject.SendMessage("ResetHealthBar", SendMessageOptions.DontRequireReceiver);
            gameObject.BroadcastMessage("SetRightMaterial", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            gameObject.GetComponent<Unit>().Data.Alliance = Alliances.Player1;
            gameObject.SendMessage("ResetHealthBarUnit", SendMessageOptions.DontRequireReceiver);
            gameObject.BroadcastMessage("SetRightMaterial", SendMessageOptions.DontRequireReceiver);
            // Non-minion units on client 1 are already in the enemy list from above, so they are
            // not added a second time.
            if (NetworkCalls.PlayerId == 1 && !SpawnManager.Instance.SoldiersSpawnedEnemy.Contains(gameObject))
            {
                SpawnManager.Instance.SoldiersSpawnedEnemy.Add(gameObject);
            }
        }
        if (Base)
        {
            // The area marker stays and animates only when the unit's alliance, cast to int,
            // equals the local PlayerId. On the other client it is deactivated.
            if ((int)gameObject.GetComponent<Unit>().Data.Alliance != NetworkCalls.PlayerId)
            {
                Base.gameObject.DeactivateItem();
            }
            else if (Base)
            {
                Base.gameObject.GetComponent<AreaSet>().StartAnimation();
            }
        }
	}
    /// <summary>
    /// Does the same for Player2, so the object counts as the local player's own only where
    /// PlayerId is 1.
    /// </summary>
    void AssignItToPlayer2()
    {
        if (NetworkCalls.PlayerId == 1)
        {
            SpawnManager.Instance.SoldiersSpawned.Add(gameObject);
        }
        else
        {
            SpawnManager.Instance.SoldiersSpawnedEnemy.Add(gameObject);
        }
        if (gameObject.GetComponent<Minion>())
		{
			gameObject.GetComponent<Minion>().Data.Alliance = Alliances.Player2;
			gameObject.SendMessage("ResetHealthBar", SendMessageOptions.DontRequireReceiver);
			gameObject.BroadcastMessage("SetRightMaterial", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			gameObject.GetComponent<Unit>().Data.Alliance = Alliances.Player2;
			gameObject.SendMessage("ResetHealthBarUnit", SendMessageOptions.DontRequireReceiver);
            gameObject.BroadcastMessage("SetRightMaterial", SendMessageOptions.DontRequireReceiver);
            // On the client with PlayerId 0 the unit was already added to the enemy list above, so
            // the Contains check stops a duplicate entry.
            if (NetworkCalls.PlayerId == 0 && !SpawnManager.Instance.SoldiersSpawnedEnemy.Contains(gameObject))
            {
                SpawnManager.Instance.SoldiersSpawnedEnemy.Add(gameObject);
            }
        }
        if (Base)
        {
            if ((int)gameObject.GetComponent<Unit>().Data.Alliance != NetworkCalls.PlayerId)
            {
                Base.gameObject.DeactivateItem();
            }
            else
            {
                Base.gameObject.GetComponent<AreaSet>().StartAnimation();
            }
        }
    }

    void SetDestination(Vector3 newDestination)
    {
        // Non-master clients never steer, so they keep no destination and AssignedBase stays false
        // there.
        if (!NetworkMethods.IsMaster())
        {
            return;
        }
        // A stopped agent is resumed before it gets the new target.
        if (_navAgent.isStopped)
        {
            _navAgent.isStopped = false;
        }
        // The target's height is replaced by the unit's current height, which lets _pathComplete
        // measure mostly horizontal distance.
        newDestination = new Vector3(newDestination.x, transform.position.y, newDestination.z);
        curDestination = newDestination;
        _navAgent.SetDestination(newDestination);
        AssignedBase = true;
    }

    public bool pathComplete()
    {
        if (!AssignedBase)
        {
            return false;
        }
        else
        {
            // Counts as done when the agent holds no path or is within the stopping distance. For
            // example, with a stopping distance of 0.1, a remaining distance of 0.08 is complete
            // and 0.3 is not.
            return !_navAgent.hasPath || _pathComplete();
        }
    }
    bool _pathComplete()
    {
         Distance = Vector3.Distance(curDestination, transform.position);
         if (Distance <= _navAgent.stoppingDistance)
         {
             return true;
         }      
        return false;
    }

    public bool IsMoving()
	{
        // Reads the "Run" bool that Update sets while the unit walks to its base.
        return _anim.GetBool("Run");
	}

    // ======== What happens every frame ========= //
    void Update()
    {
        // Only the master moves units, and minions are skipped entirely.
        if (!NetworkMethods.IsMaster() || GetComponent<Minion>()) { return; }
        if (!isEnabled)
        {
            if (Base)
            {
                // The destination is re-issued every frame, so the unit follows the marker if the
                // marker moves.
                SetDestination(new Vector3(Base.transform.position.x, transform.position.y, Base.transform.position.z));
                if(pathComplete())
				{
					// On arrival the timer resets and the run animation stops. Priority 99 is the
					// least important level in Unity's agent avoidance, so moving agents push past
					// a parked one.
					TimeAwayFromBase = 0;
					Reached = true;
					GeneralCalls.SetAnimBool(_anim, "Run", false);
					if (_navAgent.avoidancePriority != 99)
					{
						_navAgent.avoidancePriority = 99;
					}
				}
                else
				{
					GeneralCalls.SetAnimBool(_anim, "Run", true);
					// On the first walk, the agent copies its avoidance priority from
					// UnitNavMeshObstacle when that component exists.
					if(!Reached)
					{
						TimeAwayFromBase = 0;
						if(gameObject.GetComponent<UnitNavMeshObstacle>())
						{
							if(_navAgent.avoidancePriority != gameObject.GetComponent<UnitNavMeshObstacle>().priority)
							{
								_navAgent.avoidancePriority = gameObject.GetComponent<UnitNavMeshObstacle>().priority;
							}
						}
					}
					else
					{
						// Once the base was reached, a displaced unit gets priority 98 and is
						// teleported to its destination after 4.5 seconds away. At 60 frames per
						// second that is about 270 frames.
						_navAgent.avoidancePriority = 98;
						TimeAwayFromBase += 1f * Time.deltaTime;
						if(TimeAwayFromBase > (4.5f))
						{
							transform.position = _navAgent.destination;
							TimeAwayFromBase = 0;
						}
					}
					// Returning here skips the facing rotation while the unit walks.
					return;
                }
            }
			// Player1 turns toward yaw 0 with the factor 1 times deltaTime. Others turn toward yaw
			// 180 with angularSpeed times deltaTime; for example, 120 times 0.02 gives 2.4 where
			// Player1 gets 0.02.
			if(GetComponent<Unit>().Data.Alliance == Alliances.Player1)
                transform.localEulerAngles = GeneralCalls.AngleLerp(transform.eulerAngles, new Vector3(0f, 0f, 0f), 1f * Time.deltaTime);
            else
                transform.localEulerAngles = GeneralCalls.AngleLerp(transform.eulerAngles, new Vector3(0f, 180f, 0f), _navAgent.angularSpeed * Time.deltaTime);
        }
    }

}
