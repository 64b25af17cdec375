/*
 * Runs one player's side of a networked battle. It turns a chosen ground position into a soldier
 * that is spawned over the network with stats loaded from its card. It tracks each army's total
 * power and how much of it has been destroyed, and it decides the match result. Spawn picks a
 * spawner, instantiates the prefab and broadcasts RPCs that set power, level, stats, destination
 * and owner on every client, while RemovePowerToArmy1/2 update destroyed power and the shield UI.
 * After a "Ready" call, CheckingTroops polls both soldier lists until one side is empty, then
 * broadcasts TimeFinished, Player1Lost or Player2Lost. Those methods work out stars and trophies
 * and raise "Won", "Lost" or "Tie" followed by "BattleFinished".
 */
using EpicSim3.Battle;
using My_General;
using My_Network;
using My_Playfab;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using System.Globalization;

/// <summary>
/// Works as a scene singleton reached through Instance. Several private methods (AddPowerToArmy1/2,
/// TimeFinished, Player1Lost, Player2Lost) are targeted by name in RPCManager.AddCall with this
/// object's transform name, so renaming them changes which calls arrive. Throughout, PlayerId 0 is
/// paired with army 1 and Alliances.Player1, and PlayerId 1 with army 2 and Alliances.Player2.
/// </summary>
public class SpawnManager : MonoBehaviour
{

    //*** Main Refs ***//
    public static SpawnManager Instance;

    //*** Of Selected ***//
    public GameObject SelectedSoldier;
    /// <summary>
    /// Card data for the selected soldier. Card.DataValue strings supply scale and every stat sent
    /// in AssignStats, and Level scales health and damage.
    /// </summary>
    public CardInfo SelectedCard;

    //*** Spawn Limitations ***//
    public int MaxSpawns;
    /// <summary>
    /// Increased by AddCurSpawn on each spawn and reset to 0 on room join or leave.
    /// CheckAddCurSpawn compares CurSpawns + 1 with MaxSpawns.
    /// </summary>
    public int CurSpawns;

    //*** Ref ***//
    NavMeshPath ThePath;
    [HideInInspector]
    public GameObject CameraPlayer1;
    [HideInInspector]
    public GameObject CameraPlayer2;
    [HideInInspector]
    public int TrophiesLost;

    public GameOver_Gui GameOverUI;
    public InGame_Gui GameUI;

    //*** Army Power ***//
    public int Army1Power;
    public int Army2Power;
    /// <summary>
    /// Power of army 1 destroyed so far, added by RemovePowerToArmy1. CheckingTroops sets it equal
    /// to Army1Power when army 1 is wiped out, so its ratio reads exactly 1.
    /// </summary>
    public int CurArmy1PowerDestroyed;
    public int CurArmy2PowerDestroyed;

    //*** Spawned Soldiers ***//
    public List<GameObject> SoldiersSpawned = new List<GameObject>();
    /// <summary>
    /// Opposing soldiers, pruned the same way but keeping only the other alliance.
    /// </summary>
    public List<GameObject> SoldiersSpawnedEnemy = new List<GameObject>();

    void Start()
    {
        // The path object must exist before Spawn calls NavMesh.CalculatePath with it.
        ThePath = new NavMeshPath();
        Instance = this;
        // Both cameras start off. JoinRoom turns on player 1's camera and LeftRoom turns both off
        // again.
        GeneralCalls.DeactivateItem(CameraPlayer1);
        GeneralCalls.DeactivateItem(CameraPlayer2);
        // Inspector values for both UI refs are replaced by the ones held on Ui_Manager.
        GameOverUI = Ui_Manager.Instance.gameOver_Gui;
        GameUI = Ui_Manager.Instance.inGame_Gui;
    }
    void OnEnable()
    {
        // Handlers are removed in both OnDisable and OnDestroy. Removing a handler that is not
        // subscribed has no effect on a C# event, so the second removal does nothing.
        NetworkManager.OnRoomJoined += JoinRoom;
        NetworkManager.OnRoomLeft += LeftRoom;
        MainCallManager.OnCallMethod += Call;
    }
    void OnDisable()
    {
        NetworkManager.OnRoomJoined -= JoinRoom;
        NetworkManager.OnRoomLeft -= LeftRoom;
        MainCallManager.OnCallMethod -= Call;
    }
    void OnDestroy()
    {
        NetworkManager.OnRoomJoined -= JoinRoom;
        NetworkManager.OnRoomLeft -= LeftRoom;
        MainCallManager.OnCallMethod -= Call;
    }
    private void Call(CallValues values)
    {
        // Stopping by name before starting by name leaves a single polling loop if "Ready" arrives
        // more than once.
        if (values.ID == "Ready")
        {
            StopCoroutine("CheckingTroops");
            StartCoroutine("CheckingTroops");
        }
    }

