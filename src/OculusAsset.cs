/*
 * Managed mirrors of native avatar asset data. A mesh asset gives vertex and index counts with
 * native buffer pointers plus a bind pose, and a texture asset gives its format, size, mip count
 * and a sized data pointer.
 */
using UnityEngine;
using System;

public enum ovrAvatarAssetType
{
	Mesh,
	Texture,
	Count,
};

public enum ovrAvatarTextureFormat
{
	RGB24,
	DXT1,
	DXT5,
	Count,
};

public struct ovrAvatarMeshAssetData
{
	public uint vertexCount;
    public IntPtr vertexBuffer;
	public uint indexCount;
	public IntPtr indexBuffer;
	public ovrAvatarSkinnedMeshPose skinnedBindPose;
};

public struct ovrAvatarTextureAssetData
{
	public ovrAvatarTextureFormat format;
	public uint sizeX;
	public uint sizeY;
	public uint mipCount;
	public uint textureDataSize;
	public IntPtr textureData;
};
