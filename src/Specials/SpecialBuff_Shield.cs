/*
 * Sets a fixed shield value on each living, non-enemy entity with positive MaxHP within radius of
 * its own entity, both on activation and at nightfall. On deactivation or at dawn it zeroes the
 * shield of every entity it has shielded. Only RemoveShields empties that list, so an ally that
 * walks out of range keeps its shield until then.
 */
using System.Collections.Generic;
using System.Linq;
using Entities;
using UnityEngine;

namespace Specials
{
	/// <summary>
	/// Shields the allies around it; the shields are renewed at nightfall and fall away by day.
	/// </summary>
	public class SpecialBuff_Shield : SpecialBuff
	{
		[SerializeField] private float radius = 5f;
		[SerializeField] private float shield = 60f;

		private readonly List<Entity> shielded = new();
		private Entity Self;

		public override string IconKey => "buff_shield";

		private void Awake()
		{
			Self = GetComponent<Entity>();
		}

		public override void OnActive()
		{
			GiveShields();
		}

		public override void OnDeactivate()
		{
			RemoveShields();
		}

		public override void OnEnterNight()
		{
			GiveShields();
		}

		public override void OnExitNight()
		{
			RemoveShields();
		}

		private void GiveShields()
		{
			var allies = Maps.LevelContainer.Entities.GetComponentsInChildren<Entity>()
				.Where(e => e != Self && e.IsAlive && e.MaxHP > 0 && !Self.IsEnemy(e)
				            && Vector2.Distance(e.transform.position, Self.transform.position) <= radius);
			foreach (var ally in allies)
			{
				ally.Shield = shield;
				if (!shielded.Contains(ally)) shielded.Add(ally);
			}
		}

		private void RemoveShields()
		{
			foreach (var ally in shielded.Where(e => e)) ally.Shield = 0;
			shielded.Clear();
		}
	}
}
