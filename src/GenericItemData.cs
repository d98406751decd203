/*
 * Carries a value of any type together with its list index, exposed through the untyped ItemData
 * base that list code passes around.
 */
using UnityEngine;

public abstract class ItemData
{
		public abstract int itemIndex { get; }
}

public class GenericItemData<T> : ItemData
{
		private T mItem;
		private int mItemIndex;

		public GenericItemData(T item, int itemIndex)
		{
				mItem = item;
				mItemIndex = itemIndex;
		}

		public override int itemIndex { get { return mItemIndex; } }
		public T item { get { return mItem; } }
}
