/*
 * Component holding only a reference to a LevelSelectScreen; it has no behaviour.
 */
using UnityEngine;

public class LevelSelectScreenDebug : MonoBehaviour
{
	public LevelSelectScreen m_levelSelectScreen;
}
