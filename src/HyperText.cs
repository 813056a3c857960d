/*
 * Extends the Unity UI Text so that url and msg tags in the serialized text become colored,
 * underlined, clickable links. UpdateContent rewrites each tag into a color rich-text tag and
 * records where the link's characters sit in the rewritten string. OnPopulateMesh turns those
 * characters' glyph quads into one rect per visual line, and CreateLines, run a frame later,
 * places underline Images on them. Pointer handlers pick the nearest link within Border and show a
 * copy of the text with that link's color tinted while the pointer stays near it. On release they
 * pass the link's value to NotifyUrl, Application.OpenURL or NotifyMsg; drags are also forwarded
 * to Scroll.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 可显示超链接，可点击
/// </summary>
public class HyperText : Text, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Raw markup with link tags, edited in the inspector; the displayed base.text is always the
    /// rewritten form built from it.
    /// </summary>
    [SerializeField]
    [TextArea(3, 10)]
    protected string Text = string.Empty;
    /// <summary>
    /// Color used for links whose color attribute is missing or shorter than six hex digits.
    /// </summary>
    [SerializeField]
    public Color Highlight = new Color(1f, 1f, 1f, 1f);
    [ObsoleteAttribute("now using color tint to show press state.")]
    [SerializeField]
    public Color PressDown = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// How far, in local units, a pointer may lie outside a link's rects and still hit it.
    /// </summary>
    [SerializeField]
    public float Border = 10f;
    [SerializeField]
    public bool Underline = true;
    /// <summary>
    /// Underline images created as children, reused in order by CreateLines and serialized so they
    /// survive with the object.
    /// </summary>
    [SerializeField]
    protected List<Image> _imageList = new List<Image>();

	/// <summary>
	/// Optional ScrollRect that receives this text's drag events, so dragging over links still
	/// scrolls.
	/// </summary>
	[SerializeField]
	public ScrollRect Scroll;

    /// <summary>
    /// When unset, msg links do nothing, while url links fall back to Application.OpenURL.
    /// </summary>
    public Action<string> NotifyMsg;
    public Action<string> NotifyUrl;

    public class HyperTextInfo
    {
        public string key;
        public string value;
        public Color color;
        /// <summary>
        /// Position of the "&lt;color=" tag in the rewritten text, used to splice in the tinted
        /// color.
        /// </summary>
        public int startIndex;
        /// <summary>
        /// Index of the first label character, 17 past startIndex, since "&lt;color=#RRGGBBAA&gt;"
        /// is 17 characters; OnPopulateMesh reads it as a glyph quad index.
        /// </summary>
        public int index;
        public int length;
        /// <summary>
        /// One rect per visual line the label covers, rebuilt on every mesh rebuild.
        /// </summary>
        public List<Rect> rectList = new List<Rect>();
        public List<Image> lineList = new List<Image>();

        /// <summary>
        /// Returns 0 inside a rect, the summed x and y overshoot when within border on both axes,
        /// and float.MaxValue if no rect is in range. Example: rect x 0..100, y 0..20, border 10:
        /// pos (105,10) gives 5, pos (115,10) skips that rect.
        /// </summary>
        public float Distance(Vector2 pos, float border)
        {
            float dist = float.MaxValue;
            foreach (var rect in rectList)
            {
                float ds = 0;
                if (pos.x < rect.xMin)
                {
                    if (rect.xMin - pos.x < border)
                        ds += rect.xMin - pos.x;
                    else
                        continue;
                }
                if (pos.x > rect.xMax)
                {
                    if (pos.x - rect.xMax < border)
                        ds += pos.x - rect.xMax;
                    else
                        continue;
                }
                if (pos.y < rect.yMin)
                {
                    if (rect.yMin - pos.y < border)
                        ds += rect.yMin - pos.y;
                    else
                        continue;
                }
                if (pos.y > rect.yMax)
                {
                    if (pos.y - rect.yMax < border)
                        ds += pos.y - rect.yMax;
                    else
                        continue;
                }
                if (ds < dist)
                    dist = ds;
            }
            return dist;
        }
    }
    protected HyperTextInfo _pointDown;
    /// <summary>
    /// Group 1 is url or msg, 2 the value, 4 the optional color, 5 the label; the closing tag must
    /// repeat group 1. Example: &lt;msg=buy color=#FF0000&gt;Buy&lt;/msg&gt; gives key msg, value
    /// buy, red, label Buy.
    /// </summary>
    protected readonly System.Text.RegularExpressions.Regex s_Regex =
    new System.Text.RegularExpressions.Regex(@"<\s*(url|msg)\s*=(.+?)\s*(color=(.+?))*>(.*?)<\s*/\1\s*>", RegexOptions.Singleline);

    protected List<HyperTextInfo> _infoList = new List<HyperTextInfo>();

    protected string _originalText;
    /// <summary>
    /// Same as _originalText but with the pressed link's color tinted; shown only while _focused.
    /// </summary>
    protected string _highlightText;
    protected bool _focused;
    protected Coroutine _createLinesCoroutine;

    /// <summary>
    /// Assigning here re-parses links; it stores the markup, not the displayed string.
    /// </summary>
    public string text
    {
        get { return Text; }
        set
        {
            Text = value;
            UpdateContent();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        UpdateContent();
	}

    /// <summary>
    /// Yields "#RRGGBBAA", nine characters when every component lies in 0..1; the offsets in
    /// OnPointerDown and UpdateContent depend on that length. Example: (1, 0.5, 0, 1) gives
    /// #FF7F00FF.
    /// </summary>
    protected string GetColorStr(Color color)
    {
        string result = "#";
        result += ((int)(color.r * 255)).ToString("X2");
        result += ((int)(color.g * 255)).ToString("X2");
        result += ((int)(color.b * 255)).ToString("X2");
        result += ((int)(color.a * 255)).ToString("X2");

        return result;
    }

    /// <summary>
    /// Convert.ToInt32 throws FormatException when the first six or eight characters are not hex
    /// digits.
    /// </summary>
    protected Color ParseColorStr(string str)
    {
        Color result = Highlight;
        str = str.Trim();
        str = str.TrimStart(new char[] { '#' });
        if (str.Length >= 6)
        {
            result.r = (float)Convert.ToInt32(str.Substring(0, 2), 16) / 255;
            result.g = (float)Convert.ToInt32(str.Substring(2, 2), 16) / 255;
            result.b = (float)Convert.ToInt32(str.Substring(4, 2), 16) / 255;

            if (str.Length >= 8)
                result.a = (float)Convert.ToInt32(str.Substring(6, 2), 16) / 255;
            else
                result.a = 1f;
        }
        return result;
    }

    /// <summary>
    /// Darkens only RGB and keeps alpha; white becomes 0.7 grey, written #B2B2B2FF.
    /// </summary>
    protected Color TintColor(Color color, float value = 0.7f)
    {
        color.r *= value;
        color.g *= value;
        color.b *= value;
        return color;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, canvas.worldCamera, out pos);
        // Clears any previous press before choosing a new link.
        if (_pointDown != null && _focused)
            SetFocus(false);
        _pointDown = null;
        _focused = false;

        float minDist = float.MaxValue;
        HyperTextInfo info = null;
        // Takes the closest link; on equal distance the earlier one wins, and if none is within
        // Border nothing is pressed.
        foreach (var item in _infoList)
        {
            float dist = item.Distance(pos, Border);
            if (dist < minDist)
            {
                minDist = dist;
                info = item;
            }
        }
        if (info != null)
        {
            _pointDown = info;
            // Keeps the text up to and including "<color=", inserts the tinted nine-character
            // color and skips the old one.
            _highlightText = _originalText.Substring(0, _pointDown.startIndex + 7) + GetColorStr(TintColor(info.color)) + _originalText.Substring(_pointDown.startIndex + 7 + 9);
            SetFocus(true);
        }
    }
    public virtual	void OnBeginDrag(PointerEventData eventData)
	{
		if(Scroll!=null)
		{
			Scroll.OnBeginDrag(eventData);
		}
	}

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, canvas.worldCamera, out pos);
        // Focus follows whether the pointer is still within Border of the pressed link, so
        // dragging away cancels the click.
        if (_pointDown != null)
        {
            float dist = _pointDown.Distance(pos, Border);
            if (dist < float.MaxValue)
                SetFocus(true);
            else
                SetFocus(false);
        }

		if(Scroll!=null)
		{
			Scroll.OnDrag(eventData);
		}
    }
	public virtual	void OnEndDrag(PointerEventData eventData)
	{
		if(Scroll!=null)
		{
			Scroll.OnEndDrag(eventData);
		}
	}
    public void OnPointerUp(PointerEventData eventData)
    {
        // Fires only if the pointer was released while still near the link it went down on.
        if (_pointDown != null && _focused)
        {
            switch (_pointDown.key)
            {
                case "url":
                    if (NotifyUrl != null)
                        NotifyUrl(_pointDown.value);
                    else
                        Application.OpenURL(_pointDown.value);
                    break;
                case "msg":
                    if (NotifyMsg != null)
                        NotifyMsg(_pointDown.value);
                    break;
            }
            SetFocus(false);
        }
        _pointDown = null;
        _focused = false;
    }

    protected void SetFocus(bool focused)
    {
        // Assigning base.text only on change avoids needless mesh rebuilds.
        if (_focused != focused)
        {
            _focused = focused;
            base.text = (_focused ? _highlightText : _originalText);
        }
    }
    protected void UpdateContent()
    {
        _infoList.Clear();
        string tstr = Text;
        int newLength = 0;
        foreach (Match match in s_Regex.Matches(Text))
        {
            HyperTextInfo info = new HyperTextInfo();
            info.key = match.Groups[1].Value;
            info.value = match.Groups[2].Value;
            info.color = ParseColorStr(match.Groups[4].Value);
            info.startIndex = match.Index - newLength;
            // 17 is the length of "<color=#RRGGBBAA>".
            info.index = info.startIndex + 17;
            info.length = match.Groups[5].Value.Length;
            _infoList.Add(info);

            string replace = string.Format("<color={0}>{1}</color>", GetColorStr(info.color), match.Groups[5].Value);
            // Each replacement is the label plus 25 tag characters, so the text shrinks by match
            // length minus label minus 25. Example: the 32-character <msg=buy
            // color=#FF0000>Buy</msg> becomes 28 characters, moving later links back by 4.
            newLength += match.Groups[0].Value.Length - match.Groups[5].Value.Length - 25;
            // Replace swaps every identical tag at once, leaving later identical matches nothing
            // to replace.
            tstr = tstr.Replace(match.Groups[0].Value, replace);
        }
        base.text = tstr;
        _originalText = tstr;
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        base.OnPopulateMesh(toFill);
        var verts = new List<UIVertex>();
        toFill.GetUIVertexStream(verts);
        foreach (var info in _infoList)
        {
            var lastPos = 0f;
            var lastMax = 0f;

            info.rectList.Clear();
            Rect rect = new Rect();
            // Each character's quad takes six stream vertices, and the bound stops at the end of
            // the generated quads.
            for (int i = info.index; i < info.index + info.length && i < (verts.Count / 6); i++)
            {
                // Offset 4 is used as the quad's lower-left corner and offset 1 as its
                // upper-right; zero-height quads are skipped.
                if (verts[i * 6 + 4].position.y != verts[i * 6 + 1].position.y)
                {
                    // A quad whose top lies below the current rect's bottom, or whose bottom lies
                    // above its top, starts a new line rect.
                    if (i == info.index || verts[i * 6 + 4].position.y > lastPos ||
                        verts[i * 6 + 1].position.y < lastMax)
                    {
                        if (i != info.index)
                            info.rectList.Add(rect);
                        rect = new Rect();
                        lastMax = verts[i * 6 + 4].position.y;
                        lastPos = verts[i * 6 + 1].position.y;
                        rect.xMin = verts[i * 6 + 4].position.x;
                        rect.yMin = verts[i * 6 + 4].position.y;
                        rect.xMax = verts[i * 6 + 1].position.x;
                        rect.yMax = verts[i * 6 + 1].position.y;
                        continue;
                    }
                    // Otherwise the quad is on the same line and widens the rect up, down and to
                    // the right.
                    if (verts[i * 6 + 1].position.y > rect.yMax)
                    {
                        rect.yMax = verts[i * 6 + 1].position.y;
                        lastPos = verts[i * 6 + 1].position.y;
                    }
                    if (verts[i * 6 + 4].position.y < rect.yMin)
                    {
                        rect.yMin = verts[i * 6 + 4].position.y;
                        lastMax = verts[i * 6 + 4].position.y;
                    }
                    if (verts[i * 6 + 1].position.x > rect.xMax)
                        rect.xMax = verts[i * 6 + 1].position.x;
                }
            }
            // Adds the last line; a link with no usable quads gets an empty rect, which
            // CreateLines skips.
            info.rectList.Add(rect);
        }
        if (Application.isPlaying)
        {
            // Only the newest rebuild creates lines; a pending one is cancelled.
            if (_createLinesCoroutine != null)
                this.StopCoroutine(_createLinesCoroutine);
            _createLinesCoroutine = this.StartCoroutine(this.DelayCreateLines());
        }
    }

    protected System.Collections.IEnumerator DelayCreateLines()
    {
        yield return null;
        CreateLines();
    }

    protected void CreateLines()
    {
        // True when the component was destroyed during the one-frame wait.
        if (this == null)
            return;

        if (!Underline)
        {
            Clear(0);
            return;
        }

        Vector2 pivot = this.GetComponent<RectTransform>().pivot;
        int lineIndex = 0;
        foreach (var info in _infoList)
        {
            info.lineList.Clear();
            foreach (var rect in info.rectList)
            {
                if (rect.xMax > rect.xMin)
                {
                    lineIndex++;
                    Image image;
                    // Creates an image only when every existing one is already used this pass.
                    if (lineIndex > _imageList.Count)
                    {
                        var obj = new GameObject("underline");
                        obj.transform.SetParent(this.transform, false);
                        image = obj.AddComponent<Image>();
                        image.raycastTarget = false;
                        _imageList.Add(image);
                    }
                    else
                    {
                        image = _imageList[lineIndex - 1];
                    }
                    // The underline matches the text, tinted while its link is pressed and
                    // focused.
                    image.color = (info == _pointDown && _focused) ? TintColor(info.color) : info.color;
                    var rectTransform = image.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = pivot;
                    rectTransform.pivot = Vector2.zero;
                    // With pivot zero, the line's lower-left sits 3 units below the glyph bottom
                    // in the text's local space; it is 2 units tall.
                    rectTransform.localPosition = new Vector3(rect.xMin, rect.yMin - 3f);
                    rectTransform.sizeDelta = new Vector2(rect.width, 2f);
                    info.lineList.Add(image);
                }
            }
        }
        // Removes images left over from a pass that needed more lines.
        Clear(lineIndex);
    }

    protected void Clear(int startIndex)
    {
        for (int i = startIndex; i < _imageList.Count; i++)
        {
            if (_imageList[i] != null)
            {
                // Destroy is only allowed in play mode, so the editor uses DestroyImmediate.
                if (Application.isPlaying)
                    Destroy(_imageList[i].gameObject);
                else
                    DestroyImmediate(_imageList[i].gameObject);
            }
        }
        // Entries are dropped even if their object was already destroyed elsewhere.
        _imageList.RemoveRange(startIndex, _imageList.Count - startIndex);
    }

    protected override void OnDestroy()
    {
        Clear(0);
        base.OnDestroy();
    }
}
