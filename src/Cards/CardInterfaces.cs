using UnityEngine;

namespace Cards
{
	// What a card config can do; the config types name them and CardConfig reads them.
	public interface IHaveHP
	{
	}

	public interface IMovable
	{
	}

	public interface ICanAttack
	{
		/// <summary>
		/// The default member casts to CardConfig, so only CardConfig types can implement this.
		/// </summary>
		Vector2 atkRange => ((CardConfig)this).atkRange;
	}

	public interface ICanFindTarget
	{
	}

	public interface INoCost
	{
	}
}
