/*
 * Renders registered OutlineObjects into an off-screen texture and composites it over the camera
 * image with an outline material. Each Update points this camera at rt with only targetLayers
 * visible, lets every object switch to the Outline layer and color-mask material, renders, then
 * restores the objects and the camera. OnPostRender then blits rt through material in color;
 * didRender suppresses that blit during the manual render.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class OutlineRenderer : MonoBehaviour
{
    private Camera m_camera;

    public LayerMask targetLayers;
    public Color color;
    public Material material;
    public Shader objectsColorMaskShader;

    private Material colorMaskMaterial;
    public RenderTexture rt;
    private bool didRender;

    internal static List<OutlineObject> objects = new List<OutlineObject>();

    void Awake()
    {
        if(material != null)
        {
            // Copied so setting _OutlineColor doesn't change the shared material asset.
            material = new Material(material);
        }
        m_camera = GetComponent<Camera>();

        Reset();
    }

    /// <summary>
    /// Missing pieces are created lazily; a frame that creates rt or colorMaskMaterial returns
    /// false, so rendering starts on a later frame.
    /// </summary>
    bool CanRender()
    {
        if(material == null)
            return false;

        if(rt == null)
        {
            InitRT();

            return false;
        }

        if(m_camera == null)
            return false;
        
        if(objectsColorMaskShader == null)
            return false;

        if(colorMaskMaterial == null)
        {
            colorMaskMaterial = new Material(objectsColorMaskShader);

            return false;
        }

        return true;
    }

    void Update()
    {
        if( CanRender() == false )
            return;

        if(rt != null)
        {
            rt.Release();
        }

        // Saved so the camera's normal culling returns after the off-screen pass.
        LayerMask prevLayerMask = m_camera.cullingMask;
        m_camera.targetTexture = rt;
        m_camera.cullingMask = targetLayers;

        int outlineLayer = LayerMask.NameToLayer("Outline");
        for(int i = 0 ; i < objects.Count ; ++i)
        {
            objects[i].OnOutlinePreRender(outlineLayer, colorMaskMaterial);
        }

        didRender = true;
        m_camera.Render();
        didRender = false;

        for(int i = 0 ; i < objects.Count ; ++i)
        {
            objects[i].OnOutlinePostRender();
        }

        m_camera.targetTexture = null;
        m_camera.cullingMask = prevLayerMask;
    }

    void OnPostRender()
    {
        if( didRender || CanRender() == false )
            return;

        material.SetColor("_OutlineColor", color);
        Graphics.Blit(rt, null, material);
    }

    void InitRT()
    {
        int width = Screen.width;
        int height = Screen.height;
        // Sized to the screen at creation, with a 16-bit depth buffer.
        rt = new RenderTexture(width, height, 16);
    }

    public void Reset()
    {
        InitRT();
    }
}
