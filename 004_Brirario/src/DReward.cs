/*
 * Keeps a bundle of items, each mapped to a count, in one dictionary keyed by DItem, and uses it
 * both as a reward to grant and as a holding to test against. The operators build new bundles from
 * existing ones. Counts enter in two ways: AddItem adds to a count, and some IDs instead change
 * the level of a vehicle or weapon already held. SetItem takes server fields and sets an absolute
 * count through SetItemAmount. The string methods turn selected entries into ';'-separated records
 * for sending to the server. All lookups by DItem depend on how DItem defines equality and
 * hashing.
 */
using System;
using System.Collections.Generic;

// 보상
public class DReward {
	// 아이템 목록
	protected Dictionary<DItem, int> _itemList = new Dictionary<DItem, int>();

	// 생성자
	public DReward() {
		_itemList = new Dictionary<DItem, int>();
	}
	public DReward(Dictionary<DItem, int> itemList) {
		// The dictionary's entries are copied, so adding or removing entries here leaves the
		// source untouched, but the DItem keys are the same objects, so level changes made to a
		// key show in both.
		_itemList = new Dictionary<DItem, int>(itemList);
	}

	// 프로퍼티
	public Dictionary<DItem, int> Items {
		get { return _itemList; }
		// The setter stores the given dictionary itself, so later changes apply to the caller's
		// dictionary too. Clear, GetItem, GetItemAmount(eItemID), GetFirstItem and
		// SetAllItemAmount check for null; the others use _itemList directly.
		set { _itemList = value; }
	}

	// 연산자 오버로딩
	public static DReward operator + (DReward a, DReward b) {
		// a, b가 모두 null일 경우
		if (a == null && b == null) {
			return new DReward();
		}
		// a가 null일 경우
		if (a == null) {
			// When one operand is null the other instance is returned itself, not a copy, so
			// changing the result changes that operand.
			return b;
		}
		// b가 null일 경우
		if (b == null) {
			return a;
		}
		// a is copied, then b is merged through AddItem. For example, a={coin:5} plus b={coin:3}
		// gives coin 8 when the rebuilt coin equals a's key. A level-setting ID in b changes a
		// vehicle or weapon in the copy and adds no entry.
		DReward newReward = new DReward(a.Items);
		// 아이템 추가
		foreach (KeyValuePair<DItem, int> item in b.Items) {
			newReward.AddItem(item.Key, item.Value);
		}
		return newReward;
	}
	public static DReward operator - (DReward a, DReward b) {
		// a-b에서 a가 null일 경우
		if (a == null) {
			return new DReward();
		}
		// a-b에서 b가 null일 경우
		if (b == null) {
			// A null b returns a itself rather than a copy.
			return a;
		}
		DReward newReward = new DReward(a.Items);
		// 아이템 차감
		foreach (KeyValuePair<DItem, int> item in b.Items) {
			// RemoveItem ignores items a lacks and removes entries that drop to zero or below, so
			// {gem:5} minus {gem:7} leaves no gem entry, not -2.
			newReward.RemoveItem(item.Key, item.Value);
		}
		return newReward;
	}
	public static DReward operator * (DReward a, int b) {
		// a가 null이거나 b가 0일 경우
		if (a == null || b == 0) {
			// A zero factor gives an empty bundle. A negative factor passes negative counts to
			// AddItem.
			return new DReward();
		}
		DReward newReward = new DReward();
		// 아이템 추가
		foreach (KeyValuePair<DItem, int> item in a.Items) {
			// Each count is scaled, for example {coin:5}*3 gives {coin:15}. Entries pass through
			// AddItem, so level-setting IDs are applied rather than stored.
			newReward.AddItem(item.Key, item.Value * b);
		}
		return newReward;
	}

