// Stand-in for the headset SDK: OVRInput, the device. The host sets each hand's raw state through
// OVRInput.LeftHand and OVRInput.RightHand; each frame samples it, so GetDown is true for one frame.
// Primary means the left hand and Secondary the right.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    [Flags]
    public enum Controller { None = 0, LTouch = 1, RTouch = 2, Active = 0x40000000 }

    [Flags]
    public enum Button
    {
        PrimaryIndexTrigger = 0x10, PrimaryHandTrigger = 0x20, SecondaryIndexTrigger = 0x100, SecondaryHandTrigger = 0x200,
        Any = ~0
    }

    [Flags]
    public enum RawButton { LIndexTrigger = 0x10, RIndexTrigger = 0x100 }

    public enum RawAxis1D { LIndexTrigger, LHandTrigger, RIndexTrigger, RHandTrigger }
    public enum RawTouch { A, B, LThumbRest, LThumbstick, RThumbRest, RThumbstick }
    public enum Touch { SecondaryThumbstick }
    public enum Axis2D { SecondaryThumbstick }

    /// <summary>A hand controller's raw state, as the host sets it.</summary>
    public class HandState
    {
        public float IndexTrigger, HandTrigger;
        public bool ButtonOne;
        public bool ButtonOneTouch, ButtonTwoTouch, ThumbRestTouch, ThumbstickTouch;
        public Vector2 Thumbstick;
        public Vector3 Velocity, AngularVelocity;

        internal HandState Copy() => (HandState)MemberwiseClone();
        internal bool Index => IndexTrigger >= 0.5f;
        internal bool Grip => HandTrigger >= 0.5f;
        internal bool AnyButton => Index || Grip || ButtonOne;
    }

    public static HandState LeftHand { get; private set; } = new HandState();
    public static HandState RightHand { get; private set; } = new HandState();
    static HandState[] now = { new HandState(), new HandState() }, before = { new HandState(), new HandState() };
    static readonly Dictionary<Controller, (float frequency, float amplitude)> vibration = new Dictionary<Controller, (float, float)>();

    /// <summary>Has the engine sample the device each frame and clear it on a reset; called once.</summary>
    public static void Connect()
    {
        Engine.InputSampling += () =>
        {
            before = now;
            now = new[] { LeftHand.Copy(), RightHand.Copy() };
        };
        Engine.Resetting += () =>
        {
            LeftHand = new HandState();
            RightHand = new HandState();
            now = new[] { new HandState(), new HandState() };
            before = new[] { new HandState(), new HandState() };
            vibration.Clear();
        };
    }

    static bool Has(Controller filter, int hand) =>
        (filter & (Controller.Active | (hand == 0 ? Controller.LTouch : Controller.RTouch))) != 0;

    static bool Pressed(HandState[] s, Button b, Controller c)
    {
        bool l = Has(c, 0), r = Has(c, 1);
        if (b == Button.Any) return (l && s[0].AnyButton) || (r && s[1].AnyButton);
        return (b.HasFlag(Button.PrimaryIndexTrigger) && l && s[0].Index)
            || (b.HasFlag(Button.PrimaryHandTrigger) && l && s[0].Grip)
            || (b.HasFlag(Button.SecondaryIndexTrigger) && r && s[1].Index)
            || (b.HasFlag(Button.SecondaryHandTrigger) && r && s[1].Grip);
    }

    static bool Pressed(HandState[] s, RawButton b, Controller c) =>
        (b.HasFlag(RawButton.LIndexTrigger) && Has(c, 0) && s[0].Index) || (b.HasFlag(RawButton.RIndexTrigger) && Has(c, 1) && s[1].Index);

    public static bool Get(Button b, Controller c = Controller.Active) => Pressed(now, b, c);
    public static bool GetDown(Button b, Controller c = Controller.Active) => Pressed(now, b, c) && !Pressed(before, b, c);
    public static bool Get(RawButton b, Controller c = Controller.Active) => Pressed(now, b, c);
    public static bool GetDown(RawButton b, Controller c = Controller.Active) => Pressed(now, b, c) && !Pressed(before, b, c);

    public static float Get(RawAxis1D axis, Controller c = Controller.Active)
    {
        switch (axis)
        {
            case RawAxis1D.LIndexTrigger: return Has(c, 0) ? now[0].IndexTrigger : 0;
            case RawAxis1D.LHandTrigger: return Has(c, 0) ? now[0].HandTrigger : 0;
            case RawAxis1D.RIndexTrigger: return Has(c, 1) ? now[1].IndexTrigger : 0;
            default: return Has(c, 1) ? now[1].HandTrigger : 0;
        }
    }

    public static bool Get(RawTouch t, Controller c = Controller.Active)
    {
        switch (t)
        {
            case RawTouch.A: return Has(c, 1) && now[1].ButtonOneTouch;
            case RawTouch.B: return Has(c, 1) && now[1].ButtonTwoTouch;
            case RawTouch.LThumbRest: return Has(c, 0) && now[0].ThumbRestTouch;
            case RawTouch.LThumbstick: return Has(c, 0) && now[0].ThumbstickTouch;
            case RawTouch.RThumbRest: return Has(c, 1) && now[1].ThumbRestTouch;
            default: return Has(c, 1) && now[1].ThumbstickTouch;
        }
    }

    public static bool Get(Touch t, Controller c = Controller.Active) => Has(c, 1) && now[1].ThumbstickTouch;

    public static Vector2 Get(Axis2D a, Controller c = Controller.Active) => Has(c, 1) ? now[1].Thumbstick : default;

    static HandState Of(Controller c) => c == Controller.LTouch ? now[0] : now[1];
    public static Vector3 GetLocalControllerVelocity(Controller c) => Of(c).Velocity;
    public static Vector3 GetLocalControllerAngularVelocity(Controller c) => Of(c).AngularVelocity;

    public static void SetControllerVibration(float frequency, float amplitude, Controller c = Controller.Active) =>
        vibration[c] = (frequency, amplitude);

    /// <summary>The last vibration set on a controller (stand-in: the device would buzz).</summary>
    public static (float frequency, float amplitude) GetControllerVibration(Controller c) =>
        vibration.TryGetValue(c, out var v) ? v : (0f, 0f);
}

/// <summary>Stand-in for the SDK's camera rig; the game calls nothing on it.</summary>
public class OVRCameraRig : MonoBehaviour { }

/// <summary>Stand-in for the SDK's inspector; the game calls nothing on it.</summary>
public class OVRInspector { }

/// <summary>Stand-in for the avatar SDK's asset; the game calls nothing on it.</summary>
public class OvrAvatarAsset { }

/// <summary>Stand-in for the avatar SDK's material state; the game calls nothing on it.</summary>
public struct ovrAvatarMaterialState { }
