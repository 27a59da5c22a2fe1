/*
 * Renders the scene at a fraction of screen resolution. At a reduced size a child camera copying
 * the main camera draws into a point-filtered RenderTexture shown through UIImage; at full size
 * that camera and texture are removed, the image hidden, and the main camera draws every layer
 * itself. Setting Scale rebuilds the setup at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiResolutionRender : MonoBehaviour {
    /// <summary>
    /// The range limits only the inspector; values set through Scale are not clamped.
    /// </summary>
    [Range(0.1f, 1f)]
    public float DefaultScale = 1f;

    public RawImage UIImage;

    int currentWidth;
    int currentHeight;
    float currentScale = 1f;
    RenderTexture currentRenderTexture;
    Camera renderCamera;

    public float Scale
    {
        get
        {
            return currentScale;
        }
        set
        {
            currentScale = value;
            UpdateScale();
        }
    }

    void Start()
    {
        currentHeight = Screen.width;
        currentWidth = Screen.height;
        currentScale = DefaultScale;
        UpdateScale();
    }

    void UpdateScale()
    {
        // Sizes are truncated, so a scale just under 1 still takes the reduced path: 1920 × 0.999
        // gives 1918.
        var newWidth = (int)(Screen.width * currentScale);
        var newHeight = (int)(Screen.height * currentScale);

        // Unchanged sizes return early, so repeated sets rebuild nothing.
        if (newWidth == currentWidth && newHeight == currentHeight)
            return;

        currentWidth = newWidth;
        currentHeight = newHeight;

        if (newWidth == Screen.width && newHeight == Screen.height)
        {
            if (renderCamera != null)
            {
                DestroyImmediate(renderCamera.gameObject);
                renderCamera = null;
            }
            UIImage.texture = null;
            if (UIImage.gameObject.activeSelf)
                UIImage.gameObject.SetActive(false);
            if (currentRenderTexture != null)
            {
                Destroy(currentRenderTexture);
                currentRenderTexture = null;
            }

            var mainCamera = GetComponent<Camera>();
            // −1 sets every bit of the culling mask, so the main camera renders all layers again.
            mainCamera.cullingMask = -1;
        }
        else
        {
            // A new texture is made for each size, and the old one is destroyed first so it isn't
            // left behind.
            if (currentRenderTexture != null)
            {
                Destroy(currentRenderTexture);
                currentRenderTexture = null;
            }
            currentRenderTexture = new RenderTexture(newWidth, newHeight, 16, RenderTextureFormat.ARGB32);
            currentRenderTexture.filterMode = FilterMode.Point;
            currentRenderTexture.wrapMode = TextureWrapMode.Clamp;
            currentRenderTexture.useMipMap = false;
            if (renderCamera == null)
            {
                GameObject newRenderCameraGameObject = new GameObject(gameObject.name + "_Render", typeof(Camera));
                renderCamera = newRenderCameraGameObject.GetComponent<Camera>();
                // Parented at zero offset so the render camera follows the main camera's movement.
                renderCamera.transform.parent = transform;
                renderCamera.transform.localPosition = Vector3.zero;
                renderCamera.transform.localRotation = Quaternion.identity;
                renderCamera.transform.localScale = Vector3.one;
            }

            var mainCamera = GetComponent<Camera>();
            renderCamera.CopyFrom(mainCamera);
            // Clip planes are set after CopyFrom, so the reduced view draws only 0.1 to 10 units
            // from the camera.
            renderCamera.nearClipPlane = 0.1f;
            renderCamera.farClipPlane = 10f;
            renderCamera.ResetAspect();

            renderCamera.targetTexture = currentRenderTexture;
            if (!UIImage.gameObject.activeSelf)
                UIImage.gameObject.SetActive(true);
            UIImage.texture = currentRenderTexture;
        }
    }
    

	void Update () {

       
	}
}
