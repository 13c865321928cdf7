/*
 * Applies gravity and touch-driven looking to the local player while a match is in progress. A
 * touch on the right half of the screen turns the whole player around its vertical axis. It also
 * tilts the chest bone, which carries the camera, for up/down aim, keeping the tilt within a
 * range. Sensitivity is stored in PlayerPrefs at half its working value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TouchControl : MonoBehaviour
{
    Vector2 lastMove = Vector2.zero;
    Vector2 lastLook = Vector2.zero;
    Vector2 curMove = Vector2.zero;
    Vector2 curLook = Vector2.zero;
    private bool isMoving;
    private bool isLooking;
    CharacterController cc;
    Footsteps footsteps;
    Animator anim;
    public Animator cameraAnim;
    Transform camera;
    public Transform head;
    Transform body;
    /// <summary>
    /// Running total of up/down tilt; it keeps the tilt to about -60 to 43 degrees, though one
    /// frame's step can pass a bound.
    /// </summary>
    private float curDif = 0;
    public float speed = 2.0f;
    public float moveSpeed = 4f;
    public float sensitivity = 1f;

    private int mid;
    private float height;

    void Start()
    {
        mid = Screen.width / 2;
        height = Screen.height;
        cc = GetComponent<CharacterController>();
        footsteps = GetComponent<Footsteps>();
        anim = GetComponent<Animator>();
        camera = this.transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0).FindChild("head").GetChild(0);
        body = this.transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0);

        cameraAnim = camera.GetComponent<Animator>();

        if (PlayerPrefs.HasKey("sensitivity"))
        {
            // The stored value is half the working one: the default working value of 1 is saved as
            // 0.5.
            sensitivity = PlayerPrefs.GetFloat("sensitivity") * 2;
        }
        else
        {
            sensitivity = 1f;
            PlayerPrefs.SetFloat("sensitivity", sensitivity / 2);
        }
    }

    void Update()
    {
        if (GameManager.gameShell == null)
            return;

        if (!GameManager.gameShell.inProgress)
            return;

        float deltaTime = Time.smoothDeltaTime;
        isLooking = false;
        isMoving = false;

        Vector3 gravityMove = Vector3.zero;

        // A fixed downward step while airborne rather than an accumulating velocity: about 0.17
        // units per frame at 60 fps.
        if (!cc.isGrounded)
            gravityMove.y -= 10 * deltaTime;

        cc.Move(gravityMove);

        for (int i = 0; i < Input.touches.Length; i++)
        {
            Vector2 v = Input.GetTouch(i).position;
            // Only the first right-half touch in the list steers each frame; left-half touches are
            // not handled here.
            if (v.x > mid && !isLooking)
            {
                // A new touch starts from its own position, so its first frame gives no rotation.
                if (lastLook == Vector2.zero)
                {
                    lastLook = v;
                }
                float x, y;
                // Pixel movement is scaled by half the screen height. On a 1080-pixel-high screen
                // with speed 2, a 54 px move gives 54 × 7 / 540 × 2 = 1.4, clamped to ±speed
                // before time and sensitivity are applied.
                x = Mathf.Clamp(((v.x - lastLook.x) * 7 / (height / 2) * speed), -speed, speed) * deltaTime * sensitivity;
                y = Mathf.Clamp(((v.y - lastLook.y) * 7 / (height / 2) * speed), -speed, speed) * deltaTime * sensitivity;
                isLooking = true;
                transform.Rotate(0, x, 0, Space.Self);
                if (y > 0 && curDif < 43)
                {
                    body.Rotate(0, 0, -y);
                    curDif += y;
                }
                if (y < 0 && curDif > -60)
                {
                    body.Rotate(0, 0, -y);
                    curDif += y;
                }
                lastLook = v;
            }
        }
        // Resetting when there is no right-half touch stops the next touch from jumping by the
        // distance since the last one.
        if (isLooking == false)
        {
            curLook = Vector2.zero;
            lastLook = Vector2.zero;
        }
    }
}
