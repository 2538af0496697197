/*
 * Builds reward cards from Resources prefabs. A static factory instantiates the card and attaches
 * a `GUI_ItemDisplay`, so cards must come from a factory before `Set` is called, because
 * `itemDisplay` is assigned nowhere else. `Set` fills the display and labels through `GUI_2D` and
 * toggles which parts show. It then calls `SetCardBackGround`, which maps the item's category, or
 * its ID for tokens and energy items, to a background material and a particle prefab. The particle
 * prefab then plays the animation chosen by `particleType`.
 */
using System.Collections.Generic;
using UnityEngine;
public class GUI_RewardItemCard : MonoBehaviour
{
	/// <summary>
	/// Picks which animation the card's particle prefab plays; `none` spawns no particle at all.
	/// </summary>
	public enum eRewardItemParticleType
	{
		none,
		simple,
		special,
		popup
	}
	public MeshRenderer card;
	public ZZSprite icon;
	public ZZSprite icon2;
	public GameObject hasBackground;
	public GameObject noBackground;
	public TextMesh lbl_name;
	public TextMesh lbl_name2;
	public TextMesh lbl_count;
	public TextMesh lbl_count2;
	private GUI_ItemDisplay itemDisplay;
	private void Awake()
	{
		// Clears both name labels when the card wakes, before any `Set` call.
		lbl_name.SetText(string.Empty, eFont.Font1, true, true);
		lbl_name2.SetText(string.Empty, eFont.Font1, true, true);
	}
	public static GUI_RewardItemCard InstantiateCardForReward(DItem type)
	{
		var card = Instantiate(Resources.Load<GUI_RewardItemCard>("Reward_Item_Card"));
		card.itemDisplay = GUI_ItemDisplay.Spawn(card.transform);
		// Only the plain reward card lifts its item display 15 units; the bundle variant leaves it
		// at the prefab origin.
		card.itemDisplay.transform.localPosition = new Vector3(0, 15, 0);
		card.itemDisplay.Set(type, 0, true, true, false, true);
		return card;
	}
	public static GUI_RewardItemCard InstantiateCardForBundleReward(DItem type)
	{
		var card = Instantiate(Resources.Load<GUI_RewardItemCard>("Reward_Item_Card_InBundle"));
		card.itemDisplay = GUI_ItemDisplay.Spawn(card.transform);
		card.itemDisplay.Set(type, 0, true, true, false, true);
		return card;
	}
	/// <summary>
	/// Returns two names: index 0 is a background material under Resources, and index 1 is a
	/// particle prefab under RewardItemCards/. Tokens are graded bronze, silver or gold by ID, and
	/// other tokens fall back to the bronze look. Items outside the listed categories use the
	/// energy look only for the listed energy IDs, and otherwise use the default background.
	/// </summary>
	private List<string> GetCardStrings(DItem item)
	{
		switch (item.Category)
		{
		case eItemCategory.ammo:
			return new List<string> { "Reward_Item_Card_Background_1", "RewardItemCardParticle_2" };
		case eItemCategory.mysteryBox:
			return new List<string> { "Reward_Item_Card_Background_7", "RewardItemCardParticle_2" };
		case eItemCategory.cash:
			return new List<string> { "Reward_Item_Card_Background_3", "RewardItemCardParticle_1" };
		case eItemCategory.gold:
			return new List<string> { "Reward_Item_Card_Background_4", "RewardItemCardParticle_2" };
		case eItemCategory.token:
			switch (item.ItemID)
			{
			case eItemID.token_vehicle_bronze:
			case eItemID.token_vehicle_upgrade_bronze:
			case eItemID.token_weapon_bronze:
			case eItemID.token_weapon_upgrade_bronze:
			case eItemID.token_vehicle_parts_bronze:
				return new List<string> { "Reward_Item_Card_Background_6", "RewardItemCardParticle_2" };
			case eItemID.token_vehicle_silver:
			case eItemID.token_vehicle_upgrade_silver:
			case eItemID.token_weapon_silver:
			case eItemID.token_weapon_upgrade_silver:
			case eItemID.token_vehicle_parts_silver:
				return new List<string> { "Reward_Item_Card_Background_8", "RewardItemCardParticle_1" };
			case eItemID.token_vehicle_gold:
			case eItemID.token_vehicle_upgrade_gold:
			case eItemID.token_weapon_gold:
			case eItemID.token_weapon_upgrade_gold:
			case eItemID.token_vehicle_parts_gold:
				return new List<string> { "Reward_Item_Card_Background_9", "RewardItemCardParticle_2" };
			default:
				return new List<string> { "Reward_Item_Card_Background_6", "RewardItemCardParticle_2" };
			}
		case eItemCategory.socketableGeneralItem:
		case eItemCategory.socketableWarItem:
			return new List<string> { "Reward_Item_Card_Background_1", "RewardItemCardParticle_2" };
		default:
			switch (item.ItemID)
			{
			case eItemID.energy_story:
			case eItemID.energy_challenge:
			case eItemID.energy_endurance:
			case eItemID.energy_pvp:
			case eItemID.energy_turret:
			case eItemID.energy_guild:
			case eItemID.unlimitedStoryEnergy:
			case eItemID.unlimitedTurretEnergy:
			case eItemID.unlimitedChallengeEnergy:
			case eItemID.unlimitedEnduranceEnergy:
			case eItemID.unlimitedPVPEnergy:
			case eItemID.unlimitedGuildEnergy:
			case eItemID.refillStoryEnergy:
			case eItemID.refillTurretEnergy:
			case eItemID.refillChallengeEnergy:
			case eItemID.refillEnduranceEnergy:
			case eItemID.refillPVPEnergy:
				return new List<string> { "Reward_Item_Card_Background_2", "RewardItemCardParticle_3" };
			default:
				return new List<string> { "Reward_Item_Card_Background_1", "RewardItemCardParticle_2" };
			}
		}
	}
	public void SetCardBackGround(DItem item, eRewardItemParticleType particleType)
	{
		var backObjectData = GetCardStrings(item);
		// The loaded material is instantiated so changing this card's material leaves the shared
		// asset untouched.
		var newMat = Material.Instantiate(Resources.Load<Material>(backObjectData[0].ToString()));
		card.material = newMat;
		if (particleType != eRewardItemParticleType.none && backObjectData[1] != string.Empty)
		{
			// The particle is parented to the card's parent, not the card, and its local transform
			// is reset to sit at that parent's origin.
			var particle = Instantiate(Resources.Load<GameObject>("RewardItemCards/" + backObjectData[1]), card.transform.parent);
			particle.transform.localPosition = V3.zero;
			particle.transform.rotation = V4.identity;
			particle.transform.localScale = V3.one;
			if (particleType == eRewardItemParticleType.simple)
			{
				particle.GetComponent<Animation>().Play("RewardItemCardParticle");
			}
			else if (particleType == eRewardItemParticleType.special)
			{
				particle.GetComponent<Animation>().Play("RewardItemCardParticle_Special");
			}
			else if (particleType == eRewardItemParticleType.popup)
			{
				particle.GetComponent<Animation>().Play("RewardItemCardParticle_Popup");
			}
		}
	}
	public void Set(DItem item, int count, float scale, bool needCardBackground = true, bool needName = true, bool needCountOnItem = true, eRewardItemParticleType particleType = eRewardItemParticleType.none, bool needFullName = false)
	{
		// The item display shows the count itself only when `needCountOnItem` is true; the
		// separate count labels cover the other case.
		itemDisplay.Set(item, count, false, needCountOnItem, true, true);
		itemDisplay.transform.localScale = new Vector3(scale, scale, scale);
		GUI_2D.Instance.SetRewardGUI(item, count, icon, lbl_count, lbl_name, false, needFullName);
		GUI_2D.Instance.SetRewardGUI(item, count, icon2, lbl_count2, lbl_name2, false, needFullName);
		// `SetRewardGUI` fills both icons, but they are hidden because the item display already
		// shows the item.
		icon.gameObject.SetActive(false);
		icon2.gameObject.SetActive(false);
		hasBackground.SetActive(needCardBackground);
		noBackground.SetActive(!needCardBackground);
		lbl_name.gameObject.SetActive(needName);
		lbl_name2.gameObject.SetActive(needName);
		// Count labels show only for a nonzero count that is not already drawn on the item
		// display.
		lbl_count.gameObject.SetActive(count != 0 && !needCountOnItem);
		lbl_count2.gameObject.SetActive(count != 0 && !needCountOnItem);
		SetCardBackGround(item, particleType);
		// Moves the card's hierarchy onto the UI layer after all its children are set up.
		Util.SetLayerRecursive(transform, LayerMask.NameToLayer("UI"));
	}
}
