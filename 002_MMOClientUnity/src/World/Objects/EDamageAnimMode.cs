/*
 * Selects one of three damage animation modes: none, underground or frames.
 */
using UnityEngine;

namespace MMO.Client.Unity.World.Objects
{
	public enum EDamageAnimMode
	{
		NONE,
		UNDERGROUND,
		FRAMES
	}
}
