using System.Collections.Generic;

namespace Brirario.Utils{
	public static class ListUtils{
		/// <summary>
		/// Linear search, so each call costs O(n).
		/// </summary>
		public static void AddUnique<T>(this IList<T> list, T item){
			int idx = list.IndexOf(item);
			if(0 <= idx) return;
			list.Add(item);
		}
		
		/// <summary>
		/// O(1) removal apart from the search, but the order of the list is not preserved: the last
		/// item takes the removed one's slot.
		/// </summary>
		public static void RemoveFast<T>(this IList<T> self, T target)
		{
			int index = self.IndexOf(target);
			if (index == -1) return;
		
			//if it's in the last slot, we can just removeAt the end without worry
			if (index == (self.Count - 1)) 
			{
				self.RemoveAt(index);
				return;
			}
		 
			//swap the last item in place of this one, and remove the end
			self[index] = self[self.Count - 1];
			self.RemoveAt(self.Count - 1);
		}
	}
}
