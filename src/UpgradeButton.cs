/*
 * Upgrade-shop button with two child widgets: a count badge or an infinity symbol, and a buy
 * button or an info button, chosen from the saved upgrade count. Init picks the first pair, and
 * Show and Buy swap them when an IAP or one-off upgrade moves between owned and not owned. Exactly
 * one of m_countInstance and m_infiniteInstance is live; a null m_countInstance means the infinity
 * symbol is in use. The sprite tint also carries state: pure black means locked, half-transparent
 * white means a count of zero.
 */
using UnityEngine;

public class UpgradeButton : GUIButton
{
	private Transform m_transform = null;
	private tk2dSprite m_sprite = null;
	private LoadingScreen.UpgradeDef m_upgradeDef = null;
	private TextMesh m_countText = null;
	private GUIButton m_buyGUIButton = null;
	private GameObject m_countInstance = null;
	private GameObject m_infiniteInstance = null;
	private GameObject m_buyInstance = null;
	private GameObject m_countPrefab = null;
	private GameObject m_buyPrefab = null;
	private GameObject m_infoPrefab = null;
	private GameObject m_infinitePrefab = null;

	override protected void Awake()
	{
		base.Awake();
		m_transform = transform;
		m_sprite = GetComponent<tk2dSprite>();
	}

	public void Show()
	{
		SetCountText();

		// don't show the buy button if the count is fixed, count it -a-l-w-a-y-s
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		string upgradeName = m_upgradeDef.m_upgradeName;
		if (m_upgradeDef.IsIAPUpgrade() || m_upgradeDef.IsOneOffUpgrade())
		{
			int count = saveGameData.GetUpgradeCount(upgradeName);
			// A live count badge with a positive count means the upgrade has now been bought. A
			// missing badge with a count of zero means the count is back to zero, so the widgets
			// are swapped back.
			if (null != m_countInstance)
			{
				if (0 < count)
				{
					// swap into an infinity symbol
					Destroy(m_buyInstance);
					CreateBuyButton(m_infoPrefab); // we can't buy more so show the 'why?' button, not 'buy more' button
					Destroy(m_countInstance);
					m_countInstance = null;
					CreateInfInstance();
				}
			}
			else
			{
				if (0 == count)
				{
					// swap it back into a countable one
					Destroy(m_buyInstance);
					CreateBuyButton(m_buyPrefab);
					Destroy(m_infiniteInstance);
					m_infiniteInstance = null;
					CreateCountInstance();
				}
			}
		}
		// Hidden upgrades keep their widgets but deactivate them. The else branches rely on one of
		// the two badges existing.
		bool hidden = saveGameData.IsUpgradeHidden(upgradeName);
		if (hidden)
		{
			if (null != m_countInstance)
			{
				m_countInstance.SetActive(false);
			}
			else
			{
				m_infiniteInstance.SetActive(false);
			}
			m_buyInstance.SetActive(false);
		}
		else
		{
			if (null != m_countInstance)
			{
				m_countInstance.SetActive(true);
			}
			else
			{
				m_infiniteInstance.SetActive(true);
			}
			m_buyInstance.SetActive(true);
		}
	}

	public void LockButton()
	{
		m_sprite.color = Color.black;
	}

	public bool IsLocked()
	{
		return Color.black == m_sprite.color;
	}

	public void Buy()
	{
		if (m_upgradeDef.IsIAPUpgrade() || m_upgradeDef.IsOneOffUpgrade())
		{
			// swap into an infinity symbol
			Destroy(m_buyInstance);
			CreateBuyButton(m_infoPrefab);
			Destroy(m_countInstance);
			m_countInstance = null;
			CreateInfInstance();
			// A black tint from LockButton is kept; only an unlocked button turns fully white.
			if (false == IsLocked()) // don't free yourself up
			{
				m_sprite.color = Color.white;
			}
		}
		else
		{
			// Countable upgrades just refresh the count text and tint.
			m_countInstance.SetActive(true);
			m_buyInstance.SetActive(true);
			SetCountText();
		}
	}

