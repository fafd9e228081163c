// Stand-in for Unity's mouse messages: each frame, before Update, the object under the pointer
// (a raycast through Camera.main) gets OnMouseOver/OnMouseExit, and the one pressed with button 0
// gets OnMouseDown, then OnMouseDrag while held and OnMouseUp when released.
namespace UnityEngine
{
	internal static class Mouse
	{
		static GameObject over;		// under the pointer last frame
		static GameObject pressed;	// got OnMouseDown; gets Drag and Up

		internal static void Process()
		{
			Camera cam = Camera.main;
			if (!cam) return;
			GameObject hitGo = null;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity) && hit.transform)
				hitGo = hit.transform.gameObject;

			if (Input.GetMouseButtonDown(0))
			{
				if (hitGo)
				{
					pressed = hitGo;
					Engine.Send(hitGo, "OnMouseDown");
				}
			}
			else if (!Input.GetMouseButton(0))
			{
				if (pressed)
				{
					GameObject g = pressed;
					pressed = null;
					Engine.Send(g, "OnMouseUp");
				}
				pressed = null;
			}
			else if (pressed)
				Engine.Send(pressed, "OnMouseDrag");

			if (over && over != hitGo) Engine.Send(over, "OnMouseExit");
			over = hitGo;
			if (hitGo) Engine.Send(hitGo, "OnMouseOver");
		}
	}
}
