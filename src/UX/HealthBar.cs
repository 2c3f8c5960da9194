/*
 * Draws an entity's health and shield as two adjacent bars sized against MaxHP plus Shield. It
 * colours the bar by side and hides it while health is full and there is no shield.
 */
using Cores;
using DG.Tweening;
using Entities;
using UnityEngine;
using UnityEngine.UI;

namespace UX
{
	public class HealthBar : MonoBehaviour
	{
		[SerializeField] private float duration = 0.25f;
		[SerializeField] private Ease  ease     = Ease.OutQuad;

		[SerializeField] private Color friendlyColor = Color.green;
		[SerializeField] private Color enemyColor    = Color.red;
		[SerializeField] private Color shieldColor    = Color.cyan;

		private CanvasGroup  canvasGroup;
		[SerializeField] private RectTransform fillImg;
		[SerializeField] private RectTransform heathFill;
		[SerializeField] private RectTransform shieldFill;
		private                  Tween         _tween;
		private                  Entity        Self;

		private void Awake()
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}

		private void Fill(float percent)
		{
			_tween?.Kill();
			// Slides the fill left by the missing fraction, for example -W × 0.25 at 75%.
			var x = -fillImg.sizeDelta.x * (1 - percent);
			_tween = fillImg.DOLocalMove(new Vector3(x, 0), duration).SetEase(ease);
		}

		private void OnEnable()
		{
			// Needs an Entity on a parent; the subscription is made on every enable and undone on disable.
			Self = GetComponentInParent<Entity>();
			Self.OnHealthChanged += OnHealthChanged;

			// Monsters get enemyColor and every other type gets friendlyColor.
			heathFill.GetComponent<Image>().color = Self.type == EntityType.Monster ? enemyColor : friendlyColor;
		}

		private void OnDisable()
		{
			if (Self) Self.OnHealthChanged -= OnHealthChanged;
		}

		private void OnHealthChanged(Entity entity)
		{
			var baseFillSize = fillImg.sizeDelta;

			// Example with MaxHP 100, Shield 25 and CurrentHP 80: the total is 125 and health
			// fills 0.64 W, centred at -0.18 W. With centred pivots that puts its left edge at
			// -0.5 W.
			var totalHp = Self.MaxHP + Self.Shield;
			var hpPercent = Self.CurrentHP / totalHp;
			heathFill.sizeDelta = new Vector2(baseFillSize.x * hpPercent, baseFillSize.y);
			var pointX = -baseFillSize.x * (1 - hpPercent) / 2;
			heathFill.localPosition = new Vector3(pointX, 0);

			var shieldPercent = Self.Shield / totalHp;
			if (shieldPercent == 0)
			{
				shieldFill.gameObject.SetActive(false);
			}
			else
			{
				shieldFill.gameObject.SetActive(true);
				shieldFill.sizeDelta = new Vector2(baseFillSize.x * shieldPercent, baseFillSize.y);
				// Continuing the example: the shield is 0.2 W wide, centred at -0.4 W + 0.64 W =
				// 0.24 W. That starts it at 0.14 W, the right edge of the health fill.
				var shieldPointX = -baseFillSize.x * (1- shieldPercent ) / 2 + heathFill.sizeDelta.x;
				shieldFill.localPosition = new Vector3(shieldPointX, 0);
			}
			
			var isVisible = hpPercent < 1 || shieldPercent > 0;
			canvasGroup.alpha = isVisible ? 1 : 0;
		}
	}
}
