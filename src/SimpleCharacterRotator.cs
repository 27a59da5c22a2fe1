/*
 * Turns a character about its vertical axis with one-finger drags. A double tap or a two-finger
 * pinch switches the main camera between two positions, all handled in Update. Any touch that hits
 * a UI graphic on MainCanvas is dropped before gesture handling. A drag moves TargetYAngle, and
 * the transform eases toward it with SmoothDampAngle both while dragging and after all fingers
 * lift, carrying DTargetYAngle as the damping velocity between frames. Camera switches go through
 * the CameraPosSwitcher on MainCamera and toggle near shadow reception on the sibling
 * AvatarAssembler: off for camera 1, on for camera 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleCharacterRotator : MonoBehaviour
{
    /// <summary>
    /// 绕y周旋转
    /// </summary>
    public Transform CharacterTransform;

    /// <summary>
    /// 角色原始角度
    /// </summary>
    private float TargetYAngle;

    /// <summary>
    /// y角度 系统参数
    /// </summary>
    private float DTargetYAngle;

    /// <summary>
    /// 旋转速度
    /// </summary>
    public float CharRotateSpeed = 3000f;

    /// <summary>
    /// Scratch value holding the absolute gap between TargetYAngle and the current yaw, recomputed
    /// on each pass of the unwrap loop in the drag branch.
    /// </summary>
    private float AngleGap;

    public SkinnedMeshRenderer SMR;

    public EventSystem EventSys;
    /// <summary>
    /// Its GraphicRaycaster decides whether a touch lands on the UI, so the canvas must have one.
    /// </summary>
    public Canvas MainCanvas;

    /// <summary>
    /// Margin added to one squared finger distance in isEnlarge, so the spread must change by more
    /// than this to count.
    /// </summary>
    public static float MIN_ZOOM_DISTANCE = 1f;
    /// <summary>
    /// Largest distance in screen pixels between touch-down and release for a touch to count as a
    /// tap toward a double tap.
    /// </summary>
    private static float MAX_DOUBLE_CLICK_DISTANCE = 8f;

    /// <summary>
    /// Must carry a CameraPosSwitcher, which both the double tap and the pinch fetch from it.
    /// </summary>
    public Camera MainCamera;
    private Vector2 oldPosition1 = Vector2.zero;
    private Vector2 oldPosition2 = Vector2.zero;
    /// <summary>
    /// Where the current single touch began, compared with the release point to decide whether it
    /// was a tap.
    /// </summary>
    private Vector2 fOldOneClickPosition = Vector2.zero;

    /// <summary>
    /// Set when a tap completes; a following touch-down within 0.5 s of t1 while this is set
    /// toggles the camera.
    /// </summary>
    private bool bIsOneClick = false;
    /// <summary>
    /// Finger spread at the start of a two-finger touch or at the last camera switch; pinch
    /// direction is judged against it.
    /// </summary>
    private float fOldLength = 0f;

    public ColorTextureControl ctc = null;
    /// <summary>
    /// t1 is the time of the previous touch-down that may open a double tap (0 when reset); t2 is
    /// the time of the current touch-down.
    /// </summary>
    float t1 = 0;
    float t2 = 0;
    /// <summary>
    /// True from a one-finger Began until its End or Cancel; Moved phases arriving without it are
    /// ignored.
    /// </summary>
    bool bIsSingleBegin = false;

    void Start()
    {
        // Seeds the target with the starting yaw so the idle easing holds the character where it
        // was placed.
        if (CharacterTransform!=null)
        {
            TargetYAngle = CharacterTransform.rotation.eulerAngles.y;
        }
    }

    void Update()
    {
        if (Input.touchCount == 1)
        {
            bool _isClickOnGUI=false;

            // Builds a pointer event at the touch position and raycasts only MainCanvas; any hit
            // returns, so scrolling a list does not rotate the character.
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            
            pointerData.position = Input.GetTouch(0).position;
            var _graphicRay = MainCanvas.GetComponent<GraphicRaycaster>();
            List<RaycastResult> _results = new List<RaycastResult>();
            
            _graphicRay.Raycast(pointerData, _results);
            _isClickOnGUI = _results.Count>0;
            if (_isClickOnGUI) return;

            // A finger that moves without a fresh Began, such as one left on screen after a pinch,
            // does not rotate the character.
            if(Input.GetTouch(0).phase == TouchPhase.Moved&&!bIsSingleBegin)            
            {
                return;
            }
            //触摸开始
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // The check below compares this time with t1 to detect a second touch-down within
                // 0.5 s after a completed tap; for example, t1 = 3.2 and t2 = 3.5 give 0.3, which
                // toggles the camera.
                t2 = Time.time;
                bIsSingleBegin = true;
                
                oldPosition1 = Input.GetTouch(0).position;

                fOldOneClickPosition = Input.GetTouch(0).position;

                    //还有一指是否开始
                    if (bIsOneClick == true && t2 - t1 < 0.5f)
                    {
                        //确认相机轨迹
                        CameraPosSwitcher _cameraPosSwitcher = MainCamera.GetComponent<CameraPosSwitcher>();

                        // Index 0 switches to 1 with near shadows off, and any other index
                        // switches to 0 with near shadows on.
                        if (_cameraPosSwitcher.curCamIndexNum() == 0)
                        {
                            _cameraPosSwitcher.ToCamera(1);

                            AvatarAssembler _AvatarAssembler = GetComponent<AvatarAssembler>();
                            if (_AvatarAssembler)
                            {
                                _AvatarAssembler.receiveShadowsOnNear(false);


                            }
                        }
                        else
                        {
                            _cameraPosSwitcher.ToCamera(0);

                            AvatarAssembler _AvatarAssembler = GetComponent<AvatarAssembler>();
                            if (_AvatarAssembler)
                            {
                                _AvatarAssembler.receiveShadowsOnNear(true);

                            }
                        }
                        // Clearing both makes a third tap start a new pair instead of toggling
                        // again.
                        t1 = 0;
                        bIsOneClick = false;
                        return;
                    }
                    else
                    {

                        // With no double tap, this touch-down becomes the reference time for the
                        // next one.
                        t1 = t2;
                    }
                
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)//触摸中
            {
                // The drag delta is divided by the screen width capped at 720, then multiplied by
                // -CharRotateSpeed. For example, 7.2 px on a 1080-wide screen gives 7.2 / 720 =
                // 0.01, and 0.01 × -3000 = -30 degrees, so a rightward drag gives a negative turn.
                float rotationAmount = 0;
                Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
                oldPosition1 = Input.GetTouch(0).position;
                float curwidth = Screen.width;
                curwidth = Mathf.Min(720, curwidth);
                deltaPos /= curwidth;
                rotationAmount = (deltaPos.x * -CharRotateSpeed);

                // The per-frame step is clamped to ±80 degrees before it is added to the target.
                if (CharacterTransform!=null)
                {

                    //旋转速度限制
                    if (rotationAmount > 80)
                    {   //限制横向速度
                        rotationAmount = 80;
                    }
                    else if (rotationAmount < -80)
                    {   //限制横向速度
                        rotationAmount = -80;
                    }


                    Vector3 rotationAngle = CharacterTransform.rotation.eulerAngles;
                    float charYAngle = rotationAngle.y;

                    //获得旋转后的平滑角度
                    for (; ; )
                    {
                        // eulerAngles.y lies between 0 and 360, so the target is shifted by whole
                        // turns until it is within 150 degrees of the current yaw. For example,
                        // target 350 and yaw 10 give a gap of 340, the target becomes -10, and the
                        // gap is 20.
                        AngleGap = Mathf.Abs(TargetYAngle - charYAngle);
                        if (AngleGap > 150f)
                        {
                            if (TargetYAngle > charYAngle)
                            {
                                TargetYAngle -= 360f;
                            }
                            else
                            {
                                TargetYAngle += 360f;
                            }

                        }
                        else
                        {
                            break;
                        }
                    }
                    // After the step is added, the target is kept within 150 degrees on either
                    // side of the current yaw.
                    TargetYAngle += rotationAmount;


                    //两边旋转限制
                    if (TargetYAngle > charYAngle + 150)
                    {
                        TargetYAngle = charYAngle + 150;
                    }
                    else if (TargetYAngle < charYAngle - 150)
                    {
                        TargetYAngle = charYAngle - 150;
                    }

                    // Eases the yaw toward the target with a 0.05 s smooth time and at most 1000
                    // degrees per second; X and Z keep their current values.
                    rotationAngle.y = Mathf.SmoothDampAngle(charYAngle, TargetYAngle, ref DTargetYAngle, 0.05f, 1000f, Time.deltaTime);
                    CharacterTransform.rotation = Quaternion.Euler(rotationAngle);
                    
                }           
                return;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                if (bIsSingleBegin)
                {
                    bIsSingleBegin = false;
                }
                // A release less than 8 px from the touch-down point counts as a tap and arms the
                // double tap.
                if (Vector2.Distance(Input.GetTouch(0).position, fOldOneClickPosition) < MAX_DOUBLE_CLICK_DISTANCE && bIsOneClick!=true)
                {

                    bIsOneClick = true;
                }
            }
        }
        else if (Input.touchCount > 1)
        {
            // Zeroing t1 makes the next touch-down's gap to t1 equal to the time since startup, so
            // a pinch normally breaks a pending double tap.
            t1 = 0;
            // A finger left on screen after the pinch needs a fresh Began to rotate.
            bIsSingleBegin = false;
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                // When either finger begins, the current spread becomes the baseline for the
                // pinch.
                oldPosition1 = Input.GetTouch(0).position;
                oldPosition2 = Input.GetTouch(1).position;
                fOldLength = Vector2.Distance(oldPosition1, oldPosition2);     
                return;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Vector2 tempPosition1 = Input.GetTouch(0).position;
                Vector2 tempPosition2 = Input.GetTouch(1).position;             
                CameraPosSwitcher _cameraPosSwitcher = MainCamera.GetComponent<CameraPosSwitcher>();
                // From camera 0, any spread wider than the baseline switches to camera 1; from
                // camera 1, any narrower spread switches back. The baseline is then reset to the
                // new spread, so the next switch needs movement in the other direction.
                if (_cameraPosSwitcher.curCamIndexNum() == 0)
                {
                    if (Vector2.Distance(tempPosition1, tempPosition2) > fOldLength)
                    {
                        _cameraPosSwitcher.ToCamera(1);

                        AvatarAssembler _AvatarAssembler = GetComponent<AvatarAssembler>();
                        if (_AvatarAssembler)
                        {
                            _AvatarAssembler.receiveShadowsOnNear(false);
                        }


                        oldPosition1 = tempPosition1;
                        oldPosition2 = tempPosition2;
                        fOldLength = Vector2.Distance(tempPosition1, tempPosition2);
                    }
                    else
                    {
                        // Logged when the fingers move in the direction that does not fit the
                        // current camera.
                        Debug.Log("MHUI:Invalid length");
                    }
                }
                else if (_cameraPosSwitcher.curCamIndexNum() == 1)
                {
                    if (Vector2.Distance(tempPosition1, tempPosition2) < fOldLength)
                    {
                        _cameraPosSwitcher.ToCamera(0);

                        AvatarAssembler _AvatarAssembler = GetComponent<AvatarAssembler>();
                        if (_AvatarAssembler)
                        {
                            //4k角色阴影
                            _AvatarAssembler.receiveShadowsOnNear(true);

                        }


                        oldPosition1 = tempPosition1;
                        oldPosition2 = tempPosition2;
                        fOldLength = Vector2.Distance(tempPosition1, tempPosition2);
                        
                    }
                    else
                    {
                        Debug.Log("MHUI:Invalid length");
                    }
                }                   
            }
        }
        else if (CharacterTransform != null)
        {
            // With no touch, easing continues, so the character settles on TargetYAngle after the
            // finger lifts.
            Vector3 rotationAngle = CharacterTransform.rotation.eulerAngles;
            float charYAngle = rotationAngle.y;
            rotationAngle.y = Mathf.SmoothDampAngle(charYAngle, TargetYAngle, ref DTargetYAngle, 0.05f, 1000f, Time.deltaTime);
            CharacterTransform.rotation = Quaternion.Euler(rotationAngle);
        }
        
    }

    //对角度进行限制函数，防止镜头反转  
    static float ClampAngle(float angle, float min, float max)
    {
        // Wraps the angle by one turn when it lies beyond ±360, then clamps it. For example, 370
        // with limits -30 and 30 gives 10.
        if (angle < -360)  //角度在(-360,360)度之间  
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);   //限制对象和最小，最大值  
    }

    /// <summary>
    /// Compares squared spreads of the old and new finger pairs. With bSoom == 1 it returns 0 when
    /// the fingers closed by more than MIN_ZOOM_DISTANCE, otherwise -1. For any other bSoom it
    /// returns 1 when they opened by more than the margin, otherwise -1. For example, spreads of 10
    /// and 12 give 100 and 144; with bSoom 0, 101 &lt; 144 returns 1.
    /// </summary>
    static int isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2, int bSoom)
    {
        float leng1 = (oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y);
        float leng2 = (nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y);
        if (bSoom == 1)
        {
            if (leng1 > leng2 + MIN_ZOOM_DISTANCE)
            {
                //描述太窄
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            if (leng1 + MIN_ZOOM_DISTANCE < leng2)
            {
                //描述太宽
                return 1;
            }
            else
            {
                return -1;
            }
        }    	
    }	
}
