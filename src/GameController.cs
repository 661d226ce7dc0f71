/*
 * Connects the Input System to the two body halves. Awake sets up global actions for restart,
 * gamepad UI, easy mode and slow motion. It then pairs connected gamepads, and later button
 * presses from unpaired devices, until two are paired. controlIndex counts pairings: the first
 * sets up leftHalf and the second rightHalf. The static logoHidden and easyMode flags outlive the
 * scene reload done by Restart.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using static UnityEngine.InputSystem.InputAction;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;

public class GameController : MonoBehaviour
{
    public GameObject gamePads;
    public bool singlePlayerMode = true;
    public bool joinedLegsMode = true;
    public float timescale = 1;
    public float slowmoScale = 0.2f;

    public Image logo;
    public Player player;
    float startPlayerX;
    public static bool logoHidden;
    public static bool easyMode;

    PlayerControls controls;

    [System.Serializable]
    public class Half
    {
        public BodyPart arm;
        public BodyPart leg;
        public Pincher pincher;
        PlayerControls controls;
        /// <summary>
        /// The lambdas capture gc and look up its halves only when input arrives. gc.controlIndex
        /// is read now, before AssignDeviceControl increments it.
        /// </summary>
        public void SetupControls(PlayerControls _controls) {
            GameController gc = FindObjectOfType<GameController>();
            controls = _controls;

            if (gc.singlePlayerMode)
            {

                // The first device's sticks drive the arms: the left stick the left arm, the right
                // stick the right arm.
                if (gc.controlIndex == 0)
                {
                    _controls.Gameplay.LeftStick.performed += v => gc.leftHalf.arm.input = v.ReadValue<Vector2>();
                    _controls.Gameplay.LeftStick.canceled += v => gc.leftHalf.arm.input = Vector2.zero;
                    _controls.Gameplay.RightStick.performed += v => gc.rightHalf.arm.input = v.ReadValue<Vector2>();
                    _controls.Gameplay.RightStick.canceled += v => gc.rightHalf.arm.input = Vector2.zero;
                }

                // With joinedLegsMode set, the first device's sticks drive the legs too, together
                // with the arms. The second device's sticks drive the legs in either case.
                if (gc.controlIndex == 1 || gc.joinedLegsMode)
                {
                  
                   
                    _controls.Gameplay.LeftStick.performed += v => gc.leftHalf.leg.input = v.ReadValue<Vector2>();
                    _controls.Gameplay.LeftStick.canceled += v => gc.leftHalf.leg.input = Vector2.zero;
                    _controls.Gameplay.RightStick.performed += v => gc.rightHalf.leg.input = v.ReadValue<Vector2>();
                    _controls.Gameplay.RightStick.canceled += v => gc.rightHalf.leg.input = Vector2.zero;
                }

              

            }
            else {


                //LS -> leg, RS-> arm
                _controls.Gameplay.LeftStick.performed += v => leg.input = v.ReadValue<Vector2>();
                _controls.Gameplay.LeftStick.canceled += v => leg.input = Vector2.zero;
                _controls.Gameplay.RightStick.performed += v => arm.input = v.ReadValue<Vector2>();
                _controls.Gameplay.RightStick.canceled += v => arm.input = Vector2.zero;
            }

            // The pinch binding applies in both modes. Canceling sends 0, which opens the jaws and
            // releases any grip.
            _controls.Gameplay.Pinch.performed += v => pincher.SetPinchPercentage(v.ReadValue<float>());
            _controls.Gameplay.Pinch.canceled += v => pincher.SetPinchPercentage(0);

        }

        /// <summary>
        /// This is called from GameController.OnDestroy. controls stays null if no device was ever
        /// assigned to this half.
        /// </summary>
        public void OnDestroy() {
            if(controls != null)
                controls.Disable();
            
        }
    }

    public Half leftHalf;
    public Half rightHalf;
    public int controlIndex = 0;


    void Awake()
    {
       
        controls = new PlayerControls();
        controls.Enable();
        controls.Global.Start.performed += Start_performed;
        controls.Global.Select.performed += Select_performed;
        controls.Global.ToggleMode.performed += ToggleEasyMode;
        controls.Global.SlowMo.performed += OnSlowMo;
        controls.Global.SlowMo.canceled += OnSlowMoReleased;

        // Update compares the player's x with this value to decide when to fade the logo.
        startPlayerX = player.transform.position.x;


        // Gamepads are paired in enumeration order. AssignDeviceControl ignores any after the
        // second.
        foreach (var item in InputSystem.devices) {
            if (item is Gamepad)
            {
                AssignDeviceControl(item);
                
            }
        }

        if (controlIndex < 2) {
            InputUser.onUnpairedDeviceUsed += InputUser_onUnpairedDeviceUsed;
            // Listens for as many unpaired devices as there are free slots: for example, one
            // connected gamepad leaves controlIndex at 1, so it listens for 1 more.
            InputUser.listenForUnpairedDeviceActivity = 2 - controlIndex;
        }

        if (logoHidden) {
            logo.gameObject.SetActive(false);
        }

        UpdateEasyMode();
    }


   
    /// <summary>
    /// Runs at subsystem registration, so each play session starts with the logo shown and easy
    /// mode off, while reloads within a session keep both flags.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetDomain() {
        logoHidden = false;
        easyMode = false;
    }

    private void OnSlowMo(CallbackContext obj)
    {
        // The tween always starts from timescale, not from the current Time.timeScale.
        // fixedDeltaTime tracks the scale (0.2 gives 0.002), which keeps physics steps at 100 per
        // unscaled second.
        DOVirtual.Float(timescale, slowmoScale, 0.1f, f =>
        {
            Time.timeScale = f;
            Time.fixedDeltaTime = 0.01f * Time.timeScale;
        });
    }

    private void OnSlowMoReleased(CallbackContext obj)
    {
        DOVirtual.Float(slowmoScale, timescale, 0.1f, f =>
        {
            Time.timeScale = f;
            Time.fixedDeltaTime = 0.01f * Time.timeScale;
        });
    }

    private void   Select_performed(CallbackContext obj)
    {
        gamePads.SetActive(!gamePads.activeSelf);

    }

    void ToggleEasyMode(CallbackContext cc) {
        easyMode = !easyMode;
        UpdateEasyMode();
    }

    void UpdateEasyMode() {
        // Easy mode only switches the player's friction joint.
        player.frictionJoint.enabled = easyMode;
    }

    void AssignDeviceControl(InputDevice device) {
  
        if (controlIndex >= 2) { return; }

        Debug.Log($"Assigning device: {device} ({device.displayName}) to player id: {controlIndex}" );

        // Each device gets its own InputUser and its own PlayerControls. Associating them limits
        // those actions to that device, so the two halves don't hear each other's sticks.
        var user = InputUser.PerformPairingWithDevice(device);

        PlayerControls controls = new PlayerControls();
        controls.Enable();
        user.AssociateActionsWithUser(controls);

        if (controlIndex == 0)
        {
            leftHalf.SetupControls(controls);
        }
        else if (controlIndex == 1) {
            rightHalf.SetupControls(controls);
        }


        // The increment comes after SetupControls so the half setup sees this device's index.
        controlIndex++;
    }

    void OnDestroy()
    {
        controls.Disable();
        InputUser.onUnpairedDeviceUsed -= InputUser_onUnpairedDeviceUsed;
        leftHalf.OnDestroy();
        rightHalf.OnDestroy();
    }

    void BeginJoining() {
        InputUser.listenForUnpairedDeviceActivity = 2;
    }

    void EndJoining()
    {
        InputUser.listenForUnpairedDeviceActivity = 0;
    }

   


  
    void InputUser_onUnpairedDeviceUsed(InputControl control, InputEventPtr eventPtr) {
       

        // Only a button control can claim a device, so moving a stick on an unpaired gamepad
        // doesn't pair it.
        if (control is ButtonControl)
        {
            Debug.Log("Unpaired device detected" + control.device.displayName + ", activity count: " + InputUser.listenForUnpairedDeviceActivity);
            AssignDeviceControl(control.device);
            // Once the count reaches zero, the Input System stops reporting unpaired activity.
            InputUser.listenForUnpairedDeviceActivity--;
        }
    }

    void Start_performed(CallbackContext obj)
    {
        Restart();
    }

    private void Update()
    {
        if (Keyboard.current[Key.Escape].wasPressedThisFrame)
        {
            Application.Quit();
        }

        if (Keyboard.current[Key.E].wasPressedThisFrame)
        {
            player.transform.position = new Vector3(114, 1, 0);
        }

        // Once the player is more than 1 unit from the starting x, the logo fades. Awake hides it
        // outright on later reloads.
        if(logoHidden == false && Mathf.Abs(player.transform.position.x - startPlayerX) > 1) {
            logoHidden = true;
            logo.CrossFadeAlpha(0, 0.5f, false); 
        }
    }

    public void Restart()
    {
        SceneManager.LoadScene(0);
    }
}
