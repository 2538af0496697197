/*
 * When enabled, scans its direct children for an inactive GUI_HolidayContent in turnOn mode. Each
 * such child is activated if one of its tagged flags is enabled in
 * GameDatas.holidayContentsEnabled. Activation fires the child's OnEnable, so the child's own Set
 * runs next. This path does not itself check User.IsloggedIn. Children that match nothing stay
 * inactive rather than being destroyed.
 */
using UnityEngine;

public class GUI_HolidayContentManager : MonoBehaviour 
{
	void OnEnable()
	{		
		GUI_HolidayContent hc;
		// Only direct children are visited; deeper descendants are not searched.
		for( int i = 0; i < transform.childCount; i++ )
		{
			hc = transform.GetChild(i).GetComponent<GUI_HolidayContent>();
			if( hc != null )
			{
				// activeSelf ignores the parents' state, so a child switched off by itself
				// qualifies even though this object is active. turnOn false children and already
				// active ones are skipped.
				if( hc.turnOn && !hc.gameObject.activeSelf )
				{
					TurnOn(hc);
				}
			}
		}
	}


	/// <summary>
	/// The first matching flag activates the child and returns. Example: tagged isEaster and
	/// isSale50 with only isSale50 enabled; the Easter check fails and the Sale50 check activates.
	/// With no match the child is left as it was.
	/// </summary>
	void TurnOn( GUI_HolidayContent hc )
	{
		// Once activated, the child's Set finds this same matching flag and returns early, so the
		// child is kept while logged in.
		if(GameDatas.holidayContentsEnabled.isHalloween && hc.whichHoliday.isHalloween){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isThanksGiving && hc.whichHoliday.isThanksGiving){hc.gameObject.SetActive(true);return;}


		if(GameDatas.holidayContentsEnabled.isChristmas && hc.whichHoliday.isChristmas){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isNewYear && hc.whichHoliday.isNewYear){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isChineseNewYear && hc.whichHoliday.isChineseNewYear){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isEaster && hc.whichHoliday.isEaster){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isIndependenceDay && hc.whichHoliday.isIndependenceDay){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isValentinesDay && hc.whichHoliday.isValentinesDay){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isStPatricksDay && hc.whichHoliday.isStPatricksDay){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isHalloween && hc.whichHoliday.isHalloween){hc.gameObject.SetActive(true);return;}


		if(GameDatas.holidayContentsEnabled.isBlackFriday && hc.whichHoliday.isBlackFriday){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isSeasonFall && hc.whichHoliday.isSeasonFall){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isSeasonSpring && hc.whichHoliday.isSeasonSpring){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isSeasonSummer && hc.whichHoliday.isSeasonSummer){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isSeasonWinter && hc.whichHoliday.isSeasonWinter){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isSale10 && hc.whichHoliday.isSale10){hc.gameObject.SetActive(true);return;}
		
		if(GameDatas.holidayContentsEnabled.isSale20 && hc.whichHoliday.isSale20){hc.gameObject.SetActive(true);return;}
		
		if(GameDatas.holidayContentsEnabled.isSale30 && hc.whichHoliday.isSale30){hc.gameObject.SetActive(true);return;}
		
		if(GameDatas.holidayContentsEnabled.isSale40 && hc.whichHoliday.isSale40){hc.gameObject.SetActive(true);return;}
		
		if(GameDatas.holidayContentsEnabled.isSale50 && hc.whichHoliday.isSale50){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isCoinMultiplier && hc.whichHoliday.isCoinMultiplier){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isGoldMultiplier && hc.whichHoliday.isGoldMultiplier){hc.gameObject.SetActive(true);return;}
		
		if(GameDatas.holidayContentsEnabled.isLaborDay && hc.whichHoliday.isLaborDay){hc.gameObject.SetActive(true);return;}

		if(GameDatas.holidayContentsEnabled.isBuyOneGetOneEvent && hc.whichHoliday.isBuyOneGetOneEvent){hc.gameObject.SetActive(true);return;}
	}
}
