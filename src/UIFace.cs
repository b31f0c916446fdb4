/*
 * Finds face codes in text laid out by a UILabel and puts a small sprite over the label where each
 * one falls. A code is six characters: a backslash, 'u', 'e' and three digits. ParseFace measures
 * the text between the previous code and this one with NGUIText's current glyph settings and keeps
 * a running x offset and line y, giving each face a position relative to the label's text origin.
 * AddFace picks an item icon or an m_faceAtlas sprite; CreateAllFace builds the sprites once,
 * correcting for the label's pivot, and ClearFace destroys them and resets the running offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// One face to draw: position from ParseFace, atlas and sprite name from AddFace, and after
/// CreateFace the created GameObject and the label width at that moment.
/// </summary>
public class FaceStruct
{
    public int line;
    public Vector2 pos;
    public UIAtlas atlas;
    public string faceName;
    public GameObject go;

    public float lineWidth;

    public FaceStruct(float x, float y, UIAtlas atlas, string spriteName)
    {
        this.pos = new Vector2(x, y);
        this.atlas = atlas;
        this.faceName = spriteName;
    }

}

[RequireComponent(typeof(UILabel))]
public class UIFace : MonoBehaviour
{
    /// <summary>
    /// Length of one code; ParseFace and ParseFaceOffset use it both for the bounds check and to
    /// advance the offset.
    /// </summary>
    public static int numCount = 6;
    public UIAtlas m_faceAtlas;
    private UILabel m_label;

    //标记最后解析符号的地点
    private int lastOffset = 0;
    //预处理过的符号的宽度
    private int prewidth = 0;

    /// <summary>
    /// Y of the current text line: 0 for the first, lowered by the font size at each newline
    /// GetTextWidth meets.
    /// </summary>
    private int preheight = 0;

    /// <summary>
    /// Faces recorded by ParseFace in text order, kept until ClearFace.
    /// </summary>
    private List<FaceStruct> m_Faces = new List<FaceStruct>();
    /// <summary>
    /// Makes CreateAllFace run once between ClearFace calls; CreateFace shifts each FaceStruct's
    /// pos in place, so a second run would shift it again.
    /// </summary>
    private bool hasCreate = false;

    /// <summary>
    /// Sets the label to resize freely and stores this component in the label's mFace field.
    /// </summary>
    void Awake()
    {
        if (m_label == null)
        {
            m_label = gameObject.GetComponent<UILabel>();
        }
        if (m_label != null)
        {
            m_label.overflowMethod = UILabel.Overflow.ResizeFreely;
            m_label.mFace = this;
        }
    }

    //处理符号
    public bool ParseFace(string text, ref int offset, int length, int faceCount)
    {

        if (text[offset] != '\\')
        {
            return false;
        }
        string result = string.Empty;
        if (length < offset + numCount)
        {
            return false;
        }
        if (text[offset + 1] == 'u')
        {
            result += "u";
            if (text[offset + 2] == 'e')
            {
                result += "e";
                bool isFace = true;
                for (int i = 0; i < 3; ++i)
                {
                    if (!CheckIsNum(text[offset + 3 + i], ref result))
                    {
                        isFace = false;
                        break;
                    }
                }
                if (isFace)
                {
                    // Text from the end of the previous code (or the start) up to this code; if it
                    // holds a newline, GetTextWidth resets prewidth and lowers preheight, and
                    // tempw then covers only the text after that newline.
                    string preCharacters = text.Substring(lastOffset, offset - lastOffset);
                    int tempw = 0, temph = 0;
                    GetTextWidth(1, 1, preCharacters, ref tempw, ref temph);
                    offset += numCount; //下标偏移量
                    lastOffset = offset;//更新最后偏移量

                    float px = 0;
                    float py = 0;
                    //当前解析到的符号位置
                    px = tempw + prewidth;
                    py = preheight;
                    AddFace(result, px, py);
                    prewidth += tempw + NGUIText.fontSize;
                    return true;
                }
            }
        }
        return false;
    }

    //计算大于两位的文本偏移量
    public bool ParseFaceOffset(string text, ref int offset, int length)
    {
        if (text[offset] != '\\')
        {
            return false;
        }

        if (length < offset + numCount)
        {
            return false;
        }
        if (text[offset + 1] == 'u' && text[offset + 2] == 'e')
        {
            bool isFace = true;
            //省去了前两位的判断
            for (int i = 0; i < 1; ++i)
            {
                string result = string.Empty;
                if (!CheckIsNum(text[offset + 3 + i], ref result))
                {
                    isFace = false;
                    break;
                }
            }
            if (isFace)
            {
                offset += numCount; //下标偏移量
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Appends ch to msg and returns true only when it is an ASCII digit 0 to 9; an exception is
    /// logged and treated as not a digit.
    /// </summary>
    private bool CheckIsNum(char ch, ref string msg)
    {
        try
        {
            //创建Regex 类对象
            Regex myRegex = new Regex("^[0-9]*$");//定义正则判断规则
            //使用Regex.IsMatch 方法判断字符串   
            if (myRegex.IsMatch(ch.ToString()))
            {
                msg = msg + ch;
                return true;
            }
        }
        catch (System.Exception e)
        {
            if(Logger.ms_bEnabled)
            {
	            Logger.LogException(e);
            }
        }
        return false;
    }

    /// <summary>
    /// An item config entry for the code takes priority and supplies atlas and icon; otherwise
    /// m_faceAtlas is used with the code as sprite name. With neither, nothing is recorded, though
    /// ParseFace has already counted one font size for it in prewidth.
    /// </summary>
    void AddFace(string name, float x, float y)
    {
        Debug.Log("AddFace : " + name + "    " + x + "  " + y);
        if (m_label == null) return;
        ItemConfig item = ItemConfigManager.Instance().getItemConfigByFace(name);
        if (item != null)
        {
            UIAtlas atlasItem = UIAtlasManager.Ins.GetAtlas(item.icon_atlas);
            FaceStruct fs = new FaceStruct(x, y, atlasItem, item.icon);
            m_Faces.Add(fs);
        }
        else if(m_faceAtlas != null)
        {
            FaceStruct fs = new FaceStruct(x, y, m_faceAtlas, name);
            m_Faces.Add(fs);
        }
    }

    public void CreateAllFace()
    {
        if (hasCreate)
        {
            return;
        }
        hasCreate = true;
        if (m_Faces.Count > 0)
        {
            foreach (FaceStruct fs in m_Faces)
            {
                CreateFace(fs);
            }
        }
    }

    #region Create a sprite faceGameObject
    /// <summary>
    /// Creates the sprite as a child of the label, one font size square and one depth above the
    /// label. ParseFace positions start at the text's left edge and top line and are shifted here
    /// by the label's pivot: for a Center pivot with a 200 by 60 label and font size 20, a face at
    /// (50, 0) moves to (50 - 100, 0 + 20) = (-50, 20).
    /// </summary>
    void CreateFace(FaceStruct fs)
    {
        if (m_label != null)
        {
            fs.lineWidth = m_label.width;
            UISprite us = null;
            GameObject newSprite = new GameObject(fs.faceName);
            Transform newTransform = newSprite.transform;
            newTransform.parent = m_label.transform;
            //直接Addcomponet有极小的概率挂载失败，在Editor下也失败过，对于报错信息为：
            //Trying to add UISprite for GameObject 'xxx'But the limit of UISprite has been reached（245）.
            //懵逼，报错之后会删除该容器，之后容器中有时显示为Missing(UnityEngine.GameObject)
            us = newSprite.GetComponent<UISprite>();
            if (us == null)
            {
                us = newSprite.AddComponent<UISprite>();
            }
            UIWidget.Pivot p = m_label.pivot;
            // The sprite pivot follows only the label's vertical pivot row and always sits on the
            // left.
            if (p == UIWidget.Pivot.Top || p == UIWidget.Pivot.TopRight || p == UIWidget.Pivot.TopLeft)
            {
                us.pivot = UIWidget.Pivot.TopLeft;
            }
            else if (p == UIWidget.Pivot.Bottom || p == UIWidget.Pivot.BottomLeft || p == UIWidget.Pivot.BottomRight)
            {
                us.pivot = UIWidget.Pivot.BottomLeft;
            }
            else
            {
                us.pivot = UIWidget.Pivot.Left;
            }
            us.depth = m_label.depth + 1;
            us.atlas = fs.atlas;
            us.spriteName = fs.faceName;
            us.MakePixelPerfect();
            us.width = NGUIText.fontSize;
            us.height = NGUIText.fontSize;
            newTransform.localScale = Vector3.one;
            if (p == UIWidget.Pivot.Center || p == UIWidget.Pivot.Top || p == UIWidget.Pivot.Bottom)
            {
                fs.pos.x -= fs.lineWidth * 0.5f;
            }
            else if (p == UIWidget.Pivot.BottomRight || p == UIWidget.Pivot.Right || p == UIWidget.Pivot.TopRight)
            {
                fs.pos.x -= fs.lineWidth;
            }
            if (p == UIWidget.Pivot.Center || p == UIWidget.Pivot.Left || p == UIWidget.Pivot.Right)
            {
                fs.pos.y += (m_label.height - NGUIText.fontSize) * 0.5f;
            }
            else if (p == UIWidget.Pivot.Bottom || p == UIWidget.Pivot.BottomLeft || p == UIWidget.Pivot.BottomRight)
            {
                fs.pos.y += (m_label.height - NGUIText.fontSize) * 1f;
            }
            Debug.Log("fs.pos : " + fs.pos);
            newTransform.localPosition = fs.pos;
            newTransform.localRotation = Quaternion.identity;
            fs.go = newSprite;
        }
    }
    #endregion

    //修改计算方式
    private void GetTextWidth(int nowScaleX, int nowScaleY, string text, ref int TextWidth, ref int TextHeight)
    {
        if (m_label.supportEncoding)
        {
            text = NGUIText.StripSymbols(text);
        }
        int lastChar = 0;
        int prevChar = 0;

        float finalWidth = 0f;
        int finalCharacterIndex;
        if (string.IsNullOrEmpty(text))
        {
            finalCharacterIndex = 0;
        }
        else
        {
            finalCharacterIndex = text.Length;
        }
        for (int i = 0; i < finalCharacterIndex; ++i)
        {
            //计算后
            lastChar = text[i];
            if (lastChar == '\n')
            {
                prewidth = 0;
                preheight -= NGUIText.fontSize;
                lastChar = 0;
                prevChar = 0;
                finalWidth = 0f;
                continue;
            }
            BMSymbol symbol = NGUIText.useSymbols ? NGUIText.GetSymbol(text, i, finalCharacterIndex) : null;
            if (symbol == null)
            {
                NGUIText.GlyphInfo glyph = NGUIText.GetGlyph(lastChar, prevChar);
                if (glyph == null) continue;
                prevChar = lastChar;
                finalWidth += NGUIText.finalSpacingX + glyph.advance;
            }
            else
            {
                finalWidth += symbol.advance * NGUIText.pixelSize;
                // The rest of the symbol's sequence is part of it, not characters of its own.
                i += symbol.length - 1;
            }
            //要第一个符号高度
            if (i == 0)
            {
                TextHeight = m_label.fontSize;
            }
        }
        TextWidth = (int)finalWidth;
    }



    /// <summary>
    /// Must run before parsing new text, since ParseFace keeps adding to lastOffset, prewidth and
    /// preheight from earlier calls.
    /// </summary>
    public void ClearFace()
    {
        lastOffset = 0;
        prewidth = 0;
        preheight = 0;
        hasCreate = false;
        //销毁掉
        if (m_Faces.Count > 0)
        {
            foreach (FaceStruct fs in m_Faces)
            {
                NGUITools.Destroy(fs.go);
            }
            m_Faces.Clear();
        }
    }

}
