/*
 * Marshaling mirrors of native avatar types, plus flag enums for capabilities, buttons and
 * touches. Sequential layout keeps managed field order equal to native order.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using System.Security.Permissions;


#region Mirror structs

public struct ovrAvatarTransform
{
	public Vector3 position;
	public Quaternion orientation;
	public Vector3 scale;
};

/// <summary>
/// Twelve floats per vertex, then four inline blend indices as bytes and four inline blend weights.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ovrAvatarMeshVertex
{
    public float x;
    public float y;
    public float z;
    public float nx;
    public float ny;
    public float nz;
    public float tx;
    public float ty;
    public float tz;
    public float tw;
    public float u;
    public float v;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] blendIndices;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public float[] blendWeights;
};

/// <summary>
/// Each of the three arrays marshals as exactly 64 inline slots, alongside jointCount.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ovrAvatarSkinnedMeshPose
{
    public int jointCount;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public ovrAvatarTransform[] jointTransform;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public int[]          jointParents;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public IntPtr[]        jointNames;
};
#endregion
#region New structures

public delegate void specificationCallback(IntPtr specification);

[Flags]
public enum ovrAvatarCapabilities
{
	Body = 1 << 0,
	Hands = 1 << 1,
    Base = 1 << 2,
    /// <summary>
    /// All is -1, so every bit is set and it includes Body, Hands and Base.
    /// </summary>
    All = -1
}

public enum ovrAvatarHandGesture
{
	Default = 0,
	GripSphere,
	GripCube,
	Count,
}

[Flags]
public enum ovrAvatarButton
{
	One       = 1 << 0,
	Two       = 1 << 1,
	Three     = 1 << 2,
	Joystick  = 1 << 3,
}

[Flags]
public enum ovrAvatarTouch
{
	One        = 1 << 0,
	Two        = 1 << 1,
	Joystick   = 1 << 2,
	ThumbRest  = 1 << 3,
	Index      = 1 << 4,
	/// <summary>
	/// Values are single bits that combine with |; Pointing is bit 6, ThumbUp bit 7, and bit 5 is
	/// unassigned.
	/// </summary>
	Pointing   = 1 << 6,
	ThumbUp		= 1 << 7,
}



#endregion
