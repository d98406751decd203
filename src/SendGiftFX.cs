using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/Send Gift FX")]
public class SendGiftFX : BattleFX
{
	public	Transform 		propTransformPlayer;		//!< object is scaled to represent when prop is visible and animated
	public  Transform		propTransformBoyfriend;

	public	AnimationCurve	propScaleTimePlayer;		//!< time range to animate the scale from 0 to 1 (note: time scale is 0..1 represent the duration of the FX)
	public  AnimationCurve	propScaleTimeBoyfriend;		//!< time range to animate the scale from 0 to 1 (note: time scale is 0..1 represent the duration of the FX)

	public RepositionObject giftSenderRepositionObject;		// above prop representing it floating to shopper in left hand (both gifts moved one split-second later)
	public RepositionObject giftReceiverRepositionObject;	// above prop representing it floating from player (source) to shopper in right hand

	protected override void Init(GameObject fxParent, GameObject attacker, GameObject victim, Texture replaceTexture)
	{
		base.Init(fxParent, attacker, victim, replaceTexture);

		// things that need to be setup once attacker and victim are known
		if (giftSenderRepositionObject != null)
		{
			// the present player sends
			giftSenderRepositionObject.sourceTransform = attacker.transform;
		}

		if (giftReceiverRepositionObject != null)
		{
			// the present the shopper receives (the one that needs repositioning)
			giftReceiverRepositionObject.sourceTransform = victim.transform;
		}
	}

	void Start()
	{
		// Both props start hidden until the curves scale them.
		if (propTransformPlayer != null)
		{
			propTransformPlayer.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		}

		if (propTransformBoyfriend != null)
		{
			propTransformBoyfriend.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	void Update()
	{
		base.Update();

		// scale prop
		if (propTransformPlayer != null && propTransformBoyfriend != null)
		{
			// Time is normalised to the FX duration, so the curves run over 0..1. For example, 1
			// second into a 2 second FX evaluates at 0.5. A duration of 0 gives an infinite or NaN
			// argument.
			float amountPlayer = propScaleTimePlayer.Evaluate(mSecondsSinceStart / duration);
			float amountBoyfriend = propScaleTimeBoyfriend.Evaluate(mSecondsSinceStart / duration);

			// Only x and y follow the curve, while z is kept at 1.
			propTransformPlayer.localScale = new Vector3(amountPlayer, amountPlayer, 1.0f);
			propTransformBoyfriend.localScale = new Vector3(amountBoyfriend, amountBoyfriend, 1.0f);
		}
	}
}
