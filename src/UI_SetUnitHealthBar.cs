/*
 * Any reset or refresh first makes the bar if needed, so callers need no setup beyond Awake
 * caching the Unit, HealthController and AiSpawnController on the same object. ResetBar picks the
 * side colour, while RefreshHealthBar recomputes fill and level text on each call and hides the
 * bar at zero health. DeleteHealthBar, also run from OnDestroy, clears both references, so a later
 * refresh builds a fresh bar.
 */
using UnityEngine;
using UnityEngine.UI;
using EpicSim3.Battle;

// A unit's health bar: a child "HealthBar" object (made on first use unless assigned) whose fill follows
// HealthController.Health / Unit.Data.Health, blue for the local player's side and red for the enemy's.
public class UI_SetUnitHealthBar : MonoBehaviour
{
	public GameObject healthBar;
	public Image fill_Img;
	public Text level_Txt;
	public Vector3 offset = new Vector3 (0f, 2.5f, 0f);
	public Color allyColor = Color.blue;
	public Color enemyColor = Color.red;

	public float Fill { get; private set; }
	public bool IsAlly { get; private set; }

	Unit _unit;
	HealthController _health;
	AiSpawnController _spawn;

	void Awake ()
	{
		_unit = GetComponent<Unit> ();
		_health = GetComponent<HealthController> ();
		_spawn = GetComponent<AiSpawnController> ();
	}

	void EnsureBar ()
	{
		// An assigned bar is reused as it is; fill_Img is only created along with a new bar.
		if (healthBar == null) {
			healthBar = new GameObject ("HealthBar");
			healthBar.transform.SetParent (transform, false);
			healthBar.transform.localPosition = offset;
			fill_Img = healthBar.AddComponent<Image> ();
		}
		SetBarActive (true);
	}

	void SetBarActive (bool state)
	{
		if (state)
			My_General.GeneralCalls.ActivateItem (healthBar);
		else
			My_General.GeneralCalls.DeactivateItem (healthBar);
	}

	// Minions (pooled, alliance taken from the owner).
	public void ResetHealthBar ()
	{
		ResetBar ();
	}

	// Placed units, after AssignItToPlayer1/2.
	public void ResetHealthBarUnit ()
	{
		ResetBar ();
	}

	void ResetBar ()
	{
		EnsureBar ();
		// Missing unit data makes IsAlly false, so such a unit gets the enemy colour.
		IsAlly = _unit != null && _unit.Data != null && (int)_unit.Data.Alliance == NetworkCalls.PlayerId;
		if (fill_Img)
			fill_Img.color = IsAlly ? allyColor : enemyColor;
		RefreshHealthBar ();
	}

	public void RefreshHealthBar ()
	{
		EnsureBar ();
		float max = _unit != null && _unit.Data != null ? _unit.Data.Health : 0f;
		// For example, Health 30 of Data.Health 120 gives 0.25; overheal clamps to 1, and an
		// unknown or zero maximum shows a full bar.
		Fill = max > 0f && _health != null ? Mathf.Clamp01 (_health.Health / max) : 1f;
		if (fill_Img)
			fill_Img.fillAmount = Fill;
		if (level_Txt && _spawn)
			level_Txt.text = _spawn.Level.ToString ();
		// Hiding needs a known maximum, so a unit without data keeps its bar shown.
		if (_health != null && max > 0f && _health.Health <= 0f)
			SetBarActive (false);
	}

	public void DeleteHealthBar ()
	{
		if (healthBar != null)
			Destroy (healthBar);
		healthBar = null;
		fill_Img = null;
	}

	void OnDestroy ()
	{
		DeleteHealthBar ();
	}
}
