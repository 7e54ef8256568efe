// Stand-in for NGUI 2.x (the UI plug-in): the widgets and NGUITools members that the game's scripts
// call. Widgets hold their state (text, color, sprite, texture, values); nothing is drawn.
// State lives in serialized fields so that Instantiate copies it, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// NGUI's helper functions for activating objects and finding components and cameras.
/// </summary>
public static class NGUITools
{
    /// <summary>
    /// Activates or deactivates the object. Activating also activates its children, in turn, only
    /// when none of them is active: a child a script hid beside active ones stays hidden when its
    /// panel shows again (ClauseUI hides its confirm button in Awake; rank rows hide their buttons).
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
        if (!state)
        {
            return;
        }
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                return;
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            SetActive(t.GetChild(i).gameObject, true);
        }
    }

    /// <summary>
    /// True when the object is active in the hierarchy.
    /// </summary>
    public static bool GetActive(GameObject go)
    {
        return go.activeInHierarchy;
    }

    /// <summary>
    /// The first component of type T on the object or on one of its parents, or null.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>
    /// The first enabled camera whose culling mask draws the layer, or null.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        foreach (Camera cam in Camera.allCameras)
        {
            if ((cam.cullingMask & layerMask) != 0)
            {
                return cam;
            }
        }
        return null;
    }
}

/// <summary>
/// A sprite atlas. The game only assigns atlases to sprites.
/// </summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>
/// A text label.
/// </summary>
public class UILabel : MonoBehaviour
{
    [SerializeField] string mText = "";
    [SerializeField] Color mColor = new Color(1f, 1f, 1f, 1f);

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }
}

/// <summary>
/// A sprite: a named image from an atlas.
/// </summary>
public class UISprite : MonoBehaviour
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}

/// <summary>
/// A widget that shows a texture through a material.
/// </summary>
public class UITexture : MonoBehaviour
{
    [SerializeField] Material mMaterial;
    [SerializeField] Texture mTexture;

    public Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

/// <summary>
/// A panel of widgets; clipRange is its clipping rectangle (center x, y, width, height).
/// </summary>
public class UIPanel : MonoBehaviour
{
    [SerializeField] Vector4 mClipRange;

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }
}

/// <summary>
/// The root of a UI hierarchy.
/// </summary>
public class UIRoot : MonoBehaviour
{
}

/// <summary>
/// A button. A click reaches its target as a message sent by name.
/// </summary>
public class UIButton : MonoBehaviour
{
}

/// <summary>
/// A checkbox.
/// </summary>
public class UICheckbox : MonoBehaviour
{
    [SerializeField] bool mChecked;

    public bool isChecked
    {
        get { return mChecked; }
        set { mChecked = value; }
    }
}

/// <summary>
/// A slider or progress bar; sliderValue runs from 0 to 1.
/// </summary>
public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float sliderValue
    {
        get { return mValue; }
        set { mValue = value; }
    }
}

/// <summary>
/// A text input field.
/// </summary>
public class UIInput : MonoBehaviour
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }
}

/// <summary>
/// Lays its active children out in cells of cellWidth x cellHeight, row by row (Horizontal) or
/// column by column (Vertical), maxPerLine to a line (0 for one line), in name order when sorted.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool sorted = false;

    /// <summary>
    /// Places each active child at its cell's local position, keeping the child's depth (z).
    /// </summary>
    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        if (sorted)
        {
            list = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
        }

        int x = 0;
        int y = 0;
        foreach (Transform t in list)
        {
            float depth = t.localPosition.z;
            t.localPosition = (arrangement == Arrangement.Horizontal) ?
                new Vector3(cellWidth * x, -cellHeight * y, depth) :
                new Vector3(cellWidth * y, -cellHeight * x, depth);

            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

/// <summary>
/// A panel the player drags to scroll. This stand-in has no spring motion and no scroll bars, so
/// DisableSpring and UpdateScrollbars have nothing to act on; scrolling is the panel's clipRange.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>
    /// Whether a drag is kept within the panel's clipping bounds.
    /// </summary>
    public bool restrictWithinPanel = true;

    /// <summary>
    /// Stops the spring that pulls the panel back into bounds (none runs in this stand-in).
    /// </summary>
    public void DisableSpring()
    {
    }

    /// <summary>
    /// Brings the scroll bars up to date with the content (this stand-in has none).
    /// </summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
    }
}
