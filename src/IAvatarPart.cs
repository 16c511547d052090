/*
 * Contract for avatar parts that are notified once their assets have loaded.
 */
using UnityEngine;
using System.Security.Permissions;

public interface IAvatarPart
{
    void OnAssetsLoaded();
}
