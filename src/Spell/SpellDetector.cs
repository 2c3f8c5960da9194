/*
 * Keeps the list of entities currently inside a 2D trigger and raises enter and exit events. Each
 * tracked entity's death also removes it, so dead entities drop out without leaving the trigger.
 */
using System.Collections.Generic;
using System.Linq;
using Entities;
using UnityEngine;

namespace Spell
{
	public class SpellDetector : MonoBehaviour
	{
		public List<Entity> entities;
		public System.Action<Entity> OnEnter;
		public System.Action<Entity> OnExit;

		/// <summary>
		/// Allies and Enemies build a new list on every read. A spell can therefore kill targets,
		/// which shrinks entities, while it loops over the copy.
		/// </summary>
		public List<Entity> Allies => entities.Where(e => e.type != EntityType.Monster).ToList();
		public List<Entity> Enemies => entities.Where(e => e.type == EntityType.Monster).ToList();

		void OnTriggerEnter2D(Collider2D other)
		{
			Add(other.gameObject.GetComponent<Entity>());
		}

		void OnTriggerExit2D(Collider2D other)
		{
			Remove(other.GetComponent<Entity>());
		}

		private void Add(Entity target)
		{
			target.OnDeath += OnTargetDeath;
			entities.Add(target);
			OnEnter?.Invoke(target);
		}

		private void Remove(Entity entity)
		{
			// A second removal, such as an exit after a death, does nothing here.
			if (!entities.Contains(entity)) return;
			
			entity.OnDeath -= OnTargetDeath;
			entities.Remove(entity);
			OnExit?.Invoke(entity);
		}

		private void OnTargetDeath(Entity deathTarget)
		{
			Remove(deathTarget);
		}
	}
}
