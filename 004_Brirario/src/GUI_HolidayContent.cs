/*
 * Keeps or destroys its own GameObject depending on whether the event flags it is tagged with
 * match flags currently enabled in the shared GameDatas.holidayContentsEnabled. With turnOn true,
 * the object survives only if at least one tagged flag is enabled. With turnOn false, it is
 * destroyed as soon as any tagged flag is enabled. The check runs from both Awake and OnEnable and
 * does nothing while User.IsloggedIn is false. GUI_HolidayContentManager re-activates inactive
 * children, which fires OnEnable and so re-runs this check.
 */
using UnityEngine;


public class GUI_HolidayContent : MonoBehaviour {

	/// <summary>
	/// Selects the mode: true shows the object only while a matching flag is enabled, false hides
	/// it while a matching flag is enabled.
	/// </summary>
	public bool turnOn = true;

	/// <summary>
	/// Flags this object belongs to. Several may be set, and one of them being enabled is enough to
	/// count as a match.
	/// </summary>
	public GameDatas.HolidayContent whichHoliday = new GameDatas.HolidayContent();


	/// <summary>
	/// On first activation both Awake and OnEnable run, so Set is evaluated twice in a row against
	/// the same flags.
	/// </summary>
	void Awake()
	{
		Set();
	}

	
	void OnEnable()
	{
		Set();
	}


	/// <summary>
	/// Compares each tagged flag with the enabled flags and, depending on turnOn, either returns to
	/// keep the object or destroys it.
	/// </summary>
	void Set()
	{
		// While logged out the object is left untouched. A later OnEnable after login runs the
		// check again.
		if(!User.IsloggedIn){return;}

		// Example: tagged isChristmas and isSale20 with only isSale20 enabled; the Christmas check
		// fails, the Sale20 check returns early, and the object is kept.
		if(turnOn)
		{
			if(GameDatas.holidayContentsEnabled.isHalloween && whichHoliday.isHalloween){return;}

			if(GameDatas.holidayContentsEnabled.isThanksGiving && whichHoliday.isThanksGiving){return;}

			if(GameDatas.holidayContentsEnabled.isChristmas && whichHoliday.isChristmas){return;}

			if(GameDatas.holidayContentsEnabled.isNewYear && whichHoliday.isNewYear){return;}

			if(GameDatas.holidayContentsEnabled.isChineseNewYear && whichHoliday.isChineseNewYear){return;}

			if(GameDatas.holidayContentsEnabled.isEaster && whichHoliday.isEaster){return;}

			if(GameDatas.holidayContentsEnabled.isIndependenceDay && whichHoliday.isIndependenceDay){return;}

			if(GameDatas.holidayContentsEnabled.isValentinesDay && whichHoliday.isValentinesDay){return;}

			if(GameDatas.holidayContentsEnabled.isStPatricksDay && whichHoliday.isStPatricksDay){return;}

			if(GameDatas.holidayContentsEnabled.isHalloween && whichHoliday.isHalloween){return;}

			if(GameDatas.holidayContentsEnabled.isBlackFriday && whichHoliday.isBlackFriday){return;}

			if(GameDatas.holidayContentsEnabled.isSeasonFall && whichHoliday.isSeasonFall){return;}

			if(GameDatas.holidayContentsEnabled.isSeasonSpring && whichHoliday.isSeasonSpring){return;}

			if(GameDatas.holidayContentsEnabled.isSeasonSummer && whichHoliday.isSeasonSummer){return;}

			if(GameDatas.holidayContentsEnabled.isSeasonWinter && whichHoliday.isSeasonWinter){return;}

			if(GameDatas.holidayContentsEnabled.isSale10 && whichHoliday.isSale10){return;}
			
			if(GameDatas.holidayContentsEnabled.isSale20 && whichHoliday.isSale20){return;}
			
			if(GameDatas.holidayContentsEnabled.isSale30 && whichHoliday.isSale30){return;}
			
			if(GameDatas.holidayContentsEnabled.isSale40 && whichHoliday.isSale40){return;}
			
			if(GameDatas.holidayContentsEnabled.isSale50 && whichHoliday.isSale50){return;}

			if(GameDatas.holidayContentsEnabled.isCoinMultiplier && whichHoliday.isCoinMultiplier){return;}

			if(GameDatas.holidayContentsEnabled.isGoldMultiplier && whichHoliday.isGoldMultiplier){return;}
			
			if(GameDatas.holidayContentsEnabled.isLaborDay && whichHoliday.isLaborDay){return;}

			if(GameDatas.holidayContentsEnabled.isBuyOneGetOneEvent && whichHoliday.isBuyOneGetOneEvent){return;}

			// Reached only when no tagged flag is enabled, including when whichHoliday has no flag
			// set at all. Such a turnOn object is destroyed for any logged-in user.
			Destroy(this.gameObject);

		}
		else
		{
			// No return follows Destroy, so the remaining checks still run. Unity defers the
			// actual destruction until the end of the frame. An object whose tagged flags match
			// nothing enabled is kept.
			if(GameDatas.holidayContentsEnabled.isHalloween && whichHoliday.isHalloween){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isThanksGiving && whichHoliday.isThanksGiving){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isChristmas && whichHoliday.isChristmas){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isNewYear && whichHoliday.isNewYear){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isChineseNewYear && whichHoliday.isChineseNewYear){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isEaster && whichHoliday.isEaster){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isIndependenceDay && whichHoliday.isIndependenceDay){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isValentinesDay && whichHoliday.isValentinesDay){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isStPatricksDay && whichHoliday.isStPatricksDay){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isHalloween && whichHoliday.isHalloween){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isBlackFriday && whichHoliday.isBlackFriday){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isSeasonFall && whichHoliday.isSeasonFall){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isSeasonSpring && whichHoliday.isSeasonSpring){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isSeasonSummer && whichHoliday.isSeasonSummer){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isSeasonWinter && whichHoliday.isSeasonWinter){Destroy(this.gameObject);}	

			if(GameDatas.holidayContentsEnabled.isSale10 && whichHoliday.isSale10){Destroy(this.gameObject);}
			
			if(GameDatas.holidayContentsEnabled.isSale20 && whichHoliday.isSale20){Destroy(this.gameObject);}
			
			if(GameDatas.holidayContentsEnabled.isSale30 && whichHoliday.isSale30){Destroy(this.gameObject);}
			
			if(GameDatas.holidayContentsEnabled.isSale40 && whichHoliday.isSale40){Destroy(this.gameObject);}
			
			if(GameDatas.holidayContentsEnabled.isSale50 && whichHoliday.isSale50){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isCoinMultiplier && whichHoliday.isCoinMultiplier){Destroy(this.gameObject);}

			if(GameDatas.holidayContentsEnabled.isGoldMultiplier && whichHoliday.isGoldMultiplier){Destroy(this.gameObject);}
			
			if(GameDatas.holidayContentsEnabled.isLaborDay && whichHoliday.isLaborDay){Destroy(this.gameObject);}
			
			if(GameDatas.holidayContentsEnabled.isBuyOneGetOneEvent && whichHoliday.isBuyOneGetOneEvent){Destroy(this.gameObject);}
		}
	}
}
