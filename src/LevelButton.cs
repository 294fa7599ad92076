/*
 * Configures one level tile from its completion state: hidden, locked, or a box with the level
 * name, an optional medal and an active collider. When an icon prefab is given, a new instance of
 * it replaces the name text and is parented to the button.
 */
using UnityEngine;

public class LevelButton : GUIButton
{
	public GameObject m_locked;

	public GameObject m_box;

	public GameObject m_text;

	public GameObject m_bronze;

	public GameObject m_silver;

	public GameObject m_gold;

	public GameObject m_collider;

	public TextMesh m_textMesh;

	private Transform m_transform;

	private tk2dSprite m_boxSprite;

	/// <summary>
	/// Icon created by Set; it is destroyed on replacement or in OnDestroy.
	/// </summary>
	private GameObject m_iconInstance;

	protected override void Awake()
	{
		base.Awake();
		m_transform = transform;
		m_boxSprite = m_box.GetComponent<tk2dSprite>();
		if (null == m_boxSprite)
		{
			Debug.LogError("Box missing sprite!");
		}
	}

	private void OnDestroy()
	{
		if (m_iconInstance)
		{
			Object.Destroy(m_iconInstance);
			m_iconInstance = null;
		}
	}

	public void Set(LoadingScreen.LevelCompletion levelCompletion, string displayName, GameObject iconPrefab)
	{
		// Everything is switched off first, so only the parts for this state end up active.
		DisableAll();
		switch (levelCompletion)
		{
		case LoadingScreen.LevelCompletion.Hidden:
			// Hidden deactivates m_gameObject instead of individual parts.
			m_gameObject.SetActive(false);
			break;
		case LoadingScreen.LevelCompletion.Locked:
			m_locked.SetActive(true);
			break;
		case LoadingScreen.LevelCompletion.Unlocked:
			m_box.SetActive(true);
			m_text.SetActive(true);
			SetText(displayName);
			// The collider is turned on only here and in the three medal states.
			m_collider.SetActive(true);
			break;
		case LoadingScreen.LevelCompletion.Bronze:
			m_box.SetActive(true);
			m_text.SetActive(true);
			SetText(displayName);
			m_bronze.SetActive(true);
			m_collider.SetActive(true);
			break;
		case LoadingScreen.LevelCompletion.Silver:
			m_box.SetActive(true);
			m_text.SetActive(true);
			SetText(displayName);
			m_silver.SetActive(true);
			m_collider.SetActive(true);
			break;
		case LoadingScreen.LevelCompletion.Gold:
			m_box.SetActive(true);
			m_text.SetActive(true);
			SetText(displayName);
			m_gold.SetActive(true);
			m_collider.SetActive(true);
			break;
		}
		// With an icon, any old instance is destroyed and a fresh one is placed at the button's
		// origin; the name text is turned off even for unlocked levels.
		if (iconPrefab)
		{
			if (m_iconInstance)
			{
				Object.Destroy(m_iconInstance);
			}
			m_text.SetActive(false);
			m_iconInstance = Object.Instantiate(iconPrefab) as GameObject;
			if (null == m_iconInstance)
			{
				Debug.LogError("Failed to create Icon Prefab!");
			}
			Transform iconT = m_iconInstance.transform;
			iconT.parent = m_transform;
			iconT.localPosition = Vector3.zero;
			iconT.localRotation = Quaternion.identity;
		}
		else if (m_iconInstance)
		{
			m_iconInstance.SetActive(false);
		}
		m_boxSprite.color = Color.white;
	}

	private void DisableAll()
	{
		m_locked.SetActive(false);
		m_box.SetActive(false);
		m_text.SetActive(false);
		m_bronze.SetActive(false);
		m_silver.SetActive(false);
		m_gold.SetActive(false);
		m_collider.SetActive(false);
	}

	private void SetText(string s)
	{
		m_textMesh.text = s;
	}
}
