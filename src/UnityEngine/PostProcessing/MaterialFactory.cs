/*
 * Creates one material per shader name on first request, caches it, and on Dispose destroys every
 * cached material.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                Shader shader = Shader.Find(shaderName);

                // If Shader.Find cannot locate the shader, this throws ArgumentException and
                // nothing is cached.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name uses the text after the last slash, so "A/B/Blur" becomes "PostFX -
                // Blur"; a name with no slash is used whole because LastIndexOf returns -1.
                // DontSave keeps the material out of saved scenes.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Material material = enumerator.Current.Value;
                GraphicsUtils.Destroy(material);
            }

            // Clearing lets a later Get create fresh materials instead of returning destroyed
            // ones.
            m_Materials.Clear();
        }
    }
}
