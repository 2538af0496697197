/*
 * A priority queue that keeps one first-in, first-out list per priority in a sorted dictionary, so
 * Dequeue returns the oldest value at the smallest key by the dictionary's comparer.
 */
using System.Collections.Generic;

namespace Brirario.Collections {
	public class PriorityQueue<Priority, Value> {
		readonly SortedDictionary<Priority, LinkedList<Value>> list = new SortedDictionary<Priority, LinkedList<Value>>();
		
		public void Enqueue(Value value, Priority priority) {           
			LinkedList<Value> items;

			if(!list.TryGetValue(priority, out items)){
				items = new LinkedList<Value>();				
				list.Add(priority, items);
			}         
			
			items.AddLast(value);
		}
		
		public Value Dequeue() {
			// The first key of a SortedDictionary is its smallest. On an empty queue there is no
			// key and the lookup throws, so check IsEmpty first.
			var enumerator = list.Keys.GetEnumerator();
			enumerator.MoveNext();
			var key = enumerator.Current;
			var items = list[key];
			var val = items.First.Value;
			items.RemoveFirst();
			// Emptied lists are dropped so that IsEmpty and the first key stay accurate.
			if(items.Count == 0) {
				list.Remove(key);
			}
			return val;
		}

		public void Replace(Value value, Priority oldPriority, Priority newPriority) {
			var items = list[oldPriority];
			// Removes only the first equal value, and oldPriority must be present or the indexer
			// throws.
			items.Remove(value);
			if(items.Count == 0) {
				list.Remove(oldPriority);
			}
			Enqueue(value, newPriority);
		}
		
		public bool IsEmpty {
			get {
				return list.Count == 0;
			}
		}    
		
		public override string ToString() {
			string val = "";
			foreach(var key in list.Keys) {
				foreach(var item in list[key]) {
					val += item + ", ";
				}
			}
			return val;
		}
    }
}
