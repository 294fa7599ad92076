/*
 * On Awake, spawns the low-poly prefab at this object's position on iPhone and the high-poly one
 * on any other platform.
 */
using UnityEngine;

public class MeshSwapExample : MonoBehaviour {

	public GameObject highPolyObject;
	public GameObject lowPolyObject;
	

	// Use this for initialization
	void Awake() {
        if (Platforms.platform == Platform.iPhone)
        {
			Instantiate(lowPolyObject,transform.position, Quaternion.identity);
        }
		else
        {
			Instantiate(highPolyObject,transform.position, Quaternion.identity);
        }
	}
	
	
}
