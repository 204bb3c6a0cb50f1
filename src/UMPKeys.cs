/*
 * Holds shared string keys for settings, each value being the field name behind a common prefix,
 * so every caller uses the same spelling.
 */
using UnityEngine;

public class UMPKeys
{
    public const string Quality = "UMPQuality";
    public const string AnisoStropic = "UMPAnisoStropic";
    public const string AntiAliasing = "UMPAntiAliasing";
    public const string VSync = "UMPVSync";
    public const string BlendWeight = "UMPBlendWeight";
    public const string Resolution = "UMPResolution";
    public const string Volumen = "UMPVolumen";
    public const string FullScreen = "UMPFullScreen";
}
