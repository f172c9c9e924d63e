using UnityEngine;

/// <summary>
/// ミッションの報酬用のアクセサ。
/// </summary>
public class MissionRewardAccessor : MonoBehaviour
{
	public ProductSlot ProductSlot;
}
