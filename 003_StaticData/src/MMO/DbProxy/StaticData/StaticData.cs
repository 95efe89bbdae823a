/*
 * Numeric codes for bullet kinds, interactor effects and weapon kinds; each enum starts at 1, so
 * zero matches no member.
 */
namespace MMO.DbProxy.StaticData
{
	public enum EBulletType
	{
		SIMPLE = 1,
		MINE = 2,
		RAY = 3
	}
	
	public enum EInteractorTypes
	{
		APPLY_DAMAGE = 1,
		SHIELD = 2,
		SPEED = 3,
		ADD_HP = 4,
		REVIVE_OBJ = 5,
		DAMAGE_MULT = 6,
		MASS_HEAL = 7,
		BURNING = 8,
		ROOT = 9
	}
	
	public enum EWeaponType
	{
		SIMPLE = 1,
		VULCAN = 2,
	}
	
}
