/*
 * Turns touch gestures into rotations of a model or local moves of the main camera, chosen per
 * axis by leftRight and upDown. Each frame, Update counts touches: SetFingerID tracks up to two
 * finger IDs and the gesture phase, one finger runs FingerSlideLogic, two fingers run the pinch
 * zoom in FingerScaleLogic, and no fingers lets CampLogic coast on the stored velocities until
 * they decay to zero. Camera moves are clamped by limits that UpdateConstraintData derives from
 * the model's BoxCollider and the camera's depth. Hitting a horizontal limit plays a short DOTween
 * bounce in Buffer.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Controller : MonoBehaviour
{
    public static Controller cmd = null;
    public GameObject model;
    /// <summary>
    /// RotateModel makes horizontal drags turn the model; any other value moves the camera along
    /// local x.
    /// </summary>
    public ControlType leftRight;
    /// <summary>
    /// MoveCam makes vertical drags move the camera along local y; RotateModel tilts the model
    /// instead.
    /// </summary>
    public ControlType upDown;
    public Vector3 J_POS_FIRST;
    public Quaternion J_ROT_FIRST;
    /// <summary>
    /// Start overwrites this with 1, so the rotation velocity stored from a drag is pixels per
    /// second.
    /// </summary>
    private float J_PAN_SPEED = 0.25f;
    /// <summary>
    /// Degrees of model rotation per pixel of horizontal drag in phase 1.
    /// </summary>
    private float J_FIN_SPEED = 2f;
    public float J_CAMMOVE_SPEED = 2f;
    public float J_SCALE_SPEED = 1.2f;
    /// <summary>
    /// Camera local z is kept between -J_MAX_CAM_Z and -J_MIN_CAM_Z, which is -10 to -2 by default.
    /// </summary>
    public float J_MIN_CAM_Z = 2f;
    public float J_MAX_CAM_Z = 10f;
    /// <summary>
    /// Per-second decay of mcoVertical while it coasts a model rotation.
    /// </summary>
    public float J_CAMP_SPEED = 1000f;
    /// <summary>
    /// Per-second decay of the coasting speed when the camera itself is moving.
    /// </summary>
    public float J_DAMP_MOVE = 10f;
    /// <summary>
    /// Distance the bounce moves the camera off a limit; the tween lasts J_END_DAMP_TIME each way.
    /// </summary>
    public float J_END_DAMP_LENGTH = 0.05f;
    public float J_END_DAMP_TIME = 0.1f;
    private Transform trEn;
    private Camera camMain;
    private Transform trCam;
    private int mcnTouchCount;
    private int mcnFingerID_1;
    private int mcnFingerID_2;
    /// <summary>
    /// Number of fingers currently held in the two ID slots, from 0 to 2.
    /// </summary>
    private int mcnValidCount;
    private Vector3 mcvTchPos1;
    private Vector3 mcvTchPos2;
    /// <summary>
    /// Squared distance between the two tracked fingers in the last frame, used as the pinch
    /// baseline.
    /// </summary>
    private float mcoDist;
    private float J_X_MOVE_DELTA = 1f;
    private float J_Y_MOVE_DELTA = 1f;
    /// <summary>
    /// Threshold on the per-frame change of the squared finger distance: fingers 100 px apart
    /// moving to 110 px change it by 2100, which is enough to zoom.
    /// </summary>
    private float J_SQR_MIN_SCALE_DELTA = 2000f;
    /// <summary>
    /// These bounds are recomputed from the model's BoxCollider in InitConstraintData.
    /// </summary>
    private float J_MAX_Y = 10f;
    private float J_MIN_Y = -10f;
    private float J_MAX_X = 10f;
    private float J_MIN_X = -10f;
    private Tweener t1;
    private Tweener t2;
    public bool HConstraint = true;
    public bool VConstraint = true;
    /// <summary>
    /// Vertical camera limits; CampLogic clamps to plus or minus curMaxY and does not use curMinY.
    /// </summary>
    public float curMaxY = 0.4f;
    public float curMinY = -0.4f;
    /// <summary>
    /// Gesture state: 0 undecided, 1 horizontal slide, 2 vertical slide, 3 pinch or locked, 4 free
    /// rotation when rotVertical is set.
    /// </summary>
    private int mcnPhase;
    private Tweener ts;
    /// <summary>
    /// True while a bounce tween plays; camera moves and zoom are skipped until it completes.
    /// </summary>
    private bool oeNoMove;
    /// <summary>
    /// Set when a second finger registers, and cleared when a bounce completes.
    /// </summary>
    private bool oeCanScale;
    /// <summary>
    /// Coasting velocity applied by CampLogic. In model mode it is degrees per second; in camera
    /// mode it is local x units per second.
    /// </summary>
    public float mcoHorizontal;
    private float mcoVertical;
    /// <summary>
    /// Coasting velocity about world x, used only in rotVertical mode.
    /// </summary>
    public float mcoY;
    /// <summary>
    /// Span of camera depth, J_MAX_CAM_Z minus J_MIN_CAM_Z, which is 8 by default.
    /// </summary>
    private float mcoLeght;
    /// <summary>
    /// Horizontal camera limit, scaled with camera depth by UpdateConstraintData.
    /// </summary>
    private float curMaxX;
	// 垂直方向控制xy镜像
	public bool rotVertical = false;
    /// <summary>
    /// Extra factor on vertical camera slides only.
    /// </summary>
    public float VSpeed = 0.1f;

    /// <summary>
    /// No Scale and moveControl
    /// </summary>
    public bool disabledYMove = false,
    disabledXMove = false,
    disabledScale = false;
    //是否添加y轴移动滑动
    public bool MoveForSlide = false;
    public bool IsMove = false;
    public bool IsUp = false;
    private Vector3 startPosForSlideUp;

    void Awake()
    {
        cmd = this;
    }

    // Use this for initialization
    void Start()
    {
        J_FIN_SPEED = 2f;
        J_PAN_SPEED = 1f;

        // Everything below dereferences model, so without one the app asks to quit and setup
        // stops.
        if (model == null)
        {
            Application.Quit();
            return;
        }

        // These values feed Reset. Right after this, all three disabled flags are forced true, so
        // slides and pinch do nothing until other code clears them.
        J_POS_FIRST = model.transform.position;
        J_ROT_FIRST = model.transform.rotation;

        //no scale
        disabledYMove = true; disabledXMove = true; disabledScale = true;
        trEn = model.transform;
        camMain = Camera.main;
        trCam = camMain.transform;
        mcnTouchCount = 0;
        // A value of -1 marks an empty finger slot.
        mcnFingerID_1 = -1; mcnFingerID_2 = -1;
        mcoHorizontal = 0;
        mcoVertical = 0;
        // Needs trEn and trCam, which are assigned above.
        InitConstraintData();
    }

    // Update is called once per frame
    void Update()
    {
        // With more than two touches nothing runs, so coasting pauses and the phase is left as it
        // was.
        mcnTouchCount = Input.touches.Length;
        if (mcnTouchCount <= 2)
        {
            SetFingerID();
            // Phase 3 blocks single-finger slides until SetFingerID resets it to 0, either when a
            // tracked finger ends or when a new first touch begins.
            if (mcnTouchCount == 1 && mcnPhase != 3)
            { //single Touch
                // Any touch over UI, or any touch ending this frame, skips the slide for the whole
                // frame.
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    int fingerId = Input.GetTouch(i).fingerId;

                    if (EventSystem.current.IsPointerOverGameObject(fingerId))
                    {
                        Debug.Log("Touched the UI");
                        return;
                    }
                    else if (Input.touches[i].phase == TouchPhase.Ended)
                    {
                        Debug.Log("end");
                        return;
                    }
                }
                FingerSlideLogic();
            }
            else if (mcnTouchCount == 2)
            {//double Touch
                // Two fingers lock phase 3 even when scaling is disabled.
                mcnPhase = 3;
                if (!disabledScale)
                    FingerScaleLogic();
            }
            else if (mcnTouchCount == 0)
            { //no Touch
                // Coasting runs only when no finger is down.
                CampLogic();
            }
        }
    }

    /// <summary>
    /// Walks the current touches to free slots whose finger ended or was cancelled and to fill
    /// slots with new touches, keeping mcnValidCount in step.
    /// </summary>
    private void SetFingerID()
    {
        int ii = 0; Touch tTouch;
        for (; ii < mcnTouchCount; ++ii)
        {
            tTouch = Input.touches[ii];
            if (tTouch.fingerId == mcnFingerID_1 &&
                (tTouch.phase == TouchPhase.Ended || tTouch.phase == TouchPhase.Canceled))
            {
                mcnFingerID_1 = -1; --mcnValidCount;
                if (mcnPhase == 3) mcnPhase = 0;
            }
            else if (tTouch.fingerId == mcnFingerID_2 &&
                (tTouch.phase == TouchPhase.Ended || tTouch.phase == TouchPhase.Canceled))
            {
                mcnFingerID_2 = -1; --mcnValidCount;
                if (mcnPhase == 3) mcnPhase = 0;
            }
            else if (mcnValidCount == 2)
            {
                // With both slots taken, further new touches are not registered.
                continue;
            }
            else if (tTouch.phase == TouchPhase.Began)
            {
                // A fresh touch stops any horizontal or vertical coasting immediately.
                mcoHorizontal = 0;
                mcoVertical = 0;
                // The phase is reset only when the new touch is the first in the list.
                if (ii == 0)
                    mcnPhase = 0;
                // The first slot is filled when nothing is tracked; otherwise the second slot is
                // used.
                if (mcnValidCount == 0)
                {
                    mcnFingerID_1 = tTouch.fingerId;
                    mcvTchPos1 = tTouch.position;
                }
                else
                {
                    mcnFingerID_2 = tTouch.fingerId;
                    mcvTchPos2 = tTouch.position;
                }
                ++mcnValidCount;
                if (mcnValidCount == 2)
                {
                    // Stores the starting squared distance that FingerScaleLogic compares against.
                    mcoDist = (mcvTchPos1 - mcvTchPos2).sqrMagnitude;
                    oeCanScale = true;
                }
            }
        }
    }

    /// <summary>
    /// Applies the first touch's frame delta according to mcnPhase, deciding the phase on the first
    /// large enough move.
    /// </summary>
    private void FingerSlideLogic()
    {
        Touch tTouch = Input.touches[0];
        float offsetX = tTouch.deltaPosition.x;
        float offsetY = tTouch.deltaPosition.y;

        // The direction is fixed once per gesture by the dominant axis beyond 1 px. For example,
        // (3, 1) gives phase 1, while (0.5, 0.8) stays undecided. With rotVertical set, either
        // axis beyond the threshold gives phase 4.
        if (mcnPhase == 0)
        {
            if (rotVertical)
            {
                if ((Mathf.Abs(offsetX) > J_X_MOVE_DELTA) || (Mathf.Abs(offsetY) > J_Y_MOVE_DELTA))
                    mcnPhase = 4;
            }
            else
            {
                if (Mathf.Abs(offsetX) > Mathf.Abs(offsetY) && Mathf.Abs(offsetX) > J_X_MOVE_DELTA)
                    mcnPhase = 1;
                else if (Mathf.Abs(offsetX) < Mathf.Abs(offsetY) && Mathf.Abs(offsetY) > J_Y_MOVE_DELTA)
                    mcnPhase = 2;
            }
        }

        // Deltas within ±1 px are ignored in this phase.
        if (mcnPhase == 1 && !disabledXMove)
        {
            if (offsetX > J_X_MOVE_DELTA)
            {
                if (leftRight == ControlType.RotateModel)
                {
                    // A 5 px step to the right turns the model -10° about world up.
                    trEn.Rotate(Vector3.up, -offsetX * J_FIN_SPEED, Space.World);
                    // Stores the speed as degrees per second: a 5 px step in a 0.016 s frame gives
                    // -312.5.
                    mcoHorizontal = -offsetX / Time.deltaTime * J_PAN_SPEED;
                }
                else if (oeNoMove == false)
                {//camera Move
                    Vector3 pos = trCam.localPosition;
                    // The camera follows the finger, scaled by frame time and J_CAMMOVE_SPEED.
                    pos.x += offsetX * Time.deltaTime * J_CAMMOVE_SPEED;
                    // Crossing curMaxX snaps the camera to the limit and starts a bounce back
                    // inward, without storing a coasting speed.
                    if (HConstraint && pos.x > curMaxX)
                    {
                        pos.x = curMaxX;
                        Buffer(pos, -J_END_DAMP_LENGTH, 0, 0);
                    }
                    else
                    {
                        trCam.localPosition = pos;
                        // The stored speed is pixels times J_CAMMOVE_SPEED, which CampLogic then
                        // applies per second.
                        mcoHorizontal = offsetX * J_CAMMOVE_SPEED;
                    }
                }
            }
            else if (offsetX < -J_X_MOVE_DELTA)
            {
                if (leftRight == ControlType.RotateModel)
                {
                    trEn.Rotate(Vector3.up, -offsetX * J_FIN_SPEED, Space.World);
                    mcoHorizontal = -offsetX / Time.deltaTime * J_PAN_SPEED;


                }
                else if (oeNoMove == false)
                {//camera Move
                    Vector3 pos = trCam.localPosition;
                    pos.x += offsetX * Time.deltaTime * J_CAMMOVE_SPEED;
                    // Mirror of the right-hand limit; this bounce pushes +J_END_DAMP_LENGTH.
                    if (HConstraint && pos.x < -curMaxX)
                    {
                        pos.x = -curMaxX;
                        Buffer(pos, J_END_DAMP_LENGTH, 0, 0);
                    }
                    else
                    {
                        trCam.localPosition = pos;
                        mcoHorizontal = offsetX * J_CAMMOVE_SPEED;
                    }
                }
            }
        }
        else if (mcnPhase == 4 && !disabledXMove)
        {
            if (leftRight == ControlType.RotateModel)
            {
                // Vertical drag tilts the model about world x and horizontal drag turns it about
                // world up, so diagonal drags tumble it.
                trEn.Rotate(new Vector3(offsetY, -offsetX, 0) * J_PAN_SPEED, Space.World);
                mcoHorizontal = -offsetX / Time.deltaTime * J_PAN_SPEED;
                mcoY = offsetY / Time.deltaTime * J_PAN_SPEED;

            }
            else if (oeNoMove == false)
            {//camera Move
                // In camera mode, phase 4 moves only x and checks both limits in one branch.
                Vector3 pos = trCam.localPosition;
                pos.x += offsetX * Time.deltaTime * J_CAMMOVE_SPEED;
                if (HConstraint && pos.x > curMaxX)
                {
                    pos.x = curMaxX;
                    Buffer(pos, -J_END_DAMP_LENGTH, 0, 0);
                }
                else if (HConstraint && pos.x < -curMaxX)
                {
                    pos.x = -curMaxX;
                    Buffer(pos, J_END_DAMP_LENGTH, 0, 0);
                }
                else
                {
                    trCam.localPosition = pos;
                    mcoHorizontal = offsetX * J_CAMMOVE_SPEED;
                }
            }
        }
        else if (mcnPhase == 2 && !disabledYMove)
        {
            if (offsetY > J_Y_MOVE_DELTA)
            {
                if (upDown == ControlType.MoveCam && oeNoMove == false)
                { //camera Move
                    Vector3 pos = trCam.localPosition;
                    // Moving the finger up lowers the camera, further scaled by VSpeed.
                    pos.y -= offsetY * Time.deltaTime * J_CAMMOVE_SPEED * VSpeed;
                    // Past the limit, the clamped value is never written, so the camera stays
                    // where it was this frame.
                    if (VConstraint && pos.y < curMinY)
                    {
                        pos.y = curMinY;
                    }
                    else
                    {
                        trCam.localPosition = pos;
                    }
                }
                else if (upDown == ControlType.RotateModel)
                {
                    // Tilts about the model's own right axis (Space.Self by default), scaled by
                    // frame time.
                    trEn.Rotate(Vector3.right, offsetY * Time.deltaTime * J_PAN_SPEED);
                    mcoVertical = offsetY * J_PAN_SPEED;
                }
            }
            else if (offsetY < -J_Y_MOVE_DELTA)
            {
                if (upDown == ControlType.MoveCam && oeNoMove == false)
                { //camera Move
                    Vector3 pos = trCam.localPosition;
                    pos.y -= offsetY * Time.deltaTime * J_CAMMOVE_SPEED * VSpeed;
                    if (VConstraint && pos.y > curMaxY)
                    {
                        pos.y = curMaxY;
                    }
                    else
                    {
                        trCam.localPosition = pos;
                    }
                }
                else if (upDown == ControlType.RotateModel)
                {
                    trEn.Rotate(Vector3.right, offsetY * Time.deltaTime * J_PAN_SPEED);
                    mcoVertical = offsetY * J_PAN_SPEED;
                }
            }
        }
    }

    private void FingerScaleLogic()
    {
        // Zoom works only once a second finger has registered and no bounce has since cleared the
        // flag.
        if (!oeCanScale) return;

        Touch t1 = Input.touches[0];
        Touch t2 = Input.touches[1];
        float dist = (t1.position - t2.position).sqrMagnitude;
        float deltaDist = dist - mcoDist;

        // The zoom rate is J_SCALE_SPEED per second whatever the size of the pinch; spreading the
        // fingers raises local z toward -J_MIN_CAM_Z.
        if (Mathf.Abs(deltaDist) > J_SQR_MIN_SCALE_DELTA)
        {
            if (deltaDist > 0 && oeNoMove == false)
            {
                Vector3 pos = trCam.localPosition;
                pos.z += J_SCALE_SPEED * Time.deltaTime;
                // A step past the near limit is dropped, leaving the camera in place.
                if (pos.z > -J_MIN_CAM_Z)
                {
                    pos.z = -J_MIN_CAM_Z;
                }
                else
                {
                    trCam.localPosition = pos;
                }
            }
            else if (oeNoMove == false)
            {
                Vector3 pos = trCam.localPosition;
                pos.z -= J_SCALE_SPEED * Time.deltaTime;
                if (pos.z < -J_MAX_CAM_Z)
                {
                    pos.z = -J_MAX_CAM_Z;
                }
                else
                {
                    trCam.localPosition = pos;
                }
            }
        }
        // The baseline moves every frame, so a slow pinch whose per-frame change stays under 2000
        // never zooms.
        mcoDist = dist;
    }

    private void CampLogic()
    {
        // Horizontal coasting takes priority; vertical coasting starts only after mcoHorizontal
        // reaches zero.
        if (!Mathf.Approximately(mcoHorizontal, 0))
        {
            if (leftRight == ControlType.RotateModel)
            {
                if (rotVertical == false)
                {
                    trEn.Rotate(Vector3.up, mcoHorizontal * Time.deltaTime, Space.World);
                    // Each frame takes away a tenth of the speed, but at least 1. For example,
                    // 312.5 drops to 281.25. The decay is per frame, not scaled by time.
                    float circle1 = Mathf.Abs(mcoHorizontal) / 10;
                    if (circle1 < 1)
                    {
                        circle1 = 1;
                    }
                    if (mcoHorizontal > 0)
                    {
                        mcoHorizontal -= (circle1);
                        if (mcoHorizontal < 0)
                        {
                            mcoHorizontal = 0;
                        }
                    }
                    else
                    {
                        mcoHorizontal += (circle1);
                        if (mcoHorizontal > 0)
                        {
                            mcoHorizontal = 0;
                        }
                    }
                }
                else
                {
                    // mcoY is applied only while mcoHorizontal is nonzero, and both decay by a
                    // twelfth per frame, at least 1.
                    trEn.Rotate(new Vector3(mcoY, mcoHorizontal, 0) * Time.deltaTime, Space.World);
                    float circle1 = Mathf.Abs(mcoHorizontal) / 12;
                    float circle2 = Mathf.Abs(mcoY) / 12;
                    if (circle1 < 1)
                    {
                        circle1 = 1;
                    }
                    if (mcoHorizontal > 0)
                    {
                        mcoHorizontal -= (circle1);
                        if (mcoHorizontal < 0)
                        {
                            mcoHorizontal = 0;
                        }
                    }
                    else
                    {
                        mcoHorizontal += (circle1);
                        if (mcoHorizontal > 0)
                        {
                            mcoHorizontal = 0;
                        }
                    }

                    if (circle2 < 1)
                    {
                        circle2 = 1;
                    }
                    if (mcoY > 0)
                    {
                        mcoY -= (circle2);
                        if (mcoY < 0)
                        {
                            mcoY = 0;
                        }
                    }
                    else
                    {
                        mcoY += (circle2);
                        if (mcoY > 0)
                        {
                            mcoY = 0;
                        }
                    }
                }

            }
            else
            {
                Vector3 pos = trCam.localPosition;
                pos.x += mcoHorizontal * Time.deltaTime;

                // Coasting is clamped to plus or minus curMaxX without a bounce.
                if (HConstraint && pos.x > curMaxX)
                {
                    pos.x = curMaxX;
                }

                else if (HConstraint && pos.x < -curMaxX)
                {
                    pos.x = -curMaxX;
                }
                trCam.localPosition = pos;

                if (mcoHorizontal > 0)
                {
                    // The decay is linear in time: a speed of 20 stops after 2 seconds at the
                    // default J_DAMP_MOVE of 10.
                    mcoHorizontal -= (J_DAMP_MOVE * Time.deltaTime);
                    if (mcoHorizontal < 0) mcoHorizontal = 0;
                }
                else
                {
                    mcoHorizontal += (J_DAMP_MOVE * Time.deltaTime);
                    if (mcoHorizontal > 0) mcoHorizontal = 0;
                }
            }
        }
        else if (!Mathf.Approximately(mcoVertical, 0))
        {
            if (upDown == ControlType.RotateModel)
            {
                // Unlike the slide, the coasting tilt turns about world x.
                trEn.Rotate(Vector3.right, mcoVertical * Time.deltaTime, Space.World);

                if (mcoVertical > 0)
                {
                    mcoVertical -= (J_CAMP_SPEED * Time.deltaTime);
                    if (mcoVertical < 0) mcoVertical = 0;
                }
                else
                {
                    mcoVertical += (J_CAMP_SPEED * Time.deltaTime);
                    if (mcoVertical > 0) mcoVertical = 0;
                }
            }
            else
            {
                Vector3 pos = trCam.localPosition;
                pos.y += mcoVertical * Time.deltaTime;

                // Vertical coasting is clamped symmetrically to plus or minus curMaxY.
                if (VConstraint && pos.y > curMaxY)
                {
                    pos.y = curMaxY;
                }

                else if (VConstraint && pos.y < -curMaxY)
                {
                    pos.y = -curMaxY;
                }
                trCam.localPosition = pos;

                if (mcoVertical > 0)
                {
                    mcoVertical -= (J_DAMP_MOVE * Time.deltaTime);
                    if (mcoVertical < 0) mcoVertical = 0;
                }
                else
                {
                    mcoVertical += (J_DAMP_MOVE * Time.deltaTime);
                    if (mcoVertical > 0) mcoVertical = 0;
                }
            }
        }
    }

    /// <summary>
    /// Snaps the camera to the clamped position, locks further moves, and plays a relative yoyo
    /// tween that moves by (x, y, z) and back, in world space.
    /// </summary>
    private void Buffer(Vector3 pos, float x, float y, float z)
    {
        trCam.localPosition = pos;
        oeNoMove = true;
        // A bounce that is still playing is not restarted.
        if (ts == null || !ts.IsPlaying())
        {
			ts = trCam.DOMove(new Vector3(x, y, z), J_END_DAMP_TIME).SetRelative().SetLoops(2, LoopType.Yoyo);
            // On completion, the finger slots are emptied and the phase is set to 3 with scaling
            // off, so the ongoing gesture ends and a new touch is needed.
            ts.OnComplete(() => {
                mcnFingerID_1 = -1; mcnFingerID_2 = -1;
                mcnValidCount = 0;
                mcnPhase = 3; oeCanScale = false;
                oeNoMove = false;
            });
        }
    }

    private void InitConstraintData()
    {
        BoxCollider bc = trEn.GetComponent<BoxCollider>();
        // Half the box height and half the larger of width and depth; a box of size 4 gives a
        // limit of 2.
        J_MAX_Y = bc.size.y * 0.5f; J_MIN_Y = -J_MAX_Y;
        J_MAX_X = Mathf.Max(bc.size.x, bc.size.z) * 0.5f;
        J_MIN_X = -J_MAX_X;
        mcoLeght = J_MAX_CAM_Z - J_MIN_CAM_Z;

        UpdateConstraintData();
    }
    private void UpdateConstraintData()
    {
        Vector3 camPos = trCam.localPosition;

        // Maps camera depth to 0..8: z = -10 gives 0 and z = -2 gives 8.
        float curCamZ = J_MAX_CAM_Z + camPos.z;
        // With J_MAX_X at 2 and z at -6, curMaxX is 2 × 4 / 8 = 1, so the farthest camera gets no
        // horizontal room.
        curMaxX = J_MAX_X * curCamZ / mcoLeght;

        // Pulls an out-of-range camera back inside the current limits.
        if (Mathf.Abs(camPos.y) > curMaxY)
        {
            camPos.y = camPos.y > 0 ? curMaxY : -curMaxY;
        }
        if (Mathf.Abs(camPos.x) > (curMaxX))
        {
            camPos.x = camPos.x > 0 ? (curMaxX) : -(curMaxX);
        }

        trCam.localPosition = camPos;
    }









    public void touchFromBottom()
    {
        Debug.Log("bottom");
    }


    /// <summary>
    /// Same as InitConstraintData but with a caller-supplied factor instead of 0.5; passing 0.5
    /// reproduces it.
    /// </summary>
    public void resetYMoveParam(float xishu)
    {
        BoxCollider bc = trEn.GetComponent<BoxCollider>();

        J_MAX_Y = bc.size.y * xishu; J_MIN_Y = -J_MAX_Y;
        J_MAX_X = Mathf.Max(bc.size.x, bc.size.z) * xishu;
        J_MIN_X = -J_MAX_X;
        mcoLeght = J_MAX_CAM_Z - J_MIN_CAM_Z;

        UpdateConstraintData();
    }





    /***********
     * 按钮功能 *
     ***********/
    // 改变方向
    public PoseInfo[] pose;
    /// <summary>
    /// Tweens the model rotation and camera local position to pose[index] over 0.3 s.
    /// </summary>
    public void ChangePose(int index)
    {
        PoseInfo info = pose[index];
        // Kill(false) stops the previous tween without jumping it to its end.
        t1.Kill(false);
        t1 = trEn.DORotate(info.modelRotation, 0.3f);
        t2.Kill(false);
        t2 = trCam.DOLocalMove(info.trCamPos, 0.3f);
        // The limits are recomputed when the rotation tween finishes, since the equal-length
        // camera tween changes depth.
        t1.OnComplete(UpdateConstraintData);
    }

    // 输出角度和位置
    public void PrintInfo()
    {
        // Logs the same pair a PoseInfo holds: the model's Euler angles and the camera's local
        // position.
        string txt = trEn.rotation.eulerAngles.ToString();
        txt = string.Format("{0}  {1}", txt, trCam.localPosition);
        Debug.LogWarning(txt);
    }

    // 调节焦距
    public void SetCamPosZ(float z)
    {
        // Depth is not clamped here; UpdateConstraintData then rescales curMaxX for the new z.
        Vector3 pos = trCam.localPosition;
        pos.z = z;
        trCam.localPosition = pos;
        UpdateConstraintData();
    }

    // 重置
    public void Reset()
    {
        // Restores only the model's start pose; the camera is left where it is.
        model.transform.position = J_POS_FIRST;
        model.transform.rotation = J_ROT_FIRST;
    }
}
