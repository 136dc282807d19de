// Stand-in for Multi-Platform ToolKit's PlatformSpecifics: per-platform settings applied on Awake (here the platform restriction).
using System;
using UnityEngine;

public class PlatformSpecifics : MonoBehaviour
{
    // Listed platforms only keep the object; empty keeps it everywhere.
    public Platform[] restrictPlatform = new Platform[0];
    public Vector2 scaleBoundingBox = Vector2.zero;

    protected virtual void Awake()
    {
        ApplySpecifics(Platforms.platform);
    }

    public void ApplySpecifics(Platform platform)
    {
        if (restrictPlatform.Length > 0 && Array.IndexOf(restrictPlatform, platform) < 0)
        {
            Destroy(gameObject);
        }
    }
}
