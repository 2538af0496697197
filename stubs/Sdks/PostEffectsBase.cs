// Stand-in for Unity Standard Assets' image-effect base (UnityStandardAssets.ImageEffects.PostEffectsBase): checks support and makes the effect's material; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        public virtual bool CheckResources()
        {
            return isSupported;
        }

        protected bool CheckSupport(bool needDepth)
        {
            isSupported = SystemInfo.supportsImageEffects;
            return isSupported;
        }

        /// <summary>
        /// The given material when it already uses the shader, else a new one; null (and the effect
        /// unsupported) without a shader.
        /// </summary>
        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (s == null)
            {
                isSupported = false;
                return null;
            }
            if (m2Create != null && m2Create.shader == s)
            {
                return m2Create;
            }
            Material material = new Material(s);
            material.hideFlags = HideFlags.DontSave;
            return material;
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("Image effect " + ToString() + " is not supported here and is turned off.");
            enabled = false;
        }
    }
}
