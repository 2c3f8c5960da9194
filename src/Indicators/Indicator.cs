using Spell;
using UnityEngine;

namespace Indicators
{
    /// <summary>
    /// The aim of a spell: a circle at the cursor whose detector holds the units under it.
    /// </summary>
    public class Indicator : MonoBehaviour
    {
        public struct IndicatorResult
        {
            public Vector2 point;
        }

        public SpellDetector detector;
        [SerializeField] CircleCollider2D area;
        [SerializeField] UX.RangeIndicator circle;

        public IndicatorResult Result;
        float radius = 1;

        public void Show()
        {
            gameObject.SetActive(true);
            circle.Show(radius, transform);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetRadius(float radius)
        {
            this.radius = radius;
            area.radius = radius;
        }

        public void SetPosition(Vector2 position)
        {
            transform.position = position;
            Result.point = position;
        }
    }
}
