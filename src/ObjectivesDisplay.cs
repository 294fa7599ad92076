/*
 * Builds a horizontal row of icons for a level's bonus objectives under an icon locator, ends the
 * row with a bonus-credits text, and shifts the locator so the row sits centred. Init reads the
 * objective flags from the BonusObjectives component on the object named "Game Controller". It
 * places each item by advancing a shared x cursor and keeps both text meshes with their language
 * keys. Show rebuilds those strings each time the panel appears, and DeInit restores the locator
 * and destroys the icons. Init must run before Show, and DeInit before Init runs again, since Init
 * shifts the locator from wherever it currently is.
 */
using UnityEngine;

public class ObjectivesDisplay : MonoBehaviour
{
	public GameObject m_starIconPrefab = null;
	public GameObject m_noUpgradeIconPrefab = null;
	public GameObject m_backFlipIconPrefab = null;
	public GameObject m_frontFlipIconPrefab = null;
	public GameObject m_uprightIconPrefab = null;
	public GameObject m_plusIconPrefab = null;
	
	/// <summary>
	/// Awake checks that each of these arrays has two entries. Index 0 is used when the
	/// max-upgrades limit is exactly 1, and index 1 for any other limit.
	/// </summary>
	public GameObject[] m_maxUpgradesTextPrefab;
	public string[] m_maxUpgradesText;
	public float[] m_maxUpgradesTextWidth;

	public GameObject m_bonusTextPrefab = null;
	public GameObject m_bonusTextLongPrefab = null;
	public Transform m_iconLocator = null;

	private GameObject m_gameObject = null;
	private BonusObjectives m_bonusObjectives = null;
	private GameObject[] m_objectiveIcons = null;

	private bool m_anyObjectives = false;
	private int m_bonusCredits = 0;
	private TextMesh m_bonusTextMesh = null;
	private TextMesh m_maxUpgradesTextMesh = null;

	/// <summary>
	/// Only half of this width is added to the cursor, because the vehicle icon is centred at x =
	/// 0; the centering step in Init corrects for the half that lies left of the origin.
	/// </summary>
	public float m_vehicleIconWidth = 0.44f;
	/// <summary>
	/// Widths are in the locator's local units. Each icon moves the cursor by half its width, is
	/// placed there, then moves by the other half.
	/// </summary>
	private float m_starIconWidth = 0.24f;
	private float m_noUpgradeIconWidth = 0.45f;
	private float m_flipIconWidth = 0.30f;
	private float m_uprightIconWidth = 0.37f;
	private float m_plusIconWidth = 0.12f;

	public string m_bonusText = string.Empty;
	private float m_bonusTextSpacing = 0.04f;
	public float m_bonusTextWidth = 0.42f; // specific text so not per language

	public string m_bonusTextLong = string.Empty;
	private float m_bonusTextLongSpacing = 0.04f;
	private float m_bonusTextLongWidth = 0.80f;

	/// <summary>
	/// Locator position from before Init shifted it, put back by DeInit.
	/// </summary>
	private Vector3 m_initialPos = Vector3.zero;

	/// <summary>
	/// Language keys are kept so Show can rebuild both strings in the current language.
	/// </summary>
	private string m_bonusTextKey = string.Empty;
	private string m_maxUpgradesTextKey = string.Empty;
	
	void Awake()
	{
		// CreateMaxUpgradesText indexes these arrays with 0 or 1, so it needs exactly two entries;
		// a wrong count is only logged here.
		if (m_maxUpgradesTextPrefab.Length != 2)
		{
			Debug.LogError("Must have 2 Max Upgrades Text Prefabs");
		}
		if (m_maxUpgradesText.Length != 2)
		{
			Debug.LogError("Must have 2 Max Upgrades Text strings");
		}
		if (m_maxUpgradesTextWidth.Length != 2)
		{
			Debug.LogError("Must have 2 Max Upgrades Text Widths");
		}
		m_gameObject = gameObject;
	}

