/*
 * Every frame, searches all skinned mesh renderers under this object again. For any still set to
 * cast shadows with mode On, it turns off shadow casting and receiving and limits skinning to one
 * bone per vertex. Renderers already changed no longer match, and renderers added later are
 * handled on the next frame.
 */
using UnityEngine;

public class AddBackgroundTemp : MonoBehaviour {

    private SkinnedMeshRenderer[] smr;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        smr = GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (var item in smr)
            if (item.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.On)
            {
                item.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                item.receiveShadows = false;
                item.quality = UnityEngine.SkinQuality.Bone1;
            }
    }
}
