/*
 * Plays the crate reward sequence on a results screen. Init sizes the background and hides both
 * reward roots. IE_ShowReward plays the crate animation and keeps only items with a positive count
 * that are not vehicles, weapons or parts. It then adds one card per item, 160 units apart,
 * pausing between cards and scrolling when the next card would run off the right edge. isRewarding
 * stops a second call from running while one is already in progress. Hide plays the hide animation
 * and waits for it to finish.
 */
using UnityEngine;
using System.Collections;

public class GUI_Crate_Reward : MonoBehaviour 
{
	public GameObject                goCrateReward;
	public Animation                 crateAnim;
	public GameObject                goCrate;
	public GameObject                goNoReward;
	public GameObject                goBgr;
	public GameObject                goBgrFade;
	public GUI_ScrollList_Simple     scrollList;
	public ParticleSystem            crateParticle;

	private const float REWARD_DISTANCE = 160;

	private bool isRewarding;

	/// <summary>
	/// xSize becomes the background's x scale.
	/// </summary>
	public void Init(float xSize, bool needFade = false)
	{
		Vector3 c = goBgr.transform.localScale;
		c.x = xSize;
		goBgr.transform.localScale = c;
			
		goBgrFade.SetActive(needFade);
		goCrateReward.SetActive(false);
		goNoReward.SetActive(false);
	}

	/// <summary>
	/// The crate object is hidden each time this component is enabled.
	/// </summary>
	public void OnEnable()
	{
		goCrate.SetActive(false);
	}
	
	public IEnumerator IE_ShowReward(DReward rewards)
	{
		if(goCrateReward == null)
		{
			yield break;
		}

		if(isRewarding)
		{
			yield break;
		}

		isRewarding = true;

		goCrateReward.SetActive(true);

		if(crateAnim != null)
		{
			crateAnim.Play("GUI_Results_Reward_Crate");
		}

		// When no items are given, goNoReward is shown after a 1.5 second pause instead of any
		// cards.
		if ((rewards != null) && (scrollList != null) && (rewards.Items != null) && (rewards.Items.Count > 0))
		{
			yield return new WaitForSeconds(1);
			DReward valideRewards = new DReward();
         
            if (rewards != null && rewards.Items != null)
            {
                foreach (var p in rewards.Items)
                {
                    if(p.Value > 0 && p.Key.ItemID != eItemID.vehicle &&
						p.Key.ItemID != eItemID.weapon &&
						p.Key.ItemID != eItemID.vehiclePart)
					{
						valideRewards.AddItem(p.Key, p.Value);
					}
                }
			}

			float screenWidth = CGame.GetScreenWidth(true);
			float hw = screenWidth * 0.5f;
			float hd = REWARD_DISTANCE * 0.5f;

			if (scrollList != null && scrollList.transform != null && scrollList.container != null)
			{
				int itemCount = valideRewards.Items.Count;
				// Centers the row on the screen. With a screen width of 1024 (hw 512, hd 80) and 3
				// items, startX is 352 and the cards sit at 352, 512 and 672. With 10 items the
				// result is clamped to 80, so the row starts at the left edge.
				float startX = Mathf.Max(hw - ((itemCount - 1) * hd), hd);

				// Set the scroll list to left side
				Vector3 lpos = scrollList.transform.localPosition;
				// Moving the list to -hw puts a container x of 0 at the screen's left edge, so
				// card positions count from the left.
				scrollList.transform.localPosition = new Vector3(- hw, lpos.y, lpos.z);
				
				// Set the scroll bounds to a big size
				BoxCollider2D col = scrollList.GetComponent<BoxCollider2D>();
				
				if (col != null)
				{
					col.offset = new Vector2(hw, col.offset.y);
					col.size   = new Vector2(screenWidth, col.size.y);
				}

				// Set the max limit for scroll left
				scrollList.minContainerPos = float.MinValue;

				int index = 0;
				
				// Add rewards cards to the center of the scroll list
				foreach (var kvp in valideRewards.Items)
				{	
					float x = startX + index * REWARD_DISTANCE;

					// If it's out of the screen, scroll to fit it to screen
					if ((scrollList != null) && ((scrollList.container.localPosition.x + x + hd) > CGame.GetScreenWidth(true)))
					{
						yield return new WaitForSeconds(0.15f);
						yield return ScrollTo(x);
					}
					else
					{
						yield return new WaitForSeconds(0.25f);
					}

					// If it exists spawn it
					if (scrollList != null)
					{
						GUI_ItemDisplay reward = GUI_ItemDisplay.Spawn(scrollList.container);

						reward.Set (kvp.Key, kvp.Value, false, true, true, true);

						reward.transform.localPosition = new Vector3(x, 0, 0.1f);	

						reward.PlayParticle ();

						++index;
					}
				}

				// If the scroll list is not destroyed, set the scroll limit again
				if (scrollList != null)
				{
					// The final limit lets the last card reach the right edge. With a screen width
					// of 1024 and 10 items this is 1024 − 1600 = −576, unless maxContainerPos is
					// smaller.
					scrollList.minContainerPos = Mathf.Min(screenWidth - (itemCount * REWARD_DISTANCE), scrollList.maxContainerPos);
				}
			}
			
		}
		else
		{
			yield return new WaitForSeconds(1.5f);

			if(goNoReward != null)
			{
				goNoReward.SetActive(true);
			}
		}

		isRewarding = false;
	}

	public IEnumerator Hide()
	{
		Animation a = goCrateReward.GetComponent<Animation>();
		
		// Needs an Animation on goCrateReward that has this clip.
		float length = a.GetClip("GUI_Results_Reward_Hide").length;

		a.Play("GUI_Results_Reward_Hide");

		yield return new WaitForSeconds(length);
	}
	
	private IEnumerator ScrollTo(float toX)
	{
		Vector3 cp = scrollList.container.localPosition;
		
		// Picks the container x that puts the card's center 80 units, half a card, inside the
		// right edge.
		float x1 = CGame.GetScreenWidth(true) - toX - 80;
		
		x1 = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);
		
		float x0 = scrollList.container.localPosition.x;
		
		x0 = Mathf.Clamp(x0, scrollList.minContainerPos, scrollList.maxContainerPos);
		
		float t = 0;
		
		while(t < 1)
		{
			// t grows by 4 per second, so the scroll takes about a quarter of a second, eased by
			// Util.Sinerp.
			t = Mathf.Clamp01(t + Time.deltaTime * 4);
			
			cp.x = Util.Sinerp(x0, x1, t);
			scrollList.container.localPosition = cp;
			
			yield return 0;
		}
		
		// Ends exactly on the target so the last step leaves no leftover offset.
		cp.x = x1;
		scrollList.container.localPosition = cp;
	}
}
