using UnityEngine;

namespace UX
{
	/// <summary>
	/// Pans the camera by mouse drag and zooms toward the cursor, keeping the view inside the map
	/// sprite's bounds.
	/// </summary>
	public class CameraMovement : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so the last instance to wake wins; read it only after Awake has run.
		/// </summary>
		public static CameraMovement Main;

		[SerializeField] private float zoomSpeed = 5;
		[SerializeField] private float minZoom = 2;
		[SerializeField] private float maxZoom = 10;

		[SerializeField] private Camera            cam;
		[SerializeField] private SpriteRenderer    mapRenderer;
		private                  float             mapMinX;
		private                  float             mapMaxX;
		private                  float             mapMinY;
		private                  float             mapMaxY;
		private                  Vector3           dragOrigin;
		private                  bool              _dragging;
		private                  Vector3           _startMouse;
		private                  Vector3           _currentMouse;
		
		private void Awake()
		{
			Main = this;

			//Calculate map boundaries
			mapMinX = mapRenderer.transform.position.x - mapRenderer.bounds.size.x / 2;
			mapMaxX = mapRenderer.transform.position.x + mapRenderer.bounds.size.x / 2;
			mapMinY = mapRenderer.transform.position.y - mapRenderer.bounds.size.y / 2;
			mapMaxY = mapRenderer.transform.position.y + mapRenderer.bounds.size.y / 2;
		}

		private void Start() { }

		private void Update()
		{
			PanCamera();
		}

		private bool ClickedUI => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
		public  bool Dragged   { get; private set; }

		private void PanCamera()
		{
			// Check if the left or middle mouse button is clicked
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(2))
			{
				// Save the origin point and store the initial mouse position
				dragOrigin = cam.ScreenToWorldPoint(Input.mousePosition);
				_startMouse = Input.mousePosition;
				// A press that starts over UI never begins a drag, so panning does not fight
				// clicks on buttons.
				_dragging = !ClickedUI;
				// Dragged is reset on every press and reads true only once the mouse has moved,
				// letting click handlers tell a tap from a pan.
				Dragged = false;
			}

			if (Input.mouseScrollDelta != Vector2.zero)
			{
				UpdateZoom();
			}

			// Check if a drag is in progress
			if (_dragging)
			{
				if (!Input.GetMouseButton(0) && !Input.GetMouseButton(2))
				{
					_dragging = false;
					// Returning here skips the final reposition on the frame the button is
					// released.
					return;
				}

				// Check if the dragged flag has been set or not
				if (!Dragged)
				{
					// If not, get the new mouse position and check if it differs from the point where the drag was started
					_currentMouse = Input.mousePosition;
					if (_startMouse != _currentMouse)
					{
						// Set the dragged flag once the mouse has moved. Useful for separating a click from a drag
						Dragged = true;
					}
				}

				// Calculate the distance between the drag origin and the new mouse position
				Vector3 dragDistance = dragOrigin - cam.ScreenToWorldPoint(Input.mousePosition);

				// Move the camera using the drag distance
				cam.transform.position = ClampCamera(cam.transform.position + dragDistance);
			}
		}

		public void UpdateZoom()
		{
			var scroll = Input.mouseScrollDelta.y;
			// Zoom in or out
			if (Mathf.Abs(scroll) > 0.01f)
			{
				// With zoomSpeed 5, one scroll notch up (y = 1) shrinks orthographicSize by 5
				// before clamping.
				var targetZoom = cam.orthographicSize - scroll * zoomSpeed;
				targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);
				//Visual scale pivot
				var offsetFromCameraToMouse = cam.ScreenToWorldPoint(Input.mousePosition) - cam.transform.position;
				// Shifting by offset * (1 - new/old) keeps the world point under the cursor fixed;
				// zooming from size 10 to 5 moves the camera halfway toward the cursor.
				cam.transform.position +=  offsetFromCameraToMouse * (1f - targetZoom / cam.orthographicSize);
				cam.orthographicSize = targetZoom;
			}

			// Clamping runs even without a zoom change, because a larger view can push the old
			// position past the edge.
			cam.transform.position = ClampCamera(cam.transform.position);
		}

		/// <summary>
		/// Limits the camera centre so the visible half-height and half-width never leave the map;
		/// if the view is larger than the map, min exceeds max and Mathf.Clamp yields the max
		/// bound.
		/// </summary>
		private Vector3 ClampCamera(Vector3 targetPosition)
		{
			//Calculate camera boundaries based on zoom level
			var camHeight = cam.orthographicSize;
			var camWidth = cam.orthographicSize * cam.aspect;
			var minX = mapMinX + camWidth;
			var maxX = mapMaxX - camWidth;
			var minY = mapMinY + camHeight;
			var maxY = mapMaxY - camHeight;

			// Clamp the target position to stay within the boundaries
			var newX = Mathf.Clamp(targetPosition.x, minX, maxX);
			var newY = Mathf.Clamp(targetPosition.y, minY, maxY);

			return new Vector3(newX, newY, targetPosition.z);
		}
	}
}
