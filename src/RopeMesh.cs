/*
 * Stretches a rope between two locators every LateUpdate, alternating two instances of the rope
 * prefab. The hidden copy is positioned, aimed and scaled, then swapped in while the shown one is
 * hidden. Show enables the component and builds the rope at once; Hide disables it and hides both
 * copies.
 */
using UnityEngine;

public class RopeMesh : MonoBehaviour
{
	public GameObject m_ropePrefab;
	public Transform m_startLocator;
	public Transform m_endLocator;

	private int m_activeMeshIdx;
	private GameObject m_activeMesh;
	private GameObject[] m_meshs;
	private Transform[] m_meshTs;
	float m_minRopeLength = 0.5f;

	void Awake()
	{
		if(null == m_ropePrefab)
			Debug.LogError("Missing rope prefab");
		if(null == m_startLocator)
			Debug.LogError("Missing Start Locator");
		if(null == m_endLocator)
			Debug.LogError("Missing End Locator");
		m_meshs = new GameObject[2];
		m_meshTs = new Transform[2];
		Transform parentT = transform;
		// Both copies are parented to this object and start hidden; index 0 is the first shown,
		// since m_activeMeshIdx starts at zero.
		for(int i = 0; i < 2; ++i)
		{
			m_meshs[i] = Instantiate(m_ropePrefab) as GameObject;
			Transform meshT = m_meshs[i].transform;
			meshT.parent = parentT;
			meshT.position = Vector3.zero;
			meshT.rotation = Quaternion.identity;
			m_meshTs[i] = meshT;
			m_meshs[i].SetActive(false);
		}
		m_activeMesh = m_meshs[m_activeMeshIdx];
	}

	void OnDestroy()
	{
		Destroy(m_meshs[0]);
		m_meshs[0] = null;
		Destroy(m_meshs[1]);
		m_meshs[1] = null;
	}

	void LateUpdate()
	{
		Vector3 startPos = m_startLocator.position;
		Vector3 endPos = m_endLocator.position;
		int nextMeshIdx = (m_activeMeshIdx + 1) % 2;
		Transform nextMeshT = m_meshTs[nextMeshIdx];
		nextMeshT.position = (startPos + endPos) * 0.5f;
		float length = (endPos - startPos).magnitude;
		// A span shorter than m_minRopeLength keeps the copy's previous orientation and is drawn
		// at the minimum length.
		if(m_minRopeLength <= length)
			nextMeshT.LookAt(endPos);
		else
			length = m_minRopeLength;
		Vector3 scale = nextMeshT.localScale;
		scale.z = length;
		nextMeshT.localScale = scale;
		if(!m_activeMesh.activeSelf)
			Debug.LogError("Trying to swap meshes when not active!");
		// The copy shaped this frame becomes the only active one.
		m_activeMesh.SetActive(false);
		m_activeMeshIdx = nextMeshIdx;
		m_activeMesh = m_meshs[m_activeMeshIdx];
		m_activeMesh.SetActive(true);
	}

	public void Show()
	{
		enabled = true;
		// The current copy is activated first because LateUpdate expects it active before
		// swapping.
		m_activeMesh.SetActive(true);
		LateUpdate();
	}

	public void Hide()
	{
		enabled = false;
		m_meshs[0].SetActive(false);
		m_meshs[1].SetActive(false);
	}
}
