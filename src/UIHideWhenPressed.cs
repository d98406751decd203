/*
 * Fades this object's UIWidget and RageSpline, and optionally every widget, SpriteText and
 * RageSpline beneath it, toward endAlpha while pressed and back to opaque on release. OnPress only
 * sets the target and starts the animation. Update eases alpha each frame and stops once released
 * and near 1. OnEnable snaps alpha back to 1.
 */
using UnityEngine;

[AddComponentMenu("UI/Hide When Pressed")]
public class UIHideWhenPressed : MonoBehaviour
{
	public bool affectChildren = false;
	public float endAlpha = 0;

	private UIWidget mWidget;
	private RageSpline rageSpline;
	private SpriteText mText;
	private bool mUpdate = false;
	/// <summary>
	/// Alpha being eased toward: endAlpha while held, 1 once released.
	/// </summary>
	private float mTarget = 1.0f;
	/// <summary>
	/// Eased alpha shared by this object's own widget, text and splines. Child widgets instead ease
	/// from their own current alpha.
	/// </summary>
	private float newAlpha = 1.0f;
	private bool mBeingPressed = false;
	
	void Start ()
	{
		mWidget = GetComponent<UIWidget>();
		mText = GetComponent<SpriteText>();
		rageSpline = GetComponent<RageSpline>();
	}
	
	void OnPress (bool pressed)
	{
		mBeingPressed = pressed;
		// Only a press starts the animation. A release just retargets to 1, and Update keeps
		// running until the fade back completes.
		if (pressed)
		{
			mUpdate = true;
		}
		
		mTarget = pressed ? endAlpha : 1f;
	}
	
	void Update ()
	{
		if (mUpdate)
		{
			float delta = Time.deltaTime;
	
			// Clamp01 keeps a long frame from pushing the factor past 1, which would overshoot the
			// target.
			float lerpspeed = Mathf.Clamp01(delta * 10f);
			newAlpha = Mathf.Lerp (newAlpha, mTarget, lerpspeed);
			
			// The tolerance is 0.4/40 = 0.01. Once released, updates stop when alpha is within
			// 0.01 of 1, so alpha may rest at about 0.99.
			if (mBeingPressed == false && AlmostEquals(newAlpha, 1, 0.4f / 40))
				mUpdate = false;
			
			if (Time.timeScale == 0f)
				delta = Time.fixedDeltaTime;
			
			if (mWidget)
			{
				mWidget.color.a = newAlpha;
				// The own SpriteText is faded only when a UIWidget is also present.
				if (mText)
				{
					mText.color.a = newAlpha;
				}
			}		

			if ( rageSpline )
			{
				// The style is cleared first. Each of the four colours keeps its RGB and takes
				// only the new alpha, then the mesh is rebuilt.
				rageSpline.SetStyle(null);
				var color = rageSpline.GetFillColor1();
				rageSpline.SetFillColor1(new Color(color.r, color.g, color.b, newAlpha));
				
				color = rageSpline.GetFillColor2();
				rageSpline.SetFillColor2(new Color(color.r, color.g, color.b, newAlpha));
				
				color = rageSpline.GetOutlineColor1();
				rageSpline.SetOutlineColor1(new Color(color.r, color.g, color.b, newAlpha));
				
				color = rageSpline.GetOutlineColor2();
				rageSpline.SetOutlineColor2(new Color(color.r, color.g, color.b, newAlpha));
			
				rageSpline.RefreshMesh();
			}
			
			if (affectChildren)
			{
				// GetComponentsInChildren also returns this object's own components, so its widget
				// is eased a second time here.
				var widgets = GetComponentsInChildren<UIWidget>();
				foreach(var widget in widgets)
				{
					widget.color.a = Mathf.Lerp (widget.color.a, mTarget, lerpspeed);
				}

				var texts = GetComponentsInChildren<SpriteText>();
				foreach(var text in texts)
				{
					text.color = new Color(
						text.color.r, 
						text.color.g, 
						text.color.b, 
						newAlpha);

					text.Text = text.Text;
				}
				
				var rageSplines = GetComponentsInChildren<RageSpline>();
				
				foreach( var splines in rageSplines )
				{
					splines.SetStyle(null);
					var color = splines.GetFillColor1();
					splines.SetFillColor1(new Color(color.r, color.g, color.b, newAlpha));

					color = splines.GetFillColor2();
					splines.SetFillColor2(new Color(color.r, color.g, color.b, newAlpha));

					color = splines.GetOutlineColor1();
					splines.SetOutlineColor1(new Color(color.r, color.g, color.b, newAlpha));
					color = splines.GetOutlineColor2();
					splines.SetOutlineColor2(new Color(color.r, color.g, color.b, newAlpha));

					splines.RefreshMesh();
				}
			}
		}
	}

	void OnEnable()
	{
		newAlpha = 1.0f;
		// Press state is cleared only while the NPC popup is active. Otherwise a pending target
		// survives re-enabling, and Update resumes fading from alpha 1.
		if (NPCPopUp.Instance != null && NPCPopUp.Instance.IsActive())
		{
			mBeingPressed = false;
			mUpdate = false;
			mTarget = 1.0f;
		}
		
		// Only widgets and splines are reset here; SpriteText alpha keeps its last value.
		if (mWidget)
		{
			mWidget.color.a = 1.0f;
		}
		
		if ( rageSpline )
		{
			rageSpline.SetStyle(null);
			var color = rageSpline.GetFillColor1();
			rageSpline.SetFillColor1(new Color(color.r, color.g, color.b, 1.0f));
			
			color = rageSpline.GetFillColor2();
			rageSpline.SetFillColor2(new Color(color.r, color.g, color.b, 1.0f));
			
			color = rageSpline.GetOutlineColor1();
			rageSpline.SetOutlineColor1(new Color(color.r, color.g, color.b, 1.0f));
			
			color = rageSpline.GetOutlineColor2();
			rageSpline.SetOutlineColor2(new Color(color.r, color.g, color.b, 1.0f));
		
			rageSpline.RefreshMesh();
		}		

		if (affectChildren)
		{
			var widgets = GetComponentsInChildren<UIWidget>();
			foreach(var widget in widgets)
			{
				widget.color.a = 1.0f;
			}
			
			var rageSplines = GetComponentsInChildren<RageSpline>();
			
			foreach( var splines in rageSplines )
			{
				splines.SetStyle(null);
				var color = splines.GetFillColor1();
				splines.SetFillColor1(new Color(color.r, color.g, color.b, 1.0f));

				color = splines.GetFillColor2();
				splines.SetFillColor2(new Color(color.r, color.g, color.b, 1.0f));

				color = splines.GetOutlineColor1();
				splines.SetOutlineColor1(new Color(color.r, color.g, color.b, 1.0f));
				color = splines.GetOutlineColor2();
				splines.SetOutlineColor2(new Color(color.r, color.g, color.b, 1.0f));
				
				splines.RefreshMesh();
				
			}
		}
	}

	/// <summary>
	/// True when the two values differ by at most precision; for example, 0.995 vs 1 with 0.01
	/// gives true.
	/// </summary>
	public bool AlmostEquals(float double1, float double2, double precision)
	{
		return Mathf.Abs(double1 - double2) <= precision;
	}
}
