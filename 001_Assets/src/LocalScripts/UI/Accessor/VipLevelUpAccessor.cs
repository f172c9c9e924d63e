/*
 * Holds eight references, GameObjects and labels, including SplashPrefab, which is a GameObject
 * rather than a component; the class runs nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class VipLevelUpAccessor : MonoBehaviour
{
    public GameObject Bottom;
    public GameObject Contents;
    public UILabel Advantage;
    public UILabel GroupCount;
    public UILabel PostBoxCount;
    public UILabel Title;
    public GameObject Top;
    public GameObject SplashPrefab;
}
