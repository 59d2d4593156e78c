/*
 * A node of UpdateQueue's doubly linked list; only the queue should set next and prev.
 */
namespace Utils
{
	public interface IUpdatable
	{
		IUpdatable next { get; set; }
		IUpdatable prev { get; set; }
		void DoUpdate();
	}
}
