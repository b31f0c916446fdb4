/*
 * Shows an integer as a row of digit sprites named NumKey followed by the digit character.
 * RefreshNumList reuses existing sprites, disabling those past the last digit, and adds items
 * through mUITableEX when there are more digits than sprites. After repositioning, a coroutine
 * shifts mUINumGrid along x to center, left-align or right-align it according to mshowType.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// UI动态图片数据处理
/// </summary>
public class UIPicNumLogic : MonoBehaviour
{
    public enum NumShowType
    {
        Center = 0,
        Left = 1,
        Right = 2,
    }

    public UIGrid mUINumGrid;  //对应的UI容器
    public UITableEX mUITableEX;//复用容器
    public NumShowType mshowType; //UI容器显示的位置方向
    public string NumKey = string.Empty;

    private List<UISprite> mNumPicList = new List<UISprite>();  //每张图片数据
    public List<UISprite> NumPicList
    {
        get
        {
            return mNumPicList;
        }
    }
    /// <summary>
    /// 刷新图片微调
    /// </summary>
    public void RefreshNumList(int Num)
    {
        // A negative number keeps its '-' character, giving a sprite name of NumKey followed by
        // '-'.
        char[] nums = Num.ToString().ToCharArray();
        int ListCount = 0;
        for (int i = 0; i < mNumPicList.Count; i++)
        {
            if (i < nums.Length)
            {
                if (mNumPicList[i].enabled == false)
                {
                    mNumPicList[i].enabled = true;
                }

                mNumPicList[i].spriteName = NumKey + nums[i];
            }
            else
            {
                if (mNumPicList[i].enabled == true)
                {
                    mNumPicList[i].enabled = false;
                }
            }
            ListCount++;
        }
        // New items are named by position with three digits, so position 3 becomes "003".
        for (int i = ListCount; i < nums.Length; i++)
        {
            Transform trans1 = mUITableEX.Add(nums[i], false, false);
            trans1.GetComponent<UISprite>().spriteName = NumKey + nums[i];
            trans1.name = i.ToString("000");
            mNumPicList.Add(trans1.GetComponent<UISprite>());
        }
        mUITableEX.repositionNow = true;
        mUINumGrid.Reposition();
        StartCoroutine(Wait());
    }

    /// <summary>
    /// Waits about one frame for layout, then takes the largest x among enabled digit sprites,
    /// truncated to int. With 45, Center gives -45 / 2 = -22 by integer division, Right gives -45
    /// and Left keeps 0.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(Time.deltaTime);//等待宽度
        UISprite[] PositionList = mUINumGrid.GetComponentsInChildren<UISprite>();
        int width = 0;
        foreach (var uisp in PositionList)
        {
            if (uisp.enabled)
            {
                if (width < uisp.gameObject.transform.localPosition.x)
                {
                    width = (int)uisp.gameObject.transform.localPosition.x;
                }
            }
        }
        float posX = 0;
        switch (mshowType)
        {
            case NumShowType.Center:
                posX = -width / 2;
                break;
            case NumShowType.Left:
                posX = 0;
                break;
            case NumShowType.Right:
                posX = -width;
                break;
        }
        mUINumGrid.gameObject.transform.localPosition = new Vector3(
                posX,
                mUINumGrid.gameObject.transform.localPosition.y,
                mUINumGrid.gameObject.transform.localPosition.z);

    }

}
