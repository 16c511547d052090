/*
 * Mirrors of native avatar render data whose field order and sizes must match the native side for
 * marshaling. A component carries a transform plus a native pointer and count for its render
 * parts, and body, hand, controller and base components each point to a render component. Render
 * parts take three shapes, named by ovrAvatarRenderPartType.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using System.Security.Permissions;

public enum ovrAvatarMaterialLayerBlendMode {
	Add,
	Multiply,
	Count
};

public enum ovrAvatarMaterialLayerSampleMode {
	Color,
	Texture,
	TextureSingleChannel,
	Parallax,
	Count
};

public enum ovrAvatarMaterialMaskType {
	None,
	Positional,
	ViewReflection,
	Fresnel,
	Pulse,
	Count
};

public enum ovrAvatarRenderPartType
{
	SkinnedMeshRender,
	SkinnedMeshRenderPBS,
	ProjectorRender,
	Count
};

/// <summary>
/// Bit flags combine with |: FirstPerson|ThirdPerson is 0x03, and adding SelfOccluding gives 0x07.
/// </summary>
[Flags]
public enum ovrAvatarVisibilityFlags
{
	FirstPerson		= 0x01,
	ThirdPerson		= 0x02,
	SelfOccluding	= 0x04,
};

/// <summary>
/// The physically based variant takes separate albedo and surface texture asset IDs where the plain
/// skinned variant takes a material state.
/// </summary>
public struct ovrAvatarRenderPart_SkinnedMeshRenderPBS
{
	public ovrAvatarTransform           localTransform;
	public ovrAvatarVisibilityFlags     visibilityMask;
	public UInt64                       meshAssetID;
	public UInt64                       albedoTextureAssetID;
	public UInt64                       surfaceTextureAssetID;
    public ovrAvatarSkinnedMeshPose     skinnedPose;
};

public struct ovrAvatarRenderPart_SkinnedMeshRender
{
	public ovrAvatarTransform           localTransform;
	public ovrAvatarVisibilityFlags     visibilityMask;
    public UInt64                       meshAssetID;
	public ovrAvatarMaterialState       materialState;
    public ovrAvatarSkinnedMeshPose     skinnedPose;
};

/// <summary>
/// Refers to another render part by component index and render part index, and carries its own
/// material state.
/// </summary>
public struct ovrAvatarRenderPart_ProjectorRender
{
	public ovrAvatarTransform localTransform;
	public UInt32 componentIndex;
	public UInt32 renderPartIndex;
	public ovrAvatarMaterialState materialState;
};

/// <summary>
/// renderParts is a native pointer paired with renderPartCount; per LPStr, name marshals as a
/// null-terminated ANSI string.
/// </summary>
public struct ovrAvatarComponent
{
	public ovrAvatarTransform   transform;
	public UInt32               renderPartCount;
	public System.IntPtr        renderParts;
	[MarshalAs(UnmanagedType.LPStr)]
	public string               name;
}

public struct	ovrAvatarBodyComponent
{
	public ovrAvatarTransform   leftEyeTransform;
	public ovrAvatarTransform   rightEyeTransform;
	public ovrAvatarTransform   centerEyeTransform;
	public System.IntPtr        renderComponent;
}

public struct	ovrAvatarControllerComponent
{
	public ovrAvatarHandInputState  inputState;
	public System.IntPtr            renderComponent;
}

public struct	ovrAvatarHandComponent
{
	public ovrAvatarHandInputState  inputState;
	public System.IntPtr            renderComponent;
}

public struct	ovrAvatarHandInputState
{
	public ovrAvatarTransform   transform;
	public ovrAvatarButton      buttonMask;
	public ovrAvatarTouch       touchMask;
	public float                joystickX;
	public float                joystickY;
	public float                indexTrigger;
	public float                handTrigger;
	/// <summary>
	/// isActive marshals as one byte (I1) instead of the default four-byte Win32 BOOL, which keeps
	/// this struct's layout in step with native.
	/// </summary>
	[MarshalAs(UnmanagedType.I1)]
	public bool                 isActive;
}

public struct   ovrAvatarBaseComponent
{
	public Vector3 basePosition;
	public System.IntPtr renderComponent;
}
