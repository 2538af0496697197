/*
 * Applies per-tier camera options: post-effect toggles from an inspector list, the far clip
 * distance, fog scaling in one scene and the road object spawn distance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class CameraSetting
{
    public bool useBlur = false;
    public bool useRadialBlur = false;
    public bool useColorCorrection = false;
    public bool useSimpleOverlay = false;
    public bool useScreenOverlay = false;
    public bool useBloom = false;
}

public class QualitySetting_Camera : QualitySetting
{
    /// <summary>
    /// The list is indexed by the tier's integer value, so it needs one entry per tier in enum
    /// order or the lookup throws.
    /// </summary>
    public List<CameraSetting> cameraSettings = new List<CameraSetting>();

    public override void SetQuality(eQuality quality)
    {
        CameraSetting setting = cameraSettings[(int)quality];

        ZZPostEffect P = gameObject.GetComponent<ZZPostEffect>();
        if (P != null)
        {
            // The post effect stays on only while at least one of its effects is permitted.
            P.enabled = setting.useBlur || setting.useRadialBlur || setting.useColorCorrection || setting.useSimpleOverlay || setting.useScreenOverlay || setting.useBloom;
            P.Permit_Blur = setting.useBlur;
            P.Permit_RadialBlur = setting.useRadialBlur;
            P.Permit_ColorCorrection = setting.useColorCorrection;
            P.Permit_SimpleOverlay = setting.useSimpleOverlay;
            P.Permit_ScreenOverlay = setting.useScreenOverlay;
            P.Permit_Bloom = setting.useBloom;
        }
        
        Camera Cam = gameObject.GetComponent<Camera>();

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
        {
            // Turret levels use a fixed short view range whatever the tier. Outside turret mode,
            // max has no case and keeps the current far clip.
            Cam.farClipPlane = 100;
        }
        else
        {
            switch (quality)
            {
                case eQuality.low: Cam.farClipPlane = 190; break;
                case eQuality.medium: Cam.farClipPlane = 230; break;
                case eQuality.high: Cam.farClipPlane = 260; break;
                case eQuality.ultra: Cam.farClipPlane = 300; break;
            }
        }

        if (SceneManager.GetActiveScene().buildIndex == 3)
        {
            // Fog is scaled by the far clip divided by 300, so at 230 both distances are
            // multiplied by about 0.767.
            RenderSettings.fogStartDistance *= Cam.farClipPlane / 300f;
            RenderSettings.fogEndDistance *= Cam.farClipPlane / 300f;
        }

        if (RoadObjectGenerator.Instance)
        {
            // Objects are generated 170 units ahead in turret mode and 305 otherwise.
            if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
                RoadObjectGenerator.Instance.GenerateDistance = 170f;
            else
                RoadObjectGenerator.Instance.GenerateDistance = 305f;
        }
    }
}
