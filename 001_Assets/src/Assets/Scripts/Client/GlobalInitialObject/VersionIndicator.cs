/*
 * Shows the version string followed by the build target, or "Dev" when the target is empty. Depth
 * reads and writes the label's depth directly.
 */
using UnityEngine;

public class VersionIndicator : MonoBehaviour
{
    public VersionIndicatorAccessor Accessor;

    public int Depth
    {
        get { return Accessor.VersionLabel.depth; }
        set { Accessor.VersionLabel.depth = value; }
    }

	// Use this for initialization
	public void Start ()
	{
	    var target = string.IsNullOrEmpty(BuildSetting.Target) ? "Dev" : BuildSetting.Target;
        Accessor.VersionLabel.text = string.Format("{0} {1}", CommonConst.VersionString, target);
	}
}
