/*
 * Indexes the sprite collections and icon sprites held by a slot's prefabs, so callers can set
 * tk2d sprites by name or by icon id. InitResources must run first. It walks the prefab
 * hierarchies to collect distinct collections. It then maps each icon id, parsed from a child
 * object's name, to its collection, sprite id and optional animation clip. The Set methods look
 * sprites up in these maps, and ClearResources unloads the collection textures and destroys the
 * prefabs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SlotResourcesScript
{
	public int slotId;
	public string slotName;
	private string[] separator = new string[]{"_"};
	public GameObject SlotGraphicPrefab;
	public GameObject SlotIconsPrefab;
	public GameObject SlotBonusGamePrefab;
	public GameObject SlotAnimationsPrefab;

	//atlases which can be added to slot machine
	//attached to Prefab
	private List<tk2dSpriteCollectionData> atlases;

	//atlas and local id for every slot icon
	private Dictionary<int, tk2dSpriteCollectionData> iconSpriteCollections;
	private Dictionary<int, int> iconSpriteIds;
	private Dictionary<int, tk2dSpriteAnimationClip> iconAnimationClips;

	/// <summary>
	/// Icon ids in the icons prefab's child order.
	/// </summary>
	public int[] fullIconsArray;

	/// <summary>
	/// SlotIconsPrefab and SlotGraphicPrefab are required; the animations prefab is optional, and
	/// without it iconAnimationClips stays null.
	/// </summary>
	public void InitResources(){
		atlases = new List<tk2dSpriteCollectionData>();
		tk2dSystem.CurrentPlatform = "1x";
		ReadAtlasesFromTransform(SlotIconsPrefab.transform);
		ReadAtlasesFromTransform(SlotGraphicPrefab.transform);
		if (SlotAnimationsPrefab != null)
		{
			ReadAtlasesFromTransform(SlotAnimationsPrefab.transform);
			InitiateAnimationsFromPrefabe(SlotAnimationsPrefab);
		}

		InitiateIconsFromPrefab(SlotIconsPrefab);
	}

	private void InitiateAnimationsFromPrefabe(GameObject animationContainer){
		// Expects an "Icons" child in which every child has a tk2dSpriteAnimator.
		Transform prefabTransform = animationContainer.transform.Find("Icons");
		iconAnimationClips = new Dictionary<int, tk2dSpriteAnimationClip>();
		for (int i = 0, count = prefabTransform.childCount; i < count; i++)
		{
			tk2dSpriteAnimator animator = prefabTransform.transform.GetChild(i).gameObject.GetComponent<tk2dSpriteAnimator>();
			// The id is the part after the first underscore: "icon_7" gives 7, a name with no
			// underscore throws, and a repeated id makes Add throw; icon sprites below use the
			// same rule.
			int iconId = Convert.ToInt32(animator.name.Split(separator, StringSplitOptions.None)[1]);
			iconAnimationClips.Add(iconId, animator.DefaultClip);
		}
	}

	private void InitiateIconsFromPrefab(GameObject iconsContainer){
		iconSpriteCollections = new Dictionary<int, tk2dSpriteCollectionData>();
		iconSpriteIds = new Dictionary<int, int>();
		int childCount = iconsContainer.transform.childCount;
		fullIconsArray = new int[childCount];
		for (int i = 0; i < childCount; i++) {
			tk2dBaseSprite baseSprite = iconsContainer.transform.GetChild(i).gameObject.GetComponent<tk2dBaseSprite>();
			int iconId = Convert.ToInt32(baseSprite.name.Split(separator, StringSplitOptions.None)[1]);
			iconSpriteCollections.Add(iconId, baseSprite.Collection);
			iconSpriteIds.Add(iconId, baseSprite.spriteId);
			fullIconsArray[i] = iconId;
		}
	}

	/// <summary>
	/// Walks the whole hierarchy depth-first; each collection is kept once, compared by reference.
	/// </summary>
	private void ReadAtlasesFromTransform(Transform sourceTransform){
		tk2dBaseSprite sprite = sourceTransform.gameObject.GetComponent<tk2dBaseSprite>();
		if (sprite!=null)
		{
			tk2dSpriteCollectionData col = sprite.Collection;
			if (col!=null)
			{
				bool exists= false;
				for (int i = 0; i<atlases.Count;i++)
				{
					if (atlases[i] == col)
					{
						exists = true;
						break;
					}
				}
				if (!exists)
				{
					atlases.Add (col);
				}
			}
		}
		for (int i = 0; i < sourceTransform.childCount; i++)
		{
			ReadAtlasesFromTransform(sourceTransform.GetChild(i));
		}
	}

	public tk2dSpriteAnimationClip GetIconAnimation(int iconId){
		if (iconAnimationClips!=null && iconAnimationClips.ContainsKey(iconId))
		{
			return iconAnimationClips[iconId];
		}
		return null;
	}

	public void SetSpriteOrDisableObject(tk2dSprite targetSprite, string spriteName){
		if (!SetSprite(targetSprite, spriteName))
		{
			targetSprite.gameObject.SetActive(false);
		}
	}

	private bool SetSprite(tk2dSprite targetSprite, string spriteName){
		// The first atlas in list order that defines the name wins.
		for (int i = 0; i < atlases.Count; i++)
		{
			if (atlases[i].GetSpriteDefinition(spriteName)!=null)
			{
				targetSprite.SetSprite(atlases[i], spriteName);
				return true;
			}
		}
		return false;
	}

	public bool SetIconSprite(tk2dSprite targetSprite, int iconId){
		// The id must have been registered by InitResources; otherwise the indexers throw
		// KeyNotFoundException.
		tk2dSpriteCollectionData atlas = iconSpriteCollections [iconId];
		int spriteId = iconSpriteIds [iconId];
		// Unity's bool conversion treats a destroyed or missing collection as false.
		if (atlas && spriteId > -1)
		{
			targetSprite.SetSprite(atlas, spriteId);
			return true;
		}
		return false;
	}

	public void SetLineSprite(tk2dSprite newLine, int id){
		// Example: id 3 uses the sprite "line_3" from the shared lines atlas.
		newLine.SetSprite(GlobalResScript.instance.SlotLinesAtlas, "line_"+id);
	}

	public bool SetMinigameIcon(tk2dSprite targetSprite, MiniGameData sourceMiniGame){
		// Two types reuse icon sprites; the others map to fixed names in the shared slot machine
		// atlas.
		if (sourceMiniGame.type == "getBonusGame")
		{
			return SetIconSprite(targetSprite, GlobalResScript.ICON_BONUS_ID);
		}
		if (sourceMiniGame.type == "getIcons")
		{
			return SetIconSprite(targetSprite, sourceMiniGame.iconId);
		}
		string minigameSpriteName = string.Empty;
		switch (sourceMiniGame.type)
		{
		case "playRisk": minigameSpriteName = "_0005_icon";break;
		case "getCoins": minigameSpriteName = "_0000_coins"; break;
		case "spinNormal": minigameSpriteName = "_0003_spin";break;
		case "spinMaxbet": minigameSpriteName = "_0001_maxbet"; break;
		}
		if (GlobalResScript.instance.SlotMachineAtlas.GetSpriteIdByName(minigameSpriteName) > 0)
		{
			targetSprite.SetSprite(GlobalResScript.instance.SlotMachineAtlas, minigameSpriteName);
			return true;
		}
		return false;
	}

	public void ClearFromSlotResources(){
		// Passing true to DestroyImmediate permits destroying assets, not only scene objects.
		UnityEngine.Object.DestroyImmediate (SlotBonusGamePrefab.gameObject, true);
		if (SlotAnimationsPrefab != null)
		{
			UnityEngine.Object.DestroyImmediate (SlotAnimationsPrefab.gameObject, true);
		}
	}

	public void ClearResources(){
		if (atlases!=null)
		{
			// Each atlas has its textures unloaded before it is dropped from the list.
			while (atlases.Count > 0)
			{
				atlases[0].UnloadTextures();
				atlases.RemoveAt(0);
			}
		}
		UnityEngine.Object.DestroyImmediate (SlotIconsPrefab.gameObject, true);
		UnityEngine.Object.DestroyImmediate (SlotGraphicPrefab.gameObject, true);
		// Throws if InitResources never ran, because these maps are created there.
		iconSpriteCollections.Clear ();
		iconSpriteIds.Clear ();

		if (iconAnimationClips != null)
		{
			iconAnimationClips.Clear ();
		}

		slotId = 0;
		slotName = null;

	}
}