	/// <summary>
	/// Destroys every created item, including the plus signs and both texts. DeInit also calls this
	/// directly, and nulling the array stops a second pass.
	/// </summary>
	void OnDestroy()
	{
		if (null != m_objectiveIcons)
		{
			for (int i = 0; i < m_objectiveIcons.Length; i++)
			{
				GameObject.Destroy(m_objectiveIcons[i]);
			}
			m_objectiveIcons = null;
		}
	}

	// load the text for the current language and determine where it should have its origin
	public void Init()
	{
		// Saved before the centering at the end of Init moves the locator.
		m_initialPos = m_iconLocator.localPosition;

		// get the achieved objectives of this level
		GameObject gameController = GameObject.Find("Game Controller");
		m_bonusObjectives = gameController.GetComponent<BonusObjectives>();
		if (null == m_bonusObjectives)
		{
			Debug.LogError("Missing Bonus Objectives in Game Controller!");
		}

		int objectiveCount = m_bonusObjectives.GetObjectiveCount();
		// With no objectives nothing is built, and Show then keeps the panel hidden.
		m_anyObjectives = 0 < objectiveCount;
		if (false == m_anyObjectives)
		{
			return;
		}
		// Two slots per objective fit N icons, N - 1 plus signs and the bonus text: for 3
		// objectives, 3 + 2 + 1 = 6.
		m_objectiveIcons = new GameObject[objectiveCount * 2];
		// localPos is the layout cursor; each Create call places its object at the cursor and
		// moves x past it.
		Vector3 localPos = Vector3.zero;
		int j = 0;
		if (m_bonusObjectives.m_vehicle)
		{
			m_objectiveIcons[j] = CreateVehicleIcon(ref localPos);
			// don't need the plus sign yet because we can always do it any time a word is added
			j++;
		}
		// Everything after the vehicle icon sits slightly lower.
		localPos.y = -0.02f;

		// make sure there's a plus icon as necessary
		if (m_bonusObjectives.m_noUpgrades)
		{
			// j is non-zero once any earlier item was placed, so plus signs go only between items,
			// never before the first.
			if (0 != j)
			{
				m_objectiveIcons[j] = CreatePlusIcon(ref localPos);
				j++;
			}
			m_objectiveIcons[j] = CreateIcon(m_noUpgradeIconPrefab, 0.5f * m_noUpgradeIconWidth, ref localPos);
			j++;
		}
		if (m_bonusObjectives.m_backFlip)
		{
			if (0 != j)
			{
				m_objectiveIcons[j] = CreatePlusIcon(ref localPos);
				j++;
			}
			m_objectiveIcons[j] = CreateIcon(m_backFlipIconPrefab, 0.5f * m_flipIconWidth, ref localPos);
			j++;
		}
		if (m_bonusObjectives.m_frontFlip)
		{
			if (0 != j)
			{
				m_objectiveIcons[j] = CreatePlusIcon(ref localPos);
				j++;
			}
			m_objectiveIcons[j] = CreateIcon(m_frontFlipIconPrefab, 0.5f * m_flipIconWidth, ref localPos);
			j++;
		}
		if (m_bonusObjectives.m_star)
		{
			if (0 != j)
			{
				m_objectiveIcons[j] = CreatePlusIcon(ref localPos);
				j++;
			}
			m_objectiveIcons[j] = CreateIcon(m_starIconPrefab, 0.5f * m_starIconWidth, ref localPos);
			j++;
		}
		if (m_bonusObjectives.m_upright)
		{
			if (0 != j)
			{
				m_objectiveIcons[j] = CreatePlusIcon(ref localPos);
				j++;
			}
			m_objectiveIcons[j] = CreateIcon(m_uprightIconPrefab, 0.5f * m_uprightIconWidth, ref localPos);
			j++;
		}
		// The max-upgrades text appears only for a positive limit, and its width comes from
		// m_maxUpgradesTextWidth rather than a fixed icon width.
		if (0 < m_bonusObjectives.m_maxUpgrades)
		{
			if (0 != j)
			{
				m_objectiveIcons[j] = CreatePlusIcon(ref localPos);
				j++;
			}
			m_objectiveIcons[j] = CreateMaxUpgradesText(ref localPos);
			j++;
		}

		// finally add the bonus credits
		m_objectiveIcons[j] = CreateBonusText(localPos);

		Vector3 pos = m_iconLocator.localPosition;
		// The text width is a fixed setting, not measured from the string. localPos.x here
		// excludes the text's spacing, because CreateBonusText takes the cursor by value.
		float textWidth = m_bonusObjectives.m_longBonusText ? m_bonusTextLongWidth : m_bonusTextWidth;
		if (m_bonusObjectives.m_vehicle)
		{
			// vehicle is left aligned and we need to account for that
			float groupWidth = 0.5f * m_vehicleIconWidth + localPos.x + textWidth;
			// Example with a vehicle and the no-upgrade icon: x is 0.22 after the vehicle, 0.34
			// after the plus sign and 0.79 after the icon. With short text, groupWidth = 0.22 +
			// 0.79 + 0.42 = 1.43, so the locator moves left by 0.5 × (1.43 − 0.44) = 0.495.
			pos.x -= 0.5f * (groupWidth - m_vehicleIconWidth);
		}
		else
		{
			// simple centering - not much we can do with a variable sized text
			float groupWidth = localPos.x + textWidth;
			// Example: a single no-upgrade icon leaves x at 0.45, so groupWidth = 0.45 + 0.42 =
			// 0.87 and the locator moves left by 0.435.
			pos.x -= 0.5f * groupWidth;
		}
		m_iconLocator.localPosition = pos;
	}

