/*
 * Vehicle-select button that toggles buy, cost and info objects passed in from outside according
 * to ownership. An owned vehicle shows the info object with a white tint; an unowned one shows buy
 * and cost with a black tint and the vehicle's cost.
 */
using UnityEngine;

public class VehicleButton : GUIButton
{
	private LoadingScreen.VehicleDef m_vehicleDef;
	private GameObject m_buyGO = null;
	private GameObject m_costGO = null;
	private GameObject m_infoGO = null;
	private tk2dSprite m_buySprite = null;
	private TextMesh m_costText = null;

	public void Init(LoadingScreen.VehicleDef vehicleDef, GameObject buyGO, GameObject costGO, GameObject infoGO, bool owned)
	{
		m_vehicleDef = vehicleDef;
		m_buyGO = buyGO;
		m_costGO = costGO;
		m_infoGO = infoGO;
		m_buySprite = m_buyGO.GetComponentInChildren<tk2dSprite>();
		m_costText = m_costGO.GetComponentInChildren<TextMesh>();
		if (null == m_costText)
		{
			Debug.LogError("Missing TextMesh in Cost prefab!");
		}

		SetOwned(owned);
	}

	public void SetOwned(bool owned)
	{
		m_buyGO.SetActive(!owned);
		m_costGO.SetActive(!owned);
		m_infoGO.SetActive(owned);
		SetColour(owned ? Color.white : Color.black);
		if (!owned)
		{
			// Set after SetColour, so the buy sprite is white even where the black tint reached
			// it.
			m_buySprite.color = Color.white;
			m_costText.text = m_vehicleDef.m_cost.ToString();
		}
	}

	public LoadingScreen.VehicleDef GetVehicleDef()
	{
		return m_vehicleDef;
	}

	private void SetColour(Color color)
	{
		// change the tgs sprite in the button
		tk2dSprite tgsSprite = GetComponent<tk2dSprite>();
		if (tgsSprite)
		{
			tgsSprite.color = color;
		}

		// change the text sprites
		tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = color;
		}
	}
}
