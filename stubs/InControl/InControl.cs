// Stand-in for InControl: InputManager with devices that the host attaches and detaches (raising OnDeviceAttached /
// OnDeviceDetached), and InputDevice controls whose state the host sets (Press: down for one frame, the left stick);
// states advance once a frame on Engine.EarlyUpdate, so WasPressed holds for the frame of the press.
// ActiveDevice is the last attached device whose input changed, else InputDevice.Null. Vibrate and StopVibration
// do nothing. No hardware, dead zones, repeat, PlayerActions/bindings, keyboard, mouse or touch devices.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// InControl's InputControlType has more members than these, numbered differently; here
    /// SetDirections counts on each stick's Up, Down, Left and Right being adjacent in that order,
    /// so inserting a value between them would shift which control a stick drives.
    /// </summary>
    public enum InputControlType
    {
        None, LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight, LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4, Back, Start, Select, System, Options, Pause, Menu, Share, Home, View, Command
    }

    public enum InputDeviceStyle
    {
        Unknown, Generic, Xbox360, XboxOne, XboxSeriesX, PlayStation3, PlayStation4, PlayStation5, NintendoSwitch, Steam
    }

    public class InputControl
    {
        internal bool pulse;
        internal float analog;
        private float value;

        public bool IsPressed { get; private set; }
        public bool WasPressed { get; private set; }

        internal bool Update()
        {
            float next = Math.Max(pulse ? 1f : 0f, analog);
            bool wasDown = IsPressed;
            bool changed = next != value;
            pulse = false;
            value = next;
            IsPressed = value > 0f;
            WasPressed = IsPressed && !wasDown;
            return changed;
        }
    }

    public class TwoAxisInputControl
    {
        internal Vector2 next;

        public Vector2 Value { get; private set; }

        public static implicit operator Vector2(TwoAxisInputControl control)
        {
            return control.Value;
        }

        internal bool Update()
        {
            bool changed = Value.x != next.x || Value.y != next.y;
            Value = next;
            return changed;
        }
    }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        private readonly InputControl[] controls;

        // the name is not kept: nothing reads it
        public InputDevice(string name)
        {
            LeftStick = new TwoAxisInputControl();
            RightStick = new TwoAxisInputControl();
            controls = new InputControl[Enum.GetValues(typeof(InputControlType)).Length];
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i] = new InputControl();
            }
        }

        public InputDeviceStyle DeviceStyle { get; set; }
        public TwoAxisInputControl LeftStick { get; private set; }
        public TwoAxisInputControl RightStick { get; private set; }
        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }

        public InputControl GetControl(InputControlType controlType)
        {
            return controls[(int)controlType];
        }

        /// <summary>
        /// InControl passes the intensity to the device's motors where the device supports it; this
        /// stub ignores the argument, so vibration multipliers have no effect here.
        /// </summary>
        public void Vibrate(float intensity)
        {
        }

        public void StopVibration()
        {
        }

        // Host: the control is down for the next frame only.
        public void Press(InputControlType controlType)
        {
            GetControl(controlType).pulse = true;
        }

        // Host: the left stick's position from the next frame on (LeftStickUp etc. follow it).
        public void SetLeftStick(float x, float y)
        {
            LeftStick.next = new Vector2(x, y);
        }

        internal bool Update()
        {
            bool changed = LeftStick.Update() | RightStick.Update();
            SetDirections(LeftStick, InputControlType.LeftStickUp);
            SetDirections(RightStick, InputControlType.RightStickUp);
            foreach (InputControl control in controls)
            {
                changed |= control.Update();
            }
            return changed;
        }

        private void SetDirections(TwoAxisInputControl stick, InputControlType up)
        {
            controls[(int)up].analog = Math.Max(0f, stick.Value.y);
            controls[(int)up + 1].analog = Math.Max(0f, -stick.Value.y);
            controls[(int)up + 2].analog = Math.Max(0f, -stick.Value.x);
            controls[(int)up + 3].analog = Math.Max(0f, stick.Value.x);
        }
    }

    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static InputDevice activeDevice;
        private static bool hooked;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { return devices.AsReadOnly(); }
        }

        public static InputDevice ActiveDevice
        {
            get { return activeDevice ?? InputDevice.Null; }
        }

        public static void AttachDevice(InputDevice device)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.EarlyUpdate += Update;
                Engine.OnReset += Reset;
            }
            if (device == null || device == InputDevice.Null || devices.Contains(device))
            {
                return;
            }
            devices.Add(device);
            // a device plugged in before the first frame is there when InControl starts: no script hears of it
            if (OnDeviceAttached != null && Time.frameCount > 0)
            {
                OnDeviceAttached(device);
            }
        }

        public static void DetachDevice(InputDevice device)
        {
            if (!devices.Remove(device))
            {
                return;
            }
            if (activeDevice == device)
            {
                activeDevice = null;
            }
            if (OnDeviceDetached != null)
            {
                OnDeviceDetached(device);
            }
        }

        private static void Update()
        {
            foreach (InputDevice device in devices)
            {
                if (device.Update())
                {
                    activeDevice = device;
                }
            }
        }

        private static void Reset()
        {
            devices.Clear();
            activeDevice = null;
            OnDeviceAttached = null;
            OnDeviceDetached = null;
            Engine.EarlyUpdate -= Update;
            Engine.OnReset -= Reset;
            hooked = false;
        }
    }
}