	// 보상 포함 여부
	public bool Contains(DReward reward) {
		// True only if every entry of reward is held in at least that count, so an empty reward
		// gives true.
		foreach (KeyValuePair<DItem, int> item in reward.Items) {
			// 소유 아이템이 아닐 경우
			if (_itemList.ContainsKey(item.Key) == false) {
				return false;
			}
			// 충분히 갖고 있지 않을 경우
			if (_itemList[item.Key] < item.Value) {
				return false;
			}
		}
		return true;
	}

	// 아이템 획득
	public void AddItem(DItem item, int amount) {
		if (item != null) {
			// Vehicle, weapon and part objects are stored as the same instance. Any other item is
			// rebuilt from its IDs, with the fifth special ID set to 0.
			if (item is DVehicle) {
				AddToItemList(item, amount);
			} else if (item is DWeapon) {
				AddToItemList(item, amount);
			} else if (item is DPart) {
				AddToItemList(item, amount);
			} else {
				AddItem(item.ItemID, item.SpecialID, item.SpecialID2, item.SpecialID3, item.SpecialID4, 0, item.DisplayOrder, amount);
			}
		}
	}
	// 아이템 사용
	public void RemoveItem(DItem item, int amount) {
		// 가진 목록에 있을 때만 동작
		if (_itemList.ContainsKey(item) == false) {
			return;
		}
		// 갯수 차감
		int value = _itemList[item];
		// Example: 3 held minus 1 stores 2, while 3 minus 3 or 3 minus 5 removes the entry. An
		// item that is not held is ignored.
		value -= amount;
		if (value > 0) {
			_itemList[item] = value;
		} else {
			// 갯수가 0이면 삭제
			_itemList.Remove(item);
		}
	}
	// 목록 초기화
	public void Clear() {
		if (_itemList != null) {
			_itemList.Clear();
		}
	}
	// 특정 아이템 소유 여부
	public bool HasItem(DItem item, int amount) {
		if (_itemList.ContainsKey(item) == false) {
			return false;
		}
		return _itemList[item] >= amount;
	}

	// 특정 아이템 가져오기
	public KeyValuePair<DItem, int> GetItem(eItemID itemID) {
		// Returns the first match in dictionary enumeration order. With no match the default pair
		// has a null Key and a Value of 0, and callers test Key for that.
		if (_itemList != null) {
			foreach (KeyValuePair<DItem, int> item in _itemList) {
				if (item.Key.ItemID == itemID) {
					return item;
				}
			}
		}
		return new KeyValuePair<DItem, int>();
	}
	public KeyValuePair<DItem, int> GetItem(eItemID itemID, int specialID) {
		if (_itemList != null) {
			foreach (KeyValuePair<DItem, int> item in _itemList) {
				if (item.Key.ItemID == itemID && item.Key.SpecialID == specialID) {
					return item;
				}
			}
		}
		return new KeyValuePair<DItem, int>();
	}
	public KeyValuePair<DItem, int> GetItem(eItemID itemID, int specialID, int specialID2) {
		if (_itemList != null) {
			foreach (KeyValuePair<DItem, int> item in _itemList) {
				if (item.Key.ItemID == itemID && item.Key.SpecialID == specialID && item.Key.SpecialID2 == specialID2) {
					return item;
				}
			}
		}
		return new KeyValuePair<DItem, int>();
	}

	// 특정 아이템 갯수
	public int GetItemAmount(DItem item) {
		if (_itemList.ContainsKey(item)) {
			return _itemList[item];
		}
		return 0;
	}
	// itemID로 갯수 가져오기
	public int GetItemAmount(eItemID itemID) {
		if (_itemList != null) {
			foreach (KeyValuePair<DItem, int> item in _itemList) {
				// Only the first entry with this ID counts. Entries with the same ID but other
				// special IDs are not summed.
				if (item.Key.ItemID == itemID) {
					if (_itemList.ContainsKey(item.Key)) {
						return _itemList[item.Key];
					}
				}
			}
		}
		return 0;
	}
	// 특정 아이템의 프레스티지 포인트 구해오기
	public int GetPrestigePointToGet() {
		int prestigePoint = 0;
		if (Items != null) {
			foreach (KeyValuePair<DItem, int> item in Items) {
				if (item.Key != null && item.Value > 0) {
					// Only positive counts contribute the item's points times its count, for
					// example 2×10 + 1×5 = 25.
					prestigePoint += item.Key.GetPrestigePointToGet() * item.Value;
				}
			}
		}

		return prestigePoint;
	}

