/*
 * Holds OK plus two disconnect values, GC_DISCONNECT and PG_DISCONNECT.
 */
namespace UI
{
	public enum EError
	{
		OK,
		GC_DISCONNECT,
		PG_DISCONNECT
	}
}
