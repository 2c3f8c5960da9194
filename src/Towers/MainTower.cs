/*
 * An Entity subtype that adds no members of its own.
 */
using Cores;
using Entities;

namespace Towers
{
	public class MainTower : Entity
	{
	}
}
