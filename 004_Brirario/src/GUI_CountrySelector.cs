/*
 * A scrollable country picker. The first Init builds the rows once and sets the scroll limit.
 * Later calls only replace the callback and hide the list. Show works only after Init.
 */
using UnityEngine;

public class GUI_CountrySelector : MonoBehaviour
{
	private const float ROW_HEIGHT = 35;

	public GUI_ScrollList_Simple regionScrollList;
	public GameObject             go_regionPrefab;
	public Transform 			  btn_close;
	
	private System.Collections.Generic.List<Country> regions;

	private bool inited;

	/// <summary>
	/// The rows call this field rather than a captured value, so a later Init changes what every
	/// existing row reports to.
	/// </summary>
	private System.Action<int> OnRegionSelected;
	
	public void Update()
	{
		if(GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_close)
		{
			Hide();
		}
	}

	public void Init(System.Action<int> OnRegionSelected, float height = 768)
	{
		this.OnRegionSelected = OnRegionSelected;

		regionScrollList.gameObject.SetActive(false);
		go_regionPrefab.SetActive(false);
		
		if (regions == null)
		{
			regions = new System.Collections.Generic.List<Country>();
		
			// rangeMax is exclusive, so IDs 2001 to 2998 are checked.
			int rangeMin = 2001;
			int rangeMax = 2999;
			
			// Only ids that exist in the sprite enum are used
			System.Type cases = typeof(ZZSpriteData.eZZSprite);
			
			for (int i = rangeMin; i < rangeMax; ++i)
			{
				if (System.Enum.IsDefined(cases, i))
				{
					regions.Add(new Country((ZZSpriteData.eZZSprite)i));
				}
			}
		
			regions.Sort((r1, r2) => r1.name.CompareTo(r2.name));

			GameObject go_Spawned;
			GUI_Country country;

			// Rows are placed from y = 365 downwards, 35 apart.
			float posY = 365;

			for (int i = 0; i < regions.Count; i++)
			{
				go_Spawned = GameObject.Instantiate<GameObject>(go_regionPrefab, regionScrollList.container);
				
				go_Spawned.transform.localPosition = new Vector3(0, posY, 0);
				go_Spawned.transform.localScale    = V3.one;
				
				go_Spawned.SetActive(true);
				posY -= ROW_HEIGHT;

				country = go_Spawned.GetComponent<GUI_Country>();

				// The rows call through the field, so the latest Init's callback reaches them.
				country.Init(regions[i].id, regions[i].flag, regions[i].name, id => this.OnRegionSelected(id));
			}

			// For example, 30 rows need 1050 units, so with a height of 768 the list can scroll
			// 282. Lists shorter than the view fall back to minContainerPos. The height is used
			// only on the first build.
			regionScrollList.maxContainerPos = Mathf.Max(regionScrollList.minContainerPos, regions.Count * ROW_HEIGHT - height);
		}
		
		inited = true;
	}
	
	public void Show()
	{
		if (!inited)
		{
			return;
		}

		regionScrollList.gameObject.SetActive(true);
	}

	public void Hide()
	{
		regionScrollList.gameObject.SetActive(false);
	}
}
