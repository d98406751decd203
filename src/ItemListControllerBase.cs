/*
 * Base behaviour for list screens with a page indicator and two rows of radio buttons. Start
 * selects the first top button and the first left button. It then routes every assigned button to
 * RadioButtonSelectedBase, which records the chosen index by button name. The first instance to
 * start is kept as Instance. Each frame, the current page is derived from the scroll position and
 * the page total set by subclasses, then shown with the arrows hidden at the ends.
 */
using UnityEngine;

public class ItemListControllerBase : MonoBehaviour {

		protected float mTotalColumnNum = 0;
		protected bool mLastIsSingle = false;

		protected int mTopSelection = 0;
		protected int mLeftSelection = 0;
		protected float mPageTotal = 0;
		
		public GameObject listItemPrefab;
		public UIScrollList scrollList;
		public UIRadioBtn top0;
		public UIRadioBtn top1;
		public UIRadioBtn top2;
		public UIRadioBtn top3;
		public UIRadioBtn top4;
		public UIRadioBtn top5;
		public UIRadioBtn top6;
		public UIRadioBtn left0;
		public UIRadioBtn left1;
		public UIRadioBtn left2;
		public UIRadioBtn left3;
		public UIButton pageNumber;
		public UIButton leftArrow;
		public UIButton rightArrow;

		static ItemListControllerBase mInstance = null;

		public static ItemListControllerBase Instance{
			get{
				return mInstance;
			}
		}

		void InitRadioButton(ref UIRadioBtn btn) {
				if (btn) {
						btn.SetValueChangedDelegate(RadioButtonSelectedBase);
				}
		}

		public virtual void Start () {
			// Later instances leave the static reference pointing at the first one to start.
			if (mInstance == null) {
					mInstance = this;
			}

				// These defaults are set before the value-changed handlers are attached below.
				if (top0) {
						top0.Value = true;
				}

				if (left0) {
						left0.Value = true;
				}

				SetPageNum(1, 1);
		
				InitRadioButton(ref top0);
				InitRadioButton(ref top1);
				InitRadioButton(ref top2);
				InitRadioButton(ref top3);
				InitRadioButton(ref top4);
				InitRadioButton(ref top5);
				InitRadioButton(ref top6);
				InitRadioButton(ref left0);
				InitRadioButton(ref left1);
				InitRadioButton(ref left2);
				InitRadioButton(ref left3);

				mLastIsSingle = false;
				mTopSelection = 0;
				mLeftSelection = 0;
				
				
		}

		void SetPageNum(float current, float total) {
				if (pageNumber) {
						pageNumber.spriteText.Text = current + "/" + total;
				}

				if (scrollList != null && leftArrow != null && rightArrow != null) {
						// The left arrow hides when there is only one page or the list is at its
						// start. The right arrow hides once the current page reaches the total.
						leftArrow.Hide((total == 1 || scrollList.ScrollPosition <= 0));
						rightArrow.Hide((current >= total));
				}
		}

		public virtual void Update () {
				float scrollPosition = scrollList.ScrollPosition;
				// With 3 pages, scroll 0.5 gives floor(1.5) = 1 and scroll 1 gives 3. Results are
				// clamped to 1..total, so a total of 0 shows 0/0.
				float currentPage = Mathf.Floor(scrollPosition * mPageTotal);

				if (currentPage <= 0) currentPage = 1;
				if (currentPage > mPageTotal) currentPage = mPageTotal;

				SetPageNum(currentPage, mPageTotal);
		
		}

		public virtual void RadioButtonSelectedBase(IUIObject obj) {
				UIRadioBtn selectedButton = (UIRadioBtn)obj;

				// Matching is by the button object's name, so a button with any other name leaves
				// both selections unchanged.
				switch (selectedButton.name) {
				case "top0":
						{
						mTopSelection = 0;
						break;
						
						}
				case "top1":
						{
						mTopSelection = 1;
						break;
						
						}
				case "top2":
						{
						mTopSelection = 2;
						break;
						
						}
				case "top3":
						{
						mTopSelection = 3;
						break;
				
						}
				case "top4":
						{
						mTopSelection = 4;
						break;
						
						}
				case "top5":
						{
						mTopSelection = 5;
						break;
						
						}
				case "top6":
						{
						mTopSelection = 6;
						break;
						
						}
				case "left0":
						{
						mLeftSelection = 0;
						break;
						
						}
				case "left1":
						{
						mLeftSelection = 1;
						break;
						
						}
				case "left2":
						{
						mLeftSelection = 2;
						break;
						
						}
				case "left3":
						{
						mLeftSelection = 3;
						break;
						}
				
				}
		}
}
