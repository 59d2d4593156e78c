/*
 * The movement styles a DestructibleEnv can be given.
 */
namespace LevelObjects
{
	public enum MoveMode
	{
		NONE,
		RANDOM_WALK,
		TREE,
		STONE,
		WATER_TOWER,
		TRASH
	}
}
