/*
 * Draws a circle outline with a LineRenderer and attaches it to a given parent at an offset. Hide
 * moves it back to the parent it had in Awake.
 */
using UnityEngine;

namespace UX
{
	[RequireComponent(typeof(LineRenderer))]
	public class RangeIndicator : MonoBehaviour
	{
		[Range(0, 50)]
		public int    segments = 50;
		[SerializeField] private Transform  fill;
		private                  float      _xradius = 5;
		private                  float      _yradius = 5;
		private                  LineRenderer line;
		private                  Transform    root;

		private void Awake()
		{
			line = gameObject.GetComponent<LineRenderer>();
			// The line's point count is fixed from segments here, and CreatePoints writes that
			// many points.
			line.positionCount = segments + 1;
			root = transform.parent;
		}

		public void Show(float radius, Transform parent, Vector2 offset = default)
		{
			Show(radius, radius, parent, offset);
			// Only the circular overload scales the fill, by the radius.
			if (fill) fill.localScale = Vector3.one * radius;
		}

		public void Hide()
		{
			// Already hidden: skips reparenting.
			if (!gameObject.activeSelf) return;

			transform.SetParent(root);
			gameObject.SetActive(false);
		}

		private void Show(float xRadius, float yRadius, Transform parent, Vector2 offset)
		{
			gameObject.SetActive(true);
			transform.SetParent(parent);
			transform.localPosition = offset;
			_xradius = xRadius;
			_yradius = yRadius;
			CreatePoints();
		}

		private void CreatePoints()
		{
			var angle = 20f;

			// segments + 1 points cover a full 360°, so the last point lands on the first and
			// closes the ring. With 50 segments the step is 7.2°.
			for (var i = 0; i < segments + 1; i++)
			{
				var x = Mathf.Sin(Mathf.Deg2Rad * angle) * _xradius;
				var y = Mathf.Cos(Mathf.Deg2Rad * angle) * _yradius;

				line.SetPosition(i, new Vector3(x, y, 0));

				angle += 360f / segments;
			}
		}
	}
}
