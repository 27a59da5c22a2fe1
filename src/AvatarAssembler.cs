/*
 * Dresses this object's skeleton in swappable parts. SetAvatarPart instantiates a part prefab,
 * rebinds each skinned renderer to same-named bones under this transform, grafts in any bones the
 * skeleton lacks, and records the part in avatarInfo. RemoveAvatarPart releases those bones and
 * destroys any left unreferenced. Hair follows the hat: after each change UpdateHairSubType
 * rebuilds the hair if the hat's HelmetType calls for another variant.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class AvatarAssembler : MonoBehaviour
{
    [SerializeField]
    public AvatarInfo _avatarInfo;
    /// <summary>
    /// Created on first read when none was assigned, then kept in _avatarInfo, so callers never see
    /// null.
    /// </summary>
    public AvatarInfo avatarInfo
    {
        get
        {
            if (_avatarInfo == null)
                _avatarInfo = ScriptableObject.CreateInstance<AvatarInfo>();
            return _avatarInfo;
        }
    }

    /// <summary>
    /// Latest body, face and hair renderers, kept only for receiveShadowsOnNear.
    /// </summary>
    private SkinnedMeshRenderer[] bodyPartRenderer;
    private SkinnedMeshRenderer[] facePartRenderer;
    private SkinnedMeshRenderer[] hairPartRenderer;

    [SerializeField]
    public List<AvatarPart> DefaultAvatarParts = new List<AvatarPart>();

    /// <summary>
    /// Adds one reference for this bone and recurses into each of its children.
    /// </summary>
    private void IncreaseRefRecursive(Transform xform)
    {
        avatarInfo.IncreaseBoneRef(xform.gameObject);
        for (int i = 0; i < xform.childCount; i++)
        {
            IncreaseRefRecursive(xform.GetChild(i));
        }
    }

    /// <summary>
    /// Puts boneToAdd under the bone in root named like its parent and returns it, or returns null
    /// when no ancestor's name is found. A missing parent is grafted first, and boneToAdd then
    /// moves along as its child. So only the topmost grafted bone is reparented, and it is counted
    /// together with its whole subtree.
    /// </summary>
    private Transform AppendBone(Transform boneToAdd, Transform root)
    {
        // Bones are matched by name only, so two bones with one name count as the same bone.
        // A bone with no parent finds no head.
        Transform head = boneToAdd.parent == null ? null : TransformUtility.FindTransformByName(root, boneToAdd.parent.gameObject.name);
        if (head == null)
        {
            if (boneToAdd.parent == null)
                return null;
            head = AppendBone(boneToAdd.parent, root);
            if (head == null)
                return null;
            else
                return boneToAdd;
        }
        else
        {
            // Assigning parent keeps the world pose, so the local pose is saved and restored to
            // sit under head as it sat under its old parent.
            Vector3 position = boneToAdd.localPosition;
            Vector3 scale = boneToAdd.localScale;
            Quaternion rotation = boneToAdd.localRotation;
            boneToAdd.parent = head;
            boneToAdd.localPosition = position;
            boneToAdd.localScale = scale;
            boneToAdd.localRotation = rotation;
            IncreaseRefRecursive(boneToAdd);
            return boneToAdd;
        }
    }

    public bool RemoveAvatarPart(AvatarPartInfo partInfo)
    {
        return RemoveAvatarPart(partInfo, true);
    }
    /// <summary>
    /// Drops one reference per bone the part uses and destroys the part's objects. It then destroys
    /// every tracked bone whose count is not positive and rebuilds the count lists without it.
    /// Returns false only for a null partInfo.
    /// </summary>
    private bool RemoveAvatarPart(AvatarPartInfo partInfo, bool allowUpdateHair)
    {
        if (partInfo != null)
        {
            HashSet<GameObject> released = new HashSet<GameObject>();
            foreach (GameObject go in partInfo.gameObjects)
            {
                SkinnedMeshRenderer renderer = go.GetComponent<SkinnedMeshRenderer>();
                foreach (Transform bone in renderer.bones)
                {
                    // Bones outside the count table were never appended, so they must not be
                    // decremented; a part drops its count on a bone once, as it added it once. A
                    // bone that could not be appended is null.
                    if (bone == null || !avatarInfo.ContainsBone(bone.gameObject) || !released.Add(bone.gameObject))
                        continue;
                    avatarInfo.DecreaseBoneRef(bone.gameObject);
                }
                DestroyImmediate(go);
            }

            // Remove Bones whose reference is zero.
            List<GameObject> newBoneRefCounts_Key = new List<GameObject>();
            List<int> newBoneRefCounts_Val = new List<int>();
            // Copying into new lists keeps keys and values aligned, which removing in place inside
            // the loop would not.
            for (int i = 0; i < avatarInfo.BoneRefCounts_Key.Count; i++)
            {
                GameObject key = avatarInfo.BoneRefCounts_Key[i];
                if (avatarInfo.BoneRefCounts_Val[i] > 0)
                {
                    newBoneRefCounts_Key.Add(key);
                    newBoneRefCounts_Val.Add(avatarInfo.BoneRefCounts_Val[i]);
                }
                else
                {
                    Debug.LogFormat("{0} is no longer referenced. Will be destroyed.", key.name);
                    DestroyImmediate(key);
                }
            }
            avatarInfo.BoneRefCounts_Key = newBoneRefCounts_Key;
            avatarInfo.BoneRefCounts_Val = newBoneRefCounts_Val;


            avatarInfo.RemovePart(partInfo.part);

            // SetAvatarPart passes false because it refreshes hair itself once the new part is in
            // place.
            if (allowUpdateHair)
                this.UpdateHairSubType();

            return true;
        }

        return false;
    }

    public bool RemoveAvatarPart(string partName)
    {
        return this.RemoveAvatarPart(partName, true);
    }
    public bool RemoveAvatarPart(string partName, bool allowUpdateHair)
    {
        AvatarPartInfo partInfo = avatarInfo.GetPartIfExisting(partName);
        if (partInfo == null)
            return false;

        return this.RemoveAvatarPart(partInfo, allowUpdateHair);
    }

    /// <summary>
    /// Replaces any part with the same name, builds the new one on this skeleton and returns its
    /// record.
    /// </summary>
    public AvatarPartInfo SetAvatarPart(AvatarPart asset)
    {
        this.RemoveAvatarPart(asset.Part, false);


        Debug.Log("Avatar SetAvatarPart : " + asset.Part);
        int hairID = 0;

        GameObject instance;

        // Hair takes the variant at the hat's HelmetType, or 0 when there is no hat or the type is
        // past the end. HelmetType 2 picks 2 with three hair prefabs, and 0 with two.
        if (asset.Part == "hair")
        {

            int helmetType = 0;
            AvatarPartInfo helmet = avatarInfo.GetPartIfExisting("hat");
            if (helmet != null)
            {
                helmetType = helmet.asset.HelmetType;
            }

            if (helmetType < asset.HairPrefabs.Length)
            {
                hairID = helmetType;
            }

            instance = Instantiate(asset.HairPrefabs[hairID]);
        }
        else
        {
            instance = Instantiate(asset.Prefab);
        }

        SkinnedMeshRenderer[] skinnedMeshRenderArray = instance.GetComponentsInChildren<SkinnedMeshRenderer>();

        if (asset.Part == "body")
        {
            bodyPartRenderer = skinnedMeshRenderArray;
        }
        else if (asset.Part == "face")
        {
            facePartRenderer = skinnedMeshRenderArray;
        }
        else if (asset.Part == "hair")
        {
            hairPartRenderer = skinnedMeshRenderArray;
        }

        AvatarPartInfo info = ScriptableObject.CreateInstance<AvatarPartInfo>();
        info.part = asset.Part.ToLower();

        List<GameObject> gameObjects = new List<GameObject>();
        List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
        List<Material[]> materials = new List<Material[]>();
        // Bones that other parts appended; this part counts each one it uses once.
        HashSet<GameObject> appendedByOthers = new HashSet<GameObject>(avatarInfo.BoneRefCounts_Key);

        foreach (SkinnedMeshRenderer smr in skinnedMeshRenderArray)
        {
            List<Transform> newBones = new List<Transform>();
            foreach (Transform bone in smr.bones)
            {
                Transform found = TransformUtility.FindTransformByName(this.transform, bone.gameObject.name);
                if (found == null)
                {
                    Debug.LogFormat("Bone not found: {0}. Will be added", bone.gameObject.name);
                    found = AppendBone(bone, this.transform);
                }
                else if (appendedByOthers.Remove(found.gameObject))
                    avatarInfo.IncreaseBoneRef(found.gameObject);
                // Null slots from failed grafts stay in place, keeping the array aligned with the
                // mesh's bind poses.
                newBones.Add(found);
            }
            // Looked up after grafting, so an appended root is found; an unknown name leaves
            // rootBone null.
            Transform root = TransformUtility.FindTransformByName(this.transform, smr.rootBone.gameObject.name);
            smr.rootBone = root;

            // Moved out so it survives when the instance is destroyed below.
            smr.gameObject.transform.parent = this.transform;
            smr.bones = newBones.ToArray();
            gameObjects.Add(smr.gameObject);
            renderers.Add(smr);

            // sharedMaterials are the material assets, so the keyword change reaches every
            // renderer using them.
            Material[] mats = smr.sharedMaterials;
            foreach (Material mat in mats) {
                if (mat == null)
                    continue;
                mat.DisableKeyword("SHADING_QUALITY_LOW");
                mat.DisableKeyword("SHADING_QUALITY_MEDIUM");
                mat.EnableKeyword("SHADING_QUALITY_HIGH");
            }
            materials.Add(mats);

            smr.updateWhenOffscreen = true;
        }

        info.asset = asset;
        info.gameObjects = gameObjects.ToArray();
        info.renderers = renderers.ToArray();
        info.materials = materials.ToArray();
        if (asset.Part == "hair")
        {
            info.HairSubType = hairID;
        }
        avatarInfo.AddPart(asset.Part, info);

        // Destroys what is left of the prefab copy, including its bones that were matched to
        // existing ones rather than grafted.
        DestroyImmediate(instance);

        this.UpdateHairSubType();

		receiveShadowsOnNear(showDetailShadow);

        return info;
    }

	/// <summary>
	/// Static, so one setting is shared by every assembler.
	/// </summary>
	public static bool showDetailShadow = true;

	/// <summary>
	/// Applies the flag to the stored renderers, skipping destroyed ones, and remembers it for
	/// later parts.
	/// </summary>
	public void receiveShadowsOnNear(bool b_receiveShadows) {
		
		if (bodyPartRenderer != null) {
			foreach (SkinnedMeshRenderer smr in bodyPartRenderer) {
				if (smr != null) {
					smr.receiveShadows = b_receiveShadows;
				}
			}
		}

		if (facePartRenderer != null) {
			foreach (SkinnedMeshRenderer smr in facePartRenderer) {
				if (smr != null) {
					smr.receiveShadows = b_receiveShadows;
				}
			}
		}
		
		if (hairPartRenderer != null) {
			foreach (SkinnedMeshRenderer smr in hairPartRenderer) {
				if (smr != null) {
					smr.receiveShadows = b_receiveShadows;
				}
			}
		}

		showDetailShadow = b_receiveShadows;

	}

    /// <summary>
    /// Rebuilds the hair when the variant the current hat calls for differs from the one built.
    /// Trace: adding a hat of HelmetType 1 while hair with two prefabs has HairSubType 0 removes
    /// the hair, which finds no hair on its own check. It then sets the hair again, which picks
    /// variant 1, so its own call here finds a match and the recursion stops.
    /// </summary>
    private void UpdateHairSubType()
    {
        AvatarPartInfo partInfo = avatarInfo.GetPartIfExisting("hair");
        if (partInfo == null)
            return;

        int helmetType = 0;
        AvatarPartInfo helmet = avatarInfo.GetPartIfExisting("hat");
        if (helmet != null)
        {
            helmetType = helmet.asset.HelmetType;
        }

        // A type beyond HairPrefabs shows variant 0, as SetAvatarPart picks it.
        if (helmetType >= partInfo.asset.HairPrefabs.Length)
            helmetType = 0;
        if (helmetType != partInfo.HairSubType)
        {
            this.RemoveAvatarPart(partInfo);
            this.SetAvatarPart(partInfo.asset);
        }
    }

    /// <summary>
    /// Makes the avatar match DefaultAvatarParts. Parts whose name is not among the defaults are
    /// removed first, then each default is set, replacing any existing part of that name.
    /// </summary>
    public void ApplyDefaultAvatar()
    {
        HashSet<string> targetParts = new HashSet<string>();
        foreach (AvatarPart part in DefaultAvatarParts)
        {
            if (part == null)
                continue;

            targetParts.Add(part.Part);
        }

        List<string> partsToRemove = new List<string>();
        for (int i = 0; i < avatarInfo.AvatarParts_Key.Count; i++)
        {
            string part = avatarInfo.AvatarParts_Key[i];
            if (!targetParts.Contains(part))
            {
                partsToRemove.Add(part);
            }
        }

        foreach (string part in partsToRemove)
        {
            RemoveAvatarPart(part);
        }

        foreach (AvatarPart part in DefaultAvatarParts)
        {
            if (part == null)
                continue;
            SetAvatarPart(part);
        }
    }
    // Use this for initialization
    void Start()
    {   
	}

    // Update is called once per frame
    void Update()
    {
    }
}
