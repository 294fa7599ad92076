using UnityEngine;

/// <summary>
/// Points for one take, kept per category. The categories are shown by ScoreScreen and tallied by
/// WinScreen in enum order; the sponsor bonus is paid on top of the total.
/// </summary>
public class Score : MonoBehaviour
{
	public enum ScoreType
	{
		FrontFlip,
		BackFlip,
		Pickup,
		Collision,
		Helicopter,
		Ejected,
		FreeFall,
		Target,
		TimeLeft,
		NoDamage,
		Upright,
		Bonus,
	}

	// Points per category: Collision is per unit of impact speed, Target is for stopping on the
	// zone's centre, TimeLeft is per second left; Bonus comes from the level definition.
	public int[] m_points = { 500, 500, 100, 10, 1000, 250, 500, 2000, 100, 1000, 500, 0 };
	public Color[] m_colours = { Color.green, Color.green, Color.white, Color.red, Color.red, Color.blue, Color.blue, Color.white, Color.white, Color.white, Color.white, Color.green };

	private int[] m_scores = new int[12];
	private Color m_lastColour = Color.white;
	private float m_pitch;
	private GameController m_gameController;
	private BonusObjectives m_bonusObjectives;
	private VehicleUpgrades m_vehicleUpgrades;
	private Car m_car;
	private StuntManSpawner m_stuntManSpawner;

	void Awake()
	{
		if (12 != m_points.Length || 12 != m_colours.Length)
		{
			Debug.LogError("Score needs 12 points and 12 colours, one per ScoreType!");
		}
	}

	public void ResetScore(GameController gameController, BonusObjectives bonusObjectives, VehicleUpgrades vehicleUpgrades, Car car, StuntManSpawner stuntManSpawner)
	{
		m_gameController = gameController;
		m_bonusObjectives = bonusObjectives;
		m_vehicleUpgrades = vehicleUpgrades;
		m_car = car;
		m_stuntManSpawner = stuntManSpawner;
		ResetScore();
	}

	public void ResetScore()
	{
		m_scores = new int[12];
		m_lastColour = Color.white;
		m_pitch = 0.0f;
	}

	/// <summary>
	/// Called every frame of a take. The vehicle's pitch is summed while the rider is on board; each
	/// full turn nose-down is a front flip and each nose-up turn a back flip.
	/// </summary>
	public void UpdateScore()
	{
		if (!m_car || m_gameController.IsEjected())
		{
			return;
		}
		m_pitch += m_car.rigidbody.angularVelocity.x * Mathf.Rad2Deg * Time.deltaTime;
		if (360.0f <= Mathf.Abs(m_pitch))
		{
			Add(0.0f < m_pitch ? ScoreType.FrontFlip : ScoreType.BackFlip, 1.0f);
			m_pitch -= Mathf.Sign(m_pitch) * 360.0f;
		}
	}

	public void AddFrontFlip()					{	Add(ScoreType.FrontFlip, 1.0f);			}
	public void AddBackFlip()					{	Add(ScoreType.BackFlip, 1.0f);			}
	public void AddPickup()						{	Add(ScoreType.Pickup, 1.0f);			}
	public void DestroyedHelicopter()			{	Add(ScoreType.Helicopter, 1.0f);		}

	// Hits on obstacle pieces score by impact speed, scaled by the vehicle's damage multiplier.
	public void Collision(float speed)
	{
		Add(ScoreType.Collision, speed * (m_car ? m_car.m_damageScoreMultiplier : 1.0f));
	}

	/// <summary>
	/// Scores the end of a winning take: the stunt man's bail out, the stop position against the
	/// zone's centre (zoneLength is the zone's extent along z), the time left, the vehicle's state
	/// and the level's bonus objectives.
	/// </summary>
	public void Stopped(Vector3 pos, Vector3 zonePos, float zoneLength, float timeLeft, bool damaged, bool allWheelsGrounded)
	{
		bool ejected = m_gameController.IsEjected();
		if (ejected)
		{
			Add(ScoreType.Ejected, 1.0f);
			if (!m_stuntManSpawner.HasParachuteEverBeenSpawned())
			{
				Add(ScoreType.FreeFall, 1.0f);
			}
		}
		Add(ScoreType.Target, Mathf.Clamp(1.0f - Mathf.Abs(pos.z - zonePos.z) / (0.5f * zoneLength), 0.0f, 1.0f));
		Add(ScoreType.TimeLeft, Mathf.Max(0.0f, timeLeft));
		if (!damaged)
		{
			Add(ScoreType.NoDamage, 1.0f);
		}
		if (allWheelsGrounded)
		{
			Add(ScoreType.Upright, 1.0f);
		}
		BonusObjectives bo = m_bonusObjectives;
		if (0 < bo.GetObjectiveCount() &&
			(!bo.m_vehicle || bo.m_vehicleName == m_gameController.GetVehicleName()) &&
			(!bo.m_noUpgrades || !m_vehicleUpgrades.AnyUpgradesEnabled()) &&
			(!bo.m_backFlip || 0 < GetScore(ScoreType.BackFlip)) &&
			(!bo.m_frontFlip || 0 < GetScore(ScoreType.FrontFlip)) &&
			(!bo.m_star || 0 < GetScore(ScoreType.Pickup)) &&
			(!bo.m_upright || allWheelsGrounded) &&
			(0 >= bo.m_maxUpgrades || m_vehicleUpgrades.GetUpgradeCount() <= bo.m_maxUpgrades))
		{
			m_scores[(int)ScoreType.Bonus] += LoadingScreen.m_singleton.GetLevelBonus();
			m_lastColour = m_colours[(int)ScoreType.Bonus];
		}
	}

	private void Add(ScoreType type, float amount)
	{
		int points = Mathf.RoundToInt(m_points[(int)type] * amount);
		if (0 < points)
		{
			m_scores[(int)type] += points;
			m_lastColour = m_colours[(int)type];
		}
	}

	public int GetScore(ScoreType type)
	{
		return m_scores[(int)type];
	}

	public int GetTotalScore()
	{
		int total = 0;
		foreach (int score in m_scores)
		{
			total += score;
		}
		return total;
	}

	// The sponsor pays a share of the take's total on top of it.
	public int GetSponsorBonus()
	{
		return Mathf.RoundToInt(GetTotalScore() * m_vehicleUpgrades.GetSponsoredScoreMultiplier());
	}

	public Color GetLastScoreColor()
	{
		return m_lastColour;
	}

	// Each flip scored in a winning take adds progress to its achievement, "grp.Score" + name.
	public void ReportAchievementProgress(string vehicleName)
	{
		foreach (ScoreType type in new ScoreType[] { ScoreType.FrontFlip, ScoreType.BackFlip })
		{
			if (0 < GetScore(type))
			{
				SocialManager.m_singleton.AddProgress("grp.Score" + type, 10.0f, vehicleName);
			}
		}
	}
}
