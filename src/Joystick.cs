/*
 * Drives the local player from an on-screen stick. The pointer callbacks set active, and OnDrag
 * moves the knob within MovementRange of its start point. While the stick is active, Update turns
 * the knob offset into a movement vector in the player's facing and moves the player's
 * CharacterController; after release it eases the knob back. The player, camera animator and
 * component references are fetched lazily once the game's local camera exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {

  public enum AxisOption {Both, OnlyHorizontal, OnlyVertical};
  public Joystick.AxisOption axesToUse = Joystick.AxisOption.Both;
  
  public string horizontalAxisName = "Horizontal";
  public string verticalAxisName = "Vertical";
  public int MovementRange = 100;

  private Vector3 m_StartPos;
  private bool m_UseX;
  private bool m_UseY;

  private bool active = false;
  private PointerEventData dataPos;

  public Transform target;

  Transform camera;
  Animator cameraAnim;
  Animator anim;

  Footsteps footsteps;
  CharacterController cc;

  Vector3 newPos = Vector3.zero;
  
  void OnEnable()
  {
    CreateVirtualAxes ();
  }

  void Start()
  {
    m_StartPos = transform.position;
    // Scales the range with screen width from a 1280-pixel basis: 100 becomes 150 on a 1920-wide
    // screen.
    MovementRange = (int) (MovementRange * (Screen.width / 1280f));
  }

  void Update()
  {
      if (GameManager.gameShell == null)
      {
          return;
      }

      if (active && dataPos != null && target != null)
      {
          newPos = Vector3.zero;
          int num = (int)(transform.position.x - m_StartPos.x);
          // Normalises each axis to -100..100 whatever the range; with a range of 150, an offset
          // of 150 gives 100.
          num = Mathf.Clamp((int)(num / (MovementRange / 100f)), -100, 100);
          newPos.x = num;
          num = (int)(transform.position.y - m_StartPos.y);
          num = Mathf.Clamp((int)(num / (MovementRange / 100f)), -100, 100);
          newPos.y = num;

          // Knob vertical maps to the negative local x axis and knob horizontal to local z, each
          // capped at 10 units per second.
          Vector3 movement = new Vector3(Mathf.Clamp(-newPos.y/10, -10, 10), 0, Mathf.Clamp(newPos.x/10, -10, 10));

          movement *= Time.smoothDeltaTime;
          movement = target.TransformDirection(movement);
          footsteps.walk = 0.2f;
          cc.Move(movement);

      }

      if (!active)
      {
          if (!transform.position.Equals(m_StartPos))
          {
              // Moves 10% of the remaining distance each frame, so the return slows as the knob
              // nears the start.
              transform.position = Vector3.Lerp(transform.position, m_StartPos, 0.1f);
          }
      }

      if (cameraAnim != null)
      {
          // Both animators' walking flag follows whether the stick is held.
          cameraAnim.SetBool("walking", active);
          anim.SetBool("walking", active);
      }
      else
          if(GameManager.gameShell.localCamera != null)
          {
              cameraAnim = GameManager.gameShell.localCamera.GetComponent<Animator>();
              target = GameManager.gameShell.localPlayer;
              anim = target.GetComponent<Animator>();
              footsteps = target.GetComponent<Footsteps>();
              cc = target.GetComponent<CharacterController>();
          }

  }

  void UpdateVirtualAxes(Vector3 value)
  {
    var delta = m_StartPos - value;
    delta.y = -delta.y;
    delta /= MovementRange;
    if (m_UseX) {
    }

    if (m_UseY) {
    }
  }

  void CreateVirtualAxes()
  {
    m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
    m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

    if (m_UseX) {
    }

    if (m_UseY) {
    }
  }

  public void OnDrag(PointerEventData data)
  {
    Vector3 newPos = Vector3.zero;

    if (m_UseX) {
      int delta = (int)(data.position.x - m_StartPos.x);
      newPos.x = delta;
    }

    if (m_UseY) {
      int delta = (int)(data.position.y - m_StartPos.y);
      newPos.y = delta;
    }
    // Clamping the vector's length, not each axis, keeps the knob inside a circle.
    transform.position = Vector3.ClampMagnitude(new Vector3(newPos.x, newPos.y, newPos.z), MovementRange) + m_StartPos;

    dataPos = data;
  }


  public void OnPointerUp(PointerEventData data)
  {

      active = false;
  }


  public void OnPointerDown(PointerEventData data) 
  {
      active = true;
  }

  void OnDisable()
  {
    if (m_UseX) {
    }

    if (m_UseY) {
    }
  }
}
