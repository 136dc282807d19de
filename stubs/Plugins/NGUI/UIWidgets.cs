// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UIPanel, UIRoot, UIFont, UICamera):
// they keep their values and draw nothing; a label's printed size is measured as monospaced text.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public GameObject anchorTarget;
    public Vector4 anchorOffsets;
    public Vector4 anchorRelative;

    public abstract float alpha { get; set; }

    public Transform cachedTransform { get { return transform; } }

    public GameObject cachedGameObject { get { return gameObject; } }

    // NGUI's per-frame update of anchors and geometry; nothing to draw in the stand-in.
    public void Update()
    {
    }

    // The target and its left, bottom, right and top offsets (absolute, then relative to the target's size).
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top, float relLeft, float relBottom, float relRight, float relTop)
    {
        anchorTarget = go;
        anchorOffsets = new Vector4(left, bottom, right, top);
        anchorRelative = new Vector4(relLeft, relBottom, relRight, relTop);
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Vector2 localSize { get { return new Vector2(width, height); } }

    // Left, bottom, right and top edges around the centre.
    public virtual Vector4 drawingDimensions { get { return new Vector4(-width * 0.5f, -height * 0.5f, width * 0.5f, height * 0.5f); } }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    // Pixel-perfect size comes from the atlas or font; the stand-in has none, so the size stays.
    public virtual void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline
    }

    public delegate void OnTextChanged();

    private string m_text = string.Empty;

    public int fontSize = 16;
    public Effect effectStyle = Effect.None;
    public OnTextChanged onTextChanged;

    public string text
    {
        get { return m_text; }
        set
        {
            value = value ?? string.Empty;
            if (value != m_text)
            {
                m_text = value;
                if (onTextChanged != null)
                {
                    onTextChanged();
                }
            }
        }
    }

    public Vector2 printedSize
    {
        get
        {
            // Half the font size per character of the longest line, one font size per line:
            // "ab\ncde" at 16 gives 24 by 32. NGUI measures the font's glyphs.
            string[] lines = m_text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return m_text.Length == 0 ? Vector2.zero : new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
        }
    }

    public override Vector4 drawingDimensions
    {
        get { return new Vector4(-width * 0.5f, -height * 0.5f, -width * 0.5f + printedSize.x, height * 0.5f); }
    }

    public void ProcessText()
    {
    }
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public float fillAmount = 1f;
    public Vector4 border;
}

public class UIPanel : UIRect
{
    private float m_alpha = 1f;

    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
    public Vector2 clipSoftness = new Vector2(4f, 4f);
    public Vector2 clipOffset;

    public override float alpha
    {
        get { return m_alpha; }
        set { m_alpha = Mathf.Clamp01(value); }
    }

    // The base region moved by the clip offset (a scroll view moves it against its content).
    public Vector4 finalClipRegion { get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); } }

    public float width { get { return finalClipRegion.z; } }

    public float height { get { return finalClipRegion.w; } }
}

public class UIDrawCall
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
        FixedSizeOnMobiles
    }

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
}


public class UIFont : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
    // The object under the touch; no touch reaches the stand-in's widgets.
    public static GameObject hoveredObject;

    // The first camera that carries a UICamera.
    public static Camera mainCamera
    {
        get
        {
            UICamera uiCamera = FindObjectOfType<UICamera>();
            return uiCamera != null ? uiCamera.GetComponent<Camera>() : null;
        }
    }
}
