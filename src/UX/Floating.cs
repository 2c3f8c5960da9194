/*
 * Makes an object bob up and down without end in local Y, and stops the motion when the owning
 * Entity dies.
 */
using DG.Tweening;
using Entities;
using UnityEngine;

namespace UX
{
	public class Floating : MonoBehaviour
	{
		public float movement = 0.1f;
		public float duration = 0.1f;
		public Ease  ease     = Ease.OutQuad;

		private Entity self;
		private Tween tween;

		private void Awake()
		{
			self = GetComponentInParent<Entity>();
		}

		private void OnEnable()
		{
			// A zero-duration move snaps to the bottom first, so the loop runs between -movement
			// and +movement.
			transform.DOLocalMoveY(-movement, 0);
			tween = transform.DOLocalMoveY(movement, duration).SetEase(ease).SetLoops(-1, LoopType.Yoyo);
			// Added on every enable and removed on disable, with the tween.
			if (self) self.OnDeath += OnOwnerDeath;
		}

		private void OnDisable()
		{
			tween?.Kill();
			// Having no Entity in a parent is allowed, and then only the bobbing runs.
			if (self) self.OnDeath -= OnOwnerDeath;
		}

		private void OnOwnerDeath(Entity _) => tween?.Kill();
	}
}
