/*
 * Keeps a static linked list of IUpdatable nodes, newest first, and Update runs DoUpdate on each.
 * s_next holds the node due next, so a DoUpdate may remove itself or its successor without
 * breaking the walk.
 */
namespace Utils
{
	public static class UpdateQueue
	{
		private static IUpdatable s_first;
		private static IUpdatable s_next;

		public static void AddToUpdateQueue(IUpdatable obj)
		{
			// A node counts as queued when it has a prev or is the head, so adding it twice does
			// nothing.
			if(obj.prev != null || s_first == obj)
				return;

			obj.next = s_first;
			if(s_first != null)
			{
				s_first.prev = obj;
			}
			s_first = obj;
		}

		public static void RemoveFromUpdateQueue(IUpdatable obj)
		{
			if(obj.prev == null && s_first != obj)
				return;

			// Moving s_next past a removed node keeps Update from stepping onto a detached node.
			if(s_next == obj)
			{
				s_next = obj.next;
			}
			if(obj.prev != null)
			{
				obj.prev.next = obj.next;
			}
			else
			{
				s_first = obj.next;
			}
			if(obj.next != null)
			{
				obj.next.prev = obj.prev;
			}
			obj.next = null;
			obj.prev = null;
		}

		public static void Update()
		{
			IUpdatable obj = s_first;
			while(obj != null)
			{
				s_next = obj.next;
				obj.DoUpdate();
				obj = s_next;
			}
		}
	}
}
