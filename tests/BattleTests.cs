/*
 * Exercises the battle code in a booted game: spawning from the hand, targeting, damage and
 * healing, stat buffs, abilities, feats, pooled summons and the match clock. Booted and Placing
 * give a running Play session, the first by waiting out the boot and the second through
 * MatchTests.Search, and Put then drops a prefab unit on the field with its card's ability and
 * feats. Units are driven by posting events on them or by waiting, and the expected numbers are
 * base stats times factors such as 0.96 and 1.1 per card level.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EpicSim3.Battle;
using NodeCanvas.BehaviourTrees;
using Prime31.MessageKitLite;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Destroyed objects are dropped by Unity's bool conversion and duplicates by Distinct. The
    /// list is built before any post, so deaths set off by one unit cannot change which others get
    /// hit. Each unit strikes itself for 1e6 ability damage.
    /// </summary>
    internal static void KillAll(IEnumerable<GameObject> units)
    {
        foreach (var g in units.Where(g => g).Distinct().ToList())
        {
            var u = g.GetComponent<Unit>();
            u.Post(Events.UnitAbilityAttack, new AbilityAttackData { Attacker = u, Defender = u, Damage = 1e6f });
        }
    }

    // A booted game with units put on the field by hand (outside a room), fighting on their own once their trees start.
    static Unit Put(string name, Alliances side, Vector3 at)
    {
        var g = Object.Instantiate(Resources.Load<GameObject>("Final Prefabs/" + name), at, Quaternion.identity);
        var u = g.GetComponent<Unit>();
        // The card is looked up by the unit data's Id written as a string.
        var cards = PlayerInfos.Instance.AllCards; var card = cards.RetCard(u.Data.Id.ToString());
        // An empty AbilityId leaves the prefab's own ability in place.
        if (card.DataValue("AbilityId", "") != "") u.Data.Ability = cards.RetAbility(card.DataValue("AbilityId", "")).Data;
        // FeatIds is a comma list, and ids that HasFeat rejects are dropped, so the feat list can
        // end up empty.
        u.Data.Feats = card.DataValue("FeatIds", "").Split(',').Where(cards.HasFeat).Select(f => cards.RetFeat(f).Data).ToList();
        u.Init();
        // The side is set after Init, so it is the final alliance whatever Init assigned.
        u.Data.Alliance = side;
        return u;
    }

    static Play Booted() { var p = new Play(); p.Do("wait 8"); return p; }

    // The device's locale writes decimals with a comma while the game's data uses dots.
    sealed class CommaLocale : System.IDisposable
    {
        /// <summary>
        /// The culture in force at construction is restored on Dispose, and tests hold it with
        /// using var, so it returns even when an assert throws.
        /// </summary>
        readonly CultureInfo was = CultureInfo.CurrentCulture;
        public CommaLocale() => CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        public void Dispose() => CultureInfo.CurrentCulture = was;
    }

    /// <summary>
    /// The empty list is where Search records calls; the tie test reads such a list back as id and
    /// time pairs.
    /// </summary>
    static Play Placing() => MatchTests.Search(new List<(string, float)>());

    [Fact]
    public void TheHandEnergyAndPlacingATroop()
    {
        var p = Placing();
        p.Do("wait 2");
        var slots = CardManager.Instance.Cards;
        var deck = PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck];
        Assert.Equal(deck.AllCards[1].ResourceObject, slots[1].SoldierObj);
        Assert.Equal(deck.AllCards[1].DataValue("Cost", ""), slots[1].EnergyText.text);
        var center = MatchTests.Tap(new Vector3(0, 0, -9));
        // Tapping before any card is chosen must spawn nothing.
        p.Do(center);
        Assert.Empty(SpawnManager.Instance.SoldiersSpawned);
        p.Do("click CardSlot1");
        Assert.Same(slots[1].SoldierObj, SpawnManager.Instance.SelectedSoldier);
        var cost = slots[1].SoldierObj.GetComponent<AiSpawnController>().EnergyCost;
        float before = EnergyManager.energyManager.CurValue;
        Assert.True(before >= cost);
        // With the card chosen, taps at z 9 and z -30 still spawn nothing, unlike the one at z -9
        // that follows.
        p.Do(MatchTests.Tap(new Vector3(0, 0, 9)), MatchTests.Tap(new Vector3(0, 0, -30)));
        Assert.Empty(SpawnManager.Instance.SoldiersSpawned);
        var o = p.Do(center);
        Assert.True(SpawnManager.Instance.SoldiersSpawned.Count == 1, o + " e=" + EnergyManager.energyManager.CurValue + " " + center + " can=" + Timer.CanSpawn);
        // Energy must fall by the cost, allowing 0.01 below and 0.2 above: with 7 before and a
        // cost of 3, it must lie between 3.99 and 4.2.
        Assert.InRange(EnergyManager.energyManager.CurValue, before - cost - 0.01f, before - cost + 0.2f);
        EnergyManager.energyManager.CurValue = 10;
        // A second tap, even with energy set to 10, must not add a unit.
        p.Do(center);
        Assert.Single(SpawnManager.Instance.SoldiersSpawned);
        var mine = SpawnManager.Instance.SoldiersSpawned[0].GetComponent<Unit>();
        Assert.Equal(Alliances.Player1, mine.Data.Alliance);
        p.Do("wait 12");
        // After 12 seconds the unit must still be near its z of -9.
        Assert.InRange(mine.transform.position.z, -10f, -8f);
        p.Do("wait 16");
        Assert.Equal(0f, EnergyManager.energyManager.CurValue);
        Assert.True(mine.GetComponent<BehaviourTreeOwner>().isRunning);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void UnitsChooseApproachAndStrikeMeleeAndByProjectile()
    {
        var p = Placing();
        p.Do("wait 2", "click CardSlot0", MatchTests.Tap(new Vector3(-3, 0, -9)), "wait 3", "click CardSlot1", MatchTests.Tap(new Vector3(3, 0, -9)));
        var mine = SpawnManager.Instance.SoldiersSpawned.Select(g => g.GetComponent<Unit>()).ToList();
        Assert.Equal(2, mine.Count);
        bool shot = false; var targets = new HashSet<Unit>();
        // Waits in quarter-second steps for at most 160 rounds, 40 seconds, until a projectile has
        // been seen and one of our units has had a target.
        for (int i = 0; i < 160 && !(shot && targets.Count > 0); i++)
        {
            p.Do("wait 0.25"); shot |= Object.FindObjectsOfType<TravelingProjectile>().Length > 0;
            targets.UnionWith(mine.Where(u => u && u.Target).Select(u => u.Target));
        }
        var foes = SpawnManager.Instance.SoldiersSpawnedEnemy.Where(g => g).Select(g => g.GetComponent<Unit>()).Distinct().ToList();
        Assert.True(shot);
        Assert.NotEmpty(targets);
        Assert.All(targets, t => Assert.Equal(Alliances.Player2, t.Data.Alliance));
        p.Do("wait 8");
        // A unit counts as hurt when it is destroyed (its bool test is false) or below its data
        // health, and at least one on each side must be.
        Assert.True(foes.Any(u => !u || u.Health < u.Data.Health) && mine.Any(u => !u || u.Health < u.Data.Health));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void DamageGoesThroughDefenseAndHealIsCapped()
    {
        Booted();
        var a = Put("Archer", Alliances.Player1, Vector3.zero);
        var k = Put("Knight", Alliances.Player2, new Vector3(2, 0, 0));
        a.Post(Events.UnitMeleeAttack, a, k);
        // The archer's 30 lands as 30 × 0.96 = 28.8, leaving 371.2 of 400.
        Assert.Equal(400 - 30 * 0.96f, k.Health, 3);
        k.Post(Events.UnitHeal, new HealCastData { Attacker = k, Defender = k, Damage = 500, Overheal = false });
        // Without Overheal a 500 heal stops at the 400 maximum; with Overheal, 50 more gives 450.
        Assert.Equal(400f, k.Health);
        k.Post(Events.UnitHeal, new HealCastData { Attacker = k, Defender = k, Damage = 50, Overheal = true });
        Assert.Equal(450f, k.Health);
        a.Post(Events.UnitAbilityAttack, new AbilityAttackData { Attacker = a, Defender = a, Damage = 1e6f });
        Assert.Equal(0f, a.Health);
        Assert.False(a.GetComponent<BehaviourTreeOwner>().isRunning);
    }

    [Fact]
    public void ABuffMultipliesUpToItsLimitAndTheRevertRestoresTheBase()
    {
        Booted();
        var k = Put("Knight", Alliances.Player1, Vector3.zero);
        var stats = k.GetComponent<StatsController>(); float delay = stats.AttackDelay;
        var buff = new StatsBuffData { Attacker = k, Receiver = k, Limit = 1, ModifierMap = new Dictionary<Stats, float> { { Stats.Damage, 1.5f }, { Stats.AttackSpeed, 2f } } };
        k.Post(Events.BuffStats, buff);
        k.Post(Events.BuffStats, buff);
        // Posting the same buff twice applies it once, giving 40 × 1.5 = 60 rather than 90, and
        // the 2× attack speed halves the delay.
        Assert.Equal(60f, k.Damage);
        Assert.Equal(delay / 2, stats.AttackDelay, 3);
        // A second knight's buff is refused at the limit, so its revert undoes nothing.
        var other = new StatsBuffData { Attacker = Put("Knight", Alliances.Player1, new Vector3(5, 0, 0)), Receiver = k, Limit = 1, ModifierMap = buff.ModifierMap };
        k.Post(Events.BuffStats, other);
        k.Post(Events.RevertStats, other);
        Assert.Equal(60f, k.Damage);
        k.Post(Events.RevertStats, buff);
        // Reverting the buff that was counted restores the base 40 damage and the original delay.
        Assert.Equal(40f, k.Damage);
        Assert.Equal(delay, stats.AttackDelay, 3);
    }

    [Fact]
    public void ARallyBuffsTheFriendsAroundItWhicheverWayItFaces()
    {
        var p = Booted();
        var lord = Put("Warlord", Alliances.Player1, Vector3.zero);
        // A 180° turn faces the warlord towards -z, so the ally at z 3 stands behind it and must
        // still get 1.2 × 40 = 48.
        lord.transform.rotation = Quaternion.Euler(0, 180, 0);
        var ally = Put("Knight", Alliances.Player1, new Vector3(0, 0, 3));
        new IncreaseStatsAbility { Caster = lord, ExtraData = "1|6|Friend||false|Damage=1.2" }.Cast(lord);
        p.Do("wait 0.5");
        Assert.Equal(1.2f * 40, ally.Damage, 3);
    }

    [Fact]
    public void ACommaLocaleReadsTheDotDecimalsOfCardsAbilitiesAndTitleData()
    {
        using var locale = new CommaLocale();
        var p = Placing();
        var deck = PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards;
        // The first deck card above level 1 is chosen so that the level multiplier comes into
        // play.
        int slot = deck.FindIndex(c => PlayerInfos.Instance.MyCards.RetCard(c.itemId).Level > 1);
        EnergyManager.energyManager.CurValue = 10;
        p.Do("wait 2", "click CardSlot" + slot, MatchTests.Tap(new Vector3(0, 0, -9)));
        var mine = SpawnManager.Instance.SoldiersSpawned.Single().GetComponent<Unit>();
        var card = PlayerInfos.Instance.AllCards.RetCard(mine.Data.Id.ToString());
        // Values are parsed with the invariant culture, so the expectations hold under the comma
        // locale the game runs in.
        float Num(string key) => float.Parse(card.DataValue(key), CultureInfo.InvariantCulture);
        Assert.Equal((Num("Speed"), Num("Range")), (mine.Data.MovementSpeed, mine.Data.AttackRange));
        // Health must be base × 1.1^(level − 1), rounded: a level 3 card with 400 base gives 484.
        Assert.Equal(Mathf.Round(Num("Health") * Mathf.Pow(1.1f, mine.GetComponent<AiSpawnController>().Level - 1)), mine.Data.Health);
        var rage = Put("Berserker", Alliances.Player1, new Vector3(6, 0, 10));
        rage.Post(Events.UnitAbilityAttack, new AbilityAttackData { Attacker = rage, Defender = rage, Damage = 100 });
        var lord = Put("Warlord", Alliances.Player1, new Vector3(-6, 0, 10)); var ally = Put("Knight", Alliances.Player1, new Vector3(-6, 0, 9));
        new IncreaseStatsAbility { Caster = lord, ExtraData = lord.Data.Ability.ExtraData }.Cast(lord);
        p.Do("wait 1");
        // A 100 hit leaves the berserker at its base 55 damage; after 250 more it must reach 1.5 ×
        // 55 = 82.5.
        Assert.Equal(55f, rage.Damage);
        Assert.Equal(1.2f * 40, ally.Damage, 3);
        rage.Post(Events.UnitAbilityAttack, new AbilityAttackData { Attacker = rage, Defender = rage, Damage = 250 });
        p.Do("wait 1");
        Assert.Equal(1.5f * 55, rage.Damage, 3);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void AbilitiesHealRageAndRally()
    {
        var p = Booted();
        var healer = Put("Healer", Alliances.Player1, Vector3.zero);
        var hurt = Put("Knight", Alliances.Player1, new Vector3(1, 0, 0));
        var rallied = Put("Archer", Alliances.Player1, new Vector3(-2, 0, 0));
        var lord = Put("Warlord", Alliances.Player1, new Vector3(-2, 0, 1));
        var rage = Put("Berserker", Alliances.Player1, new Vector3(6, 0, 10));
        var dragon = Put("Dragon", Alliances.Player2, new Vector3(0, 0, 3));
        dragon.transform.LookAt(hurt.transform);
        healer.Target = hurt; dragon.Target = hurt; lord.Target = dragon;
        hurt.Post(Events.UnitMeleeAttack, dragon, hurt);
        rage.Post(Events.UnitAbilityAttack, new AbilityAttackData { Attacker = dragon, Defender = rage, Damage = 400 });
        float afterHit = hurt.Health;
        p.Do("wait 3");
        // Within 3 seconds the rally raises the archer from 30 to 36, and the berserker, hit for
        // 400, is at 82.5.
        Assert.Equal(1.2f * 30, rallied.Damage, 3);
        Assert.Equal(1.5f * 55, rage.Damage, 3);
        p.Do("wait 3");
        Assert.True(hurt.Health > afterHit, "heal");
        rage.Post(Events.UnitHeal, new HealCastData { Attacker = rage, Defender = rage, Damage = 1000, Overheal = false });
        p.Do("wait 0.2");
        // A full heal brings the berserker back to 55; after that, destroying the warlord and
        // posting its death must return the archer to 30.
        Assert.Equal(55f, rage.Damage);
        Object.Destroy(lord.gameObject);
        lord.Post(Events.UnitDeath, lord);
        p.Do("wait 0.2");
        Assert.Equal(30f, rallied.Damage);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void DamageOnDeathHitsFoesAround()
    {
        var p = Booted();
        var bomber = Put("Bomber", Alliances.Player1, Vector3.zero);
        var k = Put("Knight", Alliances.Player2, new Vector3(1, 0, 0));
        var far = Put("Knight", Alliances.Player2, new Vector3(9, 0, 0));
        p.Do("wait 0.2");
        Assert.Equal(400f, k.Health);
        KillAll(new[] { bomber.gameObject });
        // The blast deals 120 × 0.96 = 115.2 to the knight 1 away, leaving 284.8, and the knight 9
        // away is untouched.
        Assert.Equal(400 - 120 * 0.96f, k.Health, 2);
        Assert.Equal(400f, far.Health);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void ABlastThatKillsAnotherBomberLetsBothDeathsRun()
    {
        var p = Booted();
        var foe = Put("Bomber", Alliances.Player2, new Vector3(1, 0, 0));
        var bomber = Put("Bomber", Alliances.Player1, Vector3.zero);
        p.Do("wait 0.2");
        var trees = new[] { bomber, foe }.Select(u => u.GetComponent<BehaviourTreeOwner>()).ToList();
        // Both trees are started first, so the check below shows the chained deaths stopping each
        // one.
        trees.ForEach(t => t.StartBehaviour());
        KillAll(new[] { bomber.gameObject });
        Assert.Equal(0f, foe.Health);
        Assert.All(trees, t => Assert.False(t.isRunning));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void AUnitRalliedThenGoneLeavesTheWarlordMortal()
    {
        var p = Booted();
        var lord = Put("Warlord", Alliances.Player1, Vector3.zero);
        var ally = Put("Knight", Alliances.Player1, new Vector3(1, 0, 0));
        var foe = Put("Knight", Alliances.Player2, new Vector3(0, 0, 3));
        Object.Destroy(Put("Knight", Alliances.Player2, new Vector3(30, 0, 0)).gameObject);
        lord.Target = foe;
        p.Do("wait 3");
        Assert.Equal(1.2f * 40, ally.Damage, 3);
        Object.Destroy(ally.gameObject);
        p.Do("wait 1");
        KillAll(new[] { lord.gameObject });
        // With the rallied knight already destroyed, killing the warlord must still stop its tree.
        Assert.False(lord.GetComponent<BehaviourTreeOwner>().isRunning);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void FeatsStunKnockbackChargeAndSuicide()
    {
        var p = Booted();
        var golem = Put("Golem", Alliances.Player1, Vector3.zero);
        var knight = Put("Knight", Alliances.Player2, new Vector3(1.5f, 0, 0));
        var bomber = Put("Bomber", Alliances.Player2, new Vector3(-1.5f, 0, 0));
        knight.GetComponent<BehaviourTreeOwner>().StartBehaviour();
        // A stun with modifier 1 stops the knight's tree, which must be running again by 1.2
        // seconds.
        new StunFeat().Apply(golem, knight, new FeatData { Type = FeatTypes.Stun, Modifier = 1 });
        p.Do("wait 0.1");
        Assert.False(knight.GetComponent<BehaviourTreeOwner>().isRunning);
        p.Do("wait 1.1");
        Assert.True(knight.GetComponent<BehaviourTreeOwner>().isRunning);
        var x = knight.transform.position.x;
        new KnockbackFeat().Apply(golem, knight, new FeatData { Modifier = 6 });
        p.Do("wait 0.5");
        // Knockback 6 must push the knight at x 1.5 further along +x, away from the golem at the
        // origin.
        Assert.True(knight.transform.position.x > x + 0.1f);
        float hp = golem.Health;
        knight.Data.Feats = new List<FeatData> { new FeatData { Type = FeatTypes.Charge, Chance = 1, Modifier = 2 } };
        new ChargeFeat().Apply(knight, golem, knight.Data.Feats[0]);
        // Charge with modifier 2 deals 2 × 40 × 0.9 = 72 to the golem, and the feat's modifier is
        // 0 afterwards.
        Assert.Equal(hp - 2 * 40 * 0.9f, golem.Health, 2);
        Assert.Equal(0f, knight.Data.Feats[0].Modifier);
        new SuicideFeat().Apply(bomber, golem, new FeatData());
        Assert.Equal(0f, bomber.Health);
    }

    /// <summary>
    /// FindObjectsOfType without the include-inactive flag yields only active objects, and
    /// StartsWith also matches clones such as Skeleton(Clone).
    /// </summary>
    static T[] Active<T>(string name) where T : Unit => Object.FindObjectsOfType<T>().Where(u => u.name.StartsWith(name)).ToArray();

    [Fact]
    public void SummonsUnparkPooledMinionsAndADeathShowsItsEffectAndPowerLost()
    {
        using var locale = new CommaLocale();
        var p = new Play(() => Timer.battleStarted = false);
        p.Do("wait 8", "click deckMenu_Btn", "wait 1", "click Card - Golem", "click use_Btn", "wait 0.5", "click Card - Knight", "click battleMenu_Btn", "click Battle_Btn", "wait 16");
        // Twenty minions must be waiting inactive before anything is placed.
        Assert.Equal(20, Object.FindObjectsOfType<Minion>(true).Count(m => !m.gameObject.activeSelf));
        p.Do("wait 6", "click CardSlot0", MatchTests.Tap(new Vector3(0, 0, -5)), "wait 5", "click CardSlot5", MatchTests.Tap(new Vector3(0, 0, -14)));
        var golem = Active<Unit>("Golem").Single(); var necro = Active<Unit>("Necromancer").Single();
        // Waits in half-second steps, for at most 40 seconds, for the first active skeleton.
        for (int i = 0; i < 80 && Active<Minion>("Skeleton").Length == 0; i++) p.Do("wait 0.5");
        var sk = Active<Minion>("Skeleton").Single();
        int level = necro.GetComponent<AiSpawnController>().Level;
        // The exponent here is the plain level: level 2 gives round(120 × 1.21) = 145 health and
        // round(15 × 1.21) = 18 damage.
        Assert.Equal(Mathf.Round(120 * Mathf.Pow(1.1f, level)), sk.Health);
        Assert.Equal(Mathf.Round(15 * Mathf.Pow(1.1f, level)), sk.Data.Attack.Damage);
        Assert.Equal(3.5f, sk.Data.MovementSpeed);
        Assert.Equal(level, sk.GetComponent<AiSpawnController>().Level);
        Assert.Contains(sk.gameObject, SpawnManager.Instance.SoldiersSpawned);
        KillAll(new[] { sk.gameObject, golem.gameObject });
        p.Do("wait 0.2");
        // The skeleton is deactivated rather than destroyed, while the golem is destroyed (Unity's
        // == null is true) and leaves a BigDeath effect and three Player1 rocklings.
        Assert.False(sk.gameObject.activeSelf);
        Assert.True(golem == null);
        Assert.NotNull(GameObject.Find("BigDeath(Clone)"));
        var rocks = Active<Minion>("Rockling");
        Assert.Equal(3, rocks.Length);
        Assert.All(rocks, r => Assert.Equal(Alliances.Player1, r.Data.Alliance));
        var ui = Ui_Manager.Instance; var g = ui.inGame_Gui;
        // The enemy shield bar is expected at 6/11, about 0.545.
        Assert.Equal(6 / 11f, g.barShieldProgressEnemy.fillAmount, 3);
        Assert.Equal(ui.gotShieldColor, g.redShieldLeft.color);
        Assert.Equal(ui.noGotShieldColor, g.redShieldCenter.color);
        // The necromancer's next cast, made here: the AI army may be gone before its cooldown ends.
        new SummonAbility { Caster = necro, ExtraData = "1|51" }.Cast(necro);
        p.Do("wait 0.2");
        // Assert.Single with a value passes when sk appears exactly once among the active
        // skeletons; other skeletons may be active too.
        Assert.Single(Active<Minion>("Skeleton"), sk);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void TheClockRunningOutWithNeitherSideHalfDestroyedIsATie()
    {
        var calls = new List<(string id, float t)>();
        var p = MatchTests.Search(calls, trophies: 100);
        PlayerInfos.Instance.MyGeneralStats.Stats.Single(s => s.Name == "MatchTimeLimit").Value = "1";
        p.Do("wait 2", "click CardSlot0", MatchTests.Tap(new Vector3(0, 0, -9)));
        // Waits up to 40 seconds for the battle to start under the one-unit time limit.
        for (int i = 0; i < 80 && !Timer.battleStarted; i++) p.Do("wait 0.5");
        var o = p.Do("wait 3", "show");
        // Only one result call may be recorded and it must be Tie; the earned trophies show 0 and
        // the total stays at 100.
        Assert.Equal(new[] { "Tie" }, calls.Select(c => c.id).Where(i => i == "Won" || i == "Lost" || i == "Tie"));
        Assert.Contains("trophies_Txt: 0", o);
        Assert.Equal(100, PlayerInfos.Instance.MyStats.TrophyPoints);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void FireBreathAndLiquidFireBurnFoesInTheirCone()
    {
        var p = Booted();
        var dragon = Put("Dragon", Alliances.Player2, Vector3.zero);
        var burnt = Put("Knight", Alliances.Player1, new Vector3(0, 0, 3));
        var behind = Put("Knight", Alliances.Player1, new Vector3(0, 0, -3));
        var friend = Put("Knight", Alliances.Player2, new Vector3(1, 0, 3));
        var high = Put("Knight", Alliances.Player1, new Vector3(-1, 2.5f, 3));
        var alchemist = Put("Alchemist", Alliances.Player1, new Vector3(10, 0, 0));
        var foe = Put("Knight", Alliances.Player2, new Vector3(10, 0, 6));
        dragon.Data.Feats.Clear();
        dragon.Target = burnt; alchemist.Target = foe;
        p.Do("wait 6");
        // Mod is 1.1 to the power of level minus one, which is 1 at level 1.
        float Mod(Unit u) => Mathf.Pow(1.1f, u.GetComponent<AiSpawnController>().Level - 1);
        // At level 1 the knight in front must end between 379.8 and 380.8, since 400 − 20 × 0.96 =
        // 380.8; the alchemist's target takes 15 × 0.96 = 14.4 in the same way.
        Assert.InRange(burnt.Health, 400 - 20 * Mod(dragon) * 0.96f - 1, 400 - 20 * Mod(dragon) * 0.96f);
        Assert.InRange(foe.Health, 400 - 15 * Mod(alchemist) * 0.96f - 1, 400 - 15 * Mod(alchemist) * 0.96f);
        Assert.True(high.Health < 400, "a foe higher up in the cone burns too");
        // The knight behind the dragon and the dragon's own ally beside the target must stay at
        // 400.
        Assert.Equal(400f, behind.Health);
        Assert.Equal(400f, friend.Health);
        Assert.False(p.Failed, p.Log);
    }
}
