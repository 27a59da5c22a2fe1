/*
 * Builds a tree of weighted effectors mirroring the FXL profile's effector tree, turns those
 * weights into per-bone rotation and position offsets, and writes them onto the face bones.
 * Initialize, run from Start, builds the tree once. SetWeight changes one node by path and calls
 * UpdateWeights, which multiplies weights down the tree, sums them per bone and layers each offset
 * onto the bone's captured rest pose. LateUpdate copies the cached pose into the bone transforms
 * every frame. Bone effectors are shared per effector asset and offset entries per bone transform,
 * so several controls can drive one bone.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaceCustomizer : MonoBehaviour
{
	//Effector表示Bone/GroupEffector的权重及相关信息。
	public class Effector
	{
		public bool Hide;
		public bool LeafController;
		public EffectorType Type;
		public float Weight;
		public float DefaultWeight;

		public bool WeightAdjustable = true;
		//Effector参数引用。
		public FXLEffector EffectorAsset;

		//GroupEffector的子Effector
		public Effector[] SubEffectors;
		//BoneEffector特有，指向BoneEffector对象。
		public BoneEffector BoneEffector;

		//恢复权值为资源默认值。
		public void ResetWeight()
		{
			Weight = DefaultWeight;

			if (SubEffectors != null)
			foreach (var subeff in SubEffectors)
				subeff.ResetWeight();
		}
	}

	//FXL资源对象
	public FXLObject FXLProfile;
	//脸部骨骼根节点，为空则使用自身Transform取代
	public Transform BaseTransform;

	//根Effector
	public Effector RootEffector;

	//权值各自乘，以代替先乘后叠加模式。
	public bool DoubleWeightRange;

	//Effector包含的骨骼列表。
	[System.NonSerialized]
	public List<BoneEffector> BoneEffectors = new List<BoneEffector>();

	//每个骨骼一个偏移信息
	[System.NonSerialized]
	public List<BoneOffsetInfo> BoneOffsetInfos = new List<BoneOffsetInfo>();

	//是否已经调用过Initialize方法
	private bool initialized;

	//脸部骨骼根节点，如果没有定义则使用自身Transform。
	Transform CharXform
	{
		get
		{
			return BaseTransform == null ? transform : BaseTransform;
		}
	}

	//根据Bone Effector查找Bone Offset，不存在则创建。（创建目的为根据定义文件排查Bone）
	BoneOffsetInfo GetBoneOffsetInfo(BoneEffector be)
	{
		// Entries are matched by bone transform, so effector assets naming the same bone share one
		// entry and one rest pose.
		var r = BoneOffsetInfos.Find(boc => boc.BoneTransform == be.BoneTransform);

		if (r == null)
		{
			r = new BoneOffsetInfo();
			r.BoneTransform = be.BoneTransform;
			r.EffectorAsset = be.EffectorAsset;

			//骨骼节点存在则处理。`CharXform`路径上没有对应节点就意味着模型不支持。
			if (r.BoneTransform != null)
			{
				// The rest pose is the bone's local pose at first lookup; a bone that isn't found
				// gets an entry that is never listed, so LateUpdate never writes to it.
				r.BasePos = r.BoneTransform.localPosition;
				r.BaseRot = r.BoneTransform.localRotation;

				r.BonePosOffsetCache = r.BasePos;
				r.BoneRotOffsetCache = r.BaseRot;
				//添加到BoneOffset列表。
				BoneOffsetInfos.Add(r);
			}
		}

		return r;
	}

	//根据FXLEffector查找Bone Effector，不存在则创建。
	BoneEffector GetBoneEffector(FXLEffector fxlEff)
	{
		var boneXform = TransformUtility.FindTransformByName(CharXform, fxlEff.BoneName);
		// Matched by asset reference, so an asset reached through two tree paths gets one
		// BoneEffector whose weight sums both.
		var be = BoneEffectors.Find(b => b.EffectorAsset == fxlEff);
		if (be == null)
		{
			be = new BoneEffector();
			be.EffectorAsset = fxlEff;
			be.BoneTransform = boneXform;
			if (!string.IsNullOrEmpty(fxlEff.CoordsysBoneName))
			{
				if (fxlEff.CoordsysBoneName.ToLower() == "$root")
					be.CoordsysTransform = CharXform;
				else
					be.CoordsysTransform = TransformUtility.FindTransformByName(CharXform, fxlEff.CoordsysBoneName);
			}
			be.BoneOffsetCache = GetBoneOffsetInfo(be);
			//添加到Bone Effector列表。
			BoneEffectors.Add(be);
		}

		return be;
	}

	//递归函数以构建（FaceCustomizer.Effector树）Effector树（仿FXLEffector树），boneCtrl=true表示父Effect.Name为"BoneControls"类型。
	Effector CreateEffector(FXLEffector fxlEff, bool boneCtrl)
	{
		// A null asset, like any type other than "bone" or "group", yields a node whose Type
		// defaults to Group with no children and weight 0, so accumulation passes over it.
		var r = new Effector();
		r.EffectorAsset = fxlEff;
		if (fxlEff == null)
			return r;

		// Bone nodes pass their parent's weight through at a fixed 1, except under a group named
		// "BoneControls", where they start at 0.
		if (fxlEff.Type == "bone")
		{
			r.Weight = 1;
			r.DefaultWeight = 1;
			r.Hide = true;
			r.WeightAdjustable = false;
			r.Type = EffectorType.Bone;
			r.BoneEffector = GetBoneEffector(fxlEff);

			if (boneCtrl)
			{
				r.Weight = 0;
				r.DefaultWeight = 0;
			}
		}
		else if (fxlEff.Type == "group")
		{
			r.Type = EffectorType.Group;
			//标识LeafController为：子全是bone Effector
			var leafController = true;
			var isBoneControls = fxlEff.Name == "BoneControls";
			r.SubEffectors = new Effector[fxlEff.Controllers.Count];
			for (var i = 0; i < r.SubEffectors.Length; ++i)
			{
				r.SubEffectors[i] = CreateEffector(fxlEff.Controllers[i].Effector, isBoneControls);
				// A controller with no effector asset is an empty slot and does not count.
				if (r.SubEffectors[i].EffectorAsset != null && r.SubEffectors[i].EffectorAsset.Type != "bone")
					leafController = false;
			}
			// A group whose non-empty children are all bones, or that has no children, is a leaf
			// control starting at 0 (no deformation) and adjustable; other groups are fixed at 1
			// and only pass weight through.
			r.LeafController = leafController;
			if (leafController)
			{
				r.DefaultWeight = r.Weight = 0;
				r.WeightAdjustable = true;
			}
			else
			{
				r.DefaultWeight = r.Weight = 1;
				r.WeightAdjustable = false;
			}
			//反正"BoneControls"不会Adjustable
			if (fxlEff.Name == "BoneControls")
			{
				r.DefaultWeight = r.Weight = 1;
				r.Hide = true;
				r.WeightAdjustable = false;
			}
		}
		return r;
	}

	//初始化Effector，调用CreateEffector创建Effector树，排序。
	void InitializeEffectors()
	{
		if (FXLProfile == null)
		{
			return;
		}

		// Bone effectors are rebuilt from the tree; the sort by asset name fixes the order in
		// which UpdateWeights layers offsets that share a bone.
		BoneEffectors.Clear();

		//通过FXL文件构建根节点和子节点
		RootEffector = CreateEffector(FXLProfile.RootEffector, false);
		//根据骨骼名排序
		BoneEffectors.Sort((lhs, rhs) => lhs.EffectorAsset.Name.CompareTo(rhs.EffectorAsset.Name));
	}

	void AccumulateWeights(float curWeight, Effector eff)
	{
		//Group：权重乘以当前权重后传给子Effector
		if (eff.Type == EffectorType.Group && eff.SubEffectors != null)
		{
			// Example: root 1 × non-leaf group 1 × leaf control 0.5 gives 0.5, added to each child
			// bone's sum.
			var subWeight = eff.Weight * curWeight;

			foreach(var subeff in eff.SubEffectors)
				AccumulateWeights(subWeight, subeff);
		}
		//Bone：累加`eff.Weight * curWeight`
		else if (eff.Type == EffectorType.Bone)
		{
			eff.BoneEffector.BoneWeightCache += eff.Weight * curWeight;
		}
	}

	public void UpdateWeights()
	{
		foreach (var be in BoneEffectors)
		{
			// Sums and pose caches are reset first, otherwise each call would add onto the
			// previous result.
			be.BoneWeightCache = 0;
		}

		foreach (var boc in BoneOffsetInfos)
		{
			boc.BonePosOffsetCache = boc.BasePos;
			boc.BoneRotOffsetCache = boc.BaseRot;
		}

		AccumulateWeights(1, RootEffector);

		foreach (var be in BoneEffectors)
		{
			// bq and bp come from the shared entry after earlier effectors on the same bone have
			// updated it, so offsets on one bone stack in list order.
			var boc = be.BoneOffsetCache;
			var bq = boc.BoneRotOffsetCache;
			var bp = boc.BonePosOffsetCache;

			//计算旋转变化量（四元数）

			Quaternion q;
			// Quaternion.Lerp clamps its factor to 0–1, so here a summed weight above 1 acts as 1,
			// and a negative sum blends toward the inverse rotation instead.
			if (!DoubleWeightRange)
			{
				//权重为0时不应产生影响，但是若修脸方提供的默认四元数对应的euler不是(0,0,0)，所以我们需要进行插值
				if (be.BoneWeightCache >= 0)
					q = Quaternion.Lerp(Quaternion.identity, MathUtil.EulerToQuat(be.EffectorAsset.RotOffset), be.BoneWeightCache);
				else
					q = Quaternion.Lerp(Quaternion.identity, Quaternion.Inverse(MathUtil.EulerToQuat(be.EffectorAsset.RotOffset)), -be.BoneWeightCache);
			}
			else
			{
				// The radian Euler angles are scaled directly, so weights beyond ±1 extend the
				// rotation further.
				q = MathUtil.EulerToQuat((be.EffectorAsset.RotOffset) * be.BoneWeightCache);
			}
			//计算位移变化量
			var p = (be.EffectorAsset.PosOffset) * be.BoneWeightCache;
			// The offset is scaled by the summed weight and its y and z swapped: weight 0.5 on (0,
			// 2, 0) gives (0, 1, 0), then (0, 0, 1).
			var t = p.y;
			p.y = p.z;
			p.z = t;

			//坐标变换
			// A bone missing from the model has no offset entry, so it is not converted.
			if (be.CoordsysTransform != null && be.BoneTransform != null)
			{
				//local to world to local
				p = be.CoordsysTransform.localToWorldMatrix.MultiplyVector(p);
				// MultiplyVector ignores translation, so only the direction is carried from the
				// coordinate bone's space into the bone's local space.
				p = be.BoneTransform.worldToLocalMatrix.MultiplyVector(p);
			}
			//目标四元数 = 最终旋转变化量Q * 原始缓冲四元数BQ
			boc.BoneRotOffsetCache = q * bq;

			//目标向量 = 原始缓冲四元数BQ * 最终变化量(nP) + 缓冲位置B
			boc.BonePosOffsetCache = bq * p + bp;
		}
	}

	public void SetWeight(string weightPath, float weight)
	{
		var eff = GetEffectorByPath(weightPath);
		if (eff == null)
		{
			Debug.LogFormat("Cannot found effector by path \"{0}\"", weightPath);
			return;
		}
		//找到目标`Effector`。
		eff.Weight = weight;

		UpdateWeights();
	}

	Effector GetEffectorByPath(string path)
	{
		// Split on either slash with empties dropped, so "/A/B" and "A\B" reach the same node and
		// an empty path returns the root; every name but the last must resolve to a group.
		var names = path.Split(new char[] { '/', '\\' }, System.StringSplitOptions.RemoveEmptyEntries);
		var eff = RootEffector;

		foreach (var name in names)
		{
			var found = false;
			foreach (var cur in eff.SubEffectors)
			{
				if (cur.EffectorAsset != null && cur.EffectorAsset.Name == name)
				{
					eff = cur;
					found = true;
					break;
				}
			}
			if (found)
				continue;
			else
			{
				//未找到则返回null。
				return null;
			}
		}
		//超过循环后，找到最终结果。
		return eff;
	}

	//参见SetWeight，不同之处仅为不调用UpdateWeights()和获取值。
	public float GetWeight(string weightPath)
	{
		var eff = GetEffectorByPath(weightPath);
		Debug.Log("weightPath  " + weightPath);
		if (eff == null)
		{
			Debug.LogFormat("Cannot found effector by path \"{0}\"", weightPath);
			return 0.0f;
		}
		else
		{
			return eff.Weight;
		}
	}

	//Effector的类型为Group或Bone。
	public enum EffectorType
	{
		Group = 0,
		Bone = 1,
	}

	//Bone专有的信息。
	public class BoneEffector
	{
		public FXLEffector EffectorAsset;
		public Transform BoneTransform;
		public Transform CoordsysTransform;	//坐标系骨骼，为空表示本地坐标空间。
		public float BoneWeightCache;
		public BoneOffsetInfo BoneOffsetCache;	//此骨骼的偏移信息。
	}

	//骨骼偏移信息，提供实时更新支持。
	public class BoneOffsetInfo
	{
		public FXLEffector EffectorAsset;
		public Transform BoneTransform;

		public Vector3 BasePos;
		public Quaternion BaseRot;

		//基本上称为目标四元数、目标向量。
		public Vector3 BonePosOffsetCache = Vector3.zero;
		public Quaternion BoneRotOffsetCache = Quaternion.identity;
	}

	// Use this for initialization
	public void Initialize()
	{
		// The flag keeps the tree from being built twice when Initialize is called before or after
		// Start.
		if (!initialized)
		{
			InitializeEffectors();
			initialized = true;
		}
	}

	void Start()
	{
		//Scene启动时立即初始化。
		Initialize();
	}

	void LateUpdate()
	{
		//游戏循环的最后一个阶段将BoneOffsetInfos列表中维护的结构载入BoneTransform。
		foreach (var boc in BoneOffsetInfos)
		{
			// Written after animation each frame, so these bones show the cached offset pose in
			// place of any animated one.
			var xform = boc.BoneTransform;
			xform.localRotation = boc.BoneRotOffsetCache;
			xform.localPosition = boc.BonePosOffsetCache;
		}
	}
}
