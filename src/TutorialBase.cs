/*
 * Shows the pages in viewList one at a time, moves ahead on each tap, and after the last page runs
 * ClickLastEvent, which closes the dialog unless overridden.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialBase : DialogBase
{
    public List<GameObject> viewList = new List<GameObject>();
    private int listIndex;
    private int listCount = 1;

    protected override void Awake()
    {
        listCount = viewList.Count;
        if (listCount == 0)
        {
            Close(gameObject);
        }
        // Shows the first page at once. With three pages, later taps raise listIndex to 2 and 3,
        // and the next tap finds 3 >= 3 and runs ClickLastEvent. An empty list closes the dialog
        // right away.
        OnClickViewList(gameObject);
    }

    private void ViewList()
    {
        int index = 1;
        Vector3 isTouchSize = new Vector3(Screen.width, Screen.height, 1.0f);
        foreach (GameObject item in viewList)
        {
            // listIndex counts from 1, so index starts at 1 to match it.
            if (index == listIndex)
            {
                // A screen-sized collider on the shown page lets a tap anywhere move ahead, and
                // the white hover and pressed colors keep the page from being tinted.
                item.AddComponent<BoxCollider>();
                item.GetComponent<BoxCollider>().size = isTouchSize;
                item.AddComponent<UIButton>();
                UIButton uIButton = item.GetComponent<UIButton>();
                uIButton.hover = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                uIButton.pressed = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                UIEventListener.Get(item).onClick = OnClickViewList;
                item.SetActive(true);
            }
            else
            {
                item.SetActive(false);
            }
            index++;
        }
    }

    public void OnClickViewList(GameObject go)
    {
        if (listIndex >= listCount)
        {
            ClickLastEvent();
            return;
        }
        ++listIndex;
        ViewList();
        ClickNextEvent(listIndex);
    }

    /// <summary>
    /// Hook that runs after each page is shown, receiving that page's 1-based number.
    /// </summary>
    protected virtual void ClickNextEvent(int index)
    {
    }

    protected virtual void ClickLastEvent()
    {
        Close(gameObject);
    }
}
