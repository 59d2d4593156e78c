/*
 * Three values, TO_GC, TO_PG and TO_RC, numbered 0 to 2.
 */
namespace UI
{
	public enum ELoginState
	{
		TO_GC,
		TO_PG,
		TO_RC
	}
}
