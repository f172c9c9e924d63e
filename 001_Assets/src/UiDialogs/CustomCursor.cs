/*
 * Makes this object follow the mouse as a drawn cursor, placed in its parent's local space with a
 * small offset. It switches to the pressed graphic while the left button is held. The work is done
 * in OnGUI, so it repeats on every GUI event.
 */
using UnityEngine;

public class CustomCursor : MonoBehaviour {

	public GameObject Cursor;
	public GameObject CursorDown;

	protected void OnEnable()
	{
	}

	protected void OnDisable()
	{
	}

	protected void OnGUI()
	{
		var cam = NGUITools.FindCameraForLayer(gameObject.layer);
		if (cam == null)
		{
			return;
		}

		var parent = transform.parent;
		if (parent == null)
		{
			return;
		}

		// The screen point is converted to world space through the layer's UI camera, then into
		// the parent's local space. For example, local (100, 200) puts the cursor at (105, 185,
		// -10).
		var mouse = (Vector3)cam.ScreenToWorldPoint(Input.mousePosition);
		var localPos = parent.worldToLocalMatrix.MultiplyPoint3x4(mouse);
		transform.localPosition = new Vector3(localPos.x + 5f, localPos.y - 15f, -10.0f);

		if (Input.GetMouseButton(0))
		{
			Cursor.SetActive(false);
			CursorDown.SetActive(true);
		}
		else
		{
			Cursor.SetActive(true);
			CursorDown.SetActive(false);
		}
	}
}
