/*
 * Forwards a one-based button pose index to the shared Controller's ChangePose.
 */
using UnityEngine;


public class MooButtonEvent : MonoBehaviour
{

    
    private Controller cmd;

    // Use this for initialization
	void Start () {
        cmd = Controller.cmd;
	}

    

    // 改变方向
    public void OnClick_Pose(int index)
    {
        // Button 1 maps to pose[0].
        cmd.ChangePose(index - 1);
    }
    
}