	// 첫 아이템 가져오기
	public KeyValuePair<DItem, int> GetFirstItem() {
		if (_itemList != null) {
			// Returns the first pair the enumeration yields, or the default pair when the bundle
			// is empty.
			foreach (KeyValuePair<DItem, int> item in _itemList) {
				return item;
			}
		}
		return new KeyValuePair<DItem, int>();
	}

	// 아이템 갯수 지정
	public void SetItemAmount(DItem item, int amount) {
		// 0 이하이면 삭제. 재화는 0개라도 남김
		if (amount <= 0) {
			// An amount of zero or less removes a non-currency item, while an ID in [currencyCoin,
			// currencyMax) is kept at 0. So a coin set to -4 is stored as 0.
			if (item.ItemID < eItemID.currencyCoin || item.ItemID >= eItemID.currencyMax) {
				if (_itemList.ContainsKey(item)) {
					_itemList.Remove(item);
				}
				return;
			}
		}
		// 갯수가 음수일 수 없음
		amount = Math.Max(0, amount);

		if (_itemList.ContainsKey(item)) {
			_itemList[item] = amount;
		} else {
			_itemList.Add(item, amount);
		}
	}
	// 모든 아이템 갯수 통일해서 지정
	public void SetAllItemAmount(int amount) {
		if (_itemList != null) {
			// Keys are copied first so the dictionary is not written to while its own key
			// collection is being enumerated.
			List<DItem> keys = new List<DItem>(_itemList.Keys);
			foreach (DItem item in keys) {
				_itemList[item] = amount;
			}
		}
	}
	// 아이템 추가
	private void AddItem(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4, int specialID5, int displayOrder, int amount) {
		if (itemID == eItemID.none) {
			return;
		}

		switch (itemID) {
		case eItemID.vehicleArmorLevel:
			// For the level-setting IDs, specialID1 picks the vehicle or weapon by ID and
			// specialID2 is the new level. The amount is ignored, and nothing happens if no match
			// is held.
			KeyValuePair<DItem, int> item = GetItem(eItemID.vehicle, specialID1);
			if (item.Key is DVehicle) {
				((DVehicle)item.Key).armorLevel = specialID2;
			}
			break;
		case eItemID.vehicleFuelLevel:
			KeyValuePair<DItem, int> item2 = GetItem(eItemID.vehicle, specialID1);
			if (item2.Key is DVehicle) {
				((DVehicle)item2.Key).fuelLevel = specialID2;
			}
			break;
		case eItemID.vehicleEvolveLevel:
			KeyValuePair<DItem, int> item3 = GetItem(eItemID.vehicle, specialID1);
			// Evolve levels are stored one lower than the value received, so 3 becomes 2.
			if (item3.Key is DVehicle) {
				((DVehicle)item3.Key).evolveLevel = specialID2 - 1;
			}
			break;
		case eItemID.weaponDamageLevel:
			KeyValuePair<DItem, int> item4 = GetItem(eItemID.weapon, specialID1);
			if (item4.Key is DWeapon) {
				((DWeapon)item4.Key).damageLevel = specialID2;
			}
			break;
		case eItemID.weaponReloadLevel:
			KeyValuePair<DItem, int> item5 = GetItem(eItemID.weapon, specialID1);
			if (item5.Key is DWeapon) {
				((DWeapon)item5.Key).reloadLevel = specialID2;
			}
			break;
		case eItemID.weaponEvolveLevel:
			KeyValuePair<DItem, int> item6 = GetItem(eItemID.weapon, specialID1);
			if (item6.Key is DWeapon) {
				((DWeapon)item6.Key).evolveLevel = specialID2 - 1;
			}
			break;
		default:
			// Every other ID becomes a new item through the factory and is added to the count.
			DItem newData = DItem.Create(itemID, specialID1, specialID2, specialID3, specialID4, specialID5, displayOrder);
			AddToItemList(newData, amount);
			break;
		}
	}
	private void AddToItemList(DItem item, int amount) {
		if (_itemList.ContainsKey(item)) {
			// Adds to an existing entry. Unlike RemoveItem, a negative amount can leave the entry
			// at zero or below, and it stays in the list.
			_itemList[item] += amount;
		} else {
			_itemList.Add(item, amount);
		}
	}

