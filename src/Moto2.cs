using System;
using UnityEngine;

/// <summary>
/// The bike's controls and shared state. It sits on the bike prefab "Moto", so each new bike
/// starts with whole tyres, the engine on and no input. Each frame of play it reads the player's
/// keys, the two controllers on screen and the device's tilt; in FixedUpdate the throttle drives
/// the rear wheel, the brake slows both wheels and the lean tilts the bike. The obstacles and the
/// camera read and write its static state.
/// </summary>
[Serializable]
public class Moto2 : MonoBehaviour
{
    // Rigidbodies of the falling obstacles, handed over by LevelControl once a track is loaded;
    // they are kept across restarts, as the track is not reloaded then.
    [NonSerialized] public static Rigidbody[] dinamicObjs;
    // Lean input, -1 back to 1 forward.
    [NonSerialized] public static float balance;
    // True while a finger is held on the screen outside the controllers, as key z.
    [NonSerialized] public static bool zoom;
    [NonSerialized] public static bool frontPopped;
    [NonSerialized] public static bool rearPopped;
    // A tesla coil's zap cuts the engine, and the next zap turns it on again.
    [NonSerialized] public static bool engineOn = true;

    public float motorTorque;
    public float brakeTorque;
    public float leanTorque;

    // Throttle and brake input, 0 or 1.
    private float throttle;
    private float brake;
    private Rigidbody myRigidbody;
    private Rigidbody rearWheel;
    private Rigidbody frontWheel;
    private static string[] buttonNames = new string[] { "Throttle", "Brake", "Back", "Forward" };

    public virtual void Awake()
    {
        balance = 0;
        zoom = false;
        frontPopped = false;
        rearPopped = false;
        engineOn = true;
    }

    public virtual void Start()
    {
        myRigidbody = this.rigidbody;
        rearWheel = transform.Find("TRIAL/RearWheel").rigidbody;
        frontWheel = transform.Find("TRIAL/Manubrio/FrontWheel").rigidbody;
    }

    public virtual void Update()
    {
        throttle = 0;
        brake = 0;
        balance = 0;
        zoom = false;
        if (!GUISettingss.isPlayStarted || GUISettingss.isPilotCrashed || PilotHead.isParalized || GUISettingss.isOnReplay)
            return;
        if (GUISettingss.accelControl)
            balance = Mathf.Clamp(Input.acceleration.x, -1, 1);
        Rect[] buttons = Buttons();
        // Each finger works the button it lies on; a finger anywhere else zooms out.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Ended)
                continue;
            // Touches count from the bottom of the screen, the GUI from the top.
            Vector2 pos = new Vector2(touch.position.x, Screen.height - touch.position.y);
            if (buttons[0].Contains(pos))
                throttle = 1;
            else if (buttons[1].Contains(pos))
                brake = 1;
            else if (!GUISettingss.accelControl && (buttons[2].Contains(pos) || buttons[3].Contains(pos)))
            {
                // The analog lean runs from -1 at the back edge to 1 at the front edge.
                if (GUISettingss.analogControl)
                    balance = (pos.x - buttons[2].x) / (buttons[3].x + buttons[3].width - buttons[2].x) * 2 - 1;
                else
                    balance = buttons[2].Contains(pos) ? -1 : 1;
            }
            else
                zoom = true;
        }
        if (Input.GetKey(KeyCode.UpArrow)) throttle = 1;
        if (Input.GetKey(KeyCode.DownArrow)) brake = 1;
        if (Input.GetKey(KeyCode.LeftArrow)) balance = -1;
        if (Input.GetKey(KeyCode.RightArrow)) balance = 1;
    }

    public virtual void FixedUpdate()
    {
        // The wheels turn about their axle, z; a positive spin rides forward.
        if (engineOn)
            rearWheel.AddTorque(Vector3.forward * throttle * motorTorque);
        if (brake > 0)
        {
            Brake(rearWheel);
            Brake(frontWheel);
        }
        // Leaning forward puts the nose down.
        myRigidbody.AddTorque(Vector3.forward * -balance * leanTorque);
    }

    // Up to brakeTorque against the wheel's spin, but no more than stops it.
    public virtual void Brake(Rigidbody wheel)
    {
        float stop = wheel.angularVelocity.z * wheel.mass / Time.deltaTime;
        wheel.AddTorque(Vector3.forward * -Mathf.Clamp(stop, -brakeTorque, brakeTorque));
    }

    // The two controllers at the bottom corners: the throttle and the brake on the right, the back
    // and forward lean on the left. The lean is not drawn while the accelerometer leans the rider.
    public virtual void OnGUI()
    {
        if (!GUISettingss.showControls)
            return;
        Rect[] buttons = Buttons();
        for (int i = 0; i < (GUISettingss.accelControl ? 2 : 4); i++)
            GUI.Box(buttons[i], buttonNames[i]);
    }

    // Throttle, brake, back and forward, in screen pixels from the top left; the buttons are 128
    // wide on a screen 1024 wide, and scale with it.
    public virtual Rect[] Buttons()
    {
        float size = 128f * Screen.width / GUISettingss.widthLimit;
        float right = Screen.width - size;
        float bottom = Screen.height - size;
        // Throttle above brake, or beside it on the outer side with horizontal controls.
        Rect upper = GUISettingss.horizControls ? new Rect(right, bottom, size, size) : new Rect(right, bottom - size, size, size);
        Rect lower = GUISettingss.horizControls ? new Rect(right - size, bottom, size, size) : new Rect(right, bottom, size, size);
        return new Rect[] { GUISettingss.invertControls ? lower : upper, GUISettingss.invertControls ? upper : lower,
            new Rect(0, bottom, size, size), new Rect(size, bottom, size, size) };
    }

    public virtual void Main()
    {
    }
}
