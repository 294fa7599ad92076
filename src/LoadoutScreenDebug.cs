/*
 * Only holds an inspector-assigned LoadoutScreen reference and adds no behaviour.
 */
using UnityEngine;

public class LoadoutScreenDebug : MonoBehaviour
{
    public LoadoutScreen m_loadoutScreen;
}