	// 아이템 갯수 설정 SC_Item에서 넘어옴
	public void SetItem(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4, int specialID5, int displayOrder, int amount) {
		switch (itemID) {
			// 뽑기권 처리
		case eItemID.mysteryBox:
			// The box data for specialID1 gets specialID2 as its RewardAmount before that object
			// is stored as the key with the given count.
			DMysteryBox __mysteryBox = MysteryBoxDatas.GetMysteryBoxData (specialID1);
			__mysteryBox.RewardAmount = specialID2;

			SetItemAmount (__mysteryBox, amount);
			break;

		case eItemID.weapon:
			{
				// The weapon is rebuilt with an empty socket map. If it is new it is stored with
				// the amount. Otherwise the stored key matched by == is updated through
				// Set(weapon, false) and its count is left as it is.
				DWeapon weapon = new DWeapon(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable>());
				if (Items.ContainsKey (weapon) == false)
					SetItemAmount ((DItem)weapon, amount);
				else {
					foreach (KeyValuePair<DItem, int> itemInfo in Items) {
						if (itemInfo.Key == weapon) {
							(itemInfo.Key as DWeapon).Set (weapon, false);
						}
					}
				}
			}
			break;
		case eItemID.vehicle:
			{
				DVehicle vehicle = new DVehicle(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable>());
				if (Items.ContainsKey (vehicle) == false)
					SetItemAmount ((DItem)vehicle, amount);
				else {
					foreach (KeyValuePair<DItem, int> itemInfo in Items) {
						if (itemInfo.Key == vehicle) {
							(itemInfo.Key as DVehicle).Set (vehicle, false);
						}
					}
				}
			}
			break;
		case eItemID.vehiclePart:
			{
				// The fourth argument is true only when specialID3 is 1. An existing part is
				// updated through Set and keeps its count.
				DPart part = new DPart(specialID1, specialID2, true, specialID3 == 1);
				if (Items.ContainsKey(part) == false)
					SetItemAmount((DItem)part, amount);
				else {
					foreach (KeyValuePair<DItem, int> itemInfo in Items) {
						if (itemInfo.Key == part) {
							(itemInfo.Key as DPart).Set(part);
						}
					}
				}
			}
			break;
		case eItemID.guild_badge_warevent:
			SetItemAmount (new DGuildBadge(itemID, specialID1), amount);
			break;
			// 길드 깃발 데이터 저장
		case eItemID.guild_banner_color:
		case eItemID.guild_banner_pattern:
		case eItemID.guild_banner_frame:
		case eItemID.guild_banner_frame_color:
		case eItemID.guild_banner_logo:
		case eItemID.guild_banner_logo_color:
			SetItemAmount(new DGuildFlagItem(itemID, specialID1), amount);
			break;
		default: 
			// This temporary item is built only to read its Category, which chooses the socketable
			// subclass to store.
			DItem defaultItem = new DItem (itemID, specialID1, specialID2, specialID3);
			switch (defaultItem.Category) {
			// 소켓에 사용하는 아이템들
			case eItemCategory.socketableGeneralItem:
				SetItemAmount (new DSocketableGeneralItem(itemID, specialID1), amount);
				break;
			case eItemCategory.socketableWarItem:
				SetItemAmount (new DSocketableWarItem (itemID, specialID1), amount);
				break;

			default:
				SetItemAmount (new DItem (itemID, specialID1, specialID2, specialID3), amount);
				break;
			}
			break;
		}
	}

