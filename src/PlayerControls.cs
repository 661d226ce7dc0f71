/*
 * Gathers seven input actions in two groups: gameplay sticks and trigger, and global buttons, each
 * bound to one gamepad control path. Enable and Disable walk the list that GetEnumerator builds,
 * so an action reaches them only if it is listed there. Each PlayerControls instance creates its
 * own InputAction objects, so two instances never share an action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, bound to gamepad controls.
/// </summary>
public class PlayerControls : IInputActionCollection
{
    public class GameplayActions
    {
        public InputAction LeftStick = new InputAction(binding: "<Gamepad>/leftStick");
        public InputAction RightStick = new InputAction(binding: "<Gamepad>/rightStick");
        public InputAction Pinch = new InputAction(binding: "<Gamepad>/rightTrigger");
    }

    public class GlobalActions
    {
        public InputAction Start = new InputAction(binding: "<Gamepad>/start");
        public InputAction Select = new InputAction(binding: "<Gamepad>/select");
        public InputAction ToggleMode = new InputAction(binding: "<Gamepad>/buttonNorth");
        public InputAction SlowMo = new InputAction(binding: "<Gamepad>/leftShoulder");
    }

    public GameplayActions Gameplay = new GameplayActions();
    public GlobalActions Global = new GlobalActions();

    public void Enable()
    {
        foreach (var action in this)
        {
            action.Enable();
        }
    }

    public void Disable()
    {
        foreach (var action in this)
        {
            action.Disable();
        }
    }

    public IEnumerator<InputAction> GetEnumerator()
    {
        // A fresh list is built on each enumeration, in a fixed order.
        return new List<InputAction> { Gameplay.LeftStick, Gameplay.RightStick, Gameplay.Pinch, Global.Start, Global.Select, Global.ToggleMode, Global.SlowMo }.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
