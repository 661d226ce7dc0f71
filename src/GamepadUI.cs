/*
 * Shows one half's live input on an on-screen gamepad. The stick knobs move by leg and arm input
 * times 30, and the button sinks by the pincher value times 14. controlIndex picks the left or
 * right half at Start.
 */
using UnityEngine;

public class GamepadUI : MonoBehaviour
{
    public GameController.Half half;
    public RectTransform leftStick;
    public RectTransform rightStick;
    public RectTransform button;
    const float ANALOG_DISTANCE = 30;
    const float BUTTON_DISTANCE = 14;
    public int controlIndex = 0;

    void Start()
    {
        if (controlIndex == 0)
        {
            half = FindObjectOfType<GameController>().leftHalf;
        }
        else {

            half = FindObjectOfType<GameController>().rightHalf;

        }
    }

    void Update()
    {
        // The left stick shows the leg and the right stick shows the arm, the same split as the
        // two-player bindings.
        leftStick.localPosition = half.leg.input * ANALOG_DISTANCE;
        rightStick.localPosition = half.arm.input * ANALOG_DISTANCE;
        button.localPosition = Vector3.down * half.pincher.value * BUTTON_DISTANCE;
    }
}
