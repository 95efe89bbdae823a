/*
 * Declares an empty internal class with no members or behaviour.
 */
using Core;
using InteractiveItems;
using MMO.Common;
using Scripts.Core.SocialPages;
using UnityEngine;

namespace Assets.Scripts.LevelObjects.Interactors
{
	class InteractorMassHeal
	{
	}
}