	public void DeInit()
	{
		// Acts only after an Init that built icons. The locator test also covers a locator that
		// has already been destroyed.
		if (null != m_objectiveIcons)
		{
			if (m_iconLocator)
			{
				m_iconLocator.localPosition = m_initialPos;
			}
			// Reuses the same cleanup that runs when this component is destroyed.
			OnDestroy();
		}
	}

	private GameObject CreateVehicleIcon(ref Vector3 localPos)
	{
		// need to find the vehicle Icon for this vehicle
		LoadingScreen.VehicleDef vehicleDef = LoadingScreen.m_singleton.GetVehicleDef(m_bonusObjectives.m_vehicleName);
		if (null == vehicleDef)
		{
			Debug.LogError("Failed to find VehicleDef " + m_bonusObjectives.m_vehicleName);
		}
		if (null == vehicleDef.m_iconPrefab)
		{
			Debug.LogError("Missing Clapper Prefab in " + vehicleDef.m_vehicleName);
		}
		GameObject vehicleIconInstance = Instantiate(vehicleDef.m_iconPrefab) as GameObject;
		if (null == vehicleIconInstance)
		{
			Debug.LogError("Failed to create " + vehicleDef.m_iconPrefab.name);
		}
		Transform vehicleIconTransform = vehicleIconInstance.transform;
		vehicleIconTransform.parent = m_iconLocator;
		// Unlike CreateIcon, this places the vehicle centred on the current cursor and adds only
		// half its width afterwards.
		vehicleIconTransform.localPosition = localPos;
		vehicleIconTransform.localRotation = Quaternion.identity;
		localPos.x += (m_vehicleIconWidth * 0.5f);
		return vehicleIconInstance;
	}

	private GameObject CreatePlusIcon(ref Vector3 localPos)
	{
		return CreateIcon(m_plusIconPrefab, 0.5f * m_plusIconWidth, ref localPos);
	}

	private GameObject CreateIcon(GameObject prefab, float halfWidth, ref Vector3 localPos)
	{
		GameObject objective = Instantiate(prefab) as GameObject;
		if (null == objective)
		{
			Debug.LogError("Failed to create " + prefab.name);
		}
		// Half the width before and half after centres the icon in its slot. A plus sign starting
		// at x = 0.22 is placed at 0.28 and leaves the cursor at 0.34.
		localPos.x += halfWidth;
		Transform objectiveTransform = objective.transform;
		objectiveTransform.parent = m_iconLocator;
		objectiveTransform.localPosition = localPos;
		objectiveTransform.localRotation = Quaternion.identity;
		localPos.x += halfWidth;
		return objective;
	}