	// 특정 차량 장비 가져오기
	public List<DPart> GetParts(int vehicleID) {
		List<DPart> parts = new List<DPart>();
		foreach (KeyValuePair<DItem, int> item in Items) {
			// Collects part entries whose SpecialID equals vehicleID, whatever their count.
			if (item.Key.ItemID == eItemID.vehiclePart && item.Key.SpecialID == vehicleID) {
				parts.Add(item.Key as DPart);
			}
		}
		return parts;
	}

	// 특정 아이템 타입이 하나라도 있는지 판정
	public bool HasItems(List<eItemID> rewardTypes) {
		// True if any entry with a positive count has a listed ID, or is a mystery box with a
		// non-zero SpecialID whose contents hold a positive amount of that ID. An empty list gives
		// false.
		foreach (KeyValuePair<DItem, int> item in Items) {
			foreach (eItemID itemType in rewardTypes) {
				// 갯수가 0개는 제외
				if (item.Value > 0) {
					// 아이템 타입 체크
					if (item.Key.ItemID == itemType) {
						return true;
					}
					// 뽑기권 체크
					else if (item.Key.ItemID == eItemID.mysteryBox && item.Key.SpecialID != 0) {
						DMysteryBox mysteryBox = MysteryBoxDatas.GetMysteryBoxData(item.Key.SpecialID);
						if (mysteryBox != null && mysteryBox != null && mysteryBox.Items != null) {
							foreach (DMysteryItem mysteryItem in mysteryBox.Items) {
								if (mysteryItem != null && mysteryItem.Amount > 0 && mysteryItem.Item.ItemID == itemType) {
									return true;
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	// UI에 표시할 아이템 설명
	public string GetModifierString() {
		// Shows the first item's Description, or "-" when the bundle is empty.
		if (GetFirstItem().Key != null) {
			DItem item = GetFirstItem().Key;
			if (item != null)
				return GetFirstItem().Key.Description;
		}
		return "-";
	}

	// 유저 아이템 중 특정 효과 종류의 효과값 구하기
	public float GetModifierItemValue(eItemID itemID) {
		float value = 0.0f;
		foreach (KeyValuePair<DItem, int> item in Items) {
			// Each matching user item adds its effect value once, whatever its count.
			if (item.Key.ItemID == itemID && item.Key.IsUserItem() == true) {
				value += item.Key.GetEffectValue();
			}
		}
		return value;
	}

	// 보상 빼기
	public void AddNegativeReward(DReward reward) {
		// Items not yet held are added with a negative count, so an empty bundle minus {gem:2}
		// holds gem:-2.
		if (reward != null) {
			foreach (KeyValuePair<DItem, int> item in reward.Items) {
				// An item already in this bundle has the amount taken from it.
				AddToItemList(item.Key, -item.Value);
			}
		}
	}

	// 소모 아이템 서버 전달용 문자열
	public string GetConsumeItemsStr(bool isUserItem, bool isGuildItem) {
		// Each record is "ID,amount,s1,s2,s3". Negative entries are skipped and the amount is
		// written negated, so a count of 2 with special IDs 7,0,0 becomes "ID,-2,7,0,0". If both
		// flags are false the result is empty.
		string itemsStr = string.Empty;
		foreach (KeyValuePair<DItem, int> item in Items) {
			if (item.Key == null || item.Key.ItemID == eItemID.none || item.Value < 0) {
				continue;
			}
			if ((isUserItem == true && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key) == true) ||
				(isGuildItem == true && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key) == true)) {
				// 세미콜론
				if (itemsStr != string.Empty) {
					itemsStr += ";";
				}
				// ID
				itemsStr += (int)item.Key.ItemID + ",";
				// 차감 수
				itemsStr += -item.Value;
				// specialID
				itemsStr += "," + item.Key.SpecialID;
				itemsStr += "," + item.Key.SpecialID2;
				itemsStr += "," + item.Key.SpecialID3;
			}
		}
		return itemsStr;
	}

	// 추가 아이템 서버 전달용 문자열
	public string GetAddItemsStr(bool isUserItem, bool isGuildItem) {
		// Same selection as above, but the count is written as is and zero special IDs are
		// dropped. So special IDs 0,5,0 give "ID,count,5", and the number of fields varies.
		string itemsStr = string.Empty;
		foreach (KeyValuePair<DItem, int> item in Items) {
			if (item.Key == null || item.Key.ItemID == eItemID.none || item.Value < 0) {
				continue;
			}
			if ((isUserItem == true && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key) == true) ||
				(isGuildItem == true && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key) == true)) {
				// 세미콜론
				if (itemsStr != string.Empty) {
					itemsStr += ";";
				}
				// ID
				itemsStr += (int)item.Key.ItemID + ",";
				// 추가 수
				itemsStr += item.Value;
				// specialID
				if (item.Key.SpecialID != 0) {
					itemsStr += "," + item.Key.SpecialID;
				}
				if (item.Key.SpecialID2 != 0) {
					itemsStr += "," + item.Key.SpecialID2;
				}
				if (item.Key.SpecialID3 != 0) {
					itemsStr += "," + item.Key.SpecialID3;
				}
			}
		}
		return itemsStr;
	}

	// 차량 전송용 문자열 취득
	public string GetVehicleStr() {
		// Each vehicle entry becomes "ID,count,vehicleID,evolve,fuel,armor", with the cast relying
		// on every vehicle-ID key being a DVehicle.
		string itemStr = string.Empty;
		foreach (KeyValuePair<DItem, int> item in Items) {
			if (item.Key.ItemID == eItemID.vehicle) {
				DVehicle vehicle = (DVehicle)item.Key;
				// 세미콜론
				if (itemStr != string.Empty) {
					itemStr += ";";
				}
				itemStr += (int)item.Key.ItemID + ",";
				itemStr += item.Value + ",";
				itemStr += vehicle.VehicleID + ",";
				itemStr += vehicle.evolveLevel + ",";
				itemStr += vehicle.fuelLevel + ",";
				itemStr += vehicle.armorLevel;
			}
		}
		return itemStr;
	}
	// 무기 전송용 문자열 취득
	public string GetWeaponStr() {
		// Weapon records use PartID as the identifier, then evolve, damage and reload levels.
		string itemStr = string.Empty;
		foreach (KeyValuePair<DItem, int> item in Items) {
			if (item.Key.ItemID == eItemID.weapon) {
				DWeapon weapon = (DWeapon)item.Key;
				// 세미콜론
				if (itemStr != string.Empty) {
					itemStr += ";";
				}
				itemStr += (int)item.Key.ItemID + ",";
				itemStr += item.Value + ",";
				itemStr += weapon.PartID + ",";
				itemStr += weapon.evolveLevel + ",";
				itemStr += weapon.damageLevel + ",";
				itemStr += weapon.reloadLevel;
			}
		}
		return itemStr;
	}
	// 차량 장비 장착 정보 전송용 문자열 취득
	public string GetEquippedPartStr() {
		// Only equipped parts are written, each as "vehicleID,partID,1", with no item ID or count.
		string itemStr = string.Empty;
		foreach (KeyValuePair<DItem, int> item in Items) {
			if (item.Key.ItemID == eItemID.vehiclePart) {
				DPart part = (DPart)item.Key;
				if (part.Equipped) {
					// 세미콜론
					if (itemStr != string.Empty) {
						itemStr += ";";
					}
					itemStr += part.VehicleID + ",";
					itemStr += part.PartID + ",";
					itemStr += "1";
				}
			}
		}
		return itemStr;
	}
}
