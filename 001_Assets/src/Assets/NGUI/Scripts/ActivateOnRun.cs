/*
 * Stores one serialized action choice per object; the class defines no behaviour itself.
 */
using UnityEngine;

public class ActivateOnRun : MonoBehaviour {
	
	public enum ActionType
	{
		None,
		Activate,
		Deactivate
	}
	
	public ActionType Action;	
}