	private GameObject CreateMaxUpgradesText(ref Vector3 localPos)
	{
		// Index 0 only for a limit of exactly 1; index 1 for any other positive limit.
		int prefabIndex = m_bonusObjectives.m_maxUpgrades == 1 ? 0 : 1;
		GameObject objective = Instantiate(m_maxUpgradesTextPrefab[prefabIndex]) as GameObject;
		if (null == objective)
		{
			Debug.LogError("Failed to create " + m_maxUpgradesTextPrefab[prefabIndex].name);
		}
		float halfWidth = 0.5f * m_maxUpgradesTextWidth[prefabIndex];
		localPos.x += halfWidth;
		Transform objectiveTransform = objective.transform;
		objectiveTransform.parent = m_iconLocator;
		objectiveTransform.localPosition = localPos;
		objectiveTransform.localRotation = Quaternion.identity;
		localPos.x += halfWidth;

		// need to add the count and langauge string
		m_maxUpgradesTextMesh = objective.GetComponent<TextMesh>();
		m_maxUpgradesTextKey = m_maxUpgradesText[prefabIndex];
		// The count comes first: a limit of 3 gives "3 " followed by the localized text.
		m_maxUpgradesTextMesh.text = string.Format("{0} {1}", m_bonusObjectives.m_maxUpgrades, Language.Get(m_maxUpgradesTextKey));
		return objective;
	}
	private GameObject CreateBonusText(Vector3 localPos)
	{
		bool useLong = m_bonusObjectives.m_longBonusText;
		GameObject prefab = useLong ? m_bonusTextLongPrefab : m_bonusTextPrefab;
		GameObject objective = Instantiate(prefab) as GameObject;
		if (null == objective)
		{
			Debug.LogError("Failed to create " + prefab.name);
		}
		float spacing = useLong ? m_bonusTextLongSpacing : m_bonusTextSpacing;
		// Only a gap is added before the text; it is not centred on a half width like the icons.
		localPos.x += spacing;
		Transform objectiveTransform = objective.transform;
		objectiveTransform.parent = m_iconLocator;
		objectiveTransform.localPosition = localPos;
		objectiveTransform.localRotation = Quaternion.identity;

		// need to add the count and langauge string
		m_bonusTextMesh = objective.GetComponent<TextMesh>();
		// The credits come from the LoadingScreen singleton and are stored so Show can rebuild the
		// string.
		m_bonusCredits = LoadingScreen.m_singleton.GetLevelBonus();
		m_bonusTextKey = useLong ? m_bonusTextLong : m_bonusText;
		// For example, 150 credits gives "= 150", followed by a space and the localized text when
		// the key is set.
		m_bonusTextMesh.text = "= " + m_bonusCredits;
		if (string.Empty != m_bonusTextKey)
		{
			m_bonusTextMesh.text += " " + Language.Get(m_bonusTextKey);
		}
		return objective;
	}

	public void Show()
	{
		if (m_anyObjectives)
		{
			// Both strings are rebuilt here, which needs the text meshes that Init created.
			m_gameObject.SetActive(true);

			// re-write the string in case we have changed language
			m_bonusTextMesh.text = "= " + m_bonusCredits;
			if (string.Empty != m_bonusTextKey)
			{
				m_bonusTextMesh.text += " " + Language.Get(m_bonusTextKey);
			}
			if (0 < m_bonusObjectives.m_maxUpgrades)
			{
				// need to add the count and langauge string
				m_maxUpgradesTextMesh.text = string.Format("{0} {1}", m_bonusObjectives.m_maxUpgrades, Language.Get(m_maxUpgradesTextKey));
			}
		}
		else
		{
			m_gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		m_gameObject.SetActive(false);
	}
}
