/*
 * Items comparable to T that also carry a settable index into a heap.
 */
using System;

public interface IHeapItem<T> : IComparable<T> {
	int HeapIndex {
		get;
		set;
	}
}