	public void Init(LoadingScreen.UpgradeDef upgradeDef, GameObject countPrefab, GameObject buyPrefab, GameObject infoPrefab, GameObject infinitePrefab)
	{
		// upgrade button has the count instance, the buy button instance is a sibling of canvas - needs to get on to the other cameras
		m_upgradeDef = upgradeDef;
		m_countPrefab = countPrefab;
		m_buyPrefab = buyPrefab;
		m_infoPrefab = infoPrefab;
		m_infinitePrefab = infinitePrefab;

		string upgradeName = upgradeDef.m_upgradeName;
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		bool boughtBefore = 0 < saveGameData.GetUpgradeCount(upgradeName);
		// An IAP or one-off upgrade that was bought at least once is shown as unlimited.
		bool infIAPUpgrade = boughtBefore && upgradeDef.IsIAPUpgrade();
		bool infOneOffUpgrade = boughtBefore && upgradeDef.IsOneOffUpgrade();

		if (infIAPUpgrade || infOneOffUpgrade)
		{
			CreateInfInstance();
		}
		else
		{
			CreateCountInstance();
		}

		// don't show the buy button if the count is hidden (totally unlocked)
		LoadingScreen loadingScreen = LoadingScreen.m_singleton;
		bool hidden = saveGameData.IsUpgradeHidden(upgradeName);
		bool free = loadingScreen.IsUpgradeFree(upgradeName);
		// The info button replaces the buy button when the upgrade is both free and hidden, or
		// when it is already unlimited.
		if ((free && hidden) || infIAPUpgrade || infOneOffUpgrade)
		{
			CreateBuyButton(infoPrefab);
		}
		else
		{
			CreateBuyButton(buyPrefab);
		}
	}

	public LoadingScreen.UpgradeDef GetUpgradeDef()
	{
		return m_upgradeDef;
	}

	public GUIButton GetBuyGUIButton()
	{
		// Returns the button inside the latest buy or info instance. Each swap replaces it, so
		// fetch it again after Show or Buy.
		return m_buyGUIButton;
	}

	private void CreateInfInstance()
	{
		m_infiniteInstance = Instantiate(m_infinitePrefab) as GameObject;
		Transform infiniteTransform = m_infiniteInstance.transform;
		infiniteTransform.parent = m_transform;
		infiniteTransform.localRotation = Quaternion.identity;
		infiniteTransform.localPosition = Vector3.zero;
	}

	private void CreateCountInstance()
	{
		// make the count instance
		m_countInstance = Instantiate(m_countPrefab) as GameObject;
		m_countText = m_countInstance.GetComponentInChildren<TextMesh>();
		if (null == m_countText)
		{
			Debug.LogError("Missing TextMesh in Count prefab!");
		}
		SetCountText();
		Transform countTransform = m_countInstance.transform;
		countTransform.parent = m_transform;
		countTransform.localRotation = Quaternion.identity;
		countTransform.localPosition = Vector3.zero;
	}

	private void CreateBuyButton(GameObject buyPrefab)
	{
		// make the buy instance
		m_buyInstance = Instantiate(buyPrefab) as GameObject;
		m_buyGUIButton = m_buyInstance.GetComponentInChildren<GUIButton>();
		Transform buyTransform = m_buyInstance.transform;
		buyTransform.parent = m_transform;
		buyTransform.localRotation = Quaternion.identity;
		buyTransform.localPosition = Vector3.zero;
	}

	private void SetCountText()
	{
		int count = SaveGame.m_singleton.m_saveGameData.GetUpgradeCount(m_upgradeDef.m_upgradeName);
		if (m_countText)
		{
			// Capped for display: a count of 1500 shows "x999".
			m_countText.text = "x" + Mathf.Min(count, 999);
		}
		// This overwrites any tint, including the black lock set by LockButton.
		if (0 < count)
		{
			m_sprite.color = Color.white;
		}
		else
		{
			Color translucent = Color.white;
			translucent.a = 0.5f;
			m_sprite.color = translucent;
		}
	}
}
