/*
 * On Awake, writes each group's queue into the renderQueue of its materials, then destroys this
 * component, leaving the material changes in place.
 */
using UnityEngine;

public class RenderQueueSorter : MonoBehaviour {

    [System.Serializable]
    public class QueueGroup
    {
        public int queue;
        public Material[] materials;
    }

    public QueueGroup[] queueGroups;

	static bool queuesSet;

    void Awake() 
    {
		if(queuesSet)
		{
			Destroy(this);
			return;
		}

        for(int i = 0; i < queueGroups.Length; i++)
        {
            QueueGroup queueGroup = queueGroups[i];
            for(int j = 0; j < queueGroup.materials.Length; j++)
            {
                if(queueGroup.materials[j] != null)
                {
                    // If a material is listed in two groups, the later group's queue wins.
                    queueGroup.materials[j].renderQueue = queueGroup.queue;
                }
            }
        }

		Destroy(this);
    }
}
