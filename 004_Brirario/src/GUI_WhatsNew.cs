/*
 * Runs the What's New panel, a horizontally swiped carousel of news cards followed by an end card.
 * Show reads an optional bool that keeps already seen news, then calls InitCards. InitCards builds
 * listElements (card transforms) and newsList (their data) side by side from
 * WhatsNewManager.datas, then adds goEnd and one dot per entry. Each Update handles the close
 * button and calls UpdateScroll, which turns drags, momentum and snapping into containerPos.
 * EvaluatePositions maps that offset through the animation curves to card positions, marks the
 * centred news as seen and updates the dots. MoveNext, set as OnCloseAction, snaps to the next
 * card, or closes on the last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_WhatsNew : GUI_Base
{
	public GameObject goAnim;
    public Transform btnClose;

	public GameObject goEnd;
	public List<GameObject> goNewsObjects;
	
	[Space(20)]
    public AnimationCurve animX;
	public AnimationCurve animY;
    public AnimationCurve animZ;
	public AnimationCurve animSize;

	public GameObject goSwipe;
	
	public GameObject goDots;
	public GameObject goDot;
	
	/// <summary>
	/// Card transforms in display order, with goEnd last once InitCards adds it. Indices match
	/// newsList for every entry except that final end card, which has no news entry.
	/// </summary>
	private List<Transform> listElements = new List<Transform> ();
	private List<WhatsNewData> newsList = new List<WhatsNewData>();
	
	private Vector3 leftPos;
	private Vector3 centerPos;
	private Vector3 rightPos;
	/// <summary>
	/// The scale given to every card after the first, taken from animSize at the end of the curve.
	/// </summary>
	private Vector3 rightSize;
	private float screenWidth;
	private float halfScreenWidth;
	/// <summary>
	/// animX values are multiplied by this to get the horizontal position.
	/// </summary>
	const float MAX_POSX = 900f;
	
	private List<MeshRenderer> dots = new List<MeshRenderer>();
	/// <summary>
	/// The index of the card nearest the centre. It stays -1 until InitCards finds at least one
	/// card.
	/// </summary>
	private int currentIdx = -1;

	/// <summary>
	/// When true, InitCards also includes news the user has already seen. Only Show's first
	/// argument sets it, so it stays true on later shows that pass no bool.
	/// </summary>
	private bool withShown = false;

    protected override void Awake ()
	{
		// Screen width is cached once. Each card step of the scroll is half of it.
		screenWidth = CGame.GetScreenWidth ();
		halfScreenWidth = screenWidth * 0.5f;
	}
	
	public override IEnumerator Show (params object[] values)
    {
		SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive (true);

		// ha jön true érték akkor azt jelenti, hogy már meg lett nyitva a menü és nem normál módon, hanem képen látható tartalommal kell resetelni
		if (values.Length > 0 && values [0] is bool) {
			withShown = (bool)values [0];
		}

		// Cards are rebuilt on every Show, before base.Show is awaited.
		InitCards ();
        yield return base.Show(values);
    }
	
	protected override void Update ()
	{
        base.Update();

        // Closing needs inputEnabled, but UpdateScroll runs every frame regardless of it.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled) {

			if (GUI_2D.Instance.tappedObject == btnClose) {
				GUI_2D.Instance.StartCoroutine(OnClose ());
			}
		}

		UpdateScroll();
	}

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(goAnim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(goAnim);
    }

    public IEnumerator OnClose ()
	{
		// inputEnabled is cleared before closing, so further taps or MoveNext calls during the
		// close are ignored.
		if (inputEnabled) {
			SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);

			inputEnabled = false;
            
            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
	
	
	/// <summary>
	/// Snaps one card forward to -(currentIdx+1)*halfScreenWidth. For example, with halfScreenWidth
	/// 540 and currentIdx 1 the container snaps to -1080. The call is ignored while a snap is still
	/// running.
	/// </summary>
	public IEnumerator MoveNext ()
	{
		if (inputEnabled && !isSnapping) {
			// listElements includes goEnd, so on the end card this closes the panel instead of
			// snapping.
			if(currentIdx < listElements.Count - 1) {
				containerSnapPos = -(currentIdx + 1) * halfScreenWidth;
				isSnapping = true;
			}
			else {
				// utolsó panelen vagyunk és tovább akarunk menni -> bezárjuk az ablakot
				StartCoroutine(OnClose());
			}
		}
		yield return null;
	}
	
	private void InitCards()
	{
		// Card placement comes from the curves: t=0.5 is the centre slot and t=1 the waiting slot
		// on the right, with X scaled by MAX_POSX.
		centerPos = new Vector3(MAX_POSX * animX.Evaluate(0.5f), animY.Evaluate(0.5f), animZ.Evaluate(0.5f));
		rightPos = new Vector3(MAX_POSX * animX.Evaluate(1f), animY.Evaluate(1f), animZ.Evaluate(1f));
		rightSize = new Vector3(animSize.Evaluate(1f), animSize.Evaluate(1f), 1);

		// Only the instantiated cards are destroyed; the shared goEnd and the pooled card objects
		// are kept for reuse.
		if(listElements.Count > 0) {
			for(int i = 0; i < listElements.Count; i++) {
				if(listElements[i] != null && listElements[i] != goEnd.transform && !goNewsObjects.Contains(listElements[i].gameObject))
					Destroy(listElements[i].gameObject);
			}
			listElements.Clear();
			newsList.Clear();
			dots.Clear();
		}
		
		// Pooled card objects start inactive. The activeSelf checks below rely on this, so each
		// pooled type serves at most one news item per build.
		goNewsObjects.ForEach((GameObject go) => {
			if(go != null)
				go.SetActive(false);
		});
		
		Transform tr = null;
		// Object spawning
		foreach(var whatsNewData in WhatsNewManager.datas) {
			if(whatsNewData == null || !whatsNewData.IsAvailable	 // nem elerheto hirt kihagy
               || ServerCommunication.CLIENT_VERSION < whatsNewData.MinClientVersion	// MinClientVersion-nel regebbi kliensnél kihagyja
				|| (!withShown && User.IsWhatsNewShowed(whatsNewData.ID)) // hacsak nem withShown == TRUE, tehát már meglévő panel és csak frissíteni kell, addig mindent ami mar meg lett nyitva egyszer kiszur
			) {
				continue;
			}

			tr = null;
			// The news type indexes goNewsObjects. A type outside the list, or one with no object,
			// is marked as seen, so later builds skip it unless withShown is set.
			if((int)whatsNewData.Type >= goNewsObjects.Count || (int)whatsNewData.Type < 0) {
				User.AddShowedWhatsNew(whatsNewData.ID);
				continue;
			}
			
			GameObject go = goNewsObjects[(int)whatsNewData.Type];
			if(go == null) {
				User.AddShowedWhatsNew(whatsNewData.ID);
				continue;
			}

			
			// Vehicle and weapon news instantiate a fresh copy of their prefab, so several can
			// appear. The other types reuse their single pooled object, and a second item of the
			// same type is skipped in this build without being marked as seen.
			switch (whatsNewData.Type) {
				case WhatsNewData.eType.new_vehicle:
					GUI_WhatsNew_NewCar carSlot = (Instantiate(go, transform) as GameObject).GetComponent<GUI_WhatsNew_NewCar>();
					tr = carSlot.transform;
					tr.localScale = V3.one;
					tr.localPosition = rightPos;
					listElements.Add(tr);
					newsList.Add(whatsNewData);
					
					carSlot.gameObject.SetActive(true);
					
					carSlot.Init(whatsNewData.SpecialID1);
					
					break;
                case WhatsNewData.eType.new_weapon:
                    GUI_WhatsNew_NewWeapon weaponSlot = (Instantiate(go, transform) as GameObject).GetComponent<GUI_WhatsNew_NewWeapon>();
					tr = weaponSlot.transform;
					tr.localScale = V3.one;
					tr.localPosition = rightPos;
					listElements.Add(tr);
					newsList.Add(whatsNewData);
					
					weaponSlot.gameObject.SetActive(true);
					
					weaponSlot.Init(whatsNewData.SpecialID1);
					
					break;
				case WhatsNewData.eType.new_pvp:
					
					if(!go.activeSelf) {
						go.SetActive(true);
						go.transform.localPosition = rightPos;
						listElements.Add(go.transform);
						newsList.Add(whatsNewData);
						tr = go.transform;
						
						GUI_WhatsNew_NewPvP newPvPSlot = go.GetComponent<GUI_WhatsNew_NewPvP>();
						
						newPvPSlot.Init(whatsNewData.SpecialID1);
					}
						
					break;
				case WhatsNewData.eType.sale:
					if(!go.activeSelf) {
						go.SetActive(true);
						go.transform.localPosition = rightPos;
						listElements.Add(go.transform);
						newsList.Add(whatsNewData);
						tr = go.transform;
						
						GUI_WhatsNew_Sale newSaleSlot = go.GetComponent<GUI_WhatsNew_Sale>();
						
						newSaleSlot.Init(whatsNewData.SpecialID1, whatsNewData.StartDate, whatsNewData.StartDate.AddHours(whatsNewData.DurationHour));
					}
                    break;
				case WhatsNewData.eType.multiplier_sale:
					if(!go.activeSelf) {
						go.SetActive(true);
						go.transform.localPosition = rightPos;
						listElements.Add(go.transform);
						newsList.Add(whatsNewData);
						tr = go.transform;
						
						GUI_WhatsNew_MultiplierSale newMSSlot = go.GetComponent<GUI_WhatsNew_MultiplierSale>();
						
						newMSSlot.Init(whatsNewData.SpecialID1);
					}
					break;
                
				// A guild war item whose event data cannot be found is marked as seen and gets no
				// card.
				case WhatsNewData.eType.new_guild_war_event:
                    if(!go.activeSelf)
                    {
						GuildWarEvent_Data data = GuildWarEventDatas.GetDatas(whatsNewData.SpecialID1);
                        if(data != null)
                        {
                            go.SetActive(true);
                            go.transform.localPosition = rightPos;
                            listElements.Add(go.transform);
							newsList.Add(whatsNewData);
							tr = go.transform;
							
                            GUI_WhatsNew_NewGuildWarEvent newGuild = go.GetComponent<GUI_WhatsNew_NewGuildWarEvent>();
                            
                            newGuild.Init(data);
                        }
                        else
                        {
                            User.AddShowedWhatsNew(whatsNewData.ID);
                        }
                    }
                    break;
                default:
					if(!go.activeSelf) {
						go.SetActive(true);
						go.transform.localPosition = rightPos;
						listElements.Add(go.transform);
						newsList.Add(whatsNewData);
						tr = go.transform;
					}
                    break;
			}
			
			// Only the first card keeps scale one; later cards get rightSize. Once the second card
			// is added, rightPos is shifted by twice V3.forward, so the third card onward and
			// goEnd are placed at the shifted position.
			if(listElements.Count > 1 && tr != null)
				tr.localScale = rightSize;
			if(listElements.Count == 2)
				rightPos += (V3.forward * 2);
		}
		
		// goEnd is activated even when no news qualifies. It joins the carousel and the scroll
		// state is reset only when there is at least one card.
		goEnd.SetActive(true);
		if(listElements.Count > 0) {
			goEnd.transform.localPosition = rightPos;
			goEnd.transform.localScale = rightSize;
			listElements.Add(goEnd.transform);
			
			listElements[0].localPosition = centerPos;
			
			currentIdx = 0;
			containerPos = 0;
			_lastIdx = -1;
			_lastDotIdx = 0;
			isSnapping = false;
			scrMomentum = 0;
			
			// The container scrolls from 0 down to -(count-1)*halfScreenWidth, with 1 unit of
			// slack. For example, three news cards plus goEnd (count 4) with halfScreenWidth 540
			// give a minimum of -1621.
			minContainerPos = -(listElements.Count - 1) * halfScreenWidth - 1f;
			maxContainerPos = 0;
			
			isScrollingEnabled = true;
			
			// MoveNext is assigned to the inherited OnCloseAction.
			OnCloseAction = MoveNext;
			
			goSwipe.SetActive(true);
			// dots feltoltese
			goDots.SetActive(true);
			// One dot per entry, goEnd included, spaced 50 units apart around zero. Four entries
			// place dots at x -100, -50, 0 and 50. The first dot is fully opaque and the rest are
			// at half alpha.
			for (int i = 0; i < listElements.Count; ++i) {
				GameObject newDot = Instantiate(goDot,goDots.transform);
				newDot.SetActive(true);
                newDot.transform.localPosition = new Vector3((-listElements.Count * 0.5f + i) * 50, 0, 0);
				
				MeshRenderer mshDot = newDot.GetComponent<MeshRenderer>();
				dots.Add(mshDot);
				mshDot.material.color = new Color(1f, 1f, 1f, i == 0 ? 1f : 0.5f);
			}
		} else {
			// With no news cards, only goEnd is active and the swipe hint is hidden.
			goSwipe.SetActive(false);
		}
	}

	#region Scroll
	/// <summary>
	/// Scroll state shared by UpdateScroll, MoveNext and InitCards. containerPos is a virtual
	/// horizontal offset: 0 at the first card, falling by halfScreenWidth per card. It moves no
	/// transform itself; it drives EvaluatePositions.
	/// </summary>
	bool isScrollingEnabled = true;
	bool isScrolling = false;
	bool isSnapping = false;
	
	Vector3 scrPointerStartPos;
	Vector3 scrPrevPointerPos;
	Vector3 prevPointerWorldPos;
	Vector3 pointerWorldPos;
	float containerPos;
	/// <summary>
	/// While dragging, scrMomentum is the pointer's screen-pixel change over one frame. On release
	/// it is capped at scrMaxScrollSpeed, and afterwards it fades by scrMomentumFade per second.
	/// </summary>
	float scrMomentum = 0;
	float scrMaxScrollSpeed = 30;
	/// <summary>
	/// The world-space X change of the pointer in the last dragged frame. Its sign picks the snap
	/// direction on release.
	/// </summary>
	float movement;
	
	float snapCenter;
	float containerSnapPos;
	
	float minContainerPos;
	float maxContainerPos;
	
	float scrollSpeed = 25;
	float scrMomentumFade = 10;
	
	private void UpdateScroll()
	{
		if(!isScrollingEnabled)
			return;
		
		// A press on the panel itself, from either tracked pointer, starts a drag and cancels any
		// snap in progress.
		if(GUI_2D.Instance.tappedDownObject == transform || GUI_2D.Instance.tappedDownObject2 == transform) {
			Vector3 pointerWorldPos = GUI_2D.Instance.GUICamera.ScreenToWorldPoint(Input.mousePosition);
			
			scrPointerStartPos = pointerWorldPos;
			
			scrPrevPointerPos = Input.mousePosition;
			prevPointerWorldPos = pointerWorldPos;
			
			isScrolling = true;
			isSnapping = false;
		}
		
		// On release, a last-frame move over 3 units rounds toward the direction of travel;
		// otherwise the nearest card is chosen. With halfScreenWidth 540 and containerPos -700
		// (1.3 cards), a rightward move floors to card 1, a leftward move ceils to card 2, and a
		// small move rounds to 1.
		if(Input.GetMouseButtonUp(0) && isScrolling) {
			isScrolling = false;
			
			float scrAbsMomentum = Mathf.Abs(scrMomentum);
			scrAbsMomentum = Mathf.Min(scrAbsMomentum, scrMaxScrollSpeed);
			scrMomentum = scrAbsMomentum * Mathf.Sign(scrMomentum);
			
			int targetIndex = Mathf.RoundToInt(-containerPos/halfScreenWidth);

			if(Mathf.Abs(movement) > 3) {
				if(Mathf.Sign(movement) > 0) {
					targetIndex = Mathf.FloorToInt(-containerPos/halfScreenWidth);
				}
				else {
					targetIndex = Mathf.CeilToInt(-containerPos/halfScreenWidth);
				}
			}
			else {
				targetIndex = Mathf.RoundToInt(-containerPos/halfScreenWidth);
			}
			
			// The clamp keeps the target within listElements, goEnd included.
			targetIndex = Mathf.Clamp(targetIndex, 0, listElements.Count - 1);
			
			
			containerSnapPos = -targetIndex * halfScreenWidth;
			
			isSnapping = true;
		}
		
		
		
		// The work is done on a local copy, so EvaluatePositions runs only when the position
		// actually changes.
		float l_containerPos = containerPos;
		if(isScrolling) {
			pointerWorldPos = GUI_2D.Instance.GUICamera.ScreenToWorldPoint(Input.mousePosition);
			
			// Momentum is measured in screen pixels, while the container follows the pointer's
			// world-space movement one to one.
			scrMomentum = (scrPrevPointerPos.x - Input.mousePosition.x);

			float move = pointerWorldPos.x - prevPointerWorldPos.x;
			l_containerPos+= move;
			movement = move;
			prevPointerWorldPos = pointerWorldPos;
		}
		else {
			if(isSnapping) {
				// Snapping sets momentum from half the remaining distance. Within 5 units the
				// container lands exactly on the target and stops.
				float snapDistance = containerSnapPos - l_containerPos;
				
				if(Mathf.Abs(snapDistance) <= 5) {
					l_containerPos = containerSnapPos;
					scrMomentum = 0;
					isSnapping = false;
				}
				else {
					scrMomentum = -snapDistance * 0.5f;
				}
			}
			
			// Momentum at or below 0.3 is ignored. Above that, it decays linearly each frame and
			// moves the container by momentum*scrollSpeed*deltaTime, against its sign.
			if(Mathf.Abs(scrMomentum) > 0.3f) {		
				float scrAbsMomentum = Mathf.Abs(scrMomentum);
				
				scrAbsMomentum -= scrMomentumFade * Time.deltaTime;
				scrAbsMomentum = Mathf.Max(scrAbsMomentum, 0);
				scrMomentum = scrAbsMomentum * Mathf.Sign(scrMomentum);
				
				l_containerPos -= scrMomentum * scrollSpeed * Time.deltaTime;
			}
		}
		l_containerPos = Mathf.Clamp(l_containerPos, minContainerPos, maxContainerPos);
		
		if(containerPos != l_containerPos)
			EvaluatePositions(l_containerPos);
			
		containerPos = l_containerPos;
		// Stored every frame, so the next drag frame's momentum is a one-frame delta.
		scrPrevPointerPos = Input.mousePosition;
	}
	
	float t, t_left, t_right;
	int _dotIdx;
	int _lastDotIdx = 0;
	int _lastIdx = -1;
	/// <summary>
	/// Lays out the cards for offset posX. currentIdx is the card whose step contains posX
	/// (truncated, not rounded). t is 0.5 when that card is centred and falls toward 0 as the next
	/// card comes in. Example: halfScreenWidth 540, screenWidth 1080 and posX -810 give currentIdx
	/// 1 and t = -270/1080 + 0.5 = 0.25.
	/// </summary>
	private void EvaluatePositions(float posX)
	{
		currentIdx = Mathf.Clamp((int)(-posX / halfScreenWidth), 0, listElements.Count - 1);

		// Arriving at a new index marks that card's news as seen. goEnd has no newsList entry, so
		// the bounds check skips it. Any index past the first hides the swipe hint.
		if (_lastIdx != currentIdx) {
			_lastIdx = currentIdx;
			// elkezdem nézni valaki, akkor hozanadi a listbol a dolgot es beirja hogy nezted
			if (currentIdx >= 0 && newsList.Count > currentIdx && newsList[currentIdx] != null)
				User.AddShowedWhatsNew (newsList[currentIdx].ID);
			if(currentIdx > 0)
				goSwipe.SetActive(false);
		}
		
		t = Mathf.Clamp01((posX + (currentIdx * halfScreenWidth)) / screenWidth + 0.5f);
		t_left = Mathf.Clamp01(t - 0.5f);
		t_right = Mathf.Clamp01(t + 0.5f);
		
		// The dots round the stored containerPos, which still holds the previous frame's value,
		// because UpdateScroll assigns it after this call.
		_dotIdx = Mathf.RoundToInt(-containerPos/halfScreenWidth);
		if(_lastDotIdx != _dotIdx) {
			_lastDotIdx = _dotIdx;
			UpdateDots(_dotIdx);
		}
		// The current card and its two neighbours follow the curves, and the neighbours sit 2 Z
		// units back. Other cards park at the curve ends (0 on the left, 1 on the right) and are
		// pushed back 2 Z units per index of distance.
		for (int i = 0; i < listElements.Count; i++) {
			if(i == currentIdx) {
				UpdateTransform(listElements[i], animX.Evaluate(t) * MAX_POSX, animY.Evaluate(t), animZ.Evaluate(t), animSize.Evaluate(t));
			}
			else if(i == (currentIdx - 1)) {
				UpdateTransform(listElements[i], animX.Evaluate(t_left) * MAX_POSX, animY.Evaluate(t_left), animZ.Evaluate(t_left) + 2, animSize.Evaluate(t_left));
			}
			else if(i == (currentIdx + 1)) {
				UpdateTransform(listElements[i], animX.Evaluate(t_right) * MAX_POSX, animY.Evaluate(t_right), animZ.Evaluate(t_right) + 2, animSize.Evaluate(t_right));
			}
			else {
				UpdateTransform(listElements[i], animX.Evaluate((i < currentIdx) ? 0 : 1) * MAX_POSX, animY.Evaluate(1), animZ.Evaluate(1) + (Mathf.Abs(i - currentIdx)) * 2, animSize.Evaluate(1));
			}
				
		}
	}
	
	private void UpdateTransform(Transform tr, float x, float y, float z, float scale) {
		tr.localPosition = new Vector3(x, y, z);
		tr.localScale = new Vector3(scale, scale, 1);
	}
	
	private void UpdateDots(int activeIdx) {
		for (int i = 0; i < dots.Count; i++) {
			dots[i].material.color = new Color(1f, 1f, 1f, i == activeIdx ? 1f : 0.5f);
		}
	}
	
	#endregion
}
