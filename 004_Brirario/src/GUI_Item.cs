/*
 * Shows one item (coin or gold icon) in one of three panels picked by the display type: a plain
 * count, a usage "have / need" count, or an "xN" reward. It also has two info popups that the
 * player can open and close. Init picks the item card and panel, closes the popups through
 * ResetInfos, fills in the names and descriptions, then calls SetCount. SetCount can be called
 * again later to refresh the counts. Update checks GUI_2D's tapped object every frame and toggles
 * the matching popup.
 */
using UnityEngine;

public class GUI_Item : MonoBehaviour
{
    [Header("Item icons")]
    public GameObject go_coins;
    public GameObject go_gold;
    public GameObject go_selection;

    [Header("Basic display")]
    public GameObject go_basic;
    public TextMesh lbl_count;
    public TextMesh lbl_name;

    public Transform btn_basic_info;


    [Header("Reward display")]
    public GameObject go_reward;
    public TextMesh lbl_reward_count;
    public TextMesh lbl_reward_name;

    [Header("Usage display")]
    public GameObject go_usage;
    public GameObject go_usage_hasEnough;
    public GameObject go_usage_notEnough;

    public TextMesh lbl_usage_hasEnough_count;
    public TextMesh lbl_usage_notEnough_count;

    public Transform btn_usage_info;

    [Header("Additional info - basic")]
    public GameObject go_info;
    public TextMesh lbl_info_name;
    public TextMesh lbl_info_description;
    public TextMesh lbl_info_count;

    [Header("Additional info - usage")]
    public GameObject go_info2;
    public TextMesh lbl_info2_name;
    public TextMesh lbl_info2_description;
    public TextMesh lbl_info2_count_has;
    public TextMesh lbl_info2_count_need;

    [HideInInspector]
    public ItemCard itemCard;
    [HideInInspector]
    public int itemCount;

    private eDisplayType displayType;

    /// <summary>
    /// These widths are only fallbacks. Start replaces them when the labels exist, and if Init runs
    /// before Start, SetCount uses 140.
    /// </summary>
    private float originalUsageLabelWidth = 140;
    private float originalUsageLabelWidth2 = 140;

    /// <summary>
    /// Caches the label widths before any scaling. SetCount always scales from these cached values,
    /// so calling it many times never compounds the width.
    /// </summary>
    void Start()
    {
        if (lbl_usage_hasEnough_count != null)
        {
            originalUsageLabelWidth = lbl_usage_hasEnough_count.GetComponent<GUI_TextMesh>().width;
        }
        if (lbl_usage_notEnough_count != null)
        {
            originalUsageLabelWidth2 = lbl_usage_notEnough_count.GetComponent<GUI_TextMesh>().width;
        }
    }

	public void Init(RewardType id, eDisplayType type, int itemCount, int userCount)
    {
        this.itemCard = ItemCard.GetItemCard(id);
        this.itemCount = itemCount;

        this.displayType = type;

        go_coins.SetActive(id == RewardType.coin);
        go_gold.SetActive(id == RewardType.gold);

        go_basic.SetActive(displayType == eDisplayType.basic);
        go_usage.SetActive(displayType == eDisplayType.usage);

        go_reward.SetActive(displayType == eDisplayType.reward);

        // Places both popups at local z 2, relative to the item.
        go_info.transform.localPosition = new Vector3(0, 0, 2);
        go_info2.transform.localPosition = new Vector3(0, 0, 2);

        ResetInfos();

        // When the type is basic, SetCount below overwrites this with itemCount.
        lbl_count.SetText("" + Util.FormatCash(userCount));
        lbl_name.SetText("" + itemCard.Name);
        lbl_info_name.SetText("" + itemCard.Name);
        lbl_info2_name.SetText("" + itemCard.Name);
        lbl_reward_name.SetText("" + itemCard.Name);

        lbl_info_description.SetText("" + itemCard.Description);
        // With itemCount 5 and the name "Gold", this reads "You need 5 gold to complete this
        // action."
        lbl_info2_description.SetText("You need " + itemCount + " " + itemCard.Name.ToLower() + " to complete this action.");

        SetCount(userCount, itemCount);
    }

