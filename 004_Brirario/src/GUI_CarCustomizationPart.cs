/*
 * Shows one part for one vehicle at one placement as an entry in the car customization list. Init
 * stores the vehicle, placement and part, writes the entry number into the title and calls
 * Refresh. Refresh switches the state overlays (locked, available, owned, equipped, timer) and the
 * badge. Update checks the shared GUI_2D tapped object every frame and sends a tap on the
 * background to OnBgr. OnBgr equips the part on the vehicle model and then asks the customization
 * screen and the garage to redraw.
 */
using UnityEngine;
using Prime31;

public class GUI_CarCustomizationPart : MonoBehaviour
{
    [Space(10)]
    public Transform     btn_bgr;
    public TextMesh      lbl_title;

    [Space(10)]
    public GameObject    go_noPart;
    public GameObject    go_hasPart;
    public GameObject    go_lockedPart;
    public GameObject    go_equippedPart;
    public GameObject    go_selected;
    public GameObject    go_timerPart;
    public Progressbar      go_noPart_progressbar;
    public GameObject    go_badge;

    private Vehicle             _vehicle;
    private ePartPlacement      _placement;
    private Part                _part;
    /// <summary>
    /// Set only by Refresh and read by IsBadged and SetSelected; it stays false until a Refresh
    /// runs with every reference present.
    /// </summary>
    private bool                _isBadged;

    public Part GetPart()
    {
        return _part;
    }

    public bool IsBadged()
    {
        return _isBadged;
    }

    public void Init(int index, Vehicle vehicle, ePartPlacement placement, Part p)
    {

        _vehicle                = vehicle;
        _placement              = placement;
        _part                   = p;

        string  numberText      = string.Empty;

        // Index 0 shows the stock label; other indexes below 10 get a leading zero, so 7 gives
        // "07" and 12 gives "12".
        if(index == 0)
        {
            numberText          = RC4.Localize("LBL_stock");
        }
        else
        {
            if(index < 10)
                numberText      = "0";

            numberText          += index.ToString();
        }

        lbl_title.SetText(numberText, eFont .Font1);
       

        Refresh();

    }
	
    void    Update()
    {
        if(GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_bgr)
            OnBgr();
    }

    public  void    Refresh()
    {
        // If any reference is missing, the overlays keep whatever state they had before.
        if(_part == null || _vehicle == null || _vehicle.vehicleModel == null || _vehicle.dVehicle == null)
            return;

        bool unlocked       = _part.IsUnlocked(_vehicle.dVehicle.evolveLevel);
        bool isStock        = _part.IsStockPart;
        bool isOwned        = _part.IsOwned(true);
        bool isAdded        = (isOwned && _vehicle.addedParts.Contains(_part));


        // Overlay rules: locked only when the part is neither unlocked nor owned; available when
        // unlocked but not owned and not stock; owned when owned or stock and not in addedParts;
        // equipped only when owned and in addedParts.
        go_lockedPart.SetActive(!unlocked && !isOwned);

        go_noPart.SetActive(unlocked && !isOwned && !isStock);
        go_hasPart.SetActive((isOwned || isStock) && !isAdded);
        go_equippedPart.SetActive(isAdded);
        // Each refresh clears the selection, so callers must call SetSelected again afterwards.
        go_selected.SetActive(false);

        if(GUI_CarCustomization.Instance != null)
        {
            TimerSaveData   timerData           = GUI_CarCustomization.Instance.GetTimerSaveData();
            // The timer overlay is on when the saved timer's id and id2 match this part's
            // VehicleID and PartID; without a GUI_CarCustomization instance it keeps its previous
            // state.
            go_timerPart.SetActive(timerData != null && timerData.id == _part.resourceData.VehicleID && timerData.id2 == _part.resourceData.PartID);
        }

        go_noPart_progressbar.SetProgress(_part.GetProgress());

        Part        addedPart       = _vehicle.vehicleModel.GetBestPartAtPlacement(_part.resourceData.PartPlacement);

        // Badged when the part is neither owned nor stock, its progress is complete, the best part
        // at its placement sorts lower, and PartDatas has no shown record for it. Example: best
        // part sort value 2 and this part 5 give a badge.
        _isBadged                   =   !isOwned && !isStock && _part.IsProgressCompleted() && addedPart != null && (addedPart.GetSortValue().CompareTo(_part.GetSortValue()) < 0) && !PartDatas.IsShowed(_vehicle.vehicleID, _part.resourceData.PartID);
        go_badge.SetActive(_isBadged);
    }

    public  void    SetSelected(bool selected)
    {
        go_selected.SetActive(selected);

        // Selecting a badged part records it as shown; _isBadged itself stays true until the next
        // Refresh.
        if(_part != null && _isBadged && selected && GUI_CarCustomization.Instance != null)
        {
            GUI_CarCustomization.Instance.AddShowedPart(_part);
        }        
    }

    /// <summary>
    /// Toggles only the overlay and leaves vehicle data unchanged; the next Refresh replaces it.
    /// </summary>
    public  void    SetEquipped(bool selected)
    {
        go_equippedPart.SetActive(selected);
    }

    public  void    OnBgr()
    {
        // Tapping a part that is already added returns at once, with no sound and no refresh.
        Part	added = _vehicle.vehicleModel.GetAddedPart(_part.resourceData.PartID);
		if ( added != null )
		{
            return;
		}
        
            // add part
        _vehicle.vehicleModel.SetUpPart(_part, true);

        // After SetUpPart, the part now at this entry's placement is looked up on the vehicle by
        // PartID; if there is none, null goes to OnPartSelected.
        added           = _vehicle.vehicleModel.GetAddedPartAtPlacement(_placement);
        Part    part    = (added != null) ? _vehicle.GetPart(added.resourceData.PartID) : null;

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
    
		if(GUI_CarCustomization.Instance != null)
        {
            GUI_CarCustomization.Instance.OnPartSelected(part);
            GUI_CarCustomization.Instance.Refresh();
        }
        if (GUI_2D.Instance.Get<GUI_Garage>() != null)
        {
            GUI_2D.Instance.Get<GUI_Garage>().RefreshVehicleInfos();
        }

    }

}
