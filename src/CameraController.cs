/*
 * Pans the attached camera up and down by mouse drag or single-finger touch drag. It acts only
 * while canMove is true and the pointer isn't over UI. Drags that are mostly horizontal are
 * ignored, and the static cmd reference lets other scripts reach the instance to toggle canMove.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake last.
    /// </summary>
    public static CameraController cmd = null;
    // 判断是上滑还是下滑
    public string direction = string.Empty;

    private Vector3 lastPos;
    public bool canMove = false;

    void Awake()
    {
        cmd = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!canMove)
            return;

        if (Input.touchCount == 0)
        {
            if (Input.GetMouseButtonDown(0))
                lastPos = Input.mousePosition;

            if (Input.GetMouseButton(0) && !IsTouchedUI())
            {
				// The delta is measured from lastPos, which only advances when a move is applied,
				// so a mostly horizontal drag keeps adding up until its vertical part dominates.
				Vector3 vDelta = Input.mousePosition - lastPos;

				// 判断滑动方向
				if (vDelta.y > 0)
                {
                    direction = "up";
				}
                else if (vDelta.y < 0)
                {
                    direction = "down";
				}

				if (Mathf.Abs(vDelta.x) < Mathf.Abs(vDelta.y))
                {					
					// Dragging upward lowers the camera: a 100-pixel upward drag moves it by -0.05
					// units in y.
					Vector3 vMove = new Vector3(0f, vDelta.y * -0.0005f, 0f);
					transform.position += vMove;
					lastPos = Input.mousePosition;
				}
            }
        }
        else if (Input.touchCount == 1)
        {
			Touch curTouch = Input.touches[0];
            // 记录鼠标按下的位置
			if (curTouch.phase == TouchPhase.Began)
                lastPos = curTouch.position;

            // 移动摄像机
			else if (curTouch.phase == TouchPhase.Moved && !IsTouchedUI())
            {
				// Touch input uses the per-frame deltaPosition, so lastPos is recorded on this
				// path but the step does not depend on it.
				float _y = curTouch.deltaPosition.y;
				float _x = curTouch.deltaPosition.x;
				if (Mathf.Abs(_x) < Mathf.Abs(_y))
                {
					Vector3 _vMove = new Vector3(0f, _y * -0.0005f, 0f);
					transform.position += _vMove;
					lastPos = curTouch.position;
				}
            }
        }
    }
	
	// 判断点击是否为UI
	bool IsTouchedUI()
	{
		bool _isTouch = false;
		// 手机
		if (Application.isMobilePlatform)  
		{
			// On mobile, the finger ID of the first touch is tested; on desktop, the overload with
			// no argument tests the mouse pointer.
			if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))  
			{
				_isTouch = true;  
			}  
		}
		// 电脑
		else  
		{
			if (EventSystem.current.IsPointerOverGameObject())
			{
				_isTouch = true;
			}
		}
		
		return _isTouch;  
	}
}