    void Update()
    {
        // Reacts only when the tapped object is one of this item's own info buttons. Taps anywhere
        // else are ignored.
        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_basic_info)
            {
                OnBasicInfo();
            }
            else if (GUI_2D.Instance.tappedObject == btn_usage_info)
            {
                OnUsageInfo();
            }
        }
    }

    public void SetCount(int userCount, int itemCount)
    {
        // Each block updates only the panel that Init turned on. The perk type matches none of
        // them.
        if (displayType == eDisplayType.basic)
        {
            lbl_count.SetText("" + Util.FormatCash(itemCount));
        }
        
        if (displayType == eDisplayType.usage)
        {
            // An equal count counts as enough. For example, 5 of 5 shows the hasEnough label and 3
            // of 5 shows notEnough.
            go_usage_hasEnough.SetActive(userCount >= itemCount);
            go_usage_notEnough.SetActive(userCount < itemCount);

            // Sets the width to the world x-scale times the cached width. For example, a scale of
            // 0.5 with 140 gives 70.
            lbl_usage_hasEnough_count.GetComponent<GUI_TextMesh>().width = Util.GetWorldScale(lbl_usage_hasEnough_count.transform).x * originalUsageLabelWidth;
            lbl_usage_notEnough_count.GetComponent<GUI_TextMesh>().width = Util.GetWorldScale(lbl_usage_notEnough_count.transform).x * originalUsageLabelWidth2;
          
            lbl_usage_hasEnough_count.SetText("" + Util.FormatCash(userCount) + " / " + Util.FormatCash(itemCount));
            lbl_usage_notEnough_count.SetText("" + Util.FormatCash(userCount) + " / " + Util.FormatCash(itemCount));
        }

        if (displayType == eDisplayType.reward)
        {
            lbl_reward_count.SetText("x" + Util.FormatCash(itemCount));
        }

        // The popup labels are filled for every display type.
        lbl_info_count.SetText("" + Util.FormatCash(userCount));

        lbl_info2_count_has.SetText("" + Util.FormatCash(userCount));
        lbl_info2_count_need.SetText("" + Util.FormatCash(itemCount));
    }

    /// <summary>
    /// Sets the item back to its resting depth of z -1 and closes both popups and the selection
    /// highlight.
    /// </summary>
    public void ResetInfos()
    {
        Vector3 p = transform.localPosition;
        p.z = -1;
        transform.localPosition = p;

        go_info.gameObject.SetActive(false);
        go_info2.gameObject.SetActive(false);
        go_selection.SetActive(false);
    }

    /// <summary>
    /// Toggles the basic popup and the selection highlight. While the popup is open, the item moves
    /// to z -5, and it goes back to -1 when the popup closes. The usage popup is left as it is.
    /// </summary>
    private void OnBasicInfo()
    {
        bool alreadyActive = go_info.activeInHierarchy;

        Vector3 p = transform.localPosition;
        p.z = (alreadyActive) ? -1 : -5;
        transform.localPosition = p;

        go_selection.SetActive(!alreadyActive);
        go_info.gameObject.SetActive(!alreadyActive);
    }

    /// <summary>
    /// Works like OnBasicInfo but for the usage popup, and it uses the same selection highlight.
    /// </summary>
    private void OnUsageInfo()
    {
        bool alreadyActive = go_info2.activeInHierarchy;

        Vector3 p = transform.localPosition;
        p.z = (alreadyActive) ? -1 : -5;
        transform.localPosition = p;

        go_selection.SetActive(!alreadyActive);
        go_info2.gameObject.SetActive(!alreadyActive);
    }

    /// <summary>
    /// Init turns on no panel for perk.
    /// </summary>
    public enum eDisplayType
    {
        basic,
        usage,
        perk,
        reward
    }
}
