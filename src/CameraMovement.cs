using UnityEngine;

public class CameraMovement : MonoBehaviour
{

    //camera atttached Script
    void Start()
    {
    }

    /*the CnControls input manager reads WASD keys/arrows for default pc camera movement. on mobile
     *an on-screen joystick feeds the same axes.
    */
    void LateUpdate()
    {

        // The axes move the camera in its local space at 0.6 units per frame at full tilt,
        // regardless of frame time.
        float horInput = CnControls.CnInputManager.GetAxis("Horizontal");
        float verInput = CnControls.CnInputManager.GetAxis("Vertical");

        //fun but efficient camera zoomer
        transform.Translate(new Vector3(horInput*0.6f, 0f, verInput*0.6f));

        //limit camera movement by game state
        if (GameManager.instance.myGameState == GameManager.GameState.Playing) {
            // During play, height can range from 3.5 to 25. Otherwise it stays fixed at 17. X and
            // z always stay within ±30.
            transform.position = new Vector3 (Mathf.Clamp (transform.position.x, -30, 30), Mathf.Clamp (transform.position.y, 3.5f, 25),
                Mathf.Clamp (transform.position.z, -30, 30));
        } else {
            transform.position = new Vector3 (Mathf.Clamp (transform.position.x, -30, 30), 17,
                Mathf.Clamp (transform.position.z, -30, 30));
        }
    }

}
