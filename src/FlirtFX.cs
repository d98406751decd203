/*
 * Lets a battle effect attach to either the attacker or the victim, as chosen by the parent field,
 * whenever no explicit fxParent is passed in.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
[AddComponentMenu("Scripts/FX/FlirtFX")]
public class FlirtFX : BattleFX
{
	// attacker -> FX attach to attacker
	// victim -> FX attach to victim
	public enum Parent
	{
		Attacker,
		Victim
	};

	public	Parent	parent = Parent.Attacker;

	protected override void Init(GameObject fxParent, GameObject attacker, GameObject victim, Texture replaceTexture)
	{
		if (fxParent == null)
		{
			switch (parent)
			{
			case Parent.Attacker:
				fxParent = attacker;
				break;

			case Parent.Victim:
				fxParent = victim;
				break;
			}
		}

		// Base Init then reparents the effect to the chosen object and stores the replacement
		// texture.
		base.Init(fxParent, attacker, victim, replaceTexture);
	}
}
