/*
 * Trap base class: it resolves its Entity in Awake.
 */
using Entities;
using UnityEngine;

namespace Traps
{
	public abstract class AbstractTrap : MonoBehaviour
	{
		public  Entity Self          { get; set; }

		protected virtual void Awake()
		{
			Self = GetComponent<Entity>();
		}

		/// <summary>
		/// Call after Awake, when Self is set. Each call adds another OnTrigger handler.
		/// </summary>
		public void InitEvents()
		{
			Self.findingDetector.OnEnter += OnTrigger;
		}

		public abstract void OnTrigger(Entity entity);
	}
}
