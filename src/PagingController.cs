/*
 * Shows and drives paging buttons for a PagingInfo supplied from outside. Next and last appear
 * only when there is a next page, and previous and first only when there is a previous page; a
 * label shows the current page over the total. Buttons refresh on Start and on the first Update
 * after each OnEnable. The go-to handlers change the page but do not refresh the buttons
 * themselves.
 */
using UnityEngine;

public class PagingController : MonoBehaviour
{
	[SerializeField]
	private UIWidget btnNextPage;

	[SerializeField]
	private UIWidget btnPreviousPage;

	[SerializeField]
	private UIWidget btnFirstPage;

	[SerializeField]
	private UIWidget btnLastPage;

	[SerializeField]
	private SpriteText txtPageIndex;

	private PagingInfo mPagingInfo;

	/// <summary>
	/// Set in OnEnable and cleared on each refresh, so a refresh happens once per enable and not
	/// every frame.
	/// </summary>
	private bool mUpdateButtons;

	private void Start()
	{
		UpdatePageButtons();
	}

	private void Update()
	{
		if (mUpdateButtons)
		{
			UpdatePageButtons();
		}
	}

	private void OnEnable()
	{
		mUpdateButtons = true;
	}

	public void UpdatePageButtons()
	{
		// Cleared before the checks, so a missing reference is logged once per request instead of
		// every frame.
		mUpdateButtons = false;
		if (mPagingInfo != null && btnNextPage && btnLastPage && btnPreviousPage && btnFirstPage && txtPageIndex)
		{
			btnNextPage.gameObject.SetActiveRecursively(mPagingInfo.hasNextPage);
			btnLastPage.gameObject.SetActiveRecursively(mPagingInfo.hasNextPage);
			btnPreviousPage.gameObject.SetActiveRecursively(mPagingInfo.hasPrevPage);
			btnFirstPage.gameObject.SetActiveRecursively(mPagingInfo.hasPrevPage);
			// pageIndex counts from zero, so the first of three pages shows as "1/3".
			txtPageIndex.Text = string.Format("{0}/{1}", mPagingInfo.pageIndex + 1, mPagingInfo.numPages);
		}
		else
		{
			Debug.LogError("NULL mPagingInfo/btnNextPage/btnLastPage/btnPreviousPage/btnFirstPage/txtPageIndex.  Check: " + Tools.GetHierarchy(base.gameObject));
		}
	}

	public void SetPagingInfo(PagingInfo pagingInfo)
	{
		mPagingInfo = pagingInfo;
	}

	private void OnGotoNextPage()
	{
		if (mPagingInfo != null)
		{
			mPagingInfo.GotoNextPage();
		}
	}

	private void OnGotoPreviousPage()
	{
		if (mPagingInfo != null)
		{
			mPagingInfo.GotoPreviousPage();
		}
	}

	private void OnGotoFirstPage()
	{
		if (mPagingInfo != null)
		{
			mPagingInfo.GotoFirstPage();
		}
	}

	private void OnGotoLastPage()
	{
		if (mPagingInfo != null)
		{
			mPagingInfo.GotoLastPage();
		}
	}
}
