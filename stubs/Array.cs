// Stand-in for UnityScript's script array (not UnityScript): only the members that the game calls.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		List<object> items = new List<object> ();

		public int length { get { return items.Count; } }
		public int Count { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }

		public void push (object value) { items.Add (value); }
		public void Add (object value) { items.Add (value); }

		public object shift ()
		{
			object first = items[0];
			items.RemoveAt (0);
			return first;
		}

		public object Pop ()
		{
			object last = items[items.Count - 1];
			items.RemoveAt (items.Count - 1);
			return last;
		}
	}
}
