/*
 * Turns a PlayFab catalog result into the game's lists. ParseCustomData flattens each item's
 * CustomData JSON into string keys and values. GotCards then picks a branch from the item's
 * CatalogVersion, or for other versions from its container, class and bundle, and builds an
 * ability, feat, summon, crate or card through the Get and Parse helpers. Upsert matches on the
 * item id, so calling GotCards again with a refreshed catalog replaces entries in place instead of
 * adding duplicates. Missing or malformed values become empty strings, zero, false or the enum's
 * zero value rather than stopping the load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using EpicSim3.Battle;
using PlayFab.ClientModels;
using UnityEngine;

// Catalog results -> CardsList (cards, summons, abilities, feats) and PlayerStats.AllCrates.
// CatalogItem.CustomData is a JSON object; its keys become the card/summon CardInfos entries.
public partial class PlayerInfos
{
	void GotCards (GetCatalogItemsResult result)
	{
		// A null result or catalog is ignored and leaves the existing lists as they were.
		if (result == null || result.Catalog == null)
			return;
		foreach (CatalogItem item in result.Catalog) {
			Dictionary<string, string> data = ParseCustomData (item.CustomData);
			// An empty display name falls back to the item id. For example, DisplayName "" with
			// ItemId "knight_01" gives the title "knight_01", and that title is also the default
			// prefab name below.
			string title = string.IsNullOrEmpty (item.DisplayName) ? item.ItemId : item.DisplayName;
			switch (item.CatalogVersion) {
			case "Abilities":
				Upsert (AllCards.Abilities, a => a.Id == item.ItemId, new Ability { Id = item.ItemId, Name = title, Data = new AbilityData {
					Type = ParseEnum<AbilityTypes> (Get (data, "Type")),
					Passive = ParseBool (Get (data, "Passive")),
					ActivationTime = ParseFloat (Get (data, "ActivationTime")),
					CastingTime = ParseFloat (Get (data, "CastingTime")),
					CooldownTime = ParseFloat (Get (data, "CooldownTime")),
					ExtraData = Get (data, "ExtraData")
				} });
				break;
			case "Feats":
				Upsert (AllCards.Feats, f => f.Id == item.ItemId, new Feat { Id = item.ItemId, Name = title, Data = new FeatData {
					Type = ParseEnum<FeatTypes> (Get (data, "Type")),
					Chance = ParseFloat (Get (data, "Chance")),
					Modifier = ParseFloat (Get (data, "Modifier"))
				} });
				break;
			case "Summons":
				Upsert (AllCards.AllSummons, s => s.itemId == item.ItemId, new Summon { itemId = item.ItemId, TheName = title, CardInfos = ToInfos (data) });
				break;
			default:
				// An item with a Container becomes a crate whatever its class. Bundles and items
				// of any class other than empty, "Card" or "Crate" are dropped without a message.
				if (item.Container != null || item.ItemClass == "Crate")
					Upsert (MyStats.AllCrates, c => c.CrateId == item.ItemId, ToCrate (item, title, data));
				else if (item.Bundle == null && (string.IsNullOrEmpty (item.ItemClass) || item.ItemClass == "Card")) {
					string availability = Get (data, "Availability");
					// Only a non-empty Availability is checked, so a card with no such key is
					// always added. A card that fails the check is skipped, but an entry added by
					// an earlier call stays in the list.
					if (availability != string.Empty && !IsCardAvailableToUser (availability))
						break;
					// The resource path is "Final Prefabs/" plus Prefab, or plus the title when
					// Prefab is missing. If no GameObject exists at that path, ResourceObject ends
					// up null.
					string prefab = Get (data, "Prefab");
					Upsert (AllCards.AllCards, c => c.itemId == item.ItemId, new Card {
						itemId = item.ItemId,
						TheName = title,
						Description = item.Description ?? string.Empty,
						CardInfos = ToInfos (data),
						ResourceObject = Resources.Load ("Final Prefabs/" + (prefab != string.Empty ? prefab : title)) as GameObject
					});
				}
				break;
			}
		}
	}

	/// <summary>
	/// Numeric keys that are missing or are not invariant-culture integers become 0. Rarity,
	/// DifferentTroopLimit and RarityChance are kept as raw strings.
	/// </summary>
	LootCrate ToCrate (CatalogItem item, string name, Dictionary<string, string> data)
	{
		var crate = new LootCrate {
			CrateId = item.ItemId,
			CrateName = name,
			Rarity = Get (data, "Rarity"),
			hoursNeedToUnlock = ParseInt (Get (data, "hoursNeedToUnlock")),
			ArenaId = ParseInt (Get (data, "ArenaId")),
			DifferentTroopLimit = Get (data, "DifferentTroopLimit"),
			RarityChance = Get (data, "RarityChance"),
			CoinsReward = ParseInt (Get (data, "CoinsReward")),
			TroopAmmountLimit = ParseInt (Get (data, "TroopAmmountLimit")),
			RewardsIds = new List<string> ()
		};
		// RewardsIds is a comma list, written either as one JSON string or as an array that
		// JsonText joins with commas. For example, "a, b,,c" gives a, b and c: zero-length pieces
		// are dropped and each id is trimmed.
		foreach (string id in Get (data, "RewardsIds").Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			crate.RewardsIds.Add (id.Trim ());
		string pack = Get (data, "PackImage");
		// The sprite is looked up only when the UI manager and its deck manager exist. A catalog
		// loaded before the UI is up therefore leaves PackImage unset.
		if (pack != string.Empty && Ui_Manager.Instance != null && Ui_Manager.Instance.deck_Manager != null)
			crate.PackImage = Ui_Manager.Instance.deck_Manager.RetPackSprite (pack);
		return crate;
	}

	/// <summary>
	/// Replaces the first element that matches, or appends when none matches. If several elements
	/// match, only the first is replaced.
	/// </summary>
	static void Upsert<T> (List<T> list, Predicate<T> same, T value)
	{
		int index = list.FindIndex (same);
		if (index == -1)
			list.Add (value);
		else
			list [index] = value;
	}

	// Strings are taken as they are, other JSON values by their text (3, 1.5, true); arrays become comma lists.
	static Dictionary<string, string> ParseCustomData (string json)
	{
		var data = new Dictionary<string, string> ();
		// Blank JSON, a root that is not an object and unparsable JSON all give an empty
		// dictionary, so every key then reads as empty through Get.
		if (string.IsNullOrWhiteSpace (json))
			return data;
		try {
			using (JsonDocument doc = JsonDocument.Parse (json)) {
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					return data;
				foreach (JsonProperty p in doc.RootElement.EnumerateObject ())
					data [p.Name] = JsonText (p.Value);
			}
		} catch (JsonException e) {
			Debug.LogError ("Bad catalog CustomData: " + e.Message);
		}
		return data;
	}

	static string JsonText (JsonElement value)
	{
		// Strings come back unquoted, null comes back as empty, and numbers, booleans and objects
		// come back as raw JSON text. Arrays are joined recursively, so nested arrays flatten:
		// [1,[2,3]] gives "1,2,3".
		switch (value.ValueKind) {
		case JsonValueKind.String:
			return value.GetString ();
		case JsonValueKind.Null:
			return string.Empty;
		case JsonValueKind.Array:
			var parts = new List<string> ();
			foreach (JsonElement e in value.EnumerateArray ())
				parts.Add (JsonText (e));
			return string.Join (",", parts);
		default:
			return value.GetRawText ();
		}
	}

	/// <summary>
	/// Every key becomes one Data entry, including the keys already read into typed fields.
	/// </summary>
	static List<Data> ToInfos (Dictionary<string, string> data)
	{
		var infos = new List<Data> ();
		foreach (KeyValuePair<string, string> pair in data)
			infos.Add (new Data { DataName = pair.Key, DataValue = pair.Value });
		return infos;
	}

	static string Get (Dictionary<string, string> data, string key)
	{
		string value;
		// A missing key or a null value gives string.Empty rather than null. Callers rely on this
		// when they compare with string.Empty or call Split.
		return data.TryGetValue (key, out value) && value != null ? value : string.Empty;
	}

	static float ParseFloat (string text)
	{
		float value;
		// The invariant culture keeps "1.5" meaning 1.5 on devices whose locale uses a decimal
		// comma. Unparsable text gives 0.
		return float.TryParse (text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	static int ParseInt (string text)
	{
		int value;
		return int.TryParse (text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	static bool ParseBool (string text)
	{
		// Only "1" or "true" in any case counts as true. "yes", "0" and empty text are false.
		return text == "1" || text.Equals ("true", StringComparison.OrdinalIgnoreCase);
	}

	// Enum values by name or number.
	static T ParseEnum<T> (string text) where T : struct
	{
		T value;
		// Parsing ignores case. A number is accepted even when no member has that value, and text
		// that fails to parse gives the enum's zero value.
		return Enum.TryParse (text, true, out value) ? value : default (T);
	}
}
