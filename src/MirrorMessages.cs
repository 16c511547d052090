/*
 * Managed mirrors of native avatar messages: a message type tag, a specification payload with a
 * native pointer and user ID, an asset-loaded payload, and a callback delegate for loaded assets.
 */
using UnityEngine;
using System;
using System.Security.Permissions;

public delegate void assetLoadedCallback( OvrAvatarAsset asset );

public enum ovrAvatarMessageType
{
	AvatarSpecification,
	AssetLoaded,
	Count
};

public struct ovrAvatarMessage_AvatarSpecification
{
	public IntPtr           avatarSpec;
	public UInt64	        oculusUserID;
};

public struct ovrAvatarMessage_AssetLoaded
{
	public UInt64   assetID;
	public IntPtr   asset;
};
