/*
 * Holds three UI label references for wave progress and monster count.
 */
using UnityEngine;

public class GameWaveInfo : MonoBehaviour
{
	public UILabel CurrentWaveLabel;
	public UILabel TotalWaveLabel;
	public UILabel MonsterCountLabel;
}
