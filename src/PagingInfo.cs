/*
 * Tracks which page of a fixed-size item list is shown and the range of item indices on it. Each
 * Goto method clamps the page index and then calls the page-changed delegate, even when the page
 * stays the same.
 */
using UnityEngine;

public class PagingInfo 
{
	public delegate void OnPageChanged();
	protected OnPageChanged mOnPageChangedDelegate = null;

	public PagingInfo(int maxItemsPerPage, int numItems, OnPageChanged onPageChangedDelegate) 
	{
		mMaxItemsPerPage = maxItemsPerPage;
		mNumItems = numItems;
		mOnPageChangedDelegate = onPageChangedDelegate;
	}

	/// <summary>
	/// For example, with 25 items at 10 per page, numPages is ceil(2.5) = 3 and page index 1 has a
	/// next page while index 2 does not.
	/// </summary>
	public bool hasNextPage
	{
		get
		{
			return mPageIndex < numPages - 1;
		}
	}

	public bool hasPrevPage
	{
		get
		{
			return !(mPageIndex == 0);
		}
	}

	public int minRangeIndex
	{
		get
		{
			return mPageIndex * mMaxItemsPerPage;
		}
	}

	/// <summary>
	/// On the last page the range is cut at the last item. Page 2 of 25 items at 10 per page spans
	/// 20 to min(29, 24) = 24.
	/// </summary>
	public int maxRangeIndex
	{
		get
		{
			return Mathf.Min(minRangeIndex + mMaxItemsPerPage - 1, maxItemIndex);
		}
	}

	public int pageIndex
	{
		get
		{
			return mPageIndex;
		}
	}

	public int numItems
	{
		get
		{
			return mNumItems;
		}
	}

	public int numPages
	{
		get
		{
			return (int)Mathf.Ceil((float)mNumItems / (float)mMaxItemsPerPage);
		}
	}

	public int maxPageIndex
	{
		get
		{
			return numPages - 1;
		}
	}

	public int maxItemIndex
	{
		get
		{
			return numItems - 1;
		}
	}
	
	public void GotoNextPage()
	{
		mPageIndex = Mathf.Min(mPageIndex + 1, maxPageIndex);

		if(mOnPageChangedDelegate != null)
		{
			mOnPageChangedDelegate();
		}
	}
	
	public void GotoPreviousPage()
	{
		mPageIndex = Mathf.Max(mPageIndex - 1, 0);
		
		if(mOnPageChangedDelegate != null)
		{
			mOnPageChangedDelegate();
		}
	}
	
	public void GotoFirstPage()
	{
		mPageIndex = 0;

		if(mOnPageChangedDelegate != null)
		{
			mOnPageChangedDelegate();
		}
	}
	
	public void GotoLastPage()
	{
		mPageIndex = Mathf.Max(numPages - 1, 0);

		if(mOnPageChangedDelegate != null)
		{
			mOnPageChangedDelegate();
		}
	}
	
	private int mMaxItemsPerPage;
	private int mNumItems;
	/// <summary>
	/// Starts at 0, the first page, and changes only through the Goto methods.
	/// </summary>
	private int mPageIndex;
}
