/*
 * At startup, stretches the assigned objects to the screen using the scale vector from Context2D,
 * which is also copied into EZScreenPlacement's static scale factors. Proportional objects take
 * the full per-axis scale, while uniform objects take the smaller of x and y so they keep their
 * aspect. Each scaled transform then receives a SetCamera message with the chosen camera.
 */
using UnityEngine;
using Common.Log;

public class Scaler2D : MonoBehaviour {
    public Transform[] proportionalyScaledObjects;
    public Transform[] uniformlyScaledObjects;

    void Start () {
        Vector3 v = Context2D.GetInstance().v3Scale;
        EZScreenPlacement.fScaleX = v.x;
        EZScreenPlacement.fScaleY = v.y;

        Camera cam = null;
        if( UIManager.Exists() && UIManager.instance.uiCameras.Length > 0 ){
            cam = UIManager.instance.uiCameras[0].camera;
        }else{        
            cam = Camera.mainCamera;
        }
        if (cam.isOrthoGraphic)
        {
            // orthographicSize is half the view height in world units, so one unit equals one
            // pixel; a 768-pixel-high screen gives 384.
            cam.orthographicSize = Screen.height / 2f;
        }

        if (proportionalyScaledObjects != null)
        {
            foreach (Transform t in proportionalyScaledObjects)
            {
                t.localScale = Vector3.Scale(t.localScale, v);
                t.BroadcastMessage("SetCamera", cam, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (uniformlyScaledObjects != null)
        {
            foreach (Transform t in uniformlyScaledObjects)
            {
                float min = Mathf.Min(v.x, v.y);
                Vector3 uniformScale = Vector3.one;

                bool isChildOfPropObj = false;
                foreach (Transform pso in proportionalyScaledObjects)
                {
                    if (t.IsChildOf(pso))
                    {
                        isChildOfPropObj = true;
                        break;
                    }
                }

                // Inside a proportional parent, this factor cancels the parent's stretch. With v =
                // (2, 1.5), the child gets (0.75, 1), and combined with the parent's (2, 1.5) it
                // ends up at (1.5, 1.5).
                if (isChildOfPropObj)
                {
                    uniformScale = new Vector3(min / v.x, min / v.y, 1);
                }
                else
                {
                    uniformScale = v;
                    uniformScale.x = uniformScale.y = min;
                }

                t.localScale = Vector3.Scale(t.localScale, uniformScale);

                //-- ensure sprite componenet size can adapt to parent new sise
                t.BroadcastMessage("SetCamera", cam, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
