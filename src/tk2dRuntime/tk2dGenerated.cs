/*
 * Defines tile transform flags in bits 24 to 26, so FlipX combined with Rot90 gives 0x05000000.
 * Also declares an interface for objects that check whether they use a given sprite collection and
 * can force a rebuild.
 */
using System;
using UnityEngine;

[System.Flags]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26,
}

namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{
		bool UsesSpriteCollection( tk2dSpriteCollectionData spriteCollection );
		void ForceBuild();
	}
}