    //*** Spawn Troops ***//
    public void Spawn(Vector3 gotoPosition)
    {
        if (!PlayerInfos.Instance.CompletedTutorial)
        {
            // Outside the tutorial this does nothing. Inside it, the tutorial advances half a
            // second after every spawn attempt, including attempts that return early below.
            TutorialManager.Instance.Invoke("GoToNextStep", 0.5f);
        }

        //*** Check if spawn close to other, then dont spawn ***//
        float baseScale;
        // With UseUnityScale at its default "0", the radius comes from the card's "Scale" text,
        // and if that fails to parse the overlap check is skipped. Otherwise the prefab's x scale
        // is used. For example, Scale 2 gives a 1-unit sphere around the target. Any collider with
        // BaseOfSoldier inside it cancels the spawn before energy is spent.
        if (PlayerInfos.Instance.MyGeneralStats.RetValue("UseUnityScale", "0") == "0")
        {
            if (float.TryParse(SelectedCard.Card.DataValue("Scale", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out baseScale))
            {
                foreach (var item in Physics.OverlapSphere(gotoPosition, (baseScale / 2f)))
                {
                    if (item.gameObject.GetComponent<BaseOfSoldier>())
                    {
                        return;
                    }
                }
            }
        }
        else
        {
            baseScale = SelectedCard.Card.ResourceObject.transform.localScale.x;
            foreach (var item in Physics.OverlapSphere(gotoPosition, (baseScale / 2f)))
            {
                if (item.gameObject.GetComponent<BaseOfSoldier>())
                {
                    return;
                }
            }
        }



        // Spawner choice: each spawner's nav path length is the sum of its corner-to-corner
        // distances. For example, corners (0,0,0), (3,0,4), (3,0,10) give 5 + 6 = 11. Only lengths
        // up to 100 can win, and with <= a later spawner of equal length replaces an earlier one.
        Vector3 spawnPosition = Vector3.zero;

        bool gotPath = false;
        float shortLength = 100;
        for (int i = 0; i < ArenaOptions.Instance.Player1Spawners.Count; i++)
        {
            float curLength = 0f;
            Transform curPos = ArenaOptions.Instance.Player1Spawners[i];
            if (NavMesh.CalculatePath(curPos.position, gotoPosition, NavMesh.AllAreas, ThePath))
            {
                for (int j = 0; j < ThePath.corners.Length - 1; j++)
                    curLength += Vector3.Distance(ThePath.corners[j], ThePath.corners[j + 1]);

                if (curLength <= shortLength)
                {
                    shortLength = curLength;
                    spawnPosition = curPos.transform.position;
                    gotPath = true;
                }
            }
            else
            {
                // When a spawner has no path and nothing has been chosen yet, a random spawner is
                // taken. A later reachable spawner within 100 still replaces it, because gotPath
                // does not block the length test.
                if (!gotPath && ArenaOptions.Instance.Player1Spawners.Count > 0)
                {
                    spawnPosition = GeneralCalls.RandomFromList(ArenaOptions.Instance.Player1Spawners).position;
                    gotPath = true;
                }
            }
        }

        // Reached when every path was longer than 100 and no earlier spawner failed. The spawn is
        // abandoned before any energy, count or RPC changes.
        if (!gotPath)
        {
            Debug.Log("Didn't find a spawner");
            return;
        }


        MessageValues values = new MessageValues();
        // Player 0 spawns facing identity and player 1 spawns turned 180 degrees about Y. The turn
        // is set only inside the AiController branch, so other prefabs keep identity for both
        // players.
        Quaternion InRot = Quaternion.identity;
        //*** If Character is normal soldier ***//
        if (SpawnManager.Instance.SelectedSoldier.GetComponent<AiController>())
        {
            // Energy is removed locally, then the same cost is broadcast to all clients as power
            // for this player's army. That cost becomes the denominator for destruction
            // percentages.
            int EnergyCost = SpawnManager.Instance.SelectedSoldier.GetComponent<AiSpawnController>().EnergyCost;
            EnergyManager.energyManager.RemoveCost(EnergyCost);

            if (NetworkCalls.PlayerId == 0)
            {
                values = new MessageValues();
                values.Integers.Add(EnergyCost);
                RPCManager.Instance.AddCall(transform.name, "AddPowerToArmy1", values, "AllB");
            }
            else
            {
                values = new MessageValues();
                values.Integers.Add(EnergyCost);
                RPCManager.Instance.AddCall(transform.name, "AddPowerToArmy2", values, "AllB");
                InRot = Quaternion.Euler(0, 180f, 0);
            }
        }

        //***Add to current spawns***//
        AddCurSpawn();

        // The network id is the prefab name followed by this client's net id and the current
        // SoldiersSpawned count. For example, "Knight" with net id 2 and 5 entries gives
        // "Knight25". Every later RPC for this soldier is addressed by that string.
        string id = SpawnManager.Instance.SelectedSoldier.name + (NetworkMethods.MyNetId() + "" + SpawnManager.Instance.SoldiersSpawned.Count);
        // baseScale is whatever the check above left: the card's Scale, the prefab's x scale, or 0
        // when Scale failed to parse, since TryParse sets its out value to 0 on failure.
        GameObject NewSpawn = NetworkInstantiate.Instance.InstantiateAtNet("Final Prefabs/" + SpawnManager.Instance.SelectedSoldier.name, spawnPosition, InRot, id, baseScale);
        values = new MessageValues();
        // The level broadcast here is the prefab's AiSpawnController level, while stat scaling
        // below uses SelectedCard.Level.
        values.Integers.Add(SpawnManager.Instance.SelectedSoldier.GetComponent<AiSpawnController>().Level);
        RPCManager.Instance.AddCall(NewSpawn.name, "AssignLevel", values, "AllB");

        //***Assign Needed Stats***//
        values = new MessageValues();
        // Health, Damage, Speed, Range, Defence and Delay have empty defaults, so if any of them
        // is missing float.Parse throws FormatException. Spawn then stops after the soldier has
        // already been instantiated and given its level.
        float hp = float.Parse(SelectedCard.Card.DataValue("Health", string.Empty), CultureInfo.InvariantCulture);
        float damage = float.Parse(SelectedCard.Card.DataValue("Damage", string.Empty), CultureInfo.InvariantCulture);
        // Stats grow geometrically per level above 1, with 1.1 used when no modifier is set. For
        // example, Damage 45 at level 3 becomes 45 * 1.1^2 = 54.45, which rounds to 54, and Health
        // 200 at level 2 becomes 220.
        damage *= Mathf.Pow(PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f), SelectedCard.Level - 1);
        hp *= Mathf.Pow(PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpHealthMod", 1.1f), SelectedCard.Level - 1);
        hp = Mathf.Round(hp);
        damage = Mathf.Round(damage);

        // Values are packed by position into typed lists. Floats go in this order: health, speed,
        // range, defence, delay, damage, AoeRange, DeathParticleScale, Projectile_TravelTime,
        // Mass. Strings are DeathParticle, AbilityId, FeatIds; Booleans holds isAoe; Integers
        // holds Projectile_Type then Projectile_Details. Changing this order changes what
        // AssignStats receives.
        values.Floats.Add(hp);
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("Speed", string.Empty), CultureInfo.InvariantCulture));
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("Range", string.Empty), CultureInfo.InvariantCulture));
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("Defence", string.Empty), CultureInfo.InvariantCulture));
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("Delay", string.Empty), CultureInfo.InvariantCulture));
        values.Floats.Add(damage);
        values.Strings.Add(SelectedCard.Card.DataValue("DeathParticle", string.Empty));
        values.Strings.Add(SelectedCard.Card.DataValue("AbilityId", string.Empty));
        values.Strings.Add(SelectedCard.Card.DataValue("FeatIds", string.Empty));
        // Only the exact lowercase text "true" counts, so "True" gives false.
        if (SelectedCard.Card.DataValue("isAoe", string.Empty) == "true")
            values.Booleans.Add(true);
        else
            values.Booleans.Add(false);
        // These keys have defaults, so missing values become 1, 1, 0, 0, 0 and 10. int.Parse here
        // uses the current culture, unlike the float parses.
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("AoeRange", "1"), CultureInfo.InvariantCulture));
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("DeathParticleScale", "1"), CultureInfo.InvariantCulture));
        values.Integers.Add(int.Parse(SelectedCard.Card.DataValue("Projectile_Type", "0")));
        values.Integers.Add(int.Parse(SelectedCard.Card.DataValue("Projectile_Details", "0")));
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("Projectile_TravelTime", "0"), CultureInfo.InvariantCulture));
        values.Floats.Add(float.Parse(SelectedCard.Card.DataValue("Mass", "10"), CultureInfo.InvariantCulture));

        RPCManager.Instance.AddCall(id, "AssignStats", values, "AllB");

        //*** Handle CrowdMover Scale Calculations ***//
        float baseSize;
        // The destination RPC is sent only when both "Base Scale" and "Scale" parse as numbers.
        // The second TryParse overwrites baseScale after it has already been used for
        // instantiation.
        if (float.TryParse(SelectedCard.Card.DataValue("Base Scale", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out baseSize)
            && float.TryParse(SelectedCard.Card.DataValue("Scale", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out baseScale))
        {
            values = new MessageValues();
            values.Vector3s.Add(gotoPosition);
            values.Floats.Add(baseSize);
            RPCManager.Instance.AddCall(id, "AssignGoToPos", values, "AllB");
        }

        // Ownership is broadcast last, after level, stats and destination have been queued for the
        // same id.
        if (NetworkCalls.PlayerId == 0)
            RPCManager.Instance.AddCall(id, "AssignItToPlayer1", "AllB");
        else
            RPCManager.Instance.AddCall(id, "AssignItToPlayer2", "AllB");
    }

    //*** Add Reward Of Crown If Someone Finished All Daily Quests ***//
    public void AddCrowns(int rewardCrowns)
    {
        // Crowns are skipped during the tutorial and granted at most once. GotCrownReward is set
        // before the cap check, so a player already at the limit still uses up the reward.
        if (!PlayerInfos.Instance.CompletedTutorial)
        {
            return;
        }

        if (PlayerInfos.Instance.GotCrownReward)
            return;

        if (Application.isEditor)
            Debug.Log(rewardCrowns);

        PlayerInfos.Instance.GotCrownReward = true;


        //*** Add Crown ***//
        if (PlayerInfos.Instance.MyStats.CrownPoints < PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10))
        {
            int newAmount = PlayerInfos.Instance.MyStats.CrownPoints + rewardCrowns;
            newAmount = Mathf.Min(newAmount, PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10));
            MessageValues values = new MessageValues();
            values.Strings.Add("CrownPoints");
            values.Strings.Add(newAmount.ToString());
            // The server copy is queued as a string key/value pair, then the local mirror is
            // updated to the same amount.
            PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values, false, true);

            PlayerInfos.Instance.MyStats.CrownPoints = newAmount;
        }
    }
    /// <summary>
    /// Applies a signed trophy change. Zero returns at once, which makes the AddTrophy(0) calls in
    /// the lost handlers do nothing.
    /// </summary>
    public void AddTrophy(int Trophy)
    {
        if (!PlayerInfos.Instance.CompletedTutorial)
        {
            return;
        }

        if (Trophy == 0)
        {
            return;
        }

        int hold = PlayerInfos.Instance.MyStats.TrophyPoints + Trophy;
        // Clamped so the total never drops below 0. For example, 15 points and a change of -20
        // saves 0. When the clamp leaves the value unchanged, neither the UI nor the server is
        // updated.
        hold = Mathf.Max(hold, 0);

        if (PlayerInfos.Instance.MyStats.TrophyPoints != hold)
        {
            PlayerInfos.Instance.MyStats.TrophyPoints = hold;
            Ui_Manager.Instance.SetTrophiesText(PlayerInfos.Instance.MyStats.TrophyPoints.ToString());

            MessageValues values = new MessageValues();
            values.Strings.Add("TrophyPoints");
            values.Integers.Add(hold);
            PlayfabManager.Instance.AddCall("UpdatePlayerStatistics", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values, false, true);
        }

    }


    //*** Time Over ***//
    public void TimeFinished()
    {
        // Time-out result. Stopping the poll first keeps CheckingTroops from broadcasting a second
        // outcome.
        StopCoroutine("CheckingTroops");

        int stars = 0;

        float myPower_Percentage = 0;
        float otherPower_Percentage = 0;


        if (NetworkCalls.PlayerId == 0)
        {
            // The "my" ratio is the share of the enemy army this client destroyed, and "other" is
            // the share of its own army lost. For example, 30 of 40 enemy power destroyed gives
            // 0.75.
            myPower_Percentage = ((CurArmy2PowerDestroyed * 1f) / (Army2Power * 1f));
            otherPower_Percentage = ((CurArmy1PowerDestroyed * 1f) / (Army1Power * 1f));
        }
        else
        {
            myPower_Percentage = ((CurArmy1PowerDestroyed * 1f) / (Army1Power * 1f));
            otherPower_Percentage = ((CurArmy2PowerDestroyed * 1f) / (Army2Power * 1f));
        }

        // Reported stars use 1, 0.5 and 0.25 thresholds, so 0.75 gives 2 stars.
        if (myPower_Percentage >= 1f)
            stars = 3;
        else if (myPower_Percentage >= 0.5f)
            stars = 2;
        else if (myPower_Percentage >= 0.25f)
            stars = 1;

        // With no power on either side the ratios are 0f/0f, which is NaN, so every comparison
        // fails. This branch forces a tie with 0 stars.
        if (Army1Power == 0 && Army2Power == 0)
        {
            stars = 0;
            GameOverUI.trophies_Txt.text = "0";
            AddTrophy(TrophiesLost);
            CallValues values = new CallValues();
            values.ID = "Tie";
            values.values.Integers.Add(stars);
            MainCallManager.Instance.CallTheMethod(values);
        }
        else
        {
            int AreaWonStars = 0;
            int AreaLostStars = 0;

            // The outcome uses stricter thresholds of exactly 1, 0.75 and 0.5, and compares tiers
            // rather than raw ratios. For example, 60% against 55% is tier 1 each, a tie, while
            // 80% against 50% is 2 against 1, a win.
            if (myPower_Percentage == 1f)
                AreaWonStars = 3;
            else if (myPower_Percentage >= 0.75f)
                AreaWonStars = 2;
            else if (myPower_Percentage >= 0.5f)
                AreaWonStars = 1;

            if (otherPower_Percentage == 1f)
                AreaLostStars = 3;
            else if (otherPower_Percentage >= 0.75f)
                AreaLostStars = 2;
            else if (otherPower_Percentage >= 0.5f)
                AreaLostStars = 1;

            if (AreaWonStars > AreaLostStars)
            {
                if (!PlayerInfos.Instance.CompletedTutorial)
                {
                    GameOverUI.trophies_Txt.text = "0";
                }
                else
                {
                    // TrophyReward is a comma list indexed by arena id, falling back to 10 when
                    // the id is past the end. An entry that fails to parse gives 0. For example,
                    // "10,15,20" in arena 1 shows +15, while AddTrophy receives 15 plus
                    // TrophiesLost.
                    string[] Trophies = PlayerInfos.Instance.MyGeneralStats.RetValue("TrophyReward", string.Empty).Split(',');

                    int trophyReward = 10;
                    if (ArenaManager.Instance.ArenaId < Trophies.Length)
                    {
                        int.TryParse(Trophies[ArenaManager.Instance.ArenaId], out trophyReward);
                    }

                    GameOverUI.trophies_Txt.text = "+" + trophyReward.ToString();
                    trophyReward += TrophiesLost;
                    AddTrophy(trophyReward);
                }

                CallValues values = new CallValues();
                values.ID = "Won";
                values.values.Integers.Add(stars);
                MainCallManager.Instance.CallTheMethod(values);
            }
            else if (AreaWonStars < AreaLostStars)
            {
                if (!PlayerInfos.Instance.CompletedTutorial)
                {
                    GameOverUI.trophies_Txt.text = "0";
                }
                else
                {
                    // Losing on time calls AddTrophy with nothing; the text only shows the
                    // TrophiesLost amount.
                    if (TrophiesLost != 0)
                        GameOverUI.trophies_Txt.text = "-" + TrophiesLost.ToString();
                    else
                        GameOverUI.trophies_Txt.text = TrophiesLost.ToString();
                }

                CallValues values = new CallValues();
                values.ID = "Lost";
                values.values.Integers.Add(stars);
                MainCallManager.Instance.CallTheMethod(values);
            }
            else
            {
                // On a tie the text shows 0 while TrophiesLost is still applied through AddTrophy.
                GameOverUI.trophies_Txt.text = "0";
                AddTrophy(TrophiesLost);
                CallValues values = new CallValues();
                values.ID = "Tie";
                values.values.Integers.Add(stars);
                MainCallManager.Instance.CallTheMethod(values);
            }
        }

        CallValues values2 = new CallValues();
        values2.ID = "BattleFinished";
        // The flag is true for the time-out path. Player1Lost and Player2Lost send false.
        values2.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(values2);

    }
    //*** Checking Of All Troops ***//
    IEnumerator StopTroops()
    {
        // Started only on the master client by the lost handlers. It waits two end-of-frame yields
        // before gathering every Unit in the scene.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        var Soldiers = FindObjectsOfType<Unit>().ToList();
        Soldiers.ForEach(delegate (Unit unit)
        {

        });
    }
    /// <summary>
    /// Polls every 0.25 s while both lists have entries. If either list starts empty the loop never
    /// runs, and the result is decided at once below.
    /// </summary>
    IEnumerator CheckingTroops()
    {
        while (SoldiersSpawned.Count > 0 && SoldiersSpawnedEnemy.Count > 0)
        {
            //*** Remove Soliders Spawned That Don't Exist ***//
            for (int i = 0; i < SoldiersSpawned.Count; i++)
            {
                if (SoldiersSpawned[i] == null)
                {
                    // RemoveAt followed by i-- keeps the index on the element that shifted down
                    // into slot i.
                    SoldiersSpawned.RemoveAt(i);
                    i--;
                }
                else if (SoldiersSpawned[i].activeSelf == false)
                {
                    SoldiersSpawned.RemoveAt(i);
                    i--;
                }
                else
                {
                    //*** Make Sure That Only The "AnEnemy" Soldiers Remain On Both Sides ***//
                    if (SoldiersSpawned[i].GetComponent<Unit>())
                    {
                        // The own list keeps only this client's alliance: Player1 for PlayerId 0
                        // and Player2 for PlayerId 1. The continue stops the Minion check from
                        // reading the slot that was just removed.
                        if (NetworkCalls.PlayerId == 0 && SoldiersSpawned[i].GetComponent<Unit>().Data.Alliance == Alliances.Player2)
                        {
                            SoldiersSpawned.RemoveAt(i);
                            i--;
                            continue;
                        }
                        else if (NetworkCalls.PlayerId == 1 && SoldiersSpawned[i].GetComponent<Unit>().Data.Alliance == Alliances.Player1)
                        {
                            SoldiersSpawned.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }
                    if (SoldiersSpawned[i].GetComponent<Minion>())
                    {
                        if (NetworkCalls.PlayerId == 0 && SoldiersSpawned[i].GetComponent<Minion>().Data.Alliance == Alliances.Player2)
                        {
                            SoldiersSpawned.RemoveAt(i);
                            i--;
                        }
                        else if (NetworkCalls.PlayerId == 1 && SoldiersSpawned[i].GetComponent<Minion>().Data.Alliance == Alliances.Player1)
                        {
                            SoldiersSpawned.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            //*** Remove Enemy Troops That Don't Exist ***//
            for (int i = 0; i < SoldiersSpawnedEnemy.Count; i++)
            {
                if (SoldiersSpawnedEnemy[i] == null)
                {
                    SoldiersSpawnedEnemy.RemoveAt(i);
                    i--;
                }
                else if (SoldiersSpawnedEnemy[i].activeSelf == false)
                {
                    SoldiersSpawnedEnemy.RemoveAt(i);
                    i--;
                }
                else
                {
                    //*** Make Sure That Only The "AnEnemy" Soldiers Remain On Both Sides ***//
                    if (SoldiersSpawnedEnemy[i].GetComponent<Unit>())
                    {
                        // The enemy list keeps the opposite alliance to the own list.
                        if (NetworkCalls.PlayerId == 0 && SoldiersSpawnedEnemy[i].GetComponent<Unit>().Data.Alliance == Alliances.Player1)
                        {
                            SoldiersSpawnedEnemy.RemoveAt(i);
                            i--;
                            continue;
                        }
                        else if (NetworkCalls.PlayerId == 1 && SoldiersSpawnedEnemy[i].GetComponent<Unit>().Data.Alliance == Alliances.Player2)
                        {
                            SoldiersSpawnedEnemy.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }

                    if (SoldiersSpawnedEnemy[i].GetComponent<Minion>())
                    {
                        if (NetworkCalls.PlayerId == 0 && SoldiersSpawnedEnemy[i].GetComponent<Minion>().Data.Alliance == Alliances.Player1)
                        {
                            SoldiersSpawnedEnemy.RemoveAt(i);
                            i--;
                        }
                        else if (NetworkCalls.PlayerId == 1 && SoldiersSpawnedEnemy[i].GetComponent<Minion>().Data.Alliance == Alliances.Player2)
                        {
                            SoldiersSpawnedEnemy.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.25f);
        }


        // Both sides empty is treated as a time-out. Otherwise the outcome is judged from this
        // client's view and broadcast to all clients.
        if (SoldiersSpawned.Count == 0 && SoldiersSpawnedEnemy.Count == 0)
        {
            RPCManager.Instance.AddCall(transform.name, "TimeFinished", "AllB");
        }
        else if (NetworkCalls.PlayerId == 0)
        {
            if (SoldiersSpawned.Count == 0)
            {
                RPCManager.Instance.AddCall(transform.name, "Player1Lost", "AllB");
            }
            else
            {
                // Marking the whole enemy army as destroyed makes the winner's ratio exactly 1 in
                // the handler that follows.
                CurArmy2PowerDestroyed = Army2Power;
                RPCManager.Instance.AddCall(transform.name, "Player2Lost", "AllB");
            }
        }
        else
        {
            if (SoldiersSpawned.Count == 0)
            {
                RPCManager.Instance.AddCall(transform.name, "Player2Lost", "AllB");
            }
            else
            {
                CurArmy1PowerDestroyed = Army1Power;
                RPCManager.Instance.AddCall(transform.name, "Player1Lost", "AllB");
            }
        }
    }

    //*** Player Lost ***//
    void Player1Lost()
    {
        // Army 1 belongs to PlayerId 0, so that client takes the loss branch and the other client
        // takes the win branch.
        StopCoroutine("CheckingTroops");

        if (NetworkMethods.IsMaster())
        {
            StartCoroutine("StopTroops");
        }

        float myPower_Percentage = 0;

        if (NetworkCalls.PlayerId == 0)
        {
            int stars = 0;
            // Stars use the same 1, 0.5 and 0.25 thresholds as TimeFinished, applied to the enemy
            // power this client destroyed.
            myPower_Percentage = ((CurArmy2PowerDestroyed * 1f) / (Army2Power * 1f));

            if (myPower_Percentage >= 1f)
                stars = 3;
            else if (myPower_Percentage >= 0.5f)
                stars = 2;
            else if (myPower_Percentage >= 0.25f)
                stars = 1;

            if (!PlayerInfos.Instance.CompletedTutorial)
            {
                GameOverUI.trophies_Txt.text = "0";
            }
            else
            {
                if (TrophiesLost != 0)
                    GameOverUI.trophies_Txt.text = "-" + TrophiesLost.ToString();
                else
                    GameOverUI.trophies_Txt.text = TrophiesLost.ToString();
            }


            AddTrophy(0);

            CallValues values = new CallValues();
            values.ID = "Lost";
            values.values.Integers.Add(stars);
            MainCallManager.Instance.CallTheMethod(values);
        }
        else
        {
            if (!PlayerInfos.Instance.CompletedTutorial)
            {
                GameOverUI.trophies_Txt.text = "0";
            }
            else
            {
                string[] Trophies = PlayerInfos.Instance.MyGeneralStats.RetValue("TrophyReward", string.Empty).Split(',');

                int trophyReward = 10;
                if (ArenaManager.Instance.ArenaId < Trophies.Length)
                {
                    int.TryParse(Trophies[ArenaManager.Instance.ArenaId], out trophyReward);
                }

                GameOverUI.trophies_Txt.text = "+" + trophyReward.ToString();

                trophyReward += TrophiesLost;
                AddTrophy(trophyReward);
            }


            // The win message here carries no star count, unlike the loss message above.
            CallValues values = new CallValues();
            values.ID = "Won";
            MainCallManager.Instance.CallTheMethod(values);
        }

        CallValues values2 = new CallValues();
        values2.ID = "BattleFinished";
        values2.values.Booleans.Add(false);
        MainCallManager.Instance.CallTheMethod(values2);
    }
    /// <summary>
    /// Mirror of Player1Lost: PlayerId 1 owns army 2 and takes the loss branch. Neither message in
    /// this method carries a star count.
    /// </summary>
    void Player2Lost()
    {
        StopCoroutine("CheckingTroops");

        if (NetworkMethods.IsMaster())
        {
            StartCoroutine("StopTroops");
        }

        float myPower_Percentage = 0;

        if (NetworkCalls.PlayerId == 1)
        {
            myPower_Percentage = ((CurArmy1PowerDestroyed * 1f) / (Army1Power * 1f));

            AddTrophy(0);
            if (!PlayerInfos.Instance.CompletedTutorial)
            {
                GameOverUI.trophies_Txt.text = "0";
            }
            else
            {
                if (TrophiesLost != 0)
                    GameOverUI.trophies_Txt.text = "-" + TrophiesLost.ToString();
                else
                    GameOverUI.trophies_Txt.text = TrophiesLost.ToString();
            }

            CallValues values = new CallValues();
            values.ID = "Lost";
            MainCallManager.Instance.CallTheMethod(values);
        }
        else
        {
            if (!PlayerInfos.Instance.CompletedTutorial)
            {
                GameOverUI.trophies_Txt.text = "0";
            }
            else
            {
                string[] Trophies = PlayerInfos.Instance.MyGeneralStats.RetValue("TrophyReward", string.Empty).Split(',');

                int trophyReward = 10;
                if (ArenaManager.Instance.ArenaId < Trophies.Length)
                {
                    int.TryParse(Trophies[ArenaManager.Instance.ArenaId], out trophyReward);
                }

                GameOverUI.trophies_Txt.text = "+" + trophyReward.ToString();
                trophyReward += TrophiesLost;
                AddTrophy(trophyReward);
            }

            CallValues values = new CallValues();
            values.ID = "Won";
            MainCallManager.Instance.CallTheMethod(values);
        }

        CallValues values2 = new CallValues();
        values2.ID = "BattleFinished";
        values2.values.Booleans.Add(false);
        MainCallManager.Instance.CallTheMethod(values2);
    }

    //*** Can Spawn ***//
    public static bool CheckIfSpawn()
    {
        if (!Timer.CanSpawn)
        {
            return false;
        }

        //*** Check If Selected Soldier ***//
        if (SpawnManager.Instance.SelectedSoldier == null)
        {
            Audio_Manager.Instance.SpawnFail();
            return false;
        }

        //*** Check If Have Energy ***//
        if (!EnergyManager.energyManager.CheckRemoveCost(SpawnManager.Instance.SelectedSoldier.GetComponent<AiSpawnController>().EnergyCost))
        {
            Audio_Manager.Instance.SpawnFail();
            return false;
        }

        return true;
    }

    #region RPC-COMMANDS
    private void JoinRoom()
    {
        // While the game is paused the counters, UI and list are kept as they are, and only the
        // cameras switch.
        if (ConnectionManager.Instance.GamePaused)
        {
        }
        else
        {
            var values = new CallValues
            {
                ID = "CurrentPowerText"
            };
            // An empty power text is pushed before the counters reset, so the old numbers are
            // cleared.
            values.values.Strings.Add(string.Empty); values.values.Booleans.Add(true);
            MainCallManager.Instance.CallTheMethod(values);
            CurSpawns = 0;
            Army1Power = 0;
            Army2Power = 0;
            CurArmy1PowerDestroyed = 0;
            CurArmy2PowerDestroyed = 0;

            SpawnManager.Instance.SelectedSoldier = null;

            GameUI.barShieldProgress.fillAmount = 0;
            GameUI.barShieldProgressEnemy.fillAmount = 0;

            // All six shields go back to 0.8 scale and the not-earned colour. ChangeScaleTo later
            // grows them from there.
            GameUI.blueShieldLeft.transform.localScale = Vector3.one * 0.8f;
            GameUI.blueShieldCenter.transform.localScale = Vector3.one * 0.8f;
            GameUI.blueShieldRight.transform.localScale = Vector3.one * 0.8f;

            GameUI.redShieldLeft.transform.localScale = Vector3.one * 0.8f;
            GameUI.redShieldCenter.transform.localScale = Vector3.one * 0.8f;
            GameUI.redShieldRight.transform.localScale = Vector3.one * 0.8f;

            GameUI.blueShieldLeft.color = Ui_Manager.Instance.noGotShieldColor;
            GameUI.blueShieldCenter.color = Ui_Manager.Instance.noGotShieldColor;
            GameUI.blueShieldRight.color = Ui_Manager.Instance.noGotShieldColor;

            GameUI.redShieldLeft.color = Ui_Manager.Instance.noGotShieldColor;
            GameUI.redShieldCenter.color = Ui_Manager.Instance.noGotShieldColor;
            GameUI.redShieldRight.color = Ui_Manager.Instance.noGotShieldColor;
            // Only the own list is replaced; SoldiersSpawnedEnemy keeps its entries.
            SoldiersSpawned = new System.Collections.Generic.List<GameObject>();
        }

        GeneralCalls.ActivateItem(CameraPlayer1);
        GeneralCalls.DeactivateItem(CameraPlayer2);
    }

    private void LeftRoom()
    {
        var values = new CallValues
        {
            ID = "CurrentPowerText"
        };
        values.values.Strings.Add(string.Empty); values.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(values);
        CurSpawns = 0;
        Army1Power = 0;
        Army2Power = 0;
        CurArmy1PowerDestroyed = 0;
        CurArmy2PowerDestroyed = 0;

        SpawnManager.Instance.SelectedSoldier = null;

        // Destroy is given the Unit component, so it removes that component from its GameObject.
        // Minions below are deactivated instead.
        var Soldiers = FindObjectsOfType<Unit>().ToList();
        for (int i = 0; i < Soldiers.Count; i++)
        {
            if (Soldiers[i] != null)
            {
                Destroy(Soldiers[i]);
            }
        }

        var Minions = FindObjectsOfType<Minion>().ToList();
        for (int i = 0; i < Minions.Count; i++)
        {
            if (Minions[i] != null)
            {
                Minions[i].gameObject.SetActive(false);
            }
        }

        SoldiersSpawned = new System.Collections.Generic.List<GameObject>();

        GeneralCalls.DeactivateItem(CameraPlayer1);
        GeneralCalls.DeactivateItem(CameraPlayer2);
    }
    #endregion

    #region Max Spawns Checks
    /// <summary>
    /// Allows a spawn only if one more still fits. For example, with MaxSpawns 5, a CurSpawns of 4
    /// passes and 5 fails.
    /// </summary>
    public bool CheckAddCurSpawn()
    {
        if ((CurSpawns + 1) > MaxSpawns)
            return false;
        return true;
    }
    public void AddCurSpawn()
    {
        CurSpawns++;
    }
    #endregion

    #region Power Methods
    void AddPowerToArmy1(MessageValues values)
    {
        // Integers[0] is the energy cost sent by Spawn.
        Army1Power += values.Integers[0];
    }
    void AddPowerToArmy2(MessageValues values)
    {
        Army2Power += values.Integers[0];
    }
    /// <summary>
    /// Grows the transform uniformly by 0.1 every 0.1 s, but checks only x. From 0.8 toward 1.1 it
    /// takes about three steps and stops within one step of the target. A transform already at or
    /// above the target returns at once.
    /// </summary>
    IEnumerator ChangeScaleTo(Transform obj, float mod)
    {
        Vector3 goToScale = Vector3.one * mod;
        while (obj.localScale.x < goToScale.x)
        {
            obj.localScale += (Vector3.one * 0.1f);
            yield return new WaitForSeconds(0.1f);
        }
    }
    void RemovePowerToArmy1(MessageValues values)
    {
        CurArmy1PowerDestroyed += values.Integers[0];
        RefreshPowerText();

        // Share of army 1 destroyed. Its denominator is Army1Power, which only grows through
        // AddPowerToArmy1.
        float myPower_Percentage = ((CurArmy1PowerDestroyed * 1f) / (Army1Power * 1f));

        // PlayerId 1 owns army 2, so army 1 losses count as this client's progress on the blue
        // bar. The 0.5, 0.75 and 1 shield thresholds match the tiers used for the result.
        if (NetworkCalls.PlayerId == 1)
        {
            GameUI.barShieldProgress.fillAmount = myPower_Percentage;
            if (myPower_Percentage >= 0.5f)
            {
                // Each call above a threshold starts a new scale coroutine. Once the shield has
                // reached 1.1, that coroutine ends without changing it.
                StartCoroutine(ChangeScaleTo(GameUI.blueShieldLeft.transform, 1.1f));
                GameUI.blueShieldLeft.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 0.75f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.blueShieldCenter.transform, 1.1f));
                GameUI.blueShieldCenter.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 1f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.blueShieldRight.transform, 1.1f));
                GameUI.blueShieldRight.color = Ui_Manager.Instance.gotShieldColor;
            }
        } //*** Enemy's Army ***//
        else
        {
            GameUI.barShieldProgressEnemy.fillAmount = myPower_Percentage;

            if (myPower_Percentage >= 0.5f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.redShieldLeft.transform, 1.1f));
                GameUI.redShieldLeft.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 0.75f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.redShieldCenter.transform, 1.1f));
                GameUI.redShieldCenter.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 1f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.redShieldRight.transform, 1.1f));
                GameUI.redShieldRight.color = Ui_Manager.Instance.gotShieldColor;
            }
        }
    }
    void RemovePowerToArmy2(MessageValues values)
    {
        // Mirror of RemovePowerToArmy1: army 2 losses fill the blue bar for PlayerId 0 and the red
        // bar for PlayerId 1.
        CurArmy2PowerDestroyed += values.Integers[0];
        RefreshPowerText();

        float myPower_Percentage = ((CurArmy2PowerDestroyed * 1f) / (Army2Power * 1f));

        //*** Play's Army ***//
        if (NetworkCalls.PlayerId == 0)
        {
            GameUI.barShieldProgress.fillAmount = myPower_Percentage;
            if (myPower_Percentage >= 0.5f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.blueShieldLeft.transform, 1.1f));
                GameUI.blueShieldLeft.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 0.75f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.blueShieldCenter.transform, 1.1f));
                GameUI.blueShieldCenter.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 1f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.blueShieldRight.transform, 1.1f));
                GameUI.blueShieldRight.color = Ui_Manager.Instance.gotShieldColor;
            }
        } //*** Enemy's Army ***//
        else
        {
            GameUI.barShieldProgressEnemy.fillAmount = myPower_Percentage;

            if (myPower_Percentage >= 0.5f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.redShieldLeft.transform, 1.1f));
                GameUI.redShieldLeft.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 0.75f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.redShieldCenter.transform, 1.1f));
                GameUI.redShieldCenter.color = Ui_Manager.Instance.gotShieldColor;
            }
            if (myPower_Percentage >= 1f)
            {
                StartCoroutine(ChangeScaleTo(GameUI.redShieldRight.transform, 1.1f));
                GameUI.redShieldRight.color = Ui_Manager.Instance.gotShieldColor;
            }
        }
    }

    /// <summary>
    /// Shows caller-supplied text in place of the computed power summary.
    /// </summary>
    public void RefreshPowerText(string CertainText)
    {
        var values = new CallValues
        {
            ID = "CurrentPowerText"
        };
        values.values.Strings.Add(CertainText); values.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(values);
    }
    public void RefreshPowerText()
    {
        var values = new CallValues
        {
            ID = "CurrentPowerText"
        };
        // Format is remaining/total for army 1, then "-", then the same for army 2. For example,
        // totals 30 and 40 with 10 and 25 destroyed give "20/30-15/40".
        values.values.Strings.Add((Army1Power - CurArmy1PowerDestroyed) + "/" + Army1Power + "-" + (Army2Power - CurArmy2PowerDestroyed) + "/" + Army2Power); values.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(values);
    }
    #endregion
}
